/*
 * Checks whether the decrypted data held by the owning dialog fits into the card's free memory,
 * and hands the reserved size back to that dialog when the wizard finishes. On activation the page
 * casts its wizard to BackupRestoreDlg and keeps it in a field. It then passes the data length and
 * the matching free space to DataObjFileSize.Init, or -1 when no memory info exists.
 * DataObjFileSize stores the result as MinSize and a too-large flag. ReadValidSize in the finish
 * handler therefore relies on Init having run during setActive.
 */
using System.ComponentModel;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.card.wizardpages
{
    public class BackupRestorePage2 : WizardPageWithBanner
    {
        public BackupRestorePage2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set in the setActive handler and read by the finish handler, so finishing assumes the
        /// page was activated first.
        /// </summary>
        private BackupRestoreDlg dlg;

        private void BackupRestorePage2_setActive(object sender, CancelEventArgs e)
        {
            this.setWizardButtons(WizardButtons.Back | WizardButtons.Finish);
            dlg = (BackupRestoreDlg)getWizard();
            
            int dataSize = dlg.DecryptedData.Contents.Length;
            if (dlg.MemoryInfo != null)
            {
                // IsPublic decides which pool the data must fit into: public data is checked
                // against free public memory, anything else against free private memory.
                long freeSpace = dlg.DecryptedData.IsPublic ? dlg.MemoryInfo.FreePublicMemory : dlg.MemoryInfo.FreePrivateMemory;
                if (!dataObjFileSize.Init(dataSize, (int)freeSpace))
                {
                    // Too-large data disables the dialog's continuation button, and the error
                    // message shows both free-memory figures rather than only the one that was
                    // checked.
                    dlg.setContinuationButtonEnabled(false);
                    DataObjFileSize.ShowFileTooLargeError(this, dlg.MemoryInfo.FreePublicMemory, dlg.MemoryInfo.FreePrivateMemory, dataSize);
                }
            }
            else
            {
                // Passing -1 makes Init hide the size display and accept the data without any
                // limit.
                dataObjFileSize.Init(dataSize, -1);
            }
            // SetSize skips the update when the size lies outside the bar's current range.
            dataObjFileSize.SetSize(dataSize);
        }



        private void BackupRestorePage2_wizardFinish(object sender, CancelEventArgs e)
        {
            int reservedSize;
            // This fails only when Init flagged the data as too large, and setting Cancel then
            // stops the wizard from finishing.
            if (dataObjFileSize.ReadValidSize(out reservedSize))
            {
                dlg.ReservedSize = reservedSize;
            }
            else e.Cancel = true;

        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// Required designer variable.
        private System.ComponentModel.IContainer components;
        private DataObjFileSize dataObjFileSize;

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestorePage2));
            this.dataObjFileSize = new DataObjFileSize();
            this.SuspendLayout();
            // 
            // wizardBanner1
            // 
            resources.ApplyResources(this.wizardBanner1, "wizardBanner1");
            // 
            // dataObjFileSize
            // 
            resources.ApplyResources(this.dataObjFileSize, "dataObjFileSize");
            this.dataObjFileSize.Name = "dataObjFileSize";
            // 
            // BackupRestorePage2
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dataObjFileSize);
            this.Name = "BackupRestorePage2";
            this.wizardFinish += new System.ComponentModel.CancelEventHandler(this.BackupRestorePage2_wizardFinish);
            this.setActive += new System.ComponentModel.CancelEventHandler(this.BackupRestorePage2_setActive);
            this.Controls.SetChildIndex(this.dataObjFileSize, 0);
            this.Controls.SetChildIndex(this.wizardBanner1, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }

    

    public class DataObjFileSize : UserControl
    {
        /// <summary>
        /// Init sets both values: MaxSize is the free space (-1 when unknown) and MinSize is the
        /// data size.
        /// </summary>
        public int MaxSize;
        public int MinSize;
        /// <summary>
        /// True only after Init has found the free space smaller than the data; ReadValidSize
        /// refuses to return a size while it is set.
        /// </summary>
        bool DataTooLarge;


        public DataObjFileSize()
        {
            InitializeComponent();
        }

        public static void ShowFileTooLargeError(IWin32Window owner, long freePublic, long freePrivate, long fileSize)
        {
            // The resource message is formatted with free public memory, free private memory and
            // the file size, in that order.
            TelvaTorApplication.ShowError(owner, string.Format(Resources.exDataFileTooLarge, freePublic, freePrivate, fileSize));
        }

        /// <summary>
        /// Returns false only when the free space is known and smaller than the data. For example,
        /// dataSize 5000 with freeSpace 4000 sets DataTooLarge and hides the bar. With freeSpace
        /// 8000 the bar instead runs from 0 to 8000, is filled to 5000, and the labels read 5000
        /// and 8000 followed by the bytes suffix.
        /// </summary>
        public bool Init(int dataSize, int freeSpace)
        {
            MaxSize = freeSpace;
            MinSize = dataSize;
            DataTooLarge = false;
            if (freeSpace == -1)
            {
                // unformatted card
                lblMinSize.Visible = lblMaxSize.Visible = reservedSizeBar.Visible = false;
                return true;
            }

            if (MaxSize < MinSize)
            {
                DataTooLarge = true;
                lblMinSize.Visible = lblMaxSize.Visible = reservedSizeBar.Visible = false;
                return false;
            }
            else
            {
                // MinSize is at most MaxSize in this branch, so the Value assigned below stays
                // inside the bar's range.
                lblMinSize.Visible = lblMaxSize.Visible = reservedSizeBar.Visible = true;
                reservedSizeBar.Maximum = MaxSize;
                reservedSizeBar.Minimum = 0;
                reservedSizeBar.Value = MinSize;
                lblMaxSize.Text = MaxSize.ToString() + Resources.strBytes;
                lblMinSize.Text = MinSize.ToString() + Resources.strBytes;
                return true;
            }
        }

        public bool ReadValidSize(out int size)
        {
            // Ignore entered size, just use the data size
            if (!DataTooLarge) { size = MinSize; return true; }
            // -1 together with false signals that no valid reservation exists.
            size = -1;
            return false;
        }

        public void SetSize(int size)
        {
            if (size < reservedSizeBar.Minimum || size > reservedSizeBar.Maximum) return;
            reservedSizeBar.Value = size;
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// Required designer variable.
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblMinSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblMaxSize;
        private System.Windows.Forms.ProgressBar reservedSizeBar;
        private System.Windows.Forms.Label label2;

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataObjFileSize));
            this.lblMinSize = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblMaxSize = new System.Windows.Forms.Label();
            this.reservedSizeBar = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblMinSize
            // 
            resources.ApplyResources(this.lblMinSize, "lblMinSize");
            this.lblMinSize.Name = "lblMinSize";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblMaxSize
            // 
            resources.ApplyResources(this.lblMaxSize, "lblMaxSize");
            this.lblMaxSize.Name = "lblMaxSize";
            // 
            // reservedSizeBar
            // 
            resources.ApplyResources(this.reservedSizeBar, "reservedSizeBar");
            this.reservedSizeBar.Name = "reservedSizeBar";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // DataObjFileSize
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblMinSize);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblMaxSize);
            this.Controls.Add(this.reservedSizeBar);
            this.Name = "DataObjFileSize";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }

}
