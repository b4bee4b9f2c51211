/*
 * Main window of the card manager. The window loads a PKCS#11 module through a PkcsModuleSelector
 * and shows a CardManagerPanel for the loaded module. The public Selected* methods store the
 * current card, PKI object or data object in three fields and turn menu items and toolbar buttons
 * on or off to match. Each click handler passes cardManager to whichever stored object fits the
 * command. Loading starts when the form is first shown, F5 reloads the module, and closing the
 * form unloads it. Unloading runs panel cleanup first, then resets the UI on the UI thread.
 */
namespace cz.ralnoria.telvator.manager
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using cz.ralnoria.telvator.pkcs11;
    using cz.ralnoria.telvator.pkcs11.configuration;
    using cz.ralnoria.telvator.manager.card;
    using cz.ralnoria.telvator.manager.dialogs;
    using cz.ralnoria.telvator.manager.windows;
    using cz.ralnoria.telvator.manager.Properties;
    using cz.ralnoria.telvator.utils;
    using cz.ralnoria.telvator.utils.gui;

    public partial class ManagerMain : Form
    {
        /// <summary>
        /// Parameterless delegate that lets UIAfterUnloadModule be passed to Control.Invoke.
        /// </summary>
        private delegate void VoidFunc();

        /// <summary>
        /// Owns the loaded PKCS#11 module and raises the load and unload events handled below.
        /// </summary>
        private PkcsModuleSelector pkcsModules;
        /// <summary>
        /// Panel for the module that is currently loaded; null before the first load and after an
        /// unload.
        /// </summary>
        private CardManagerPanel cardManager;
        /// <summary>
        /// Null when CertifcateRegistration.CreateInstance returns none; the registration commands
        /// are then hidden and their handlers do nothing.
        /// </summary>
        private ICertificateRegistration certReg;
        /// <summary>
        /// At most one of this field and dataObjectForMenu is non-null at a time. Handlers that use
        /// either field without a null check rely on their commands being enabled only after the
        /// matching Selected* call.
        /// </summary>
        private CardPkiObject pkiObjectForMenu;
        private CardDataObject dataObjectForMenu;
        /// <summary>
        /// Card that the card-level commands (PKCS#12 import, data object import and restore, PIN
        /// and PUK) act on; those handlers check it for null.
        /// </summary>
        private CardInfoFull cardForMenu;
        private TelvaTorPlatform platform;

        public ManagerMain()
        {
            // Must run first, because it creates every control the rest of the constructor
            // touches.
            InitializeComponent();

            this.platform = TelvaTorEnvironment.Platform;

            Icon = Properties.Resources.TelvaTorManagerIcon;

            // Clear removes the two strips the designer added to the panel. Join then puts the
            // menu in row 0 and the toolbar in row 1, so they stack in that order.
            toolStripKontejner.TopToolStripPanel.Controls.Clear();
            toolStripKontejner.TopToolStripPanel.Join(mainMenu, 0);
            toolStripKontejner.TopToolStripPanel.Join(cardOpToolStrip, 1);

            // The handlers are attached here, before ManagerMain_Shown asks the selector to load
            // anything.
            this.pkcsModules = new PkcsModuleSelector();
            this.pkcsModules.ApplicationId = "manager";
            this.pkcsModules.DisplayError = pkcsModules_DisplayError;
            this.pkcsModules.BeforeUnloadModule += pkcsModules_BeforeUnloadModule;
            this.pkcsModules.AfterUnloadModule += pkcsModules_AfterUnloadModule;
            this.pkcsModules.ModuleLoaded += pkcsModules_ModuleLoaded;

            // The module switch menu sits before Help; the selector fills it when it reads the
            // module list.
            PkcsModulesMenuItem modulesMenu = new PkcsModulesMenuItem();
            modulesMenu.Text = "PKCS#11 &module";
            modulesMenu.SetDefaultText = "Set as default";
            mainMenu.Items.Insert(mainMenu.Items.IndexOf(helpToolStripMenuItem), modulesMenu);
            this.pkcsModules.AddUI(modulesMenu);

            // Each ImageKey below must match a key that the designer gives to bigButtonImages with
            // SetKeyName.
            cardOpToolStrip.ImageList = bigButtonImages;

            bImportP12.ImageKey = "importPFX";
            bDisplayCert.ImageKey = "zobraz_podrobnosti";
            bRegisterCert.ImageKey = "registr_certif_wind";
            bExportCert.ImageKey = "export_certif";
            bImportCert.ImageKey = "import_certif";
            bImportData.ImageKey = "import_dat_objektu";
            bRestoreBackup.ImageKey = "obnoveni_dat_objektu";
            bBackupData.ImageKey = "zaloha_dat_objektu";
            bVerifyPin.ImageKey = "PIN_over";
            bChangePin.ImageKey = "PIN_zmen";
            bUnblockPIN.ImageKey = "PIN_odblok";
            bChangePuk.ImageKey = "PUK_zmen";

            // Separators are skipped. Each button gets 3 pixels of padding and hover handlers that
            // copy its ToolTipText into the status bar.
            foreach (ToolStripItem item in cardOpToolStrip.Items)
            {
                if (item is ToolStripButton)
                {
                    item.Padding = new Padding(3);
                    item.MouseEnter += item_MouseEnter;
                    item.MouseLeave += item_MouseLeave;
                }
            }

            // The 24-pixel images plus 3 pixels of padding on each side give 30-pixel buttons,
            // which fit inside this height.
            cardOpToolStrip.Height = 37;

            // Dropdown tooltips are turned off, and only the direct menu items under each
            // top-level menu get hover handlers, so their text appears in the status bar. Nested
            // items and items added after this loop, such as the one checkPowerUserMenuItems
            // inserts, get no hover handlers.
            foreach (ToolStripItem item in mainMenu.Items)
            {
                if (item is ToolStripMenuItem)
                {
                    ((ToolStripMenuItem)item).DropDown.ShowItemToolTips = false;
                    foreach (ToolStripItem menuItem in ((ToolStripMenuItem)item).DropDownItems)
                    {
                        if (menuItem is ToolStripMenuItem)
                        {
                            menuItem.MouseEnter += item_MouseEnter;
                            menuItem.MouseLeave += item_MouseLeave;
                        }
                    }
                }
            }

            // No card is selected yet, so every card command starts disabled.
            EnableControlsForNoCardSelected();
            certReg = CertifcateRegistration.CreateInstance();
            if (certReg == null)
            {
                registerCertificateToWindowsToolStripMenuItem.Visible = false;
                bRegisterCert.Visible = false;
            }

            // Runs after the hover loop, so the item it adds is not wired to the status bar.
            checkPowerUserMenuItems();
        }

        /// <summary>
        /// Each load builds a new panel for the given module and makes it the only control in the
        /// content panel. It docks the panel before LoadReaders fills it. The previous panel is
        /// removed and disposed in UIAfterUnloadModule.
        /// </summary>
        private void pkcsModules_ModuleLoaded(object sender, Pkcs11Module module)
        {
            cardManager = new CardManagerPanel(module);
            toolStripKontejner.ContentPanel.Controls.Clear();
            toolStripKontejner.ContentPanel.Controls.Add(cardManager);
            cardManager.Dock = DockStyle.Fill;
            cardManager.LoadReaders();
        }

        /// <summary>
        /// Gives the panel a chance to prepare before the module goes away. The null check covers
        /// an unload that happens when no module was ever loaded.
        /// </summary>
        private void pkcsModules_BeforeUnloadModule(object sender)
        {
            if (cardManager != null)
            {
                cardManager.BeforePkcsUnload();
            }
        }

        /// <summary>
        /// Runs on the UI thread. SelectedNothing goes first, so no stored object or enabled
        /// command still points at the module being dropped. The panel is then detached, disposed
        /// and forgotten, and the status bar is reset.
        /// </summary>
        private void UIAfterUnloadModule()
        {
            SelectedNothing();
            toolStripKontejner.ContentPanel.Controls.Remove(cardManager);
            cardManager?.Dispose();
            cardManager = null;
            statusBar.Reset();
        }

        /// <summary>
        /// JoinPkcsThreads runs on whatever thread raises this event, before any UI cleanup. Invoke
        /// then runs UIAfterUnloadModule on the UI thread and waits for it to finish; it also works
        /// when this event is already raised on the UI thread.
        /// </summary>
        private void pkcsModules_AfterUnloadModule(PkcsModuleSelector sender)
        {
            if (cardManager != null)
            {
                cardManager.JoinPkcsThreads();
            }
            Invoke(new VoidFunc(UIAfterUnloadModule));
        }

        /// <summary>
        /// The user certificate manager works with the Windows certificate store and crypt32, so
        /// it is offered on Windows only.
        /// </summary>
        private void checkPowerUserMenuItems()
        {
            if (platform != TelvaTorPlatform.WINDOWS)
                return;
            // Inserted at index 0, so the item appears above Settings and Exit in the File menu.
            ToolStripMenuItem miUserCertMgr = new ToolStripMenuItem(Resources.miUserCertMgr);
            miUserCertMgr.Click += miUserCertMgr_Click;
            fileToolStripMenuItem.DropDownItems.Insert(0, miUserCertMgr);
        }

        /// <summary>
        /// Opened modeless, so the main window stays usable while it is open.
        /// </summary>
        private void miUserCertMgr_Click(object sender, EventArgs e)
        {
            new UserCertMgr().Show();
        }

        /// <summary>
        /// Shows only error.Message, in an error box owned by this form, with the title the
        /// selector supplies.
        /// </summary>
        private void pkcsModules_DisplayError(String title, Exception error)
        {
            MessageBox.Show(this, error.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Loading the default module starts only after the form is first displayed, so the
        /// module's error boxes appear with the window on screen.
        /// </summary>
        private void ManagerMain_Shown(object sender, EventArgs e)
        {
            pkcsModules.InitAndLoadDefault();
        }

        /// <summary>
        /// The designer sets KeyPreview, so F5 reaches this handler even when a child control in
        /// the panel has focus.
        /// </summary>
        private void ManagerMain_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                pkcsModules.ReloadCurrentModule();
            }
        }

        /// <summary>
        /// Unloading on close goes through the same Before and After handlers as a module switch,
        /// so the panel's threads are joined before the window closes.
        /// </summary>
        private void ManagerMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            pkcsModules.UnloadCurrentModule();
        }

        private void button_EnabledChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The status bar shows this text while the pointer rests on a button or menu item;
        /// item_MouseLeave clears it with null.
        /// </summary>
        private void item_MouseEnter(Object sender, EventArgs e)
        {
            this.statusBar.MenuItemToolTipMessage = ((ToolStripItem)sender).ToolTipText;
        }

        private void item_MouseLeave(Object sender, EventArgs e)
        {
            this.statusBar.MenuItemToolTipMessage = null;
        }

        /// <summary>
        /// Disables every item in the PKI, data object and PIN/PUK menus and every toolbar item,
        /// separators included. The File, Help and module menus stay untouched.
        /// </summary>
        private void EnableControlsForNoCardSelected()
        {
            foreach (ToolStripItem item in pKIObjectsToolStripMenuItem.DropDownItems)
            {
                item.Enabled = false;
            }

            foreach (ToolStripItem item in dataObjectsToolStripMenuItem.DropDownItems)
            {
                item.Enabled = false;
            }

            foreach (ToolStripItem item in pINAndPUKToolStripMenuItem.DropDownItems)
            {
                item.Enabled = false;
            }

            foreach (ToolStripItem control in cardOpToolStrip.Items)
            {
                control.Enabled = false;
            }
        }

        /// <summary>
        /// A reader with no card is treated the same as no selection.
        /// </summary>
        public void SelectedEmptyReader()
        {
            SelectedNothing();
        }

        /// <summary>
        /// Clears all three selection fields, so the card-level handlers see a null card and do
        /// nothing.
        /// </summary>
        public void SelectedNothing()
        {
            EnableControlsForNoCardSelected();
            this.pkiObjectForMenu = null;
            this.dataObjectForMenu = null;
            this.cardForMenu = null;
        }

        /// <summary>
        /// card must not be null. All PIN/PUK items are enabled first, and then changing the PUK is
        /// allowed only when card.CanSetPuk is true, in both the menu and the toolbar.
        /// </summary>
        private void EnablePinPukControlsForCardSelected(CardInfoFull card)
        {
            foreach (ToolStripItem item in pINAndPUKToolStripMenuItem.DropDownItems)
            {
                item.Enabled = true;
            }

            changePUKToolStripMenuItem.Enabled = card.CanSetPuk;
            bVerifyPin.Enabled = true;
            bChangePin.Enabled = true;
            bUnblockPIN.Enabled = true;
            bChangePuk.Enabled = card.CanSetPuk;
        }

        /// <summary>
        /// With only a card selected, restore and import are the only data object commands; backup,
        /// export, delete and relabel need a selected data object.
        /// </summary>
        private void EnableDataObjectControlsForCardSelected()
        {
            foreach (ToolStripItem item in dataObjectsToolStripMenuItem.DropDownItems)
            {
                item.Enabled = false;
            }

            restoreDOFromBackupToolStripMenuItem.Enabled = true;
            importDOToolStripMenuItem.Enabled = true;
            bBackupData.Enabled = false;
            bImportData.Enabled = true;
            bRestoreBackup.Enabled = true;
        }

        /// <summary>
        /// With no PKI object selected, importing a PKCS#12 file is the only PKI command left on.
        /// </summary>
        private void EnablePkiControlsForCardSelected()
        {
            foreach (ToolStripItem item in pKIObjectsToolStripMenuItem.DropDownItems)
            {
                item.Enabled = false;
            }

            importPKCS12ToolStripMenuItem.Enabled = true;

            bImportP12.Enabled = true;
            bDisplayCert.Enabled = false;
            bRegisterCert.Enabled = false;
            bExportCert.Enabled = false;
            bImportCert.Enabled = false;
        }

        private void EnableControlsForCardSelected(CardInfoFull card)
        {
            EnablePkiControlsForCardSelected();
            EnableDataObjectControlsForCardSelected();
            EnablePinPukControlsForCardSelected(card);
        }

        /// <summary>
        /// Keeps the card and drops any object selection, so only card-level commands act.
        /// </summary>
        public void SelectedCard(CardInfoFull card)
        {
            EnableControlsForCardSelected(card);
            this.pkiObjectForMenu = null;
            this.dataObjectForMenu = null;
            this.cardForMenu = card;
        }

        /// <summary>
        /// cardForMenu must already be set, because it feeds the PIN/PUK rules. Example: a key pair
        /// without a certificate (hasCert false, hasPubK true) enables certificate import, key pair
        /// deletion and public key relabel. Show, export, set default and both certificate
        /// deletions stay off. With a certificate and a public key, show, export, delete only,
        /// delete including keys and relabel are on, set default follows canSetDefaultCert, and
        /// certificate import and key pair deletion are off.
        /// </summary>
        private void EnableControlsForPkiObject(Boolean hasCert, Boolean hasPubK, Boolean hasPrivK, Boolean canSetDefaultCert, Boolean canBeRegistered)
        {
            EnableDataObjectControlsForCardSelected();
            EnablePinPukControlsForCardSelected(cardForMenu);

            importPKCS12ToolStripMenuItem.Enabled = true;
            importcertificateToKeyPairToolStripMenuItem.Enabled = hasCert ? false : hasPubK;
            showCertificateToolStripMenuItem.Enabled = hasCert;
            exportCertificateToolStripMenuItem.Enabled = hasCert;
            registerCertificateToWindowsToolStripMenuItem.Enabled = canBeRegistered;
            setAsdefaultToolStripMenuItem.Enabled = !hasCert ? false : canSetDefaultCert;
            deleteCertificateonlyToolStripMenuItem.Enabled = hasCert;
            deleteCertificateIncludingkeysToolStripMenuItem.Enabled = !hasCert ? false : hasPubK;
            deletekeypairToolStripMenuItem.Enabled = hasCert ? false : hasPubK;
            changeTheCertificatelabelToolStripMenuItem.Enabled = hasCert;
            changeThepublicKeyLabelToolStripMenuItem.Enabled = hasPubK;
            changeThePrivateKeyLabelToolStripMenuItem.Enabled = hasPrivK;

            bImportP12.Enabled = true;
            bDisplayCert.Enabled = hasCert;
            bRegisterCert.Enabled = canBeRegistered;
            bExportCert.Enabled = hasCert;
            bImportCert.Enabled = hasCert ? false : hasPubK;
        }

        /// <summary>
        /// The fields are set before EnableControlsForPkiObject, because that method reads
        /// cardForMenu.
        /// </summary>
        public void SelectedPkiObject(CardPkiObject pkiObject, Boolean canSetDefaultCert)
        {
            this.dataObjectForMenu = null;
            this.pkiObjectForMenu = pkiObject;
            this.cardForMenu = pkiObject.Card;

            EnableControlsForPkiObject(pkiObject.Cert != null, pkiObject.PubKey != null, pkiObject.PrKey != null, canSetDefaultCert, pkiObject.CertCanBeRegistered);
        }

        /// <summary>
        /// The data object's card supplies the PUK rule. PKI commands drop back to PKCS#12 import
        /// only, and all six data object menu items and all three data toolbar buttons are enabled.
        /// </summary>
        public void SelectedDataObject(CardDataObject dataObject)
        {
            this.dataObjectForMenu = dataObject;
            this.pkiObjectForMenu = null;
            this.cardForMenu = dataObject.Card;

            EnablePkiControlsForCardSelected();
            EnablePinPukControlsForCardSelected(dataObject.Card);

            restoreDOFromBackupToolStripMenuItem.Enabled = true;
            importDOToolStripMenuItem.Enabled = true;
            backupDOToolStripMenuItem.Enabled = true;
            exportDOToolStripMenuItem.Enabled = true;
            deleteDOToolStripMenuItem.Enabled = true;
            changeDOLabelToolStripMenuItem.Enabled = true;

            bBackupData.Enabled = true;
            bImportData.Enabled = true;
            bRestoreBackup.Enabled = true;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void aboutTelvaTorManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog reads its details from the running assembly and shows them modally over
            // this form.
            new AboutDlg(System.Reflection.Assembly.GetExecutingAssembly()) { LargeApplicationIcon = Properties.Resources.TelvaTorManager }.ShowDialog(this);
        }

        /// <summary>
        /// The toolbar button and the matching menu item call the same card method; nothing happens
        /// while no card is selected.
        /// </summary>
        private void bImportP12_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ImportPkcs12(cardManager);
            }
        }

        private void importPKCS12ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ImportPkcs12(cardManager);
            }
        }

        /// <summary>
        /// Dereferences pkiObjectForMenu without a check. This command is enabled only after
        /// SelectedPkiObject with a certificate present.
        /// </summary>
        private void showCertificateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ViewCertificate(cardManager);
        }

        private void bDisplayCert_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ViewCertificate(cardManager);
        }

        /// <summary>
        /// The certReg check matters because this item and its button are only hidden, not removed,
        /// when no registration instance exists.
        /// </summary>
        private void registerCertificateToWindowsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (certReg != null)
            {
                pkiObjectForMenu.RegisterCertificate(cardManager, certReg);
            }
        }

        private void bRegisterCert_Click(object sender, EventArgs e)
        {
            if (certReg != null)
            {
                pkiObjectForMenu.RegisterCertificate(cardManager, certReg);
            }
        }

        private void bExportCert_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ExportCertificate(cardManager);
        }

        private void exportCertificateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ExportCertificate(cardManager);
        }

        private void importcertificateToKeyPairToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ImportCertificate(cardManager);
        }

        private void bImportCert_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ImportCertificate(cardManager);
        }

        private void deleteCertificateonlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.DeleteCertOnly(cardManager);
        }

        private void deleteCertificateIncludingkeysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.DeletePki(cardManager);
        }

        private void deletekeypairToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.DeleteKeyPair(cardManager);
        }

        private void changeTheCertificatelabelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ChangeCertLabel(cardManager);
        }

        private void changeThepublicKeyLabelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ChangePubLabel(cardManager);
        }

        private void changeThePrivateKeyLabelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.ChangePrivLabel(cardManager);
        }

        private void setAsdefaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pkiObjectForMenu.SetAsDefaultCertificate(cardManager);
        }

        /// <summary>
        /// Both this menu item and bRestoreBackup call ImportDAOBackup on the selected card.
        /// </summary>
        private void restoreFromBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ImportDAOBackup(cardManager);
            }
        }

        private void importDOToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ImportDAOFromFile(cardManager);
            }
        }

        /// <summary>
        /// Backup, export, delete and relabel are enabled only by SelectedDataObject, which sets
        /// dataObjectForMenu.
        /// </summary>
        private void backupDOToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataObjectForMenu.BackupData(cardManager);
        }

        private void bBackupData_Click(object sender, EventArgs e)
        {
            dataObjectForMenu.BackupData(cardManager);
        }

        private void exportDOToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataObjectForMenu.ExportData(cardManager);
        }

        private void deleteDOToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataObjectForMenu.Delete(cardManager);
        }

        private void changeDOLabelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataObjectForMenu.ChangeLabel(cardManager);
        }

        private void bVerifyPin_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.VerifyPin(cardManager);
            }
        }

        private void verifyPINToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.VerifyPin(cardManager);
            }
        }

        private void changePINToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ChangePin(cardManager);
            }
        }

        private void bChangePin_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ChangePin(cardManager);
            }
        }

        private void bUnblockPIN_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.UnlockPin(cardManager);
            }
        }

        private void unlockPINToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.UnlockPin(cardManager);
            }
        }

        private void bChangePuk_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ChangePuk(cardManager);
            }
        }

        private void changePUKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ChangePuk(cardManager);
            }
        }

        private void bRestoreBackup_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ImportDAOBackup(cardManager);
            }
        }

        private void bImportData_Click(object sender, EventArgs e)
        {
            if (cardForMenu != null)
            {
                cardForMenu.ImportDAOFromFile(cardManager);
            }
        }

        /// <summary>
        /// The list of modules is refreshed after the modal settings dialog closes, so any changes
        /// made there appear in the module menu.
        /// </summary>
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new SettingsDlg().ShowDialog(this);
            pkcsModules.UpdateListOfModules();
        }
    }
}
