/*
 * Shows a certificate's subject read-only next to an editable friendly name. On OK it passes the
 * certificate, the CSP info and the typed name to the registration object. The caller sets
 * Certificate, CertificateRegistration and CspInfo before OK is pressed. The Certificate setter
 * also fills both text boxes.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Registers a card certificate, linked to its key on the card, in the user's certificate
	/// store under a friendly name. OK is returned only when the registration succeeded. Only
	/// offered where a registration exists (Windows).
	/// </summary>
	public class CertRegDlg : Form
	{
		private X509Certificate2 certificate;

		public X509Certificate2 Certificate
		{
			set
			{
				// The field keeps the certificate for bOK_Click. The next line reads
				// value.Subject, so a null value throws here.
				certificate = value;
				txtSubject.Text = value.Subject;
				txtFriendlyName.Text = value.FriendlyName;
			}
		}

		public ICertificateRegistration CertificateRegistration;

		public CertificateCspInfo CspInfo;

		public CertRegDlg()
		{
			InitializeComponent();
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			try
			{
				// An empty friendly name keeps the one the store already has.
				CertificateRegistration.Register(certificate, CspInfo, txtFriendlyName.Text);
				// This is set only after Register returns. If Register throws, the message is
				// shown and the dialog stays open.
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				Program.ShowError(this, ex.Message);
			}
		}

		private System.Windows.Forms.Label lblSubject;
		private TextBox txtSubject;
		private System.Windows.Forms.Label lblFriendlyName;
		private TextBox txtFriendlyName;
		private Button bOK;
		private Button bCancel;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblSubject = new System.Windows.Forms.Label();
			this.txtSubject = new TextBox();
			this.lblFriendlyName = new System.Windows.Forms.Label();
			this.txtFriendlyName = new TextBox();
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lblSubject
			// 
			this.lblSubject.AutoSize = true;
			this.lblSubject.Location = new Point(12, 15);
			this.lblSubject.Name = "lblSubject";
			this.lblSubject.Text = "Certificate:";
			// 
			// txtSubject
			// 
			this.txtSubject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtSubject.Location = new Point(100, 12);
			this.txtSubject.Name = "txtSubject";
			this.txtSubject.ReadOnly = true;
			this.txtSubject.Size = new Size(300, 20);
			this.txtSubject.TabStop = false;
			// 
			// lblFriendlyName
			// 
			this.lblFriendlyName.AutoSize = true;
			this.lblFriendlyName.Location = new Point(12, 48);
			this.lblFriendlyName.Name = "lblFriendlyName";
			this.lblFriendlyName.Text = "Friendly name:";
			// 
			// txtFriendlyName
			// 
			this.txtFriendlyName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtFriendlyName.Location = new Point(100, 45);
			this.txtFriendlyName.Name = "txtFriendlyName";
			this.txtFriendlyName.Size = new Size(300, 20);
			this.txtFriendlyName.TabIndex = 0;
			// 
			// CertRegDlg
			// 
			this.bOK.Click += new EventHandler(this.bOK_Click);
			this.Controls.Add(this.lblSubject);
			this.Controls.Add(this.txtSubject);
			this.Controls.Add(this.lblFriendlyName);
			this.Controls.Add(this.txtFriendlyName);
			DialogLayout.Finish(this, "Register certificate", new Size(412, 117), this.bOK, this.bCancel);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
