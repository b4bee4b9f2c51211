using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.card {
    /// <summary>
    /// Asks for the file and the password of a data object backup; the counterpart of
    /// BackupRestorePage1.
    /// </summary>
    public class DataBackupDlg : Form {
        public DataBackupDlg() {
            InitializeComponent();
            txtPass.PasswordChar = '●';
            txtPath.DefaultExt = "dao";
            txtPath.Filter = Resources.fileFilterDAO;
            EnableOK(this, EventArgs.Empty);
        }

        private void EnableOK(object sender, EventArgs e) {
            bOK.Enabled = txtPath.Text.Trim().Length > 0 && txtPass.Text.Length > 0;
        }

        public SaveFileTextBox txtPath;
        public TextBox txtPass;
        private Label lblPath;
        private Label lblPass;
        private Button bOK;
        private Button bCancel;

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DataBackupDlg));
            this.lblPath = new Label();
            this.txtPath = new SaveFileTextBox();
            this.lblPass = new Label();
            this.txtPass = new TextBox();
            this.bOK = new Button();
            this.bCancel = new Button();
            this.SuspendLayout();
            this.lblPath.AutoSize = true;
            this.lblPath.Location = new Point(12, 12);
            this.lblPath.Name = "lblPath";
            resources.ApplyResources(this.lblPath, "lblPath");
            this.txtPath.Location = new Point(12, 30);
            this.txtPath.Size = new Size(396, 23);
            this.txtPath.FileOperation = "Save";
            this.txtPath.Name = "txtPath";
            this.txtPath.TextChanged += new EventHandler(this.EnableOK);
            this.lblPass.AutoSize = true;
            this.lblPass.Location = new Point(12, 64);
            this.lblPass.Name = "lblPass";
            resources.ApplyResources(this.lblPass, "lblPass");
            this.txtPass.Location = new Point(12, 82);
            this.txtPass.Size = new Size(200, 20);
            this.txtPass.Name = "txtPass";
            this.txtPass.TextChanged += new EventHandler(this.EnableOK);
            this.bOK.Location = new Point(252, 116);
            this.bOK.Size = new Size(75, 23);
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Name = "bOK";
            resources.ApplyResources(this.bOK, "bOK");
            this.bCancel.Location = new Point(333, 116);
            this.bCancel.Size = new Size(75, 23);
            this.bCancel.DialogResult = DialogResult.Cancel;
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Name = "bCancel";
            resources.ApplyResources(this.bCancel, "bCancel");
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new Size(420, 151);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.lblPass);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "DataBackupDlg";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
