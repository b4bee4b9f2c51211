using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager
{
    /// <summary>
    /// Memory page: token memory, data object memory and key slots, each only where the card
    /// reports it.
    /// </summary>
    public class FreeSpaceView : InfoView
    {
        private Label label1;
        private InfoTable props;
        private InfoTableColumn colName;
        private InfoTableColumn colValue;
        private Label lblKeys;
        private InfoTable keys;
        private InfoTableColumn colKeySize;
        private InfoTableColumn colKeyTotal;
        private InfoTableColumn colKeyUsed;
        private InfoTableColumn colKeyFree;

        public FreeSpaceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CardInfoFull clears DataObjects on every memory refresh, so it is read again here from
        /// the slot; a failed read leaves it null.
        /// </summary>
        private static void FillDataObjectMemory(CardInfoFull info)
        {
            if (info.Memory.DataObjects == null && info.slot is ISlotGetDataObjectInfo)
            {
                try
                {
                    info.Memory.DataObjects = ((ISlotGetDataObjectInfo)info.slot).DataObjectMemory;
                }
                catch
                {
                }
            }
        }

        private static bool HasKeySlots(CardMemoryInfo m)
        {
            return m.KeySlots.HasValue && m.KeySlots.Value.DifferentSizes != null && m.KeySlots.Value.DifferentSizes.Count > 0;
        }

        /// <summary>
        /// True when the card reports at least one memory figure (-1 means not reported), key
        /// slots or data object memory.
        /// </summary>
        public static bool CanShowAnythingFor(CardInfoFull info)
        {
            CardMemoryInfo m = info.Memory;
            if (m == null)
            {
                return false;
            }
            FillDataObjectMemory(info);
            return m.TotalPublicMemory >= 0 || m.FreePublicMemory >= 0 || m.TotalPrivateMemory >= 0 || m.FreePrivateMemory >= 0
                || m.DataObjects.HasValue || HasKeySlots(m);
        }

        private static string Bytes(long val)
        {
            return val < 0 ? null : val + Resources.strBytes;
        }

        public void ShowInfo(CardInfoFull info)
        {
            this.info = info;
            props.Items.Clear();
            keys.Items.Clear();
            CardMemoryInfo m = info.Memory;
            if (m == null)
            {
                return;
            }
            FillDataObjectMemory(info);

            // AddProp skips the rows whose value is not reported.
            props.AddProp(Resources.memSpaceTotalPub, Bytes(m.TotalPublicMemory));
            props.AddProp(Resources.memSpaceFreePub, Bytes(m.FreePublicMemory));
            props.AddProp(Resources.memSpaceTotalPriv, Bytes(m.TotalPrivateMemory));
            props.AddProp(Resources.memSpaceFreePriv, Bytes(m.FreePrivateMemory));
            if (m.DataObjects.HasValue)
            {
                DataObjectMemoryInfo d = m.DataObjects.Value;
                props.AddProp(Resources.memSpaceTotal, Bytes(d.Total));
                props.AddProp(Resources.memSpaceUsed, Bytes(d.Used));
                props.AddProp(Resources.memSpaceFree, Bytes(d.Free));
                props.AddProp(Resources.memSpaceHeader, Bytes(d.Header));
            }
            props.AutoSizeColumns();

            if (HasKeySlots(m))
            {
                foreach (KeyValuePair<uint, KeySizeStat> p in m.KeySlots.Value.DifferentSizes.OrderBy(p => p.Key))
                {
                    InfoTableItem item = new InfoTableItem(p.Key + Resources.memStrBits);
                    item.AddSubItem(p.Value.Total.ToString());
                    item.AddSubItem(p.Value.Used.ToString());
                    item.AddSubItem(p.Value.Free.ToString());
                    keys.Items.Add(item);
                }
            }
            lblKeys.Visible = keys.Visible = keys.Items.Count > 0;
            keys.AutoSizeColumns();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FreeSpaceView));
            this.label1 = new Label();
            this.props = new InfoTable();
            this.colName = new InfoTableColumn(Resources.propName);
            this.colValue = new InfoTableColumn(Resources.propValue);
            this.lblKeys = new Label();
            this.keys = new InfoTable();
            this.colKeySize = new InfoTableColumn();
            this.colKeyTotal = new InfoTableColumn();
            this.colKeyUsed = new InfoTableColumn();
            this.colKeyFree = new InfoTableColumn();
            this.SuspendLayout();
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.label1.Height = 30;
            this.label1.Name = "label1";
            this.label1.Text = Resources.menuRdrMemory;
            this.colName.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AllTextVisible;
            this.colValue.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.props.Columns.AddRange(new InfoTableColumn[] { this.colName, this.colValue });
            this.props.CopyWholeRow = true;
            this.props.Dock = DockStyle.Top;
            this.props.Height = 200;
            this.props.Name = "props";
            this.lblKeys.Dock = DockStyle.Top;
            this.lblKeys.Height = 30;
            this.lblKeys.Name = "lblKeys";
            this.lblKeys.TextAlign = ContentAlignment.BottomLeft;
            resources.ApplyResources(this.lblKeys, "lblKeys");
            resources.ApplyResources(this.colKeySize, "colKeySize");
            resources.ApplyResources(this.colKeyTotal, "colKeyTotal");
            resources.ApplyResources(this.colKeyUsed, "colKeyUsed");
            resources.ApplyResources(this.colKeyFree, "colKeyFree");
            this.colKeySize.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AllTextVisible;
            this.colKeyTotal.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.colKeyUsed.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.colKeyFree.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.keys.Columns.AddRange(new InfoTableColumn[] { this.colKeySize, this.colKeyTotal, this.colKeyUsed, this.colKeyFree });
            this.keys.CopyWholeRow = true;
            this.keys.Dock = DockStyle.Fill;
            this.keys.Name = "keys";
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.keys);
            this.Controls.Add(this.lblKeys);
            this.Controls.Add(this.props);
            this.Controls.Add(this.label1);
            this.Name = "FreeSpaceView";
            this.ResumeLayout(false);
        }
    }
}
