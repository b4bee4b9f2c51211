/*
 * Lets the user pick a file path and writes BinaryData to it byte for byte when OK is pressed. The
 * caller sets BinaryData before showing the dialog. OK stays disabled until the path holds
 * non-blank text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Asks for the target file and writes the certificate to it. OK is returned only when the
	/// file was written.
	/// </summary>
	public class CertExportDialog : Form
	{
		/// <summary>
		/// The certificate, DER encoded; it is written to the file as it is.
		/// </summary>
		public byte[] BinaryData;

		public CertExportDialog()
		{
			InitializeComponent();
			txtPath.Filter = Resources.fileFilterCer;
			txtPath.DefaultExt = "cer";
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			try
			{
				// WriteAllBytes overwrites an existing file. If it throws, the error is shown and
				// DialogResult stays unset, so the dialog stays open for another path.
				File.WriteAllBytes(txtPath.Text, BinaryData);
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				Program.ShowError(this, ex.Message);
			}
		}

		private void txtPath_TextChanged(object sender, EventArgs e)
		{
			// A path of only spaces, such as "   ", keeps OK disabled. The untrimmed text is the
			// path that gets written.
			bOK.Enabled = txtPath.Text.Trim().Length > 0;
		}

		private System.Windows.Forms.Label lblFile;
		private SaveFileTextBox txtPath;
		private Button bOK;
		private Button bCancel;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.txtPath = new SaveFileTextBox();
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lblFile
			// 
			this.lblFile.AutoSize = true;
			this.lblFile.Location = new Point(12, 15);
			this.lblFile.Name = "lblFile";
			this.lblFile.Text = "Save to file:";
			// 
			// txtPath
			// 
			this.txtPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtPath.FileOperation = "Save";
			this.txtPath.Location = new Point(100, 12);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new Size(300, 23);
			this.txtPath.TabIndex = 0;
			this.txtPath.TextChanged += new EventHandler(this.txtPath_TextChanged);
			// 
			// CertExportDialog
			// 
			this.bOK.Enabled = false;
			this.bOK.Click += new EventHandler(this.bOK_Click);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.txtPath);
			DialogLayout.Finish(this, "Export certificate", new Size(412, 85), this.bOK, this.bCancel);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
