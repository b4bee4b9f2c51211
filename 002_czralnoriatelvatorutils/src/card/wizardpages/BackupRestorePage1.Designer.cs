namespace cz.ralnoria.telvator.utils.card.wizardpages
{
    partial class BackupRestorePage1
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestorePage1));
            this.txtPath = new cz.ralnoria.telvator.utils.gui.OpenFileTextBox();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // wizardBanner1
            // 
            this.wizardBanner1.AccessibleDescription = null;
            this.wizardBanner1.AccessibleName = null;
            resources.ApplyResources(this.wizardBanner1, "wizardBanner1");
            this.wizardBanner1.BackgroundImage = null;
            this.wizardBanner1.Font = null;
            this.wizardBanner1.image = null;
            // 
            // txtPath
            // 
            this.txtPath.AccessibleDescription = null;
            this.txtPath.AccessibleName = null;
            resources.ApplyResources(this.txtPath, "txtPath");
            this.txtPath.BackgroundImage = null;
            this.txtPath.FileOperation = "Open";
            this.txtPath.Font = null;
            this.txtPath.Name = "txtPath";
            this.txtPath.TextChanged += new System.EventHandler(this.txtPath_TextChanged);
            // 
            // txtPass
            // 
            this.txtPass.AccessibleDescription = null;
            this.txtPass.AccessibleName = null;
            resources.ApplyResources(this.txtPass, "txtPass");
            this.txtPass.BackgroundImage = null;
            this.txtPass.Font = null;
            this.txtPass.Name = "txtPass";
            this.txtPass.TextChanged += new System.EventHandler(this.txtPass_TextChanged);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // BackupRestorePage1
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.txtPath);
            this.Font = null;
            this.Name = "BackupRestorePage1";
            this.wizardNext += new cz.ralnoria.telvator.utils.gui.WizardPageEventHandler(this.BackupRestorePage1_wizardNext);
            this.wizardFinish += new System.ComponentModel.CancelEventHandler(this.BackupRestorePage1_wizardFinish);
            this.setActive += new System.ComponentModel.CancelEventHandler(this.BackupRestorePage1_setActive);
            this.Controls.SetChildIndex(this.txtPath, 0);
            this.Controls.SetChildIndex(this.txtPass, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.wizardBanner1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private gui.OpenFileTextBox txtPath;
        private System.Windows.Forms.TextBox txtPass;
        private System.Windows.Forms.Label label2;
    }
}
