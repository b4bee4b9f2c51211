/*
 * Lists a card's data objects in a sortable table and sends selection and context-menu commands to
 * the chosen object. ShowInfo keeps the card info and adds one row per entry of its DataObjects
 * dictionary, storing the dictionary key in the row's Tag. The selection handler,
 * PrepareContextMenu and the delete command read that Tag back to find the object again. Menu
 * clicks act on the object that PrepareContextMenu handed to the table, and ManagerPanel is passed
 * to each action.
 */
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.utils.card;
using cz.ralnoria.telvator.utils.gui;
using System;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager
{
    public class DataObjectsView : InfoView
    {
        private System.ComponentModel.IContainer components;
        private NotLoggedInPanel notLoggedInPanel;
        private InfoTable objs;
        private InfoTableColumn idApp;
        private InfoTableColumn access;
        private InfoTableColumn p11label;
        private InfoTableColumn sizeOfData;
        private Label label1;
        private ContextMenuStrip dataMenu;
        private ToolStripMenuItem menuBackup;
        private ToolStripMenuItem menuExport;
        private ToolStripMenuItem menuDelete;
        private ToolStripMenuItem menuChangeLabel;

        public DataObjectsView()
        {
            InitializeComponent();

            objs.PrepareContextMenu = PrepareContextMenu;
            // Sizes are sorted by integer value rather than as text.
            sizeOfData.ValueKind = InfoTableSorterValueKind.Int;
            objs.AllowSorting = true;
        }

        public void ShowInfo(CardInfoFull info)
        {
            this.info = info;

            // Rows are cleared before the null check, so a card without data objects shows an
            // empty table instead of the previous card's rows.
            objs.Items.Clear();

            notLoggedInPanel.Visible = !info.IsLoggedIn;

            if (info.DataObjects == null) return;

            foreach (var o in info.DataObjects)
            {
                InfoTableItem item = new InfoTableItem();
                item.Text = o.Value.Info.AppId;
                item.AddSubItem(o.Value.Info.IsPrivate ? Resources.doPrivate : Resources.doPublic);
                item.AddSubItem(o.Value.Info.Label);
                item.AddSubItem(o.Value.Info.DataSize + " B");
                // The reserved size is added only when the session supports it, so on other
                // sessions each row has one fewer subitem.
                if (info.session.SupportsDataObjectReservedSize)
                    item.AddSubItem(o.Value.Info.ReservedSize + " B");

                // The handlers below cast this key back to ulong to look the object up in
                // DataObjects.
                item.Tag = o.Key;

                objs.Items.Add(item);
            }

            objs.AutoSizeColumns();
        }
        private void objs_SelectionChanged(object sender, EventArgs e)
        {
            if (objs.SelectedItems.Count == 0)
            {
                // With no row selected, the card itself becomes the parent's selection.
                FindParent<ManagerMain>().SelectedCard(info);
            }
            else
            {
                CardDataObject o = info.DataObjects[(ulong)objs.SelectedItems[0].Tag];
                FindParent<ManagerMain>().SelectedDataObject(o);
            }
        }
        /// <summary>
        /// Returns false, with no object, when the row's Tag is not a ulong key present in
        /// DataObjects. Otherwise it enables every menu item and passes the object on for
        /// GetObjectForMenu.
        /// </summary>
        private bool PrepareContextMenu(ContextMenuStrip ctxMenu, InfoTableItem itemForMenu, out object objectForMenu)
        {
            CardDataObject o;

            try
            {
                o = info.DataObjects[(ulong)itemForMenu.Tag];
            }
            catch
            {
                objectForMenu = null;
                return false;
            }

            menuBackup.Enabled = true;
            menuExport.Enabled = true;
            menuDelete.Enabled = true;
            menuChangeLabel.Enabled = true;

            objectForMenu = o;

            return true;
        }
        private void changeLabelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            objs.GetObjectForMenu<CardDataObject>().ChangeLabel(ManagerPanel);
        }
        private void backupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            objs.GetObjectForMenu<CardDataObject>().BackupData(ManagerPanel);
        }
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            objs.GetObjectForMenu<CardDataObject>().ExportData(ManagerPanel);
        }
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            objs.GetObjectForMenu<CardDataObject>().Delete(ManagerPanel);
        }

        /// <summary>
        /// Lookup and delete errors are swallowed, so a delete request for a row whose object is
        /// gone does nothing.
        /// </summary>
        private void objs_ItemDeleteCommand(object sender, InfoTableItem item)
        {
            try
            {
                CardDataObject o = info.DataObjects[(ulong)item.Tag];
                o.Delete(ManagerPanel);
            }
            catch { }
        }
        private void notLoggedInPanel_LoginButtonClick(object sender, EventArgs e)
        {
            Login();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataObjectsView));
            this.notLoggedInPanel = new cz.ralnoria.telvator.utils.card.NotLoggedInPanel();
            this.objs = new cz.ralnoria.telvator.utils.gui.InfoTable();
            this.idApp = new cz.ralnoria.telvator.utils.gui.InfoTableColumn();
            this.access = new cz.ralnoria.telvator.utils.gui.InfoTableColumn();
            this.p11label = new cz.ralnoria.telvator.utils.gui.InfoTableColumn();
            this.sizeOfData = new cz.ralnoria.telvator.utils.gui.InfoTableColumn();
            this.dataMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuBackup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuExport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuChangeLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.dataMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // notLoggedInPanel
            // 
            resources.ApplyResources(this.notLoggedInPanel, "notLoggedInPanel");
            this.notLoggedInPanel.BackColor = System.Drawing.SystemColors.Control;
            this.notLoggedInPanel.Name = "notLoggedInPanel";
            this.notLoggedInPanel.LoginButtonClick += new System.EventHandler(this.notLoggedInPanel_LoginButtonClick);
            // 
            // objs
            // 
            resources.ApplyResources(this.objs, "objs");
            this.objs.Columns.AddRange(new cz.ralnoria.telvator.utils.gui.InfoTableColumn[] {
            this.idApp,
            this.access,
            this.p11label,
            this.sizeOfData});
            this.objs.CopyWholeRow = true;
            this.objs.CtxMenu = this.dataMenu;
            this.objs.Name = "objs";
            this.objs.SelectionChanged += new System.EventHandler(this.objs_SelectionChanged);
            this.objs.ItemDeleteCommand += new cz.ralnoria.telvator.utils.gui.ItemDeleteCommandEventHandler(this.objs_ItemDeleteCommand);
            // 
            // idApp
            // 
            this.idApp.AutoResizeStyle = cz.ralnoria.telvator.utils.gui.InfoTableColumnAutoResizeStyle.HeaderOrContent;
            resources.ApplyResources(this.idApp, "idApp");
            // 
            // access
            // 
            this.access.AutoResizeStyle = cz.ralnoria.telvator.utils.gui.InfoTableColumnAutoResizeStyle.HeaderOrContent;
            resources.ApplyResources(this.access, "access");
            // 
            // p11label
            // 
            this.p11label.AutoResizeStyle = cz.ralnoria.telvator.utils.gui.InfoTableColumnAutoResizeStyle.HeaderOrContent;
            resources.ApplyResources(this.p11label, "p11label");
            // 
            // sizeOfData
            // 
            this.sizeOfData.AutoResizeStyle = cz.ralnoria.telvator.utils.gui.InfoTableColumnAutoResizeStyle.HeaderOrContent;
            resources.ApplyResources(this.sizeOfData, "sizeOfData");
            // 
            // dataMenu
            // 
            this.dataMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuBackup,
            this.menuExport,
            this.menuDelete,
            this.menuChangeLabel});
            this.dataMenu.Name = "dataMenu";
            resources.ApplyResources(this.dataMenu, "dataMenu");
            // 
            // menuBackup
            // 
            this.menuBackup.Name = "menuBackup";
            resources.ApplyResources(this.menuBackup, "menuBackup");
            this.menuBackup.Click += new System.EventHandler(this.backupToolStripMenuItem_Click);
            // 
            // menuExport
            // 
            this.menuExport.Name = "menuExport";
            resources.ApplyResources(this.menuExport, "menuExport");
            this.menuExport.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.Name = "menuDelete";
            resources.ApplyResources(this.menuDelete, "menuDelete");
            this.menuDelete.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // menuChangeLabel
            // 
            this.menuChangeLabel.Name = "menuChangeLabel";
            resources.ApplyResources(this.menuChangeLabel, "menuChangeLabel");
            this.menuChangeLabel.Click += new System.EventHandler(this.changeLabelToolStripMenuItem_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DataObjectsView
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.notLoggedInPanel);
            this.Controls.Add(this.objs);
            this.Name = "DataObjectsView";
            resources.ApplyResources(this, "$this");
            this.dataMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
