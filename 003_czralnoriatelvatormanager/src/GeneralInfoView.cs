/*
 * Shows the general properties of a card read from a reader in a two-column name/value table under
 * a bold title. A dark red error line appears only when reading the card raised an exception.
 * ShowInfo rebuilds the title, table and error line from the info passed in, so each call replaces
 * what an earlier card left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.pkcs11.okpkcs11;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager
{
    /// <summary>
    /// General page of a reader with a card: the card's general info, and the read error of a card
    /// that could not be read in full.
    /// </summary>
    public class GeneralInfoView : InfoView
    {
        private Label label1;
        private Label lblError;
        private InfoTable props;
        private InfoTableColumn colName;
        private InfoTableColumn colValue;

        public GeneralInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title is the token model, or the reader name when the token gave none.
        /// </summary>
        public void ShowInfo(CardInfo info)
        {
            // The cast stores null for an info that is not a CardInfoFull. The rest of the method
            // reads the parameter, so the page still fills.
            this.info = info as CardInfoFull;
            CardGeneralInfo gi = info.GeneralInfo;

            // For example, an empty Name with a slot named "Reader 1" gives the title "Reader 1".
            // An empty Name and no slot give an empty title.
            label1.Text = !string.IsNullOrEmpty(gi.Name) ? gi.Name : (info.slot != null ? info.slot.Name : "");
            // Clearing first keeps rows of a previously shown card from staying in the table.
            props.Items.Clear();
            props.AddPropAlways(Resources.giViewLabel, gi.Label);
            props.AddPropAlways(Resources.giViewSerial, gi.Serial);
            props.AddPropAlways(Resources.giViewATR, gi.ATR);
            props.AddPropAlways(Resources.giViewCardId, gi.CardId);
            props.AddPropAlways(Resources.giViewAppVer, gi.AppVersion);
            props.AddPropAlways(Resources.giViewIssuer, gi.Issuer);
            props.AddPropAlways(Resources.giViewHolder, gi.Holder);
            // Only a null CSP or KSP is shown as not installed; an empty string is shown as it is.
            props.AddPropAlways(Resources.giViewCsp, gi.Csp ?? Resources.strNotInstalled);
            props.AddPropAlways(Resources.giViewKsp, gi.Ksp ?? Resources.strNotInstalled);
            // Sizing runs after all rows are added, so the name column fits its longest text.
            props.AutoSizeColumns();

            // The error line is hidden, not emptied, when there is no error. Its text is built
            // only when it becomes visible.
            lblError.Visible = info.ErrorWhenReadingCard != null;
            if (lblError.Visible)
            {
                lblError.Text = GetErrorText(info.ErrorWhenReadingCard);
            }
        }

        /// <summary>
        /// An unrecognised card is one whose applet version is missing or not 3.x (CardInfo.ReadCard).
        /// </summary>
        private static string GetErrorText(Exception e)
        {
            // Each check returns its own message. Any exception that matches neither check falls
            // through to the generic connect-failure text followed by its message.
            if (e is OKPkcs11CardNotFormatted)
            {
                return Resources.msgCardNotFormatted;
            }
            Pkcs11Exception pe = e as Pkcs11Exception;
            if (pe != null && pe.ErrorCode == Pkcs11Exception.TOKEN_NOT_RECOGNIZED)
            {
                return Resources.msgCardNotRecognized;
            }
            return Resources.msgConnectFailedWithErr + " " + e.Message;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.lblError = new Label();
            this.props = new InfoTable();
            this.colName = new InfoTableColumn(Resources.propName);
            this.colValue = new InfoTableColumn(Resources.propValue);
            this.SuspendLayout();
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.label1.Height = 30;
            this.label1.Name = "label1";
            this.lblError.Dock = DockStyle.Top;
            this.lblError.ForeColor = Color.DarkRed;
            this.lblError.Height = 40;
            this.lblError.Name = "lblError";
            this.lblError.Visible = false;
            this.colName.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AllTextVisible;
            this.colValue.AutoResizeStyle = InfoTableColumnAutoResizeStyle.Weighted;
            this.props.Columns.AddRange(new InfoTableColumn[] { this.colName, this.colValue });
            this.props.CopyWholeRow = true;
            this.props.Dock = DockStyle.Fill;
            this.props.Name = "props";
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.props);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.label1);
            this.Name = "GeneralInfoView";
            this.ResumeLayout(false);
        }
    }
}
