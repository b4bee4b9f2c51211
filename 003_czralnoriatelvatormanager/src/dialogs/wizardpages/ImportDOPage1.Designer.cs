namespace cz.ralnoria.telvator.manager.dialogs.wizardpages
{
    partial class ImportDOPage1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportDOPage1));
            this.txtPath = new cz.ralnoria.telvator.utils.gui.OpenFileTextBox();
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
            // ImportDOPage1
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.txtPath);
            this.Font = null;
            this.Name = "ImportDOPage1";
            this.wizardNext += new cz.ralnoria.telvator.utils.gui.WizardPageEventHandler(this.ImportDOPage1_wizardNext);
            this.setActive += new System.ComponentModel.CancelEventHandler(this.ImportDOPage1_setActive);
            this.Controls.SetChildIndex(this.wizardBanner1, 0);
            this.Controls.SetChildIndex(this.txtPath, 0);
            this.ResumeLayout(false);
        }

        private cz.ralnoria.telvator.utils.gui.OpenFileTextBox txtPath;
    }
}
