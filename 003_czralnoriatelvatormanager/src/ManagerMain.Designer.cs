namespace cz.ralnoria.telvator.manager
{
    using System;
    using System.ComponentModel;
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

    partial class ManagerMain
    {
        private IContainer components = null;
        private MenuStrip mainMenu;
        private ImageList bigButtonImages;
        private ToolStrip cardOpToolStrip;
        private ToolStripButton bImportP12;
        private ToolStripButton bDisplayCert;
        private ToolStripButton bRegisterCert;
        private ToolStripButton bExportCert;
        private ToolStripButton bImportCert;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton bBackupData;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton bVerifyPin;
        private ToolStripButton bChangePin;
        private ToolStripButton bUnblockPIN;
        private ToolStripButton bChangePuk;
        private ToolStripContainer toolStripKontejner;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem pKIObjectsToolStripMenuItem;
        private ToolStripMenuItem dataObjectsToolStripMenuItem;
        private ToolStripMenuItem pINAndPUKToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutTelvaTorManagerToolStripMenuItem;
        private ToolStripMenuItem importPKCS12ToolStripMenuItem;
        private ToolStripMenuItem importcertificateToKeyPairToolStripMenuItem;
        private ToolStripMenuItem showCertificateToolStripMenuItem;
        private ToolStripMenuItem restoreDOFromBackupToolStripMenuItem;
        private ToolStripMenuItem importDOToolStripMenuItem;
        private ToolStripMenuItem backupDOToolStripMenuItem;
        private ToolStripMenuItem exportDOToolStripMenuItem;
        private ToolStripMenuItem deleteDOToolStripMenuItem;
        private ToolStripMenuItem changeDOLabelToolStripMenuItem;
        private ToolStripMenuItem verifyPINToolStripMenuItem;
        private ToolStripMenuItem changePINToolStripMenuItem;
        private ToolStripMenuItem unlockPINToolStripMenuItem;
        private ToolStripMenuItem changePUKToolStripMenuItem;
        private ToolStripMenuItem exportCertificateToolStripMenuItem;
        private ToolStripMenuItem registerCertificateToWindowsToolStripMenuItem;
        private ToolStripMenuItem setAsdefaultToolStripMenuItem;
        private ToolStripMenuItem deleteCertificateonlyToolStripMenuItem;
        private ToolStripMenuItem deleteCertificateIncludingkeysToolStripMenuItem;
        private ToolStripMenuItem deletekeypairToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem changeTheCertificatelabelToolStripMenuItem;
        private ToolStripMenuItem changeThepublicKeyLabelToolStripMenuItem;
        private ToolStripMenuItem changeThePrivateKeyLabelToolStripMenuItem;
        public MainStatusBar statusBar;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripButton bRestoreBackup;
        private ToolStripButton bImportData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagerMain));
            this.toolStripKontejner = new System.Windows.Forms.ToolStripContainer();
            this.statusBar = new MainStatusBar();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pKIObjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importPKCS12ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importcertificateToKeyPairToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showCertificateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportCertificateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerCertificateToWindowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setAsdefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteCertificateonlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteCertificateIncludingkeysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletekeypairToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.changeTheCertificatelabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeThepublicKeyLabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeThePrivateKeyLabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataObjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreDOFromBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importDOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backupDOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportDOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteDOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeDOLabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pINAndPUKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verifyPINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changePINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unlockPINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changePUKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutTelvaTorManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cardOpToolStrip = new System.Windows.Forms.ToolStrip();
            this.bImportP12 = new System.Windows.Forms.ToolStripButton();
            this.bDisplayCert = new System.Windows.Forms.ToolStripButton();
            this.bRegisterCert = new System.Windows.Forms.ToolStripButton();
            this.bExportCert = new System.Windows.Forms.ToolStripButton();
            this.bImportCert = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.bRestoreBackup = new System.Windows.Forms.ToolStripButton();
            this.bImportData = new System.Windows.Forms.ToolStripButton();
            this.bBackupData = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.bVerifyPin = new System.Windows.Forms.ToolStripButton();
            this.bChangePin = new System.Windows.Forms.ToolStripButton();
            this.bUnblockPIN = new System.Windows.Forms.ToolStripButton();
            this.bChangePuk = new System.Windows.Forms.ToolStripButton();
            this.bigButtonImages = new System.Windows.Forms.ImageList(this.components);
            this.toolStripKontejner.BottomToolStripPanel.SuspendLayout();
            this.toolStripKontejner.TopToolStripPanel.SuspendLayout();
            this.toolStripKontejner.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.cardOpToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripKontejner.BottomToolStripPanel
            // 
            this.toolStripKontejner.BottomToolStripPanel.Controls.Add(this.statusBar);
            // 
            // toolStripKontejner.ContentPanel
            // 
            resources.ApplyResources(this.toolStripKontejner.ContentPanel, "toolStripKontejner.ContentPanel");
            resources.ApplyResources(this.toolStripKontejner, "toolStripKontejner");
            this.toolStripKontejner.Name = "toolStripKontejner";
            // 
            // toolStripKontejner.TopToolStripPanel
            // 
            this.toolStripKontejner.TopToolStripPanel.Controls.Add(this.mainMenu);
            this.toolStripKontejner.TopToolStripPanel.Controls.Add(this.cardOpToolStrip);
            // 
            // statusBar
            // 
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusBar.MenuItemToolTipMessage = null;
            this.statusBar.MessageLabelIndex = 0;
            this.statusBar.Name = "statusBar";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // mainMenu
            // 
            resources.ApplyResources(this.mainMenu, "mainMenu");
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.pKIObjectsToolStripMenuItem,
            this.dataObjectsToolStripMenuItem,
            this.pINAndPUKToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mainMenu.Name = "mainMenu";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Text = "&Settings...";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // pKIObjectsToolStripMenuItem
            // 
            this.pKIObjectsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importPKCS12ToolStripMenuItem,
            this.importcertificateToKeyPairToolStripMenuItem,
            this.showCertificateToolStripMenuItem,
            this.exportCertificateToolStripMenuItem,
            this.registerCertificateToWindowsToolStripMenuItem,
            this.setAsdefaultToolStripMenuItem,
            this.deleteCertificateonlyToolStripMenuItem,
            this.deleteCertificateIncludingkeysToolStripMenuItem,
            this.deletekeypairToolStripMenuItem,
            this.toolStripSeparator3,
            this.changeTheCertificatelabelToolStripMenuItem,
            this.changeThepublicKeyLabelToolStripMenuItem,
            this.changeThePrivateKeyLabelToolStripMenuItem});
            this.pKIObjectsToolStripMenuItem.Name = "pKIObjectsToolStripMenuItem";
            resources.ApplyResources(this.pKIObjectsToolStripMenuItem, "pKIObjectsToolStripMenuItem");
            // 
            // importPKCS12ToolStripMenuItem
            // 
            this.importPKCS12ToolStripMenuItem.Name = "importPKCS12ToolStripMenuItem";
            resources.ApplyResources(this.importPKCS12ToolStripMenuItem, "importPKCS12ToolStripMenuItem");
            this.importPKCS12ToolStripMenuItem.Click += new System.EventHandler(this.importPKCS12ToolStripMenuItem_Click);
            // 
            // importcertificateToKeyPairToolStripMenuItem
            // 
            this.importcertificateToKeyPairToolStripMenuItem.Name = "importcertificateToKeyPairToolStripMenuItem";
            resources.ApplyResources(this.importcertificateToKeyPairToolStripMenuItem, "importcertificateToKeyPairToolStripMenuItem");
            this.importcertificateToKeyPairToolStripMenuItem.Click += new System.EventHandler(this.importcertificateToKeyPairToolStripMenuItem_Click);
            // 
            // showCertificateToolStripMenuItem
            // 
            this.showCertificateToolStripMenuItem.Name = "showCertificateToolStripMenuItem";
            resources.ApplyResources(this.showCertificateToolStripMenuItem, "showCertificateToolStripMenuItem");
            this.showCertificateToolStripMenuItem.Click += new System.EventHandler(this.showCertificateToolStripMenuItem_Click);
            // 
            // exportCertificateToolStripMenuItem
            // 
            this.exportCertificateToolStripMenuItem.Name = "exportCertificateToolStripMenuItem";
            resources.ApplyResources(this.exportCertificateToolStripMenuItem, "exportCertificateToolStripMenuItem");
            this.exportCertificateToolStripMenuItem.Click += new System.EventHandler(this.exportCertificateToolStripMenuItem_Click);
            // 
            // registerCertificateToWindowsToolStripMenuItem
            // 
            this.registerCertificateToWindowsToolStripMenuItem.Name = "registerCertificateToWindowsToolStripMenuItem";
            resources.ApplyResources(this.registerCertificateToWindowsToolStripMenuItem, "registerCertificateToWindowsToolStripMenuItem");
            this.registerCertificateToWindowsToolStripMenuItem.Click += new System.EventHandler(this.registerCertificateToWindowsToolStripMenuItem_Click);
            // 
            // setAsdefaultToolStripMenuItem
            // 
            this.setAsdefaultToolStripMenuItem.Name = "setAsdefaultToolStripMenuItem";
            resources.ApplyResources(this.setAsdefaultToolStripMenuItem, "setAsdefaultToolStripMenuItem");
            this.setAsdefaultToolStripMenuItem.Click += new System.EventHandler(this.setAsdefaultToolStripMenuItem_Click);
            // 
            // deleteCertificateonlyToolStripMenuItem
            // 
            this.deleteCertificateonlyToolStripMenuItem.Name = "deleteCertificateonlyToolStripMenuItem";
            resources.ApplyResources(this.deleteCertificateonlyToolStripMenuItem, "deleteCertificateonlyToolStripMenuItem");
            this.deleteCertificateonlyToolStripMenuItem.Click += new System.EventHandler(this.deleteCertificateonlyToolStripMenuItem_Click);
            // 
            // deleteCertificateIncludingkeysToolStripMenuItem
            // 
            this.deleteCertificateIncludingkeysToolStripMenuItem.Name = "deleteCertificateIncludingkeysToolStripMenuItem";
            resources.ApplyResources(this.deleteCertificateIncludingkeysToolStripMenuItem, "deleteCertificateIncludingkeysToolStripMenuItem");
            this.deleteCertificateIncludingkeysToolStripMenuItem.Click += new System.EventHandler(this.deleteCertificateIncludingkeysToolStripMenuItem_Click);
            // 
            // deletekeypairToolStripMenuItem
            // 
            this.deletekeypairToolStripMenuItem.Name = "deletekeypairToolStripMenuItem";
            resources.ApplyResources(this.deletekeypairToolStripMenuItem, "deletekeypairToolStripMenuItem");
            this.deletekeypairToolStripMenuItem.Click += new System.EventHandler(this.deletekeypairToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // changeTheCertificatelabelToolStripMenuItem
            // 
            this.changeTheCertificatelabelToolStripMenuItem.Name = "changeTheCertificatelabelToolStripMenuItem";
            resources.ApplyResources(this.changeTheCertificatelabelToolStripMenuItem, "changeTheCertificatelabelToolStripMenuItem");
            this.changeTheCertificatelabelToolStripMenuItem.Click += new System.EventHandler(this.changeTheCertificatelabelToolStripMenuItem_Click);
            // 
            // changeThepublicKeyLabelToolStripMenuItem
            // 
            this.changeThepublicKeyLabelToolStripMenuItem.Name = "changeThepublicKeyLabelToolStripMenuItem";
            resources.ApplyResources(this.changeThepublicKeyLabelToolStripMenuItem, "changeThepublicKeyLabelToolStripMenuItem");
            this.changeThepublicKeyLabelToolStripMenuItem.Click += new System.EventHandler(this.changeThepublicKeyLabelToolStripMenuItem_Click);
            // 
            // changeThePrivateKeyLabelToolStripMenuItem
            // 
            this.changeThePrivateKeyLabelToolStripMenuItem.Name = "changeThePrivateKeyLabelToolStripMenuItem";
            resources.ApplyResources(this.changeThePrivateKeyLabelToolStripMenuItem, "changeThePrivateKeyLabelToolStripMenuItem");
            this.changeThePrivateKeyLabelToolStripMenuItem.Click += new System.EventHandler(this.changeThePrivateKeyLabelToolStripMenuItem_Click);
            // 
            // dataObjectsToolStripMenuItem
            // 
            this.dataObjectsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restoreDOFromBackupToolStripMenuItem,
            this.importDOToolStripMenuItem,
            this.backupDOToolStripMenuItem,
            this.exportDOToolStripMenuItem,
            this.deleteDOToolStripMenuItem,
            this.changeDOLabelToolStripMenuItem});
            this.dataObjectsToolStripMenuItem.Name = "dataObjectsToolStripMenuItem";
            resources.ApplyResources(this.dataObjectsToolStripMenuItem, "dataObjectsToolStripMenuItem");
            // 
            // restoreDOFromBackupToolStripMenuItem
            // 
            this.restoreDOFromBackupToolStripMenuItem.Name = "restoreDOFromBackupToolStripMenuItem";
            resources.ApplyResources(this.restoreDOFromBackupToolStripMenuItem, "restoreDOFromBackupToolStripMenuItem");
            this.restoreDOFromBackupToolStripMenuItem.Click += new System.EventHandler(this.restoreFromBackupToolStripMenuItem_Click);
            // 
            // importDOToolStripMenuItem
            // 
            this.importDOToolStripMenuItem.Name = "importDOToolStripMenuItem";
            resources.ApplyResources(this.importDOToolStripMenuItem, "importDOToolStripMenuItem");
            this.importDOToolStripMenuItem.Click += new System.EventHandler(this.importDOToolStripMenuItem_Click);
            // 
            // backupDOToolStripMenuItem
            // 
            this.backupDOToolStripMenuItem.Name = "backupDOToolStripMenuItem";
            resources.ApplyResources(this.backupDOToolStripMenuItem, "backupDOToolStripMenuItem");
            this.backupDOToolStripMenuItem.Click += new System.EventHandler(this.backupDOToolStripMenuItem_Click);
            // 
            // exportDOToolStripMenuItem
            // 
            this.exportDOToolStripMenuItem.Name = "exportDOToolStripMenuItem";
            resources.ApplyResources(this.exportDOToolStripMenuItem, "exportDOToolStripMenuItem");
            this.exportDOToolStripMenuItem.Click += new System.EventHandler(this.exportDOToolStripMenuItem_Click);
            // 
            // deleteDOToolStripMenuItem
            // 
            this.deleteDOToolStripMenuItem.Name = "deleteDOToolStripMenuItem";
            resources.ApplyResources(this.deleteDOToolStripMenuItem, "deleteDOToolStripMenuItem");
            this.deleteDOToolStripMenuItem.Click += new System.EventHandler(this.deleteDOToolStripMenuItem_Click);
            // 
            // changeDOLabelToolStripMenuItem
            // 
            this.changeDOLabelToolStripMenuItem.Name = "changeDOLabelToolStripMenuItem";
            resources.ApplyResources(this.changeDOLabelToolStripMenuItem, "changeDOLabelToolStripMenuItem");
            this.changeDOLabelToolStripMenuItem.Click += new System.EventHandler(this.changeDOLabelToolStripMenuItem_Click);
            // 
            // pINAndPUKToolStripMenuItem
            // 
            this.pINAndPUKToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.verifyPINToolStripMenuItem,
            this.changePINToolStripMenuItem,
            this.unlockPINToolStripMenuItem,
            this.changePUKToolStripMenuItem});
            this.pINAndPUKToolStripMenuItem.Name = "pINAndPUKToolStripMenuItem";
            resources.ApplyResources(this.pINAndPUKToolStripMenuItem, "pINAndPUKToolStripMenuItem");
            // 
            // verifyPINToolStripMenuItem
            // 
            this.verifyPINToolStripMenuItem.Name = "verifyPINToolStripMenuItem";
            resources.ApplyResources(this.verifyPINToolStripMenuItem, "verifyPINToolStripMenuItem");
            this.verifyPINToolStripMenuItem.Click += new System.EventHandler(this.verifyPINToolStripMenuItem_Click);
            // 
            // changePINToolStripMenuItem
            // 
            this.changePINToolStripMenuItem.Name = "changePINToolStripMenuItem";
            resources.ApplyResources(this.changePINToolStripMenuItem, "changePINToolStripMenuItem");
            this.changePINToolStripMenuItem.Click += new System.EventHandler(this.changePINToolStripMenuItem_Click);
            // 
            // unlockPINToolStripMenuItem
            // 
            this.unlockPINToolStripMenuItem.Name = "unlockPINToolStripMenuItem";
            resources.ApplyResources(this.unlockPINToolStripMenuItem, "unlockPINToolStripMenuItem");
            this.unlockPINToolStripMenuItem.Click += new System.EventHandler(this.unlockPINToolStripMenuItem_Click);
            // 
            // changePUKToolStripMenuItem
            // 
            this.changePUKToolStripMenuItem.Name = "changePUKToolStripMenuItem";
            resources.ApplyResources(this.changePUKToolStripMenuItem, "changePUKToolStripMenuItem");
            this.changePUKToolStripMenuItem.Click += new System.EventHandler(this.changePUKToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutTelvaTorManagerToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // aboutTelvaTorManagerToolStripMenuItem
            // 
            this.aboutTelvaTorManagerToolStripMenuItem.Name = "aboutTelvaTorManagerToolStripMenuItem";
            resources.ApplyResources(this.aboutTelvaTorManagerToolStripMenuItem, "aboutTelvaTorManagerToolStripMenuItem");
            this.aboutTelvaTorManagerToolStripMenuItem.Click += new System.EventHandler(this.aboutTelvaTorManagerToolStripMenuItem_Click);
            // 
            // cardOpToolStrip
            // 
            resources.ApplyResources(this.cardOpToolStrip, "cardOpToolStrip");
            this.cardOpToolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cardOpToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bImportP12,
            this.bDisplayCert,
            this.bRegisterCert,
            this.bExportCert,
            this.bImportCert,
            this.toolStripSeparator1,
            this.bRestoreBackup,
            this.bImportData,
            this.bBackupData,
            this.toolStripSeparator2,
            this.bVerifyPin,
            this.bChangePin,
            this.bUnblockPIN,
            this.bChangePuk});
            this.cardOpToolStrip.Name = "cardOpToolStrip";
            // 
            // bImportP12
            // 
            this.bImportP12.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bImportP12, "bImportP12");
            this.bImportP12.Name = "bImportP12";
            this.bImportP12.Click += new System.EventHandler(this.bImportP12_Click);
            this.bImportP12.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bDisplayCert
            // 
            this.bDisplayCert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bDisplayCert, "bDisplayCert");
            this.bDisplayCert.Name = "bDisplayCert";
            this.bDisplayCert.Click += new System.EventHandler(this.bDisplayCert_Click);
            this.bDisplayCert.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bRegisterCert
            // 
            this.bRegisterCert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bRegisterCert, "bRegisterCert");
            this.bRegisterCert.Name = "bRegisterCert";
            this.bRegisterCert.Click += new System.EventHandler(this.bRegisterCert_Click);
            this.bRegisterCert.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bExportCert
            // 
            this.bExportCert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bExportCert, "bExportCert");
            this.bExportCert.Name = "bExportCert";
            this.bExportCert.Click += new System.EventHandler(this.bExportCert_Click);
            this.bExportCert.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bImportCert
            // 
            this.bImportCert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bImportCert, "bImportCert");
            this.bImportCert.Name = "bImportCert";
            this.bImportCert.Click += new System.EventHandler(this.bImportCert_Click);
            this.bImportCert.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // bRestoreBackup
            // 
            this.bRestoreBackup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bRestoreBackup, "bRestoreBackup");
            this.bRestoreBackup.Name = "bRestoreBackup";
            this.bRestoreBackup.Click += new System.EventHandler(this.bRestoreBackup_Click);
            this.bRestoreBackup.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bImportData
            // 
            this.bImportData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bImportData, "bImportData");
            this.bImportData.Name = "bImportData";
            this.bImportData.Click += new System.EventHandler(this.bImportData_Click);
            this.bImportData.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bBackupData
            // 
            this.bBackupData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bBackupData, "bBackupData");
            this.bBackupData.Name = "bBackupData";
            this.bBackupData.Click += new System.EventHandler(this.bBackupData_Click);
            this.bBackupData.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // bVerifyPin
            // 
            this.bVerifyPin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bVerifyPin, "bVerifyPin");
            this.bVerifyPin.Name = "bVerifyPin";
            this.bVerifyPin.Click += new System.EventHandler(this.bVerifyPin_Click);
            this.bVerifyPin.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bChangePin
            // 
            this.bChangePin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bChangePin, "bChangePin");
            this.bChangePin.Name = "bChangePin";
            this.bChangePin.Click += new System.EventHandler(this.bChangePin_Click);
            this.bChangePin.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bUnblockPIN
            // 
            this.bUnblockPIN.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bUnblockPIN, "bUnblockPIN");
            this.bUnblockPIN.Name = "bUnblockPIN";
            this.bUnblockPIN.Click += new System.EventHandler(this.bUnblockPIN_Click);
            this.bUnblockPIN.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bChangePuk
            // 
            this.bChangePuk.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bChangePuk, "bChangePuk");
            this.bChangePuk.Name = "bChangePuk";
            this.bChangePuk.Click += new System.EventHandler(this.bChangePuk_Click);
            this.bChangePuk.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            // 
            // bigButtonImages
            // 
            this.bigButtonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bigButtonImages.ImageStream")));
            this.bigButtonImages.TransparentColor = System.Drawing.Color.Transparent;
            this.bigButtonImages.Images.SetKeyName(0, "importPFX");
            this.bigButtonImages.Images.SetKeyName(1, "export_certif");
            this.bigButtonImages.Images.SetKeyName(2, "import_certif");
            this.bigButtonImages.Images.SetKeyName(3, "PIN_odblok");
            this.bigButtonImages.Images.SetKeyName(4, "PIN_over");
            this.bigButtonImages.Images.SetKeyName(5, "PIN_zmen");
            this.bigButtonImages.Images.SetKeyName(6, "PUK_zmen");
            this.bigButtonImages.Images.SetKeyName(7, "registr_certif_wind");
            this.bigButtonImages.Images.SetKeyName(8, "zaloha_dat_objektu");
            this.bigButtonImages.Images.SetKeyName(9, "zobraz_podrobnosti");
            this.bigButtonImages.Images.SetKeyName(10, "import_dat_objektu");
            this.bigButtonImages.Images.SetKeyName(11, "obnoveni_dat_objektu");
            // 
            // ManagerMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripKontejner);
            this.KeyPreview = true;
            this.MainMenuStrip = this.mainMenu;
            this.Name = "ManagerMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManagerMain_FormClosing);
            this.Shown += new System.EventHandler(this.ManagerMain_Shown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ManagerMain_KeyUp);
            this.toolStripKontejner.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripKontejner.BottomToolStripPanel.PerformLayout();
            this.toolStripKontejner.TopToolStripPanel.ResumeLayout(false);
            this.toolStripKontejner.TopToolStripPanel.PerformLayout();
            this.toolStripKontejner.ResumeLayout(false);
            this.toolStripKontejner.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.cardOpToolStrip.ResumeLayout(false);
            this.cardOpToolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
