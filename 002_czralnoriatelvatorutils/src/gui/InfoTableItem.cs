using System.Collections;
using System.Collections.Generic;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// A row of an InfoTable; cell 0 is Text, the sub items follow.
    /// </summary>
    public class InfoTableItem {
        internal InfoTable owner;
        private readonly List<string> subItems = new List<string>();
        private bool selected;

        public InfoTableItem() : this("") {
        }
        public InfoTableItem(string text) {
            Text = text;
        }
        public string Text { get; set; }
        public object Tag { get; set; }
        public string ImageKey { get; set; }

        /// <summary>
        /// A change tells the owning table, which raises SelectionChanged.
        /// </summary>
        public bool Selected {
            get { return selected; }
            set {
                if (selected == value) {
                    return;
                }
                selected = value;
                if (owner != null) {
                    owner.FireSelectionChanged();
                }
            }
        }
        public void AddSubItem(string text) {
            subItems.Add(text);
        }
        /// <summary>
        /// Number of cells, Text included.
        /// </summary>
        public int SubItemCount {
            get { return subItems.Count + 1; }
        }
        /// <summary>
        /// Cell text; a cell past the last sub item reads as empty.
        /// </summary>
        public string this[int index] {
            get {
                if (index == 0) {
                    return Text;
                }
                return index <= subItems.Count ? subItems[index - 1] : "";
            }
        }
    }

    public class InfoTableItemCollection : IEnumerable {
        private readonly InfoTable owner;
        private List<InfoTableItem> list = new List<InfoTableItem>();

        internal InfoTableItemCollection(InfoTable owner) {
            this.owner = owner;
        }
        public int Count {
            get { return list.Count; }
        }
        public InfoTableItem this[int index] {
            get { return list[index]; }
        }
        public void Add(InfoTableItem item) {
            item.owner = owner;
            list.Add(item);
            owner.ItemsUpdated();
        }
        public void Remove(InfoTableItem item) {
            if (list.Remove(item)) {
                item.owner = null;
            }
            owner.ItemsUpdated();
        }
        public void Clear() {
            foreach (InfoTableItem item in list) {
                item.owner = null;
            }
            list = new List<InfoTableItem>();
            owner.ItemsUpdated();
        }
        internal int IndexOf(InfoTableItem item) {
            return list.IndexOf(item);
        }
        internal bool Contains(InfoTableItem item) {
            return list.Contains(item);
        }
        /// <summary>
        /// Reorders the items without telling the table, since the table's own Sort calls this.
        /// </summary>
        public void Sort(IComparer comparer) {
            list.Sort((a, b) => comparer.Compare(a, b));
        }
        public IEnumerator GetEnumerator() {
            return list.GetEnumerator();
        }
    }

    /// <summary>
    /// The selected items of a table, in table order, taken when the collection is made.
    /// </summary>
    public class InfoTableSelectedItemCollection : IEnumerable {
        private readonly InfoTable owner;
        private List<InfoTableItem> list = new List<InfoTableItem>();

        internal InfoTableSelectedItemCollection(InfoTable owner) {
            this.owner = owner;
            foreach (InfoTableItem item in owner.Items) {
                if (item.Selected) {
                    list.Add(item);
                }
            }
        }
        public int Count {
            get { return list.Count; }
        }
        public InfoTableItem this[int index] {
            get { return list[index]; }
        }
        /// <summary>
        /// Builds a new list, so a loop over the old one may go on removing items from the table.
        /// </summary>
        internal void RemoveNonExisting() {
            list = list.FindAll(owner.Items.Contains);
        }
        public IEnumerator GetEnumerator() {
            return list.GetEnumerator();
        }
    }
}
