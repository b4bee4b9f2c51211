/*
 * Implements a list-view-like table control: a header and a body child control sit inside an inner
 * panel that scrolls within the control, while the Columns and Items collections hold the data.
 * All sorting state lives in one InfoTableSorter, which is shared by the sort properties, header
 * clicks and Sort. Internal methods such as ColumnsUpdated, ItemsUpdated, ColumnClick, ItemRClick
 * and ItemDoubleClicked are the entry points through which the rest of the assembly reports
 * changes and clicks. The table reacts by sorting, repainting or raising its public events.
 * Keyboard shortcuts cover copy, context menu, delete and select-all, and AutoSizeColumns fits
 * column widths to the content and to the control width.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.gui {
    public class InfoTable: UserControl {
        private InfoTableHeader hdr;
        private InfoTableBody body;
        /// <summary>
        /// Panel that holds hdr and body. It is the part that scrolls when AutoScroll is on, and it
        /// is shown only once at least one column exists.
        /// </summary>
        private InfoTableChildrenContianer childrenContainer;

        #region Columns
        [MergableProperty(false)]
        [Category("Behavior")]
        [Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InfoTableColumnCollection Columns {
            get;
            private set;
        }
        #endregion
        #region Items
        [Localizable(true)]
        [Category("Behavior")]
        [MergableProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InfoTableItemCollection Items {
            get;
            private set;
        }
        #endregion
        #region ImageList
        [Category("Behavior")]
        [DefaultValue(null)]
        public ImageList ImageList {
            get;
            set;
        }
        #endregion
        #region MultiSelect
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool MultiSelect {
            get; 
            set; 
        }
        /// <summary>
        /// Built lazily by SelectedItems and set back to null by FireSelectionChanged, so the next
        /// read builds a fresh collection.
        /// </summary>
        private InfoTableSelectedItemCollection selected;
        public InfoTableSelectedItemCollection SelectedItems {
            get {
                if (selected == null) {
                    selected = new InfoTableSelectedItemCollection(this);
                }
                return selected;
            }
        }
        #endregion
        #region Events
        public event ItemDoubleClickEventHandler ItemDoubleClick;

        public event System.EventHandler SelectionChanged;

        /// <summary>
        /// Raised by the Delete key with the first selected item; nothing happens when no handler
        /// is attached.
        /// </summary>
        public event ItemDeleteCommandEventHandler ItemDeleteCommand;
        #endregion

        #region Overriden properties
        [DefaultValue(typeof(Color),"Window")] 
        public override Color BackColor {
            get { return base.BackColor; } set { base.BackColor = value; }
        }
        [DefaultValue(true)]
        public override bool AutoScroll {
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; }
        }
        [DefaultValue(BorderStyle.Fixed3D)]
        public new BorderStyle BorderStyle {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; } 
        }        
        #endregion

        #region Sorting
        private bool allowSorting;
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AllowSorting {
            get { return allowSorting; }
            set {
                allowSorting = value;
                // Header clicks lead to sorting only while this is true; ColumnClick checks the
                // same flag.
                hdr.ClickableColumnHeaders = allowSorting;
            }
        }
        /// <summary>
        /// Holds the column, order and value kind used by every sort. It is created first in the
        /// constructor because SetDefaultValues already writes SortColumn and SortOrder through it.
        /// </summary>
        private readonly InfoTableSorter sorter;
        [DefaultValue(0)]
        [Category("Behavior")]
        public int SortColumn {
            get {
                return sorter.SortColumn;
            }
            set {
                // Changing the column re-sorts at once only when an order is active; with
                // SortOrder.None the items keep their current order.
                sorter.SortColumn = value;
                hdr.Invalidate();
                if (sorter.Order != SortOrder.None) {
                    Sort();
                }
            }
        }
        [DefaultValue(SortOrder.None)]
        [Category("Behavior")]
        public SortOrder SortOrder {
            get {
                return sorter.Order;
            }
            set {
                // Setting None leaves the items in their present order and does not restore
                // insertion order, since no sort runs.
                sorter.Order = value;
                hdr.Invalidate();
                if (sorter.Order != SortOrder.None) {
                    Sort();
                }
            }
        }
        #endregion

        #region Context menu

        /// <summary>
        /// Filled by PrepareContextMenu before the menu opens and read through GetObjectForMenu;
        /// without a PrepareContextMenu callback it keeps its last value.
        /// </summary>
        private object objectForMenu;

        [DefaultValue(false)]
        [Category("Behavior")]
        public bool CopyWholeRow { get; set; }

        [Category("Behavior")]
        [DefaultValue(null)]
        public ContextMenuStrip CtxMenu { get; set; }
        /// <summary>
        /// The standard context menu is disabled: reading it gives null and assigning a non-null
        /// menu throws, so menus go through CtxMenu, which DisplayMenu shows for each item.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip {
            get {
                return null;
            }
            set {
                if (value != null) {
                    throw new NotSupportedException("Use CtxMenu property instead.");
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Applies each DefaultValueAttribute value to the properties whose descriptor reports
        /// InfoTable as its component type, so the start state at run time matches what the
        /// designer treats as default.
        /// </summary>
        internal void SetDefaultValues() {
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this)) {
                DefaultValueAttribute defaultAttribute =
                   (DefaultValueAttribute)pd.Attributes[typeof(DefaultValueAttribute)];
                if (defaultAttribute != null && pd.ComponentType == typeof(InfoTable)) {
                    pd.SetValue(this, defaultAttribute.Value);
                }
            }
        }
        public InfoTable() {
            sorter = new InfoTableSorter();
            childrenContainer = new InfoTableChildrenContianer();
            hdr = new InfoTableHeader();
            body = new InfoTableBody();
            hdr.Location = new Point(0, 0);
            hdr.Name = "hdr";
            hdr.Size = new Size(75, 21);
            hdr.TabIndex = 0;
            body.Location = new Point(0, 21);
            body.Name = "body";
            body.Size = new Size(75, 23);
            body.TabIndex = 1;
            childrenContainer.Location = new Point(0, 0);
            childrenContainer.Name = "childrenContainer";
            childrenContainer.Size = new Size(hdr.Width, body.Height + body.Top);
            childrenContainer.TabIndex = 0;
            childrenContainer.Visible = false;
            // Must run after sorter and hdr exist, because the AllowSorting, SortColumn and
            // SortOrder setters use them. SortOrder defaults to None, so no Sort touches Items,
            // which is still unassigned at this point.
            SetDefaultValues(); 
            this.Controls.Add(childrenContainer);
            childrenContainer.Controls.Add(hdr);
            childrenContainer.Controls.Add(body);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Columns = new InfoTableColumnCollection(this);
            Items = new InfoTableItemCollection(this);
            selected = null;
            // Keeps the layout linked: the body follows the header's width, and the panel grows to
            // the header height plus the body height.
            hdr.Resize += new EventHandler(hdr_Resize);
            body.Resize += new EventHandler(body_Resize);
        }
        #endregion

        #region Events handlers

        internal void body_Resize(object sender, EventArgs e) {
            Size tblSize = body.Size;
            // Example: a body of 300 by 200 under a 21-pixel header makes the panel 300 by 221.
            tblSize.Height += hdr.Height;
            childrenContainer.Size = tblSize;
        }
        internal void hdr_Resize(object sender, EventArgs e) {
            body.Width = hdr.Width;
            body.Invalidate();
        }
        #endregion

        #region Internal stuff
        internal void ColumnsUpdated() {
            // Hidden while there are zero columns, so an empty table shows only its background.
            childrenContainer.Visible = Columns.Count > 0;
            hdr.ColumnsUpdated();
        }
        internal void ItemsUpdated() {
            // Drops selected entries whose items are no longer in Items before any repaint uses
            // the selection.
            if (selected != null) {
                selected.RemoveNonExisting();
            }
            // Keeps an active sort in force after items are added or changed.
            if (SortOrder != SortOrder.None) {
                Sort();
            }
            body.ItemsUpdated();
        }
        internal void FireSelectionChanged() {
            body.InvalidateAndRedrawIfNotUpdating();
            // Cleared after the repaint so that the next SelectedItems read rebuilds the selection
            // from the current items.
            selected = null;
            if (SelectionChanged != null) {
                SelectionChanged(this,EventArgs.Empty);
            }
        }
        #endregion

        #region Focusing

        protected override void OnEnter(EventArgs e) {
            body.Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e) {
            body.Invalidate();
            base.OnLeave(e);
        }
        /// <summary>
        /// True when focus is on the table or on any of its parts; child controls use it to decide
        /// whether a click must move focus to the table.
        /// </summary>
        internal bool IsTableFocused {
            get { 
                return (this.Focused || hdr.Focused || body.Focused || childrenContainer.Focused);                 
            }
        }
        #endregion

        #region Rendering
        #region BeginUpdate & EndUpdate
        public void BeginUpdate() {
            hdr.BeginUpdate();
            body.BeginUpdate();
        }
        public void EndUpdate() {           
            // Ends the updates in the reverse order of BeginUpdate; each child repaints once if it
            // was invalidated in the meantime.
            body.EndUpdate();
            hdr.EndUpdate();           
        }
        #endregion

        #region Events

        internal void ColumnClick(int index) {
            InfoTableColumn col = Columns[index];
            if (col == null) {
                return;
            }
            if (!allowSorting) {
                return;
            }
            // Clicking the current sort column flips the order, starting at Ascending if no order
            // was set; clicking another column starts it at Ascending. Example: with column 0
            // sorted ascending, a click on column 2 sorts column 2 ascending, and a second click
            // there sorts it descending.
            if (index == sorter.SortColumn) {
                    sorter.Order = sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;            
            }
            else {
                sorter.SortColumn = index;
                sorter.Order = SortOrder.Ascending;
            }
            // Taken from the column on every click, also on the first click of the initial sort
            // column.
            sorter.ValueKind = col.ValueKind;
            hdr.Invalidate();
            Sort();
        }
        #endregion
        public void Sort() {
            Items.Sort(sorter);
            body.Invalidate();
        }
        #endregion

        #region Control commands
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public InfoTableItem ItemForMenu {
            get; 
            private set;
        }
        /// <summary>
        /// Returns the object that PrepareContextMenu supplied, or null when there is none or it is
        /// not of type T.
        /// </summary>
        public T GetObjectForMenu<T>() where T:class {
            return objectForMenu as T;
        }
        [DefaultValue(null)]
        [Category("Behavior")]
        public PrepareInfoTableContextMenu PrepareContextMenu {
            get;
            set;
        }
        /// <summary>
        /// PrepareContextMenu may fill the menu for the item and can return false to cancel showing
        /// it. Both callers check that CtxMenu is not null first.
        /// </summary>
        private void DisplayMenu(InfoTableItem item, Point location) {
            if (PrepareContextMenu != null) {
                if (!PrepareContextMenu(CtxMenu, item, out objectForMenu)) {
                    return;
                }
            }
            CtxMenu.Show(location);
        }
        internal void ItemRClick(int index) {
            if (CtxMenu != null) {
                // An index past the last item shows no menu.
                if (Items.Count > index) {
                    ItemForMenu = Items[index];
                    DisplayMenu(ItemForMenu, Cursor.Position);
                }
            }
        }

        /// <summary>
        /// Joins the item text and its sub-items from index 1 onward with single spaces. Example:
        /// text "a" with sub-items "b" and "c" gives "a b c".
        /// </summary>
        private string GetRowText(InfoTableItem item) {
            StringBuilder sb = new StringBuilder();
            sb.Append(item.Text);
            for (int i = 1; i < item.SubItemCount; i++) {
                sb.Append(" ");
                sb.Append(item[i]);
            }
            return sb.ToString();
        }

        internal void ProcessKeyUp(KeyEventArgs e) {
            // Ctrl+C alone copies from the first selected item only: the second column's value
            // when there are several columns, the text when there is one column, or the whole row
            // when CopyWholeRow is set.
            if (!e.Alt && !e.Shift && e.Control && e.KeyCode == Keys.C) {
                e.Handled = true;
                if (SelectedItems.Count < 1) {
                    return;
                }
                if (!CopyWholeRow && Columns.Count>1) {                    
                    Clipboard.SetText(SelectedItems[0][1]);
                }
                if (!CopyWholeRow && Columns.Count == 1) {
                    Clipboard.SetText(SelectedItems[0].Text);
                }
                if (CopyWholeRow) {
                    Clipboard.SetText(GetRowText(SelectedItems[0]));
                }
            }
            // The context-menu key opens CtxMenu at the first selected item's position instead of
            // at the mouse.
            if (e.KeyCode == Keys.Apps) {
                e.Handled = true;
                if (SelectedItems.Count < 1 || CtxMenu == null) {
                    return;
                }
                ItemForMenu = SelectedItems[0];
                DisplayMenu(ItemForMenu, body.GetItemScreenPosition(ItemForMenu));
            }
            if (e.KeyCode == Keys.Delete) {
                e.Handled = true;
                if (SelectedItems.Count < 1 || ItemDeleteCommand == null) {
                    return;
                }
                ItemDeleteCommand(this, SelectedItems[0]);
            }
            if (!e.Alt && !e.Shift && e.Control && e.KeyCode == Keys.A && MultiSelect) {
                e.Handled = true;
                // Batched so that the body and header repaint once after every item is selected,
                // not once per item.
                BeginUpdate();
                foreach (InfoTableItem item in Items) {
                    item.Selected = true;
                }
                EndUpdate();
            }
        }
        protected override void OnKeyUp(KeyEventArgs e) {
            ProcessKeyUp(e);            
            base.OnKeyUp(e);
        }

        #endregion

        #region DoubleClick
        internal void ItemDoubleClicked(int index) {
            if (ItemDoubleClick != null) {
                if (index< Items.Count) {
                    ItemDoubleClick(this, Items[index]);
                }
            }
        }
        #endregion

        #region Add shortcuts
        /// <summary>
        /// Skips the whole row when any value is null or empty, unlike AddPropAlways, which
        /// substitutes a placeholder.
        /// </summary>
        public void AddProp(params string[] values) {
            foreach (string s in values) {
                if (s == null || s.Length == 0) {
                    // ignore fields with null value
                    return;
                }
            }
            AddPropAlways(values);
        }
        /// <summary>
        /// values[0] becomes the row text unchanged; any later null or empty value becomes
        /// Resources.propNoValue.
        /// </summary>
        public void AddPropAlways(params string[] values) {
            InfoTableItem item = new InfoTableItem(values[0]);
            for (int i = 1; i < values.Length; i++) {
                item.AddSubItem((values[i] == null || values[i] == "") ? Resources.propNoValue : values[i]);
            }
            Items.Add(item);
        }
        public void AddYesNoProperty(string name, bool val) {
            AddPropAlways(name, val ? Resources.Yes : Resources.No);
        }
        #endregion
        #region Autosize
        
        private float GetSubItemWidth(InfoTableItem it, int subitem, Graphics g) {
            SizeF sz = g.MeasureString(it[subitem], Font);
            // Adds 15 pixels of padding; in column 0, an item image adds its width plus 2 more.
            sz.Width += 15f;
            if (subitem == 0 && it.ImageKey != null && it.ImageKey != "" && ImageList != null && ImageList.Images.ContainsKey(it.ImageKey)) {
                Image img = ImageList.Images[it.ImageKey];
                sz.Width += (img.Width + 2);
            }
            return sz.Width;
        }
        /// <summary>
        /// Takes the widest cell in the column, but never less than the header text width plus 10
        /// pixels.
        /// </summary>
        private float GetLongestValue(int columnIndex,Graphics g) {
            float max = 0;            
            foreach (InfoTableItem it in Items) {                
                float width = GetSubItemWidth(it, columnIndex, g);
                if (width > max) {
                    max = width;
                }
            }
            SizeF szC = g.MeasureString(Columns[columnIndex].Text, Font);
            szC.Width += 10;
            if (szC.Width > max) {
                max = szC.Width;
            }
            return max;
        }

        private float MaxClientWidth {
            get {
                // Leaves room for the border: 5 pixels with a 3D border, 3 otherwise.
                if (base.BorderStyle == BorderStyle.Fixed3D) {
                    return Width - 5;
                }
                return Width - 3;
            }
        }

        /// <summary>
        /// AllTextVisible columns keep their measured width, and Weighted columns share the
        /// remaining space in proportion to their measured widths; any other style gets no entry
        /// and stays 0. Example: a client width of 400, one AllTextVisible column of 100, and
        /// Weighted columns of 60 and 140 give freeSpace 300 and widths 100, 90 and 210.
        /// </summary>
        private float[] ComputeColumnWidths(float[] columnMaxSizes, InfoTableColumnAutoResizeStyle[] columnResizeStyles, float sumFixed, float sumWeighted) {
            float freeSpace = MaxClientWidth - sumFixed;
            float[] res = new float[columnMaxSizes.Length];
            for (int i = 0; i < res.Length; i++) {
                switch (columnResizeStyles[i]) {
                    case InfoTableColumnAutoResizeStyle.AllTextVisible:
                        res[i] = columnMaxSizes[i];
                        break;
                    case InfoTableColumnAutoResizeStyle.Weighted:
                        res[i] = freeSpace * (columnMaxSizes[i] / sumWeighted);
                        break;
                }
            }
            return res;
        }
        /// <summary>
        /// True after an automatic sizing and false once ColumnWidthChanged reports a width change;
        /// while it is true, resizing the control re-runs AutoSizeColumns.
        /// </summary>
        private bool columnsAreAutoSized;
        public void AutoSizeColumns() {
            Graphics g = this.CreateGraphics();
            InfoTableColumnAutoResizeStyle[] autoresizeStyles = new InfoTableColumnAutoResizeStyle[Columns.Count];
            float[] sizes = new float[Columns.Count];
            float sumFixed = 0;
            float sumWeighted = 0;
            for (int i = 0; i < Columns.Count; i++) {
                InfoTableColumn c = Columns[i];
                sizes[i] = GetLongestValue(i, g);
                autoresizeStyles[i] = c.AutoResizeStyle;
                if (autoresizeStyles[i] == InfoTableColumnAutoResizeStyle.AllTextVisible) {
                    sumFixed += sizes[i];
                }
                if (autoresizeStyles[i] == InfoTableColumnAutoResizeStyle.Weighted) {
                    sumWeighted += sizes[i];
                }
            }            
            g.Dispose();
            float[] computedSizes;
            // When the fixed columns alone fill the width, every column keeps its measured width
            // and no space is shared out.
            if (sumFixed >= MaxClientWidth) {
                computedSizes = sizes;
            }
            else {
                computedSizes = ComputeColumnWidths(sizes, autoresizeStyles, sumFixed, sumWeighted);
            }
            for (int i = 0; i < Columns.Count; i++) {
                // Widths are floored to whole pixels, so the row can end up to one pixel per
                // column short of the client width.
                Columns[i].Width = (int)Math.Floor(computedSizes[i]);
            }
            columnsAreAutoSized = true;
        }
        internal void ColumnWidthChanged(int index) {
            columnsAreAutoSized = false;
        }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            if (columnsAreAutoSized) {
                AutoSizeColumns();
            }
        }
        #endregion

        /// <summary>
        /// Reports arrow keys as input keys so they reach this control's key handling instead of
        /// moving focus to another control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData) {
            if ((keyData & Keys.Up) == Keys.Up) {
                return true;
            }
            if ((keyData & Keys.Down) == Keys.Down) {
                return true;
            }
            if ((keyData & Keys.Left) == Keys.Left) {
                return true;
            }
            if ((keyData & Keys.Right) == Keys.Right) {
                return true;
            }
            return base.IsInputKey(keyData);            
        }

        protected override void OnKeyPress(KeyPressEventArgs e) {
            base.OnKeyPress(e);
        }
    }
}
