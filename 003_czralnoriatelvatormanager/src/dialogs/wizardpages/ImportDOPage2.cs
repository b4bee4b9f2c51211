/*
 * Collects the application ID, an optional label and private or public access for a data object
 * import, checks the chosen file's size against the card's free memory of that kind, and on Finish
 * reads the file and hands all values to the owning ImportDODlg. The page gets that dialog only
 * when it becomes active, so the change handlers do nothing before then. The access buttons and
 * the ID box recompute whether Finish is enabled from the last size result and the trimmed ID.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.utils.card.wizardpages;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager.dialogs.wizardpages
{
	/// <summary>
	/// Second page of the data object import: application id (required), label (empty means
	/// none) and private or public access. The file must fit into the free memory of the chosen
	/// kind, as for a restored backup.
	/// </summary>
	public class ImportDOPage2 : WizardPageWithBanner
	{
		/// <summary>
		/// The owning wizard, set on each activation and null until the page is first shown.
		/// </summary>
		private ImportDODlg dlg;
		/// <summary>
		/// Result of the last size check; Finish also needs a non-blank ID.
		/// </summary>
		private bool sizeFits;

		public ImportDOPage2()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the file size against the free memory of the chosen kind; a file that does not fit
		/// is reported and Finish stays disabled.
		/// </summary>
		private void CheckSize()
		{
			int dataSize = dlg.OriginalFileSize;
			if (dlg.MemoryInfo != null)
			{
				// Public free memory when rbPublic is checked, otherwise private, so switching
				// access can change whether the same file fits.
				long freeSpace = rbPublic.Checked ? dlg.MemoryInfo.FreePublicMemory : dlg.MemoryInfo.FreePrivateMemory;
				sizeFits = dataObjFileSize.Init(dataSize, (int)freeSpace);
				if (!sizeFits)
					DataObjFileSize.ShowFileTooLargeError(this, dlg.MemoryInfo.FreePublicMemory, dlg.MemoryInfo.FreePrivateMemory, dataSize);
			}
			else
				sizeFits = dataObjFileSize.Init(dataSize, -1);
			dataObjFileSize.SetSize(dataSize);
			EnableFinish();
		}

		private void EnableFinish()
		{
			// Example: the size fits but the ID is three spaces, which trims to empty, so Finish
			// stays disabled; the label may stay empty.
			dlg.setContinuationButtonEnabled(sizeFits && txtAppId.Text.Trim().Length > 0);
		}

		private void ImportDOPage2_setActive(object sender, CancelEventArgs e)
		{
			// Back and Finish only, as this is the last page.
			setWizardButtons(WizardButtons.Back | WizardButtons.Finish);
			dlg = (ImportDODlg)getWizard();
			// The reserved size is shown only where the card keeps one.
			dataObjFileSize.Visible = dlg.CanSetFileSize;
			// The size is checked on every activation, so a file chosen again on an earlier page
			// is checked anew.
			CheckSize();
		}

		private void rbAccess_CheckedChanged(object sender, EventArgs e)
		{
			// Both buttons fire; only the one that became checked checks the size again.
			if (dlg != null && ((RadioButton)sender).Checked)
				CheckSize();
		}

		private void txtAppId_TextChanged(object sender, EventArgs e)
		{
			if (dlg != null)
				EnableFinish();
		}

		private void ImportDOPage2_wizardFinish(object sender, CancelEventArgs e)
		{
			int reservedSize;
			// An invalid reserved size cancels Finish and keeps the wizard open.
			if (!dataObjFileSize.ReadValidSize(out reservedSize))
			{
				e.Cancel = true;
				return;
			}
			try
			{
				// The file is read only at Finish; a read error shows its message, keeps the
				// wizard open and leaves the dialog's other values unset.
				dlg.Contents = File.ReadAllBytes(dlg.FilePath);
			}
			catch (Exception ex)
			{
				Program.ShowError(this, ex.Message);
				e.Cancel = true;
				return;
			}
			// Stored as typed, while enabling Finish looked at the trimmed text.
			dlg.AppId = txtAppId.Text;
			dlg.Label = txtLabel.Text;
			dlg.IsPrivate = rbPrivate.Checked;
			// -1 when the card keeps no reserved size, so the control's value is then ignored.
			dlg.ReservedSize = dlg.CanSetFileSize ? reservedSize : -1;
		}

		#region Component Designer generated code

		private System.Windows.Forms.Label lblAppId;
		private TextBox txtAppId;
		private System.Windows.Forms.Label lblLabel;
		private TextBox txtLabel;
		private RadioButton rbPrivate;
		private RadioButton rbPublic;
		private DataObjFileSize dataObjFileSize;

		private void InitializeComponent()
		{
			this.lblAppId = new System.Windows.Forms.Label();
			this.txtAppId = new TextBox();
			this.lblLabel = new System.Windows.Forms.Label();
			this.txtLabel = new TextBox();
			this.rbPrivate = new RadioButton();
			this.rbPublic = new RadioButton();
			this.dataObjFileSize = new DataObjFileSize();
			this.SuspendLayout();
			// 
			// wizardBanner1
			// 
			this.wizardBanner1.Title = "Data object";
			this.wizardBanner1.Subtitle = "Enter the application ID and the label of the data object, and choose who may read it.";
			// 
			// lblAppId
			// 
			this.lblAppId.AutoSize = true;
			this.lblAppId.Location = new Point(20, 113);
			this.lblAppId.Name = "lblAppId";
			this.lblAppId.Text = "Application ID:";
			// 
			// txtAppId
			// 
			this.txtAppId.Location = new Point(140, 110);
			this.txtAppId.Name = "txtAppId";
			this.txtAppId.Size = new Size(330, 20);
			this.txtAppId.TabIndex = 0;
			this.txtAppId.TextChanged += new EventHandler(this.txtAppId_TextChanged);
			// 
			// lblLabel
			// 
			this.lblLabel.AutoSize = true;
			this.lblLabel.Location = new Point(20, 145);
			this.lblLabel.Name = "lblLabel";
			this.lblLabel.Text = "Label:";
			// 
			// txtLabel
			// 
			this.txtLabel.Location = new Point(140, 142);
			this.txtLabel.Name = "txtLabel";
			this.txtLabel.Size = new Size(330, 20);
			this.txtLabel.TabIndex = 1;
			// 
			// rbPrivate
			// 
			this.rbPrivate.AutoSize = true;
			this.rbPrivate.Checked = true;
			this.rbPrivate.Location = new Point(140, 175);
			this.rbPrivate.Name = "rbPrivate";
			this.rbPrivate.TabIndex = 2;
			this.rbPrivate.Text = Resources.doPrivate;
			this.rbPrivate.CheckedChanged += new EventHandler(this.rbAccess_CheckedChanged);
			// 
			// rbPublic
			// 
			this.rbPublic.AutoSize = true;
			this.rbPublic.Location = new Point(140, 200);
			this.rbPublic.Name = "rbPublic";
			this.rbPublic.TabIndex = 3;
			this.rbPublic.Text = Resources.doPublic;
			this.rbPublic.CheckedChanged += new EventHandler(this.rbAccess_CheckedChanged);
			// 
			// dataObjFileSize
			// 
			this.dataObjFileSize.Location = new Point(20, 240);
			this.dataObjFileSize.Name = "dataObjFileSize";
			this.dataObjFileSize.TabIndex = 4;
			// 
			// ImportDOPage2
			// 
			this.Controls.Add(this.lblAppId);
			this.Controls.Add(this.txtAppId);
			this.Controls.Add(this.lblLabel);
			this.Controls.Add(this.txtLabel);
			this.Controls.Add(this.rbPrivate);
			this.Controls.Add(this.rbPublic);
			this.Controls.Add(this.dataObjFileSize);
			this.Name = "ImportDOPage2";
			this.wizardFinish += new CancelEventHandler(this.ImportDOPage2_wizardFinish);
			this.setActive += new CancelEventHandler(this.ImportDOPage2_setActive);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
