/*
 * Drives a two-page backup/restore wizard built on WizardDialog. The first page is kept in a field
 * so that FilePath reads and writes straight through to it. Public fields carry the decrypted card
 * object, reserved size, file-size option and free-memory data between the caller and the pages.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.card {
    public class BackupRestoreDlg : WizardDialog {

        //datovy objekt po desifraci slouzi pro pristup, jako import dat na kartu
        public CardDataObjectEncryptor DecryptedData;
        public int ReservedSize = -1;
        //voleni velikosti zabezpeceneho souboru
        public bool AskForFileSize;
        //data o volne pameti na karte
        public CardFreeMemory MemoryInfo;

        private IContainer components = null;

        protected  cz.ralnoria.telvator.utils.card.wizardpages.BackupRestorePage1 page1 =
            new cz.ralnoria.telvator.utils.card.wizardpages.BackupRestorePage1();

        /// <summary>
        /// InitializeComponent applies the form resources first, then the pages are added in wizard
        /// order: the stored first page, then a new second page.
        /// </summary>
        public BackupRestoreDlg() {
            InitializeComponent();
            pages.Add(page1);
            pages.Add(new wizardpages.BackupRestorePage2());
        }

        /// <summary>
        /// Forwards to page1, so any value set before showing the dialog appears on the first page.
        /// </summary>
        public string FilePath {
            get {
                return page1.FilePath;
            }
            set {
                page1.FilePath = value;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupRestoreDlg));
            this.SuspendLayout();
            // 
            // form
            //
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Font = null;
            this.Icon = null;
            this.Name = "BackupRestoreDlg";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
