/*
 * Gathers a card's certificate, public key and private key that share one CKA_ID into one object,
 * caches their attributes for display, and runs user actions on them. Each constructor sets only
 * the part that was found; the other parts start null until assigned, and LoadInfo copies whatever
 * parts exist into the cached fields. Public actions confirm with the user or ask for input, call
 * LoginIfNeeded, and run a private Proc callback through CardOperationDlg.StartAndCheck. They then
 * call ReselectCurrentPage to redraw. Most Proc callbacks change card objects and then ask the
 * card to refresh its default-certificate and memory info.
 */
using System;
using cz.ralnoria.telvator.pkcs11;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;
using cz.ralnoria.telvator.utils.card;
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardPkiObject : CardP11Object
    {
        /// <summary>
        /// Identifier shared by the matching objects; it is taken from whichever object built this
        /// instance and reused by RemovePki and CertificateObject.Create.
        /// </summary>
        public CKA_ID Id;
        public PrivateKeyObject PrKey;
        public PublicKeyObject PubKey;
        public CertificateObject Cert;
        public X509Certificate2 X509Cert;
        public string CertLabel;
        public string PrLabel;
        public string PubLabel;
        /// <summary>
        /// Cached answers from the session's default-certificate checks, set in UpdateCertInfo;
        /// they are false when the session lacks ISessionSupportsDefaultCertificate or parsing
        /// failed.
        /// </summary>
        public Boolean CertCanBeSetDefault;
        public Boolean CertCanLoginOS;

        /// <summary>
        /// True only when the certificate parsed into X509Cert and the card certificate supplied
        /// CSP info; RegisterCertificate returns early otherwise.
        /// </summary>
        public bool CertCanBeRegistered
        {
            get
            {
                return (X509Cert != null) && (CertCspInfo != null);
            }
        }

        /// <summary>
        /// Size of public key, if the public key is loaded.
        /// 0 if no public key is loaded.
        /// </summary>
        public Int32 PubSize;

        /// <summary>
        /// Size of key in loaded X.509 certificate.
        /// 0 if X.509 object is not loaded.
        /// </summary>
        public Int32 X509KeySize;

        /// <summary>
        /// Modulus of public key, if the public key is loaded, otherwise null.
        /// </summary>
        public byte[] PubModulus;

        /// <summary>
        /// Exponent of public key, if the public key is loaded, otherwise null.
        /// </summary>
        public byte[] PubExponent;

        /// <summary>
        /// Taken from Cert when it implements ICertificateWithCspInfo; null for other certificates
        /// and after DeleteCertInfo.
        /// </summary>
        public CertificateCspInfo CertCspInfo;

        /// <summary>
        /// Constructor for private key based object.
        /// </summary>
        /// <param name="card">Card.</param>
        /// <param name="PrKey">Private key.</param>
        public CardPkiObject(CardInfoFull card, PrivateKeyObject PrKey)
            : base(card)
        {
            // Only the private key is known here, so LoadInfo will skip the null certificate and
            // public key.
            this.Id = PrKey.Id;
            this.PrKey = PrKey;
            this.PubKey = null;
            this.Cert = null;
        }

        /// <summary>
        /// Constructor for public key based object.
        /// </summary>
        /// <param name="card">Card.</param>
        /// <param name="PubKey">Public key.</param>
        public CardPkiObject(CardInfoFull card, PublicKeyObject PubKey)
            : base(card)
        {
            this.Id = PubKey.Id;
            this.PubKey = PubKey;
            this.PrKey = null;
            this.Cert = null;
        }

        /// <summary>
        /// Constructor for certificate based object.
        /// </summary>
        /// <param name="card">Card.</param>
        /// <param name="Cert">Certificate.</param>
        public CardPkiObject(CardInfoFull card, CertificateObject Cert)
            : base(card)
        {
            this.Id = Cert.Id;
            this.Cert = Cert;
            this.PubKey = null;
            this.PrKey = null;
        }


        /// <summary>
        /// Returns false without asking the card when the session lacks
        /// ISessionSupportsDefaultCertificate; otherwise the session judges the raw certificate
        /// bytes.
        /// </summary>
        private bool CanBeDefault(byte[] x509)
        {
            if (!(card.session is ISessionSupportsDefaultCertificate))
                return false;
            return ((ISessionSupportsDefaultCertificate)card.session).CanSetX509AsDefaultCertificate(x509);
        }

        private bool CanLoginOS(byte[] x509)
        {
            if (!(card.session is ISessionSupportsDefaultCertificate))
                return false;
            return ((ISessionSupportsDefaultCertificate)card.session).CanLoginOSX509(x509);
        }

        /// <summary>
        /// CSP info comes from the Cert object rather than from data, so it follows Cert even when
        /// data is null. Null data clears the parsed certificate, its key size and both flags. If
        /// X509Certificate2 cannot parse the bytes, or reading the key throws, the catch drops
        /// X509Cert and both flags.
        /// </summary>
        public void UpdateCertInfo(byte[] data, string label)
        {
            CertLabel = label;

            if (Cert is ICertificateWithCspInfo)
            {
                CertCspInfo = ((ICertificateWithCspInfo) Cert).CspInfo;
            }
            else
            {
                CertCspInfo = null;
            }

            try
            {
                if (data != null)
                {
                    this.X509Cert = new X509Certificate2(data);
                    // The key size is read before the capability checks, so if it fails the catch
                    // clears both flags and they are never queried.
                    X509KeySize = X509Cert.PublicKey.Key.KeySize;
                    CertCanBeSetDefault = CanBeDefault(data);
                    CertCanLoginOS = CanLoginOS(data);
                }
                else
                {
                    this.X509Cert = null;
                    this.X509KeySize = 0;
                    CertCanBeSetDefault = false;
                    CertCanLoginOS = false;
                }
            }
            catch
            {
                this.X509Cert = null;
                CertCanBeSetDefault = false;
                CertCanLoginOS = false;
            }
        }

        /// <summary>
        /// Clears only certificate state after the card certificate is deleted; key fields stay, so
        /// the remaining pair can still be shown.
        /// </summary>
        public void DeleteCertInfo()
        {
            Cert = null;
            X509Cert = null;
            CertLabel = null;
            CertCanBeSetDefault = false;
            CertCspInfo = null;
        }


        public void LoadPrKeyInfo()
        {
            PrLabel = PrKey.Label;
        }

        /// <summary>
        /// Fills the cache for each part present and skips absent parts, leaving their defaults;
        /// with no public key, for example, PubSize stays 0 and PubModulus stays null.
        /// </summary>
        public void LoadInfo()
        {
            if (Cert != null)
            {
                UpdateCertInfo(Cert.Value, Cert.Label);
            }

            if (PubKey != null)
            {
                PubLabel = PubKey.Label;
                PubSize = PubKey.ModulusBits;
                PubModulus = PubKey.Modulus;
                PubExponent = PubKey.PublicExponent;
            }

            if (PrKey != null)
            {
                LoadPrKeyInfo();
            }
        }

        /// <summary>
        /// Compare modulus of public key from this PKI object with modulus
        /// of certificate.
        /// </summary>
        /// <param name="Certificate">Certificate.</param>
        /// <param name="sayTrueIfNotRSA">Result to return if the certificate key is not RSA.</param>
        /// <returns>If the moduli are the same.</returns>
        public bool CompareModulus(X509Certificate2 Certificate, bool sayTrueIfNotRSA)
        {
            // Only RSACryptoServiceProvider keys are compared; a key of any other class returns
            // the caller's sayTrueIfNotRSA unchanged.
            RSACryptoServiceProvider pubKey = Certificate.PublicKey.Key as RSACryptoServiceProvider;
            if (pubKey == null)
            {
                return sayTrueIfNotRSA;
            }
            // Passing false exports only the public parameters, which is all the modulus
            // comparison needs.
            RSAParameters pubKeyParams = pubKey.ExportParameters(false);
            // Lengths must match exactly, so a modulus carrying one extra leading zero byte counts
            // as different.
            if ((pubKeyParams.Modulus == null) ||
                (pubKeyParams.Modulus.Length != PubModulus.Length))
            {
                return false;
            }

            // Byte-by-byte comparison: two 256-byte moduli of 2048-bit keys that differ only in
            // the last byte fail at i = 255.
            for (int i = 0; i < PubModulus.Length; i++)
            {
                if (pubKeyParams.Modulus[i] != PubModulus[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fallback viewer used when the platform certificate UI throws NotImplementedException;
        /// any error raised here is swallowed.
        /// </summary>
        private void ViewCertificateMono(CardManagerPanel managerPanel)
        {
            try
            {
                ViewCertificateOKSCrypt.DisplayCertificate(X509Cert, managerPanel);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing when no certificate parsed. Only NotImplementedException switches to the
        /// fallback; other exceptions reach the caller.
        /// </summary>
        public void ViewCertificate(CardManagerPanel managerPanel)
        {
            try
            {
                if (X509Cert != null)
                {
                    X509Certificate2UI.DisplayCertificate(X509Cert, managerPanel.Handle);
                }
            }
            catch (NotImplementedException)
            {
                ViewCertificateMono(managerPanel);
            }
        }

        /// <summary>
        /// Hands the raw certificate bytes to the export dialog and shows the success message only
        /// when the dialog returns OK.
        /// </summary>
        public void ExportCertificate(CardManagerPanel managerPanel)
        {
            if (X509Cert == null)
                return;
            var dlg = new dialogs.CertExportDialog();
            dlg.BinaryData = X509Cert.RawData;
            if (dlg.ShowDialog(managerPanel) == DialogResult.OK)
            {
                MessageBox.Show(managerPanel, Properties.Resources.msgCerSaveOk, Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Sends the certificate, the registration helper and the CSP info to the registration
        /// dialog; it returns silently when CertCanBeRegistered is false.
        /// </summary>
        public void RegisterCertificate(CardManagerPanel managerPanel, ICertificateRegistration certReg)
        {
            if (!CertCanBeRegistered)
            {
                return;
            }

            var dlg = new dialogs.CertRegDlg();
            dlg.Certificate = X509Cert;
            dlg.CertificateRegistration = certReg;
            dlg.CspInfo = CertCspInfo;

            if (dlg.ShowDialog(managerPanel) == DialogResult.OK)
            {
                MessageBox.Show(managerPanel, Properties.Resources.msgCertRegistered, Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Static and created on first use, so one dialog object serves imports for every instance.
        /// </summary>
        private static OpenFileDialog openCertDialog = null;

        private OpenFileDialog GetOpenCertDialog()
        {
            if (openCertDialog == null)
            {
                openCertDialog = new OpenFileDialog();
                openCertDialog.DefaultExt = "cer";
                openCertDialog.Filter = Properties.Resources.fileFilterCer;
            }

            return openCertDialog;
        }

        /// <summary>
        /// Runs inside CardOperationDlg with the X509Certificate2 as its argument. The new card
        /// certificate reuses this object's Id so it pairs with the existing keys, and it takes the
        /// public key label, which is null when no public key was loaded. The cached certificate
        /// fields, the default-certificate info and the data memory info are then refreshed.
        /// </summary>
        private void ImportCertProc(object o)
        {
            Cert = CertificateObject.Create(card.session, Id, ((X509Certificate2)o).RawData, PubLabel);
            UpdateCertInfo(((X509Certificate2)o).RawData, PubLabel);
            this.card.UpdateDefaultCertificateInfo();
            this.card.UpdateMemoryInfoOnlyData();
        }

        /// <summary>
        /// Shows the exception message and returns null when the file cannot be read or parsed, so
        /// callers must check for null.
        /// </summary>
        public static X509Certificate2 LoadX509FromFile(IWin32Window guiOwner,
                                                        string fileName)
        {
            try
            {
                return new X509Certificate2(fileName);
            }
            catch (Exception e)
            {
                Program.ShowError(guiOwner, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Stops before any card access when LoginIfNeeded returns false. The page is reselected
        /// whether or not the operation succeeded, so the view shows what the card now holds.
        /// </summary>
        public void ImportCertificate(CardManagerPanel managerPanel, X509Certificate2 cert)
        {
            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }

            CardOperationDlg.StartAndCheck(managerPanel, Properties.Resources.processImportCert, ImportCertProc, cert);
            managerPanel.ReselectCurrentPage();
        }

        /// <summary>
        /// Lets the user pick a file, loads it, checks the key match and then imports the
        /// certificate.
        /// </summary>
        public void ImportCertificate(CardManagerPanel managerPanel)
        {
            var dlg = GetOpenCertDialog();
            if (dlg.ShowDialog(managerPanel) != DialogResult.OK)
            {
                return;
            }

            X509Certificate2 cert = LoadX509FromFile(managerPanel, dlg.FileName);
            if (cert == null)
            {
                return;
            }

            // The modulus check runs only when a public key was loaded. Without PubModulus any
            // certificate is accepted, and non-RSA certificates pass because sayTrueIfNotRSA is
            // true.
            if ((PubModulus != null) && (!CompareModulus(cert, true)))
            {
                Program.ShowError(managerPanel, Properties.Resources.exCertModulusDiffer);
                return;
            }

            ImportCertificate(managerPanel, cert);
        }

        /// <summary>
        /// Removes only the certificate; both keys stay on the card and in this object.
        /// </summary>
        private void DeleteCertProc(object o)
        {
            Cert.Delete();
            DeleteCertInfo();
            this.card.UpdateDefaultCertificateInfo();
            this.card.UpdateMemoryInfoIncludingKeys();
        }

        /// <summary>
        /// Confirmation comes before LoginIfNeeded, so declining skips the login step entirely.
        /// </summary>
        public void DeleteCertOnly(CardManagerPanel managerPanel)
        {
            if (MessageBox.Show(managerPanel, Properties.Resources.msgDeleteCertQuestion, Program.AppName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }

            CardOperationDlg.StartAndCheck(managerPanel, Properties.Resources.processDeletingCert, DeleteCertProc, null);
            managerPanel.ReselectCurrentPage();
        }

        /// <summary>
        /// Deletes the certificate, then the public key, then the private key, each only if
        /// present, and then drops the Id from the card's list. An exception from one Delete stops
        /// the later steps.
        /// </summary>
        private void DeletePkiProc(object o)
        {
            if (Cert != null)
            {
                Cert.Delete();
            }

            if (PubKey != null)
            {
                PubKey.Delete();
            }

            if (PrKey != null)
            {
                PrKey.Delete();
            }

            this.card.RemovePki(Id);
            this.card.UpdateDefaultCertificateInfo();
            this.card.UpdateMemoryInfoIncludingKeys();
        }

        /// <summary>
        /// Asks the user to confirm, then logs in and removes the certificate and both keys in one
        /// card operation.
        /// </summary>
        public void DeletePki(CardManagerPanel managerPanel)
        {
            if (MessageBox.Show(managerPanel, Properties.Resources.msgDeletePkiQuestion, Program.AppName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }

            CardOperationDlg.StartAndCheck(managerPanel, Properties.Resources.processDeletingPki, DeletePkiProc, null);
            managerPanel.ReselectCurrentPage();
        }

        /// <summary>
        /// Throws InvalidOperationException when a certificate is still attached, so a pair with a
        /// certificate has to go through DeletePki or DeleteCertOnly first. Default-certificate
        /// info is not refreshed here because no certificate is touched.
        /// </summary>
        private void DeleteKeyPairProc(object o)
        {
            if (Cert != null)
            {
                throw new InvalidOperationException();
            }

            if (PubKey != null)
            {
                PubKey.Delete();
            }

            if (PrKey != null)
            {
                PrKey.Delete();
            }

            this.card.RemovePki(Id);
            this.card.UpdateMemoryInfoIncludingKeys();
        }

        /// <summary>
        /// The same confirm, login and run sequence as DeletePki, but it fails inside the operation
        /// when a certificate is present.
        /// </summary>
        public void DeleteKeyPair(CardManagerPanel managerPanel)
        {
            if (MessageBox.Show(managerPanel, Properties.Resources.msgDeleteKeyPairQuestion, Program.AppName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }

            CardOperationDlg.StartAndCheck(managerPanel, Properties.Resources.processDeletingKeyPair, DeleteKeyPairProc, null);
            managerPanel.ReselectCurrentPage();
        }

        /// <summary>
        /// Carries the target object and the new label through the single object argument that
        /// CardOperationDlg passes to ChangeLabelProc.
        /// </summary>
        private class ChangeLabelParam
        {
            internal Pkcs11StorageObject ObjToChange;
            internal string NewLabel;
        }

        private void ChangeLabelProc(object o)
        {
            ChangeLabelParam param = (ChangeLabelParam)o;
            param.ObjToChange.Label = param.NewLabel;
        }

        /// <summary>
        /// Returns true only when the user entered a different label and the card operation
        /// succeeded, and only then is the cached field passed by ref updated. Cancelling, or
        /// keeping the same label (for example, "A" left as "A"), returns false before any login or
        /// card access.
        /// </summary>
        private bool ChangeLabel(CardManagerPanel managerPanel, Pkcs11StorageObject ObjToChange, ref string LabelToSet)
        {
            var dlg = new dialogs.ChangeLabelDlg();
            dlg.Label = LabelToSet;

            if (dlg.ShowDialog(managerPanel) != DialogResult.OK)
            {
                return false;
            }

            if (dlg.Label == LabelToSet)
            {
                return false;
            }

            ChangeLabelParam param = new ChangeLabelParam();
            param.NewLabel = dlg.Label;
            param.ObjToChange = ObjToChange;

            if (!LoginIfNeeded(managerPanel))
            {
                return false;
            }

            // Both branches reselect the page so the view matches the card after either outcome;
            // LabelToSet keeps its old value on failure.
            if (CardOperationDlg.StartAndCheck(managerPanel, Properties.Resources.processChangeLabel, ChangeLabelProc, param))
            {
                LabelToSet = dlg.Label;
                managerPanel.ReselectCurrentPage();
                return true;
            }
            else
            {
                managerPanel.ReselectCurrentPage();
                return false;
            }
        }

        /// <summary>
        /// The certificate object and its cached label are passed together, so a successful rename
        /// updates CertLabel in place.
        /// </summary>
        public void ChangeCertLabel(CardManagerPanel managerPanel)
        {
            ChangeLabel(managerPanel, this.Cert, ref CertLabel);
        }

        public void ChangePubLabel(CardManagerPanel managerPanel)
        {
            ChangeLabel(managerPanel, this.PubKey, ref PubLabel);
        }

        public void ChangePrivLabel(CardManagerPanel managerPanel)
        {
            ChangeLabel(managerPanel, this.PrKey, ref PrLabel);
        }

        /// <summary>
        /// Asks the card to make this object's certificate the default; it runs inside
        /// CardOperationDlg after login.
        /// </summary>
        private void SetAsDefaultCertificateProc(object o)
        {
            this.card.SetDefaultCert(Cert);
        }

        /// <summary>
        /// Unlike the delete actions, this one asks for no confirmation before logging in.
        /// </summary>
        public void SetAsDefaultCertificate(CardManagerPanel managerPanel)
        {
            if (!LoginIfNeeded(managerPanel))
            {
                return;
            }
            CardOperationDlg.StartAndCheck(managerPanel, Properties.Resources.processSetDefaultCert, SetAsDefaultCertificateProc, null);
            managerPanel.ReselectCurrentPage();
        }

        private enum WhichObject
        {
            CERT,
            PUBK,
            PRIVK
        }
    }
}
