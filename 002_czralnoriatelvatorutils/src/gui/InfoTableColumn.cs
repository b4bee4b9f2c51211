using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// A column of an InfoTable. Text and Width changes are passed on to the owning table, since
    /// designer code adds the columns before it applies their resources.
    /// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class InfoTableColumn : Component {
        internal InfoTable owner;
        private string text = "";
        private int width = 60;

        public InfoTableColumn() {
        }
        public InfoTableColumn(string text) {
            this.text = text;
        }

        [Localizable(true)]
        public string Text {
            get { return text; }
            set {
                text = value;
                Update();
            }
        }
        [Localizable(true)]
        [DefaultValue(60)]
        public int Width {
            get { return width; }
            set {
                width = value;
                Update();
            }
        }
        [DefaultValue(InfoTableColumnAutoResizeStyle.Weighted)]
        public InfoTableColumnAutoResizeStyle AutoResizeStyle { get; set; }

        [DefaultValue(InfoTableSorterValueKind.Text)]
        public InfoTableSorterValueKind ValueKind { get; set; }

        public InfoTableColumn SetValueKind(InfoTableSorterValueKind kind) {
            ValueKind = kind;
            return this;
        }
        public InfoTableColumn SetAutoResizeStyle(InfoTableColumnAutoResizeStyle style) {
            AutoResizeStyle = style;
            return this;
        }
        /// <summary>
        /// Used by the header while the user drags a border; the header updates itself.
        /// </summary>
        internal void SetWidthNoUpdate(int value) {
            width = value;
        }
        private void Update() {
            if (owner != null) {
                owner.ColumnsUpdated();
                owner.Invalidate(true);
            }
        }
    }

    public class InfoTableColumnCollection : IEnumerable {
        private readonly InfoTable owner;
        private readonly List<InfoTableColumn> list = new List<InfoTableColumn>();

        internal InfoTableColumnCollection(InfoTable owner) {
            this.owner = owner;
        }
        public int Count {
            get { return list.Count; }
        }
        /// <summary>
        /// Returns null for an index outside the collection.
        /// </summary>
        public InfoTableColumn this[int index] {
            get { return index >= 0 && index < list.Count ? list[index] : null; }
        }
        public void Add(InfoTableColumn column) {
            column.owner = owner;
            list.Add(column);
            owner.ColumnsUpdated();
        }
        public void AddRange(InfoTableColumn[] columns) {
            foreach (InfoTableColumn c in columns) {
                c.owner = owner;
                list.Add(c);
            }
            owner.ColumnsUpdated();
        }
        public IEnumerator GetEnumerator() {
            return list.GetEnumerator();
        }
    }
}
