/*
 * Keeps a live view of one card reached through an open PKCS#11 session: key pairs and
 * certificates grouped by CKA_ID, data objects keyed by handle, memory figures, the default
 * certificate and PIN/PUK state. The constructor fills the memory figures and Load fills the
 * object caches; Login and Logout refresh them because what the token exposes changes with login
 * state. Most public UI operations show a dialog, log in when needed, pack their input into a
 * small parameter object and hand a matching Proc method to CardOperationDlg.StartAndCheck, then
 * call ReselectCurrentPage on the panel. The Proc methods change the card and update the caches in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.manager.dialogs;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.utils.card;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardInfoFull : CardInfo
    {
        /// <summary>
        /// Session that every card operation here goes through; it is also tested for optional
        /// capability interfaces such as ISessionSupportsDefaultCertificate.
        /// </summary>
        public readonly Session session;
        /// <summary>
        /// Set only after LoginUser returns without error and cleared by Logout; LoginIfNeeded also
        /// stores the panel's login result here.
        /// </summary>
        public bool IsLoggedIn;

        /// <summary>
        /// One entry per CKA_ID, so a public key, private key and certificate sharing an ID form a
        /// single CardPkiObject.
        /// </summary>
        private Dictionary<CKA_ID, CardPkiObject> pkiObjects = new Dictionary<CKA_ID, CardPkiObject>();
        public Dictionary<CKA_ID, CardPkiObject> PkiObjects { get { return pkiObjects; } }
        /// <summary>
        /// Keyed by object handle and rebuilt from the card by LoadData.
        /// </summary>
        private Dictionary<ulong, CardDataObject> dataObjects = new Dictionary<ulong, CardDataObject>();
        public Dictionary<ulong, CardDataObject> DataObjects { get { return dataObjects; } }
        /// <summary>
        /// Null when the session can't report a default certificate or the card has none.
        /// </summary>
        private CKA_ID defaultCertificate;
        public CKA_ID DefaultCertificate { get { return defaultCertificate; } }
        private bool supportsSetDefaultCertificate;
        public bool SupportsSetDefaultCertificate { get { return supportsSetDefaultCertificate; } }
        private CardMemoryInfo memory;
        public CardMemoryInfo Memory { get { return memory; } }
        private PINPUKInfo? pinPukInfo;
        /// <summary>
        /// Read from the slot when not cached (UpdatePinPuk drops the cache); null when the slot
        /// cannot report it or the read fails.
        /// </summary>
        public PINPUKInfo? PinPukInfo
        {
            get
            {
                // The cache stays null when the read throws, so the next access tries the slot
                // again.
                if (pinPukInfo == null && slot is ISlotGetPINPUKInfo)
                {
                    try
                    {
                        pinPukInfo = ((ISlotGetPINPUKInfo)slot).PINPUKInfo;
                    }
                    catch
                    {
                    }
                }
                return pinPukInfo;
            }
        }
        private bool canSetPuk;
        public bool CanSetPuk { get { return canSetPuk; } }

        /// <summary>
        /// Memory figures come from tokInfo, or from the slot when it is null; the object caches
        /// stay empty until Load is called.
        /// </summary>
        internal CardInfoFull(CardGeneralInfo generalInfo, TokenInfo tokInfo, Slot slot, Session session)
            : base(slot, generalInfo)
        {
            this.session = session;
            UpdateMemoryInfo(tokInfo, false);
        }

        /// <summary>
        /// Maps a token field flagged as unavailable to ifNot; for example, a free-memory value the
        /// token doesn't report becomes -1 in UpdateMemoryInfo.
        /// </summary>
        private long GetTokenValIfAvail(ulong val, long ifNot)
        {
            if(TokenInfo.IsUnavailable(val))
                return ifNot;
            return (long)val;
        }

        /// <summary>
        /// Creates the memory holder on first use, reads token info from the slot when none is
        /// passed, and clears DataObjects on every call.
        /// </summary>
        private void UpdateMemoryInfo(TokenInfo tokInfo, bool ignoreKeySlots)
        {
            if (memory == null)
                memory = new CardMemoryInfo();

            if(tokInfo == null)
                tokInfo = slot.GetTokenInfo();

            memory.TotalPublicMemory = GetTokenValIfAvail(tokInfo.TotalPublicMemory, -1);
            memory.TotalPrivateMemory = GetTokenValIfAvail(tokInfo.TotalPrivateMemory, -1);
            memory.FreePublicMemory = GetTokenValIfAvail(tokInfo.FreePublicMemory, -1);
            memory.FreePrivateMemory = GetTokenValIfAvail(tokInfo.FreePrivateMemory, -1);
            memory.DataObjects = null;
            // The else belongs to the inner if: with ignoreKeySlots true the previous KeySlots
            // stay untouched; otherwise they are reread, or set to null when the slot can't report
            // them.
            if (!ignoreKeySlots)
                if (slot is ISlotGetKeySlots)
                    memory.KeySlots = ((ISlotGetKeySlots)slot).KeySlots;
                else
                    memory.KeySlots = null;

        }

        public void UpdateMemoryInfoIncludingKeys()
        {
            UpdateMemoryInfo(null, false);
        }

        public void UpdateMemoryInfoOnlyData()
        {
            UpdateMemoryInfo(null, true);
        }


        /// <summary>
        /// Merges a private key into the entry for its ID, creating the entry or replacing its
        /// PrKey.
        /// </summary>
        private void AddPrivateKey(PrivateKeyObject k)
        {
            if (!pkiObjects.ContainsKey(k.Id))
                pkiObjects.Add(k.Id, new CardPkiObject(this, k));
            else
                pkiObjects[k.Id].PrKey = k;
        }

        private void AddCertificate(CertificateObject c)
        {
            if (!pkiObjects.ContainsKey(c.Id))
                pkiObjects.Add(c.Id, new CardPkiObject(this, c));
            else
                pkiObjects[c.Id].Cert = c;
        }

        /// <summary>
        /// Expects pkiObjects to be empty: public keys go in with Add, which throws on an ID
        /// already present, and Logout clears the map before calling this. Private keys and
        /// certificates then merge into the entries for their IDs; for example, a key pair and a
        /// certificate all with ID 01 become one entry. LoadInfo runs last, so each entry sees all
        /// its parts.
        /// </summary>
        private void LoadPki()
        {
            ObjectFinder f = session.CreateFinder();
            f.Class = ObjectClass.PUBLIC_KEY;
            Pkcs11Object[] objects = f.Find();
            foreach (Pkcs11Object o in objects)
            {
                PublicKeyObject pubKey = (PublicKeyObject)o;
                pkiObjects.Add(pubKey.Id, new CardPkiObject(this, pubKey));
            }
            f.Class = ObjectClass.PRIVATE_KEY;
            objects = f.Find();
            foreach (Pkcs11Object o in objects)
            {
                AddPrivateKey((PrivateKeyObject)o);
            }
            f.Class = ObjectClass.CERTIFICATE;
            objects = f.Find();
            foreach (Pkcs11Object o in objects)
            {
                AddCertificate((CertificateObject)o);
            }

            foreach (var p in pkiObjects)
            {
                p.Value.LoadInfo();
            }
        }

        /// <summary>
        /// Also called after an import and by SetDefaultCert, so the cached ID follows the card.
        /// </summary>
        public void UpdateDefaultCertificateInfo()
        {
            if (session is ISessionSupportsDefaultCertificate)
            {
                ISessionSupportsDefaultCertificate ss = (ISessionSupportsDefaultCertificate)session;
                supportsSetDefaultCertificate = ss.SupportsSetDefault;
                CertificateObject defCert = ss.FindDefaultCertificate();
                defaultCertificate = defCert == null ? null : defCert.Id;
            }
            else
            {
                supportsSetDefaultCertificate = false;
                defaultCertificate = null;
            }
        }

        /// <summary>
        /// Private keys may be hidden from the finder before login, so they are searched again;
        /// existing entries get their key replaced and every key found has its details reloaded.
        /// </summary>
        private void UpdatePkiAfterLogin()
        {
            ObjectFinder f = session.CreateFinder();
            f.Class = ObjectClass.PRIVATE_KEY;
            Pkcs11Object[] objects = f.Find();
            foreach (Pkcs11Object o in objects)
            {
                PrivateKeyObject prKey = (PrivateKeyObject)o;
                AddPrivateKey(prKey);
                pkiObjects[prKey.Id].LoadPrKeyInfo();
            }
        }

        /// <summary>
        /// Clears first, so objects gone from the card drop out; a handle seen twice is kept once.
        /// </summary>
        private void LoadData()
        {
            dataObjects.Clear();

            ObjectFinder f = session.CreateFinder();
            f.Class = ObjectClass.DATA;
            Pkcs11Object[] objects = f.Find();
            foreach (Pkcs11Object o in objects)
            {
                DataObject d = (DataObject)o;
                if (!dataObjects.ContainsKey(d.Handle))
                    dataObjects.Add(d.Handle, new CardDataObject(this, d));
            }
        }


        /// <summary>
        /// Dropping the cache makes the next PinPukInfo read go to the slot; CanSetPuk is read
        /// again from the session.
        /// </summary>
        private void UpdatePinPuk()
        {
            pinPukInfo = null;
            canSetPuk = session.CanSetPuk;
        }

        /// <summary>
        /// Meant for a fresh instance, since LoadPki needs an empty map; memory figures were
        /// already set by the constructor.
        /// </summary>
        public void Load()
        {
            LoadPki();
            UpdateDefaultCertificateInfo();
            LoadData();
            UpdatePinPuk();
        }

        public void Login(string pin)
        {
            // The finally refreshes PIN/PUK state even when LoginUser throws, since a failed
            // attempt can change it; IsLoggedIn and the reloads below run only on success.
            try
            {
                session.LoginUser(pin);
            }
            finally
            {
                UpdatePinPuk();
            }
            IsLoggedIn = true;
            UpdatePkiAfterLogin();  // update needed after login because of PIN behaviour
            // Key slots are left as they were; only the memory figures and the data objects are
            // refreshed.
            UpdateMemoryInfo(null, true);
            LoadData();     // update privte objects after login
        }

        public void Logout()
        {
            // The caches are emptied and rebuilt, so objects visible only while logged in drop out
            // of them.
            session.Logout();
            IsLoggedIn = false;
            pkiObjects.Clear();
            dataObjects.Clear();
            LoadPki();      // objects are recreated, because of PIN behaviour
            LoadData();     // objects are recreated, because of PIN behaviour
            UpdateMemoryInfo(null, true);
        }

        /// <summary>
        /// Does nothing when the session has no default-certificate support.
        /// </summary>
        public void SetDefaultCert(CertificateObject cert)
        {
            if (session is ISessionSupportsDefaultCertificate)
            {
                ((ISessionSupportsDefaultCertificate)session).SetDefaultCertificate(cert);
                UpdateDefaultCertificateInfo();
            }
        }

        /// <summary>
        /// Touches only the cache; no card call is made here.
        /// </summary>
        public void RemovePki(CKA_ID id)
        {
            pkiObjects.Remove(id);
        }

        public void RemoveData(ulong handle)
        {
            dataObjects.Remove(handle);
        }

        /// <summary>
        /// Asks the panel to log in only when not already logged in; a false result makes the
        /// callers abort.
        /// </summary>
        public bool LoginIfNeeded(CardManagerPanel cardManager)
        {
            if (!IsLoggedIn)
                IsLoggedIn = cardManager.Login(slot.Id, false);
            return IsLoggedIn;
        }


        private void ShowInformationMsg(CardManagerPanel managerPanel, string msg)
        {
            System.Windows.Forms.MessageBox.Show(managerPanel, msg, Program.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }



        // PKI operations

        private bool PrivateKeyExists(CKA_ID id)
        {
            // Asks the card itself, not the cache, whether a private key with this ID exists.
            ObjectFinder f = session.CreateFinder();
            f.Class = ObjectClass.PRIVATE_KEY;
            f.Id = id;
            return f.Find().Length > 0;
        }

        /// <summary>
        /// Carries the dialog's results to ImportPkcs12Proc through the object parameter of
        /// StartAndCheck.
        /// </summary>
        private class ImportPkcs12Param
        {
            internal PrivateKeyMaterial PrivateKey;
            internal PublicKeyMaterial PublicKey;
            internal byte[] X509;
        }

        private void ImportPkcs12Proc(object o)
        {
            // One random ID is shared by the key pair and the certificate, so all three land on
            // the entry created for the private key.
            byte[] idBytes = session.CreateRandomCKA_ID().Bytes;
            ImportPkcs12Param par = (ImportPkcs12Param)o;

            PrivateKeyObject pk = PrivateKeyObject.Create(session, idBytes, par.PrivateKey, null);
            // Registered at once, so the entry stays in the cache even if a later step throws.
            pkiObjects.Add(pk.Id, new CardPkiObject(this, pk));

            bool publicKeyCreated = false;
            try
            {
                PublicKeyObject pub = PublicKeyObject.Create(session, idBytes, par.PublicKey, null);
                pkiObjects[pub.Id].PubKey = pub;

                // Set before the certificate is created, so a failing certificate still keeps the
                // key pair entry.
                publicKeyCreated = true;
                CertificateObject cert = CertificateObject.Create(session, idBytes, par.X509, null);
                pkiObjects[cert.Id].Cert = cert;
            }
            finally
            {
                // Exceptions still propagate after this block; it only settles the cache. With no
                // public key and no private key found on the card, the entry is dropped; otherwise
                // it is completed from the card, and the default certificate and memory, key slots
                // included, are refreshed.
                if (!publicKeyCreated && !PrivateKeyExists(pk.Id))
                {
                    // odstranis key z listu
                    pkiObjects.Remove(pk.Id);
                }
                else
                {
                    pkiObjects[pk.Id].LoadInfo();
                    UpdateDefaultCertificateInfo();
                    UpdateMemoryInfoIncludingKeys();
                }
            }
        }

        public void ImportPkcs12(CardManagerPanel managerPanel)
        {
            ImportPkcs12(managerPanel, null);
        }
        public void ImportPkcs12(CardManagerPanel managerPanel, string optionalFileName)
        {
            // The dialog comes before login, so cancelling it asks for no PIN.
            ImportP12Dlg dlg = new ImportP12Dlg();
            if(optionalFileName!=null)
                dlg.FilePath = optionalFileName;
            if (dlg.ShowDialog(managerPanel) != System.Windows.Forms.DialogResult.OK)
                return;

            if (!LoginIfNeeded(managerPanel))
                return;


            ImportPkcs12Param par = new ImportPkcs12Param();
            par.PrivateKey = dlg.PrivateKey;
            par.PublicKey = dlg.PublicKey;
            par.X509 = dlg.EncodedCertificate;

            CardOperationDlg.StartAndCheck(managerPanel, Resources.processImportP12, ImportPkcs12Proc, par);
            managerPanel.ReselectCurrentPage();
        }

        public void ImportCertToKeysAutoSelect(CardManagerPanel managerPanel, string fileName)
        {
            // A null result ends the call with no further message here.
            X509Certificate2 c = CardPkiObject.LoadX509FromFile(managerPanel, fileName);
            if (c == null)
                return;

            bool certAlreadyExists = false;
            // The first entry with a matching modulus and no certificate gets it. For example,
            // with two matching entries, one holding a certificate and one not, the import goes to
            // the free one. If every match already has a certificate, the "already has cert" error
            // is shown; if nothing matches, the "key not found" one.
            foreach (var k in pkiObjects)
            {
                // Entries without a public modulus can't be compared and are skipped.
                if (k.Value.PubModulus != null)
                {
                    if (k.Value.CompareModulus(c, false))
                    {
                        if (k.Value.Cert == null)
                        {
                            k.Value.ImportCertificate(managerPanel, c);
                            return;
                        }
                        else
                            certAlreadyExists = true;
                    }
                }
            }


            string msg = certAlreadyExists ? Resources.exCertImportKeyAlreadyHasCert : Resources.exCertImportKeyNotFound;
            Program.ShowError(managerPanel, msg);
        }


        private class CreateDAOParam
        {
            internal string AppId;
            internal string Label;
            internal byte[] Data;
            internal bool IsPrivate;
            internal int ReservedSize;
        }
        private void CreateDAOProc(object o)
        {
            CreateDAOParam p = (CreateDAOParam)o;

            // An empty label is passed as null, and the reserved size only when the session
            // supports it, otherwise -1.
            string label = p.Label != null && p.Label.Length > 0 ? p.Label : null;
            DataObject d = DataObject.Create(session, p.AppId, p.Data, label, p.IsPrivate, session.SupportsDataObjectReservedSize ? p.ReservedSize : -1);
            // Keyed by the handle the card returned for the new object.
            dataObjects.Add(d.Handle, new CardDataObject(this, d));
            // A data object doesn't change key slots, so only the memory figures are read again.
            UpdateMemoryInfoOnlyData();
        }

        public void ImportDAOBackup(CardManagerPanel managerPanel)
        {
            ImportDAOBackup(managerPanel, null);
        }
        public void ImportDAOBackup(CardManagerPanel managerPanel, string optionalFileName)
        {
            // Here login comes before the dialog, unlike ImportPkcs12.
            if (!LoginIfNeeded(managerPanel))
                return;

            try
            {
                BackupRestoreDlg dlg = new BackupRestoreDlg();
                dlg.AskForFileSize = session.SupportsDataObjectReservedSize;
                // FreeMemory builds a new CardFreeMemory on each read, so this is a snapshot
                // rather than the cached memory object.
                dlg.MemoryInfo = memory.FreeMemory;
                if(optionalFileName!=null)
                    dlg.FilePath = optionalFileName;

                // Caps each free figure at DataObjectMaxSize; for example, 30000 free with a 4096
                // maximum becomes 4096, while -1 for an unreported figure stays -1.
                if (session.DataObjectMaxSize < dlg.MemoryInfo.FreePrivateMemory)
                    dlg.MemoryInfo.FreePrivateMemory = session.DataObjectMaxSize;
                if (session.DataObjectMaxSize < dlg.MemoryInfo.FreePublicMemory)
                    dlg.MemoryInfo.FreePublicMemory = session.DataObjectMaxSize;

                // This return still runs the finally, so the page is reselected on cancel too.
                if (dlg.ShowDialog(managerPanel) != System.Windows.Forms.DialogResult.OK)
                    return;

                CreateDAOParam par = new CreateDAOParam();
                par.AppId = dlg.DecryptedData.AppId;
                par.Label = dlg.DecryptedData.Label;
                par.Data = dlg.DecryptedData.Contents;
                par.IsPrivate = !dlg.DecryptedData.IsPublic;
                par.ReservedSize = dlg.ReservedSize;

                CardOperationDlg.StartAndCheck(managerPanel, Resources.processCreatingDO, CreateDAOProc, par);
            }
            finally
            {
                managerPanel.ReselectCurrentPage();
            }
        }

        public void ImportDAOFromFile(CardManagerPanel managerPanel)
        {
            ImportDAOFromFile(managerPanel, null);
        }
        public void ImportDAOFromFile(CardManagerPanel managerPanel, string optionalFileName)
        {
            if (!LoginIfNeeded(managerPanel))
                return;

            try
            {
                ImportDODlg dlg = new ImportDODlg();
                dlg.CanSetFileSize = session.SupportsDataObjectReservedSize;
                // Unlike the backup import, the cached CardMemoryInfo itself is assigned here, not
                // a FreeMemory snapshot.
                dlg.MemoryInfo = memory;

                if(session.DataObjectMaxSize<dlg.MemoryInfo.FreePrivateMemory)
                    dlg.MemoryInfo.FreePrivateMemory = session.DataObjectMaxSize;
                if(session.DataObjectMaxSize<dlg.MemoryInfo.FreePublicMemory)
                    dlg.MemoryInfo.FreePublicMemory = session.DataObjectMaxSize;
                if(optionalFileName!=null)
                    dlg.FilePath = optionalFileName;

                if (dlg.ShowDialog(managerPanel) != System.Windows.Forms.DialogResult.OK)
                    return;

                CreateDAOParam par = new CreateDAOParam();
                par.AppId = dlg.AppId;
                par.Label = dlg.Label;
                par.Data = dlg.Contents;
                par.IsPrivate = dlg.IsPrivate;
                par.ReservedSize = dlg.ReservedSize;

                CardOperationDlg.StartAndCheck(managerPanel, Resources.processCreatingDO, CreateDAOProc, par);
            }
            finally
            {
                managerPanel.ReselectCurrentPage();
            }
        }

        public void VerifyPin(CardManagerPanel managerPanel)
        {
            // The information message appears only when the panel's login returns true.
            if (managerPanel.Login(slot.Id, true, true))
                ShowInformationMsg(managerPanel, Resources.msgPinVerified);
        }


        /// <summary>
        /// Holds the current secret, PIN or PUK, and the new one; with a protected authentication
        /// path both stay null.
        /// </summary>
        private class ChangePinOrPuk
        {
            internal string PinOrPuk;
            internal string NewValue;
        }
        /// <summary>
        /// Logs in with the old PIN when needed, changes it, then calls Logout, which also rebuilds
        /// the caches.
        /// </summary>
        private void ChangePinProc(object o)
        {
            ChangePinOrPuk p = (ChangePinOrPuk)o;

            if (!IsLoggedIn)
                Login(p.PinOrPuk);
            session.SetPIN(p.PinOrPuk, p.NewValue, true);
            Logout();
        }
        public void ChangePin(CardManagerPanel managerPanel)
        {
            ChangePinOrPuk par = new ChangePinOrPuk();

            // Without a protected authentication path the values come from the dialog; otherwise
            // no dialog is shown and null values go on to the session.
            if (!generalInfo.HasProtectedAuthPath)
            {
                ChangePinOrPukDlg dlg = new ChangePinOrPukDlg();
                dlg.SetLabels(0);
                if (dlg.ShowDialog(managerPanel) != System.Windows.Forms.DialogResult.OK)
                    return;
                par.PinOrPuk = dlg.OriginalValue;
                par.NewValue = dlg.NewValue;
            }
            // The success message depends on the true result of StartAndCheck.
            if( CardOperationDlg.StartAndCheck(managerPanel, Resources.processChangePIN, ChangePinProc, par))
                ShowInformationMsg(managerPanel, Resources.msgPinChanged);
            managerPanel.ReselectCurrentPage();
        }


        /// <summary>
        /// Any user login is ended first; LoginSOAndInitPIN then uses the PUK to set the new PIN,
        /// and the finally rereads PIN/PUK state whatever the outcome.
        /// </summary>
        private void UnlockPinProc(object o)
        {
            ChangePinOrPuk p = (ChangePinOrPuk)o;

            if (IsLoggedIn)
                Logout();
            try
            {
                session.LoginSOAndInitPIN(p.PinOrPuk, p.NewValue);
            }
            finally
            {
                UpdatePinPuk();
            }
        }
        public void UnlockPin(CardManagerPanel managerPanel)
        {
            ChangePinOrPuk par = new ChangePinOrPuk();

            if (!generalInfo.HasProtectedAuthPath)
            {
                ChangePinOrPukDlg dlg = new ChangePinOrPukDlg();
                dlg.SetLabels(1);
                if (dlg.ShowDialog(managerPanel) != System.Windows.Forms.DialogResult.OK)
                    return;
                par.PinOrPuk = dlg.OriginalValue;
                par.NewValue = dlg.NewValue;
            }
            if (CardOperationDlg.StartAndCheck(managerPanel, Resources.processUnlockPIN, UnlockPinProc, par))
                ShowInformationMsg(managerPanel, Resources.msgPinUnlocked);
            managerPanel.ReselectCurrentPage();
        }

        /// <summary>
        /// The user login is ended first. After LoginSO with the old PUK, the inner finally logs
        /// the SO out even if SetPIN fails, and the outer finally refreshes PIN/PUK state even if
        /// LoginSO fails. session.Logout is called directly, so the caches aren't rebuilt here.
        /// </summary>
        private void ChangePukProc(object o)
        {
            ChangePinOrPuk p = (ChangePinOrPuk)o;

            if (IsLoggedIn)
                Logout();
            try
            {
                session.LoginSO(p.PinOrPuk);
                try
                {
                    session.SetPIN(p.PinOrPuk, p.NewValue, false);
                }
                finally
                {
                    session.Logout();
                }
            }
            finally
            {
                UpdatePinPuk();
            }
        }
        public void ChangePuk(CardManagerPanel managerPanel)
        {
            ChangePinOrPuk par = new ChangePinOrPuk();

            if (!generalInfo.HasProtectedAuthPath)
            {
                ChangePinOrPukDlg dlg = new ChangePinOrPukDlg();
                dlg.SetLabels(2);
                if (dlg.ShowDialog(managerPanel) != System.Windows.Forms.DialogResult.OK)
                    return;
                par.PinOrPuk = dlg.OriginalValue;
                par.NewValue = dlg.NewValue;
            }
            if (CardOperationDlg.StartAndCheck(managerPanel, Resources.processChangePUK, ChangePukProc, par))
                ShowInformationMsg(managerPanel, Resources.msgPukChanged);
            managerPanel.ReselectCurrentPage();
        }

    }

}
