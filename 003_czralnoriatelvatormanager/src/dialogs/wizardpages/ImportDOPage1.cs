using cz.ralnoria.telvator.utils.gui;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager.dialogs.wizardpages
{
    /// <summary>
    /// Prvni stranka pruvodce pro importovani digitalniho obalu z XML
    /// </summary>
    public partial class ImportDOPage1 : WizardPageWithBanner
    {
        /// <summary>
        /// Konstruktor, do ktereho se
        /// 1) inicializuji prvky pouzite v GUI
        /// 2) nastavi se filtr pro vyber souboru
        /// </summary>
        public ImportDOPage1()
        {
            InitializeComponent();
            txtPath.Filter = Properties.Resources.fileFilterDO;
            txtPath.FilterIndex = 2;
        }

        /// <summary>
        /// Cesta k XML souboru obsahujici digitalni obal
        /// </summary>
        public string FilePath
        {
            get
            {
                return txtPath.Text;
            }
            set
            {
                txtPath.Text = value;
            }
        }

        /// <summary>
        /// Pokusi se otevrit XML soubor obsahujici digitalni obal
        /// a ulozit jeho velikost v <code>ImportDODlg</code>.
        /// </summary>
        /// <returns> true pokud se otevreni povedlo, jinak false </returns>
        private bool TryToProceed()
        {
            try
            {
                ImportDODlg dlg = (ImportDODlg)getWizard();
                // The file is opened only to read its length and is closed right after; a missing
                // file or denied access throws here.
                using (FileStream f = File.OpenRead(txtPath.Text))
                {
                    // The cast to int truncates files larger than int.MaxValue bytes; a length of
                    // 2147483648 would wrap to a negative size.
                    dlg.OriginalFileSize = (int)f.Length;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a wizard that is not an ImportDODlg, is reported to the
                // user and keeps the wizard on this page.
                Program.ShowError(this, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Povoli/zakaze tlacitko pokracovani podle neprazdnosti textoveho pole
        /// s cestou k XML souboru.
        /// </summary>
        private void txtPath_TextChanged(object sender, EventArgs e)
        {
            WizardDialog dlg = getWizard();
            // TextChanged can fire during InitializeComponent, before the page is attached to a
            // wizard, so getWizard() may return null.
            if (dlg != null)
            {
                dlg.setContinuationButtonEnabled(txtPath.Text.Trim().Length > 0);
            }
        }

        private void ImportDOPage1_setActive(object sender, CancelEventArgs e)
        {
            setWizardButtons(cz.ralnoria.telvator.utils.gui.WizardButtons.Next);
            // This repeats the TextChanged check because a path set while the page was inactive
            // never reached the button.
            getWizard().setContinuationButtonEnabled(txtPath.Text.Trim().Length > 0);
        }

        private void ImportDOPage1_wizardNext(object sender, WizardPageEventArgs e)
        {
            if (TryToProceed())
            {
          e.newPage = "ImportDOPage2";
          e.Cancel = false;
          return;
            }
            // Cancelling keeps the user on this page so the path can be corrected.
            e.Cancel = true;
        }

    }
}
