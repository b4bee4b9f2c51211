using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.card {
    /// <summary>
    /// Asks for the PIN of the card in a reader.
    /// </summary>
    public class LoginDlg : Form {
        private string labelFormat;

        public LoginDlg() {
            InitializeComponent();
            labelFormat = lblPIN.Text;
            ReaderName = "";
        }

        /// <summary>
        /// Reader (slot) name shown in the prompt.
        /// </summary>
        public string ReaderName {
            set { lblPIN.Text = string.Format(labelFormat, value); }
        }

        public string PIN {
            get { return txtPIN.Text; }
        }

        private Label lblPIN;
        private TextBox txtPIN;
        private Button bOK;
        private Button bCancel;

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginDlg));
            this.lblPIN = new Label();
            this.txtPIN = new TextBox();
            this.bOK = new Button();
            this.bCancel = new Button();
            this.SuspendLayout();
            this.lblPIN.Location = new Point(12, 12);
            this.lblPIN.Size = new Size(296, 32);
            this.lblPIN.Name = "lblPIN";
            resources.ApplyResources(this.lblPIN, "lblPIN");
            this.txtPIN.Location = new Point(12, 48);
            this.txtPIN.Size = new Size(296, 20);
            this.txtPIN.PasswordChar = '●';
            this.txtPIN.Name = "txtPIN";
            this.bOK.Location = new Point(152, 80);
            this.bOK.Size = new Size(75, 23);
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Name = "bOK";
            resources.ApplyResources(this.bOK, "bOK");
            this.bCancel.Location = new Point(233, 80);
            this.bCancel.Size = new Size(75, 23);
            this.bCancel.DialogResult = DialogResult.Cancel;
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Name = "bCancel";
            resources.ApplyResources(this.bCancel, "bCancel");
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new Size(320, 115);
            this.Controls.Add(this.lblPIN);
            this.Controls.Add(this.txtPIN);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "LoginDlg";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
