using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// How AutoSizeColumns sizes a column: Weighted columns share the width left over, the others
    /// get their widest cell or title. The aliases are the names the manager's views use.
    /// </summary>
    public enum InfoTableColumnAutoResizeStyle {
        Weighted = 0,
        AllTextVisible,
        HeaderOrContent = AllTextVisible,
        AutoResizeToItemsOrHeader = AllTextVisible
    }

    /// <summary>
    /// How InfoTableSorter reads the cells of the sort column; the aliases name number columns
    /// such as "123 B" or "2048 bits".
    /// </summary>
    public enum InfoTableSorterValueKind {
        Text = 0,
        Date,
        NumberWithSuffix,
        Int = NumberWithSuffix,
        NumberRightAlign = NumberWithSuffix
    }

    /// <summary>
    /// Lets the owner of a table fill or veto the context menu for an item; objectForMenu is later
    /// read back through InfoTable.GetObjectForMenu.
    /// </summary>
    public delegate bool PrepareInfoTableContextMenu(ContextMenuStrip menu, InfoTableItem item, out object objectForMenu);

    public delegate void ItemDoubleClickEventHandler(object sender, InfoTableItem item);

    public delegate void ItemDeleteCommandEventHandler(object sender, InfoTableItem item);
}
