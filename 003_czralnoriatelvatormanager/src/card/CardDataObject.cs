/*
 * Wraps one PKCS#11 data object from a card and offers the UI actions read, export to file,
 * encrypted backup, delete and relabel. Card access runs through CardOperationDlg.StartAndCheck,
 * which gets a private procedure and a state object and returns whether the operation succeeded.
 * Info is taken from Obj.Info when the object is built and afterwards changed only here, by a
 * successful relabel. Delete and relabel first call LoginIfNeeded and stop if it fails.
 */
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.utils.card;
using System;
using System.IO;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.manager.dialogs;
using DataObject = cz.ralnoria.telvator.pkcs11.DataObject;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardDataObject : CardP11Object
    {
        public DataObject Obj;
        public DataObjectBasicInfo Info;

        public CardDataObject(CardInfoFull card, DataObject Obj)
            : base(card)
        {
            this.Obj = Obj;
            this.Info = Obj.Info;
        }

        /// <summary>
        /// A mutable holder, so that ReadDataProc, which only receives an object, can hand back the
        /// bytes it read.
        /// </summary>
        private class DOValue
        {
            internal byte[] data;
        }

        private void ReadDataProc(object o)
        {
            DOValue v = (DOValue)o;
            v.data = Obj.Content;
        }

        public byte[] ReadData(CardManagerPanel managerPanel)
        {
            DOValue v = new DOValue();
            v.data = null;
            // Null means the operation failed or was cancelled; v.data is then left at null.
            if (CardOperationDlg.StartAndCheck(managerPanel, Resources.processReadingDO, new CardOperationProc(ReadDataProc), v))
            {
                return v.data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Static, so one dialog is shared by all data objects and keeps its settings, such as the
        /// last file name, between exports.
        /// </summary>
        private static SaveFileDialog saveDoDialog;

        private SaveFileDialog GetSaveDODialog()
        {
            if (saveDoDialog == null)
            {
                saveDoDialog = new SaveFileDialog();
                saveDoDialog.DefaultExt = "do";
                saveDoDialog.Filter = Resources.fileFilterDO;
            }
            return saveDoDialog;
        }

        public void ExportData(CardManagerPanel managerPanel)
        {
            SaveFileDialog sfd = GetSaveDODialog();
            
            // The file is chosen before the card is read, so cancelling does not touch the card.
            if (sfd.ShowDialog(managerPanel) != DialogResult.OK)
            {
                return;
            }

            byte[] data = ReadData(managerPanel);
            if (data == null)
            {
                return;
            }

            try
            {
                // File.Create overwrites an existing file at the chosen path.
                using(FileStream fs = File.Create(sfd.FileName)) {
                    fs.Write(data, 0, data.Length);
                }
                MessageBox.Show(managerPanel, Resources.msgDOExported,
                    Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                Program.ShowError(managerPanel, e.Message);
            }
        }

        public void BackupData(CardManagerPanel managerPanel)
        {
            utils.card.DataBackupDlg dlg = new utils.card.DataBackupDlg();
            if (dlg.ShowDialog(managerPanel) != DialogResult.OK)
            {
                return;
            }

            CardDataObjectEncryptor enc = new CardDataObjectEncryptor();
            // ReadData has already shown the error when it gives null.
            enc.Contents = ReadData(managerPanel);
            if (enc.Contents == null)
            {
                return;
            }
            enc.AppId = Info.AppId;
            // A missing label is stored as an empty string.
            enc.Label = Info.Label ?? "";
            // The encryptor takes the opposite of the private flag.
            enc.IsPublic = !Info.IsPrivate;
            enc.MaxSize = Info.ReservedSize;
            try
            {
                enc.CreateBackupFile(dlg.txtPath.Text, dlg.txtPass.Text);
                MessageBox.Show(managerPanel, Resources.msgDOBackedUp,
                    Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                Program.ShowError(managerPanel, e.Message);
            }
        }

        private void DeleteProc(object o)
        {
            // The handle is read before Delete so the card's list can still drop the entry by that
            // handle afterwards.
            ulong hnd = Obj.Handle;
            Obj.Delete();
            this.card.RemoveData(hnd);
            this.card.UpdateMemoryInfoOnlyData();
        }

        public void Delete(CardManagerPanel managerPanel)
        {
            if (MessageBox.Show(managerPanel, Resources.msgDeleteDataQuestion, Program.AppName,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }

            // The result is not checked; the page is reselected either way so that it shows the
            // card's current state.
            CardOperationDlg.StartAndCheck(managerPanel, Resources.processDeletingDO, new CardOperationProc(DeleteProc), null);
            managerPanel.ReselectCurrentPage();
        }

        private void ChangeLabelProc(object o)
        {
            // A state that is not a string sets the label to null.
            Obj.Label = o as string;
        }

        public void ChangeLabel(CardManagerPanel managerPanel)
        {
            ChangeLabelDlg dlg = new ChangeLabelDlg();
            dlg.Label = Info.Label;
            if (dlg.ShowDialog(managerPanel) != DialogResult.OK)
            {
                return;
            }
            // An unchanged label skips both the login and the card operation.
            if (dlg.Label == Info.Label)
            {
                return;
            }

            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }
            if (CardOperationDlg.StartAndCheck(managerPanel, Resources.processChangeLabel, ChangeLabelProc, dlg.Label))
            {
                // The local copy of the label changes only when the card operation succeeded.
                Info.Label = dlg.Label;
            }
            managerPanel.ReselectCurrentPage();
        }
    }
}
