/*
 * Shows PIN and PUK data side by side in a three-column table: row names, PIN values and PUK
 * values. CanShowAnythingFor lets the caller decide whether to offer the page. ShowInfo clears and
 * refills the table on each call. Row names come partly from the shared resources and partly from
 * the page's own resource manager, created in InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager
{
    /// <summary>
    /// PIN and PUK page: lengths, whether each was changed and the tries left, side by side.
    /// </summary>
    public class PinPukView : InfoView
    {
        /// <summary>
        /// This is kept as a field because ShowInfo reads row names from it long after
        /// construction.
        /// </summary>
        private ComponentResourceManager resources;
        private Label label1;
        private InfoTable table;
        private InfoTableColumn colName;
        private InfoTableColumn colPin;
        private InfoTableColumn colPuk;

        public PinPukView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only cards whose slot reports PIN/PUK info (see CardInfoFull.PinPukInfo) have this page.
        /// </summary>
        public static bool CanShowAnythingFor(CardInfoFull info)
        {
            return info.PinPukInfo.HasValue;
        }

        private string YesNo(bool val)
        {
            return val ? Resources.Yes : Resources.No;
        }

        public void ShowInfo(CardInfoFull info)
        {
            this.info = info;
            // The table is cleared before the HasValue check, so a card without PIN/PUK info shows
            // an empty table rather than the previous card's rows.
            table.Items.Clear();
            PINPUKInfo? pp = info.PinPukInfo;
            if (!pp.HasValue)
            {
                return;
            }
            CardAuthInfo pin = pp.Value.Pin;
            CardAuthInfo puk = pp.Value.Puk;
            // Each row passes the PIN value and then the PUK value, in the same order as the
            // colPin and colPuk columns.
            table.AddPropAlways(Resources.pinPukLen, pin.Real.ToString(), puk.Real.ToString());
            table.AddPropAlways(resources.GetString("rowMin"), pin.Min.ToString(), puk.Min.ToString());
            table.AddPropAlways(resources.GetString("rowMax"), pin.Max.ToString(), puk.Max.ToString());
            table.AddPropAlways(resources.GetString("rowChanged"), YesNo(pin.Changed), YesNo(puk.Changed));
            table.AddPropAlways(resources.GetString("rowTries"), pin.TriesRemaining.ToString(), puk.TriesRemaining.ToString());
            table.AutoSizeColumns();
        }

        private void InitializeComponent()
        {
            this.resources = new ComponentResourceManager(typeof(PinPukView));
            this.label1 = new Label();
            this.table = new InfoTable();
            this.colName = new InfoTableColumn(Resources.propName);
            this.colPin = new InfoTableColumn();
            this.colPuk = new InfoTableColumn();
            this.SuspendLayout();
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.label1.Height = 30;
            this.label1.Name = "label1";
            this.label1.Text = Resources.menuRdrPinPuk;
            resources.ApplyResources(this.colPin, "colPin");
            resources.ApplyResources(this.colPuk, "colPuk");
            this.colName.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AllTextVisible;
            this.colPin.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.colPuk.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.table.Columns.AddRange(new InfoTableColumn[] { this.colName, this.colPin, this.colPuk });
            this.table.CopyWholeRow = true;
            this.table.Dock = DockStyle.Fill;
            this.table.Name = "table";
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.table);
            this.Controls.Add(this.label1);
            this.Name = "PinPukView";
            this.ResumeLayout(false);
        }
    }
}
