/*
 * Collects a backup file path and its password as the first page of a restore wizard, and enables
 * the continuation button only while both are filled in. On Next or Finish it decrypts the file
 * with CardDataObjectEncryptor and stores the result in the hosting BackupRestoreDlg's
 * DecryptedData. If decryption fails, the error is shown and the wizard stays on this page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.card.wizardpages
{
    public partial class BackupRestorePage1 : WizardPageWithBanner
    {
        public BackupRestorePage1()
        {
            InitializeComponent();
            txtPass.PasswordChar = '●';
            txtPath.DefaultExt = "dao";
            txtPath.Filter = Resources.fileFilterDAO;
        }
        
        public string FilePath
        {
            get { return txtPath.Text; }
            set { txtPath.Text = value; }
        }

        private void EnableDisableNext()
        {
            WizardDialog wd = getWizard();
            if (wd != null)
            {
                // The path is trimmed, so a whitespace-only path does not count, but the password
                // is not, so a single space does.
                if (txtPath.Text.Trim().Length > 0 && (txtPass.Text.Length > 0))
                {
                    wd.setContinuationButtonEnabled(true);
                }
                else
                    wd.setContinuationButtonEnabled(false);
            }
        }

        private void txtPath_TextChanged(object sender, EventArgs e)
        {
            EnableDisableNext();
        }

        private void txtPass_TextChanged(object sender, EventArgs e)
        {
            EnableDisableNext();
        }


        private bool TryToProceed()
        {
            try
            {
                // Any exception here, including a failed cast or a wrong password, is caught below
                // and shown, and false is returned.
                BackupRestoreDlg dlg = (BackupRestoreDlg)getWizard();
                dlg.DecryptedData = CardDataObjectEncryptor.DecryptBackupFile(txtPath.Text, txtPass.Text);
                return true;
            }
            catch (Exception ex)
            {
                TelvaTorApplication.ShowError(this, ex.Message);
                return false;
            }
        }
        
        private void BackupRestorePage1_wizardNext(object sender, WizardPageEventArgs e)
        {
            if (TryToProceed())
            {
                e.newPage = "BackupRestorePage2";
                e.Cancel = false;
            }
            else // stay on current page
                e.Cancel = true;
        }

        private void BackupRestorePage1_wizardFinish(object sender, CancelEventArgs e)
        {
            if (TryToProceed())
                e.Cancel = false;
            else
                e.Cancel = true;
        }

        private void BackupRestorePage1_setActive(object sender, CancelEventArgs e)
        {
            // When AskForFileSize is true, a second page follows, so Next is offered; otherwise
            // this page ends the wizard with Finish.
            if (((BackupRestoreDlg)getWizard()).AskForFileSize)
            {
                setWizardButtons(WizardButtons.Next);
            }
            else
            {
                setWizardButtons(WizardButtons.Finish);
            }
            // Re-checks the fields so that re-entering the page with prefilled text sets the
            // button state correctly.
            EnableDisableNext();
            // A path already set through FilePath moves focus straight to the password.
            if (txtPath.Text != "")
                txtPass.Focus();
        }

    }
}
