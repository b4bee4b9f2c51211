/*
 * Shows the PKI objects of a card as a WinForms panel: one table row per object, a tabbed detail
 * area and a context menu of actions. ShowInfo takes a CardInfoFull snapshot, stores it in info
 * and builds one row per CKA_ID, with that id kept in the row's Tag. Every later handler
 * (selection, menu, double-click, delete) reads the Tag back and looks the object up in
 * info.PkiObjects, so ShowInfo must run before any of them. Selecting a row rebuilds only the tabs
 * that match the object's parts and tells the parent ManagerMain what is selected. The State
 * property saves the selected id and tab so they can be put back after the table is refilled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;
using System.Security.Cryptography.X509Certificates;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.utils.card;
using cz.ralnoria.telvator.manager.Properties;

namespace cz.ralnoria.telvator.manager {
  /// <summary>
  /// Panel<br/>
  /// Informace s seznamu PKI objektů na smartcardě.
  /// </summary>
  public class PKIView : InfoView {

    /// <summary>
    /// Snapshot returned by the State getter and read back by its setter; SelectedId stays null
    /// when no row was selected, and SelectedTabPageName stays null when no tab was active.
    /// </summary>
    class PKIViewState {
      public CKA_ID SelectedId;
      public string SelectedTabPageName;
    }

    /// <summary>
    /// Can be null; every use checks for this, and when it is null the Register menu item is hidden
    /// and the certificate page leaves out its registration row.
    /// </summary>
    private ICertificateRegistration certReg;

    /// <summary>
    /// Vzdálenost mezi spodním okrajem PKI listu a panelem notLoggedInPanel.
    /// </summary>
    private int distanceFromPkiToNotLoggedInPanel;

    private System.ComponentModel.IContainer components;
    private InfoTable pki;
    private InfoTableColumn colName;
    private Label label1;
    private InfoTableColumn colSubject;
    private InfoTableColumn colIssuer;
    private InfoTableColumn colValidTo;
    private InfoTableColumn colKeySize;
    private ImageList pkiIcons;
    private NotLoggedInPanel notLoggedInPanel;
    private TabControlWithColor tab;
    private ContextMenuStrip pkiContextMenu;
    private ToolStripMenuItem menuViewCertificate;
    private ToolStripMenuItem menuExportCertificate;
    private ToolStripMenuItem menuRegisterCertificate;
    private ToolStripMenuItem menuImportCertificate;
    private ToolStripMenuItem menuDeleteOnlyCertificate;
    private ToolStripMenuItem menuDeleteCertificateIncludingKeys;
    private ToolStripMenuItem menuSetAsDefault;
    private ToolStripMenuItem menuDeleteKeys;
    private ToolStripMenuItem menuChangeCertificateLabel;
    private ToolStripMenuItem menuChangePublicKeyLabel;
    private ToolStripMenuItem menuChangePrivateKeyLabel;
    private TabPage tabPageCert;
    private TabPage tabPagePubK;
    private TabPage tabPagePrivK;
    private InfoTable pkiInfoCert;
    private InfoTableColumn pkiInfProp;
    private InfoTableColumn pkiInfVal;
    private InfoTable pkiInfoPubK;
    private InfoTableColumn pkiInfProp2;
    private InfoTableColumn pkiInfVal2;
    private InfoTable pkiInfoPrivK;
    private InfoTableColumn pkiInfProp3;
    private InfoTableColumn pkiInfVal3;

    /// <summary>
    /// Doplní nezlomitelnou mezeru k popiskům záložek, které končí na "č".
    /// </summary>
    private void HackCzechLabels() {
      // Only these two tab pages are checked, and the text comes from resources, so this must run
      // after InitializeComponent; running it twice adds nothing more, because the text then ends
      // in the no-break space instead of "č".
      if (tabPagePrivK.Text.EndsWith("č")) {
        tabPagePrivK.Text += '\u00A0';
      }
      if (tabPagePubK.Text.EndsWith("č")) {
        tabPagePubK.Text += '\u00A0';
      }
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public PKIView() {
      // Created before InitializeComponent, so certReg is already set when any handler can fire.
      certReg = CertifcateRegistration.CreateInstance();
      InitializeComponent();
      HackCzechLabels();
      pki.PrepareContextMenu = new PrepareInfoTableContextMenu(PrepareContextMenu);
      tab.BackColor = System.Drawing.SystemColors.Window;
      colSubject.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      colIssuer.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      // Sorting the key size column as numbers makes "4096" sort after "512", which a text sort
      // would not do; the valid-to column is sorted as dates in the same way.
      colKeySize.SetValueKind(InfoTableSorterValueKind.NumberRightAlign).SetAutoResizeStyle(InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader);
      colValidTo.SetValueKind(InfoTableSorterValueKind.Date).SetAutoResizeStyle(InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader);
      pki.AllowSorting = true;
      // Stores the gap that the designer layout leaves between the table and the login panel, so
      // that PKIView_Resize can keep it: a panel Top of 400 and a table Bottom of 380 give 20.
      distanceFromPkiToNotLoggedInPanel = notLoggedInPanel.Top - pki.Bottom;
    }

    #region Pomocné metody

    /// <summary>
    /// Zformátuje pole byte na text.
    /// </summary>
    /// <param name="b"></param>
    /// <param name="start"></param>
    /// <param name="maxlength"></param>
    /// <returns></returns>
    private string FormatByteArray(byte[] b, int start, int maxlength) {
      StringBuilder sb = new StringBuilder();
      // Reads bytes from start up to start+maxlength or the end of the array, whichever comes
      // first: with 30 bytes, start 25 and maxlength 25, only 5 bytes are read, giving 10 hex
      // characters.
      for (int i = start; i < b.Length && i - start < maxlength; i++) {
        sb.Append(b[i].ToString("X2"));
      }
      return sb.ToString();
    }

    /// <summary>
    /// Zformátuje pole byte na text.
    /// </summary>
    /// <param name="b"></param>
    /// <returns></returns>
    private string FormatByteArray(byte[] b) {
      if (b == null) return null;
      return FormatByteArray(b, 0, b.Length);
    }

    /// <summary>
    /// Zformátuje pole byte na text bez mezer, přičemž výstup rozdělí do jednotlivých řádků.
    /// </summary>
    /// <param name="b"></param>
    /// <param name="width"></param>
    /// <returns></returns>
    private string[] FormatByteArrayToLines(byte[] b, int width) {
      // A null array gives no lines. Otherwise each line holds width bytes: a 256-byte modulus
      // with width 25 gives 11 lines, ten of 50 hex characters and a last one of 6 bytes, or 12
      // characters.
      if (b == null) return new string[0];
      List<string> lines = new List<string>();
      for (int i = 0; i < b.Length; i += width) {
        lines.Add(FormatByteArray(b, i, width));
      }
      return lines.ToArray();
    }

    /// <summary>
    /// Pokud text je prázdný nebo null, vrací text pro chybějící hodnotu, jinak vrací text.
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    private string ReplaceEmptyWithNone(string v) {
      if (v == null || v.Length == 0) return Resources.propNoValue;
      return v;
    }
    #endregion


    /// <summary>
    /// Zobrazí info o PKI (Certifikátech)
    /// </summary>
    /// <param name="info"></param>
    public void ShowInfo(CardInfoFull info) {
      // Clears the table and hides both the tab area and the login panel, because no row stays
      // selected. A null PkiObjects leaves the table empty and skips the column auto-size.
      this.info = info;
      pki.Items.Clear();
      notLoggedInPanel.Visible = tab.Visible = false;
      if (info.PkiObjects == null) return;
      foreach (KeyValuePair<CKA_ID, CardPkiObject> pair in info.PkiObjects) {
        InfoTableItem item = new InfoTableItem();
        // Sub-items follow the column order set in InitializeComponent (subject, issuer, valid-to,
        // name, key size). A row with a certificate shows the CNs, the expiry date and the
        // certificate label. A row with keys only shows a placeholder text, two blanks and the
        // public key label.
        if (pair.Value.Cert != null) {
          item.ImageKey = "klic_cert";
          if (pair.Value.X509Cert != null) {
            item.Text = GetCN(pair.Value.X509Cert.Subject);
            item.AddSubItem(GetCN(pair.Value.X509Cert.Issuer));
            item.AddSubItem(pair.Value.X509Cert.NotAfter.ToShortDateString());
          }
          else {
            item.Text = Resources.pkiNoX509;
            item.AddSubItem("");
            item.AddSubItem("");
          }
          item.AddSubItem(ReplaceEmptyWithNone(pair.Value.CertLabel));
        }
        else {
          item.ImageKey = "klic";
          item.Text = Resources.pkiNoCert;
          item.AddSubItem("");
          item.AddSubItem("");
          item.AddSubItem(ReplaceEmptyWithNone(pair.Value.PubLabel));
        }
        // Prefers the public key size and falls back to the size taken from the certificate; when
        // both are 0 the row shows 0 bits.
        int keySize = pair.Value.PubSize != 0 ? pair.Value.PubSize : pair.Value.X509KeySize;
        item.AddSubItem(keySize.ToString() + Resources.memStrBits);
        item.Tag = pair.Key;
        pki.Items.Add(item);
        // The panel is shown only inside the loop, so an empty list never shows it, even when the
        // user is not logged in.
        if (!info.IsLoggedIn) {
          notLoggedInPanel.Visible = true;
        }
      }
      pki.AutoSizeColumns();
    }
    /// <summary>
    /// Schraňuje stav tohoto Panelu - zda je tab aktivní a jaký je vybraný certifikát.
    /// </summary>
    public override object State {
      get {
        PKIViewState state = new PKIViewState();
        // Only the first selected row is saved.
        if (pki.SelectedItems.Count != 0) {
          state.SelectedId = pki.SelectedItems[0].Tag as CKA_ID;
        }
        if (tab.SelectedTab != null) {
          state.SelectedTabPageName = tab.SelectedTab.Name;
        }
        return state;
      }
      set {
        PKIViewState state = value as PKIViewState;
        if (state == null) return;
        // Clears every selection and then selects the first row whose Tag matches. Matching uses
        // CKA_ID's Equals, because the rows may have been rebuilt by ShowInfo since the state was
        // saved.
        foreach (InfoTableItem item in pki.Items) {
          if (item.Selected) item.Selected = false;
        }
        foreach (InfoTableItem item in pki.Items) {
          if (item.Tag.Equals(state.SelectedId)) {
            item.Selected = true;
            break;
          }
        }
        // Pages are matched by Name among those now in the tab control; if the saved page was
        // removed when the tabs were rebuilt, the current tab stays as it is.
        if (state.SelectedTabPageName != null) {
          foreach (TabPage page in tab.TabPages) {
            if (page.Name == state.SelectedTabPageName) {
              tab.SelectedTab = page;
            }
          }
        }
      }
    }

    #region Pomocné metody pro zobrazování

    /// <summary>
    /// Z X500 jména vrátí hodnotu segmentu "CN=", případně prázdný text.
    /// </summary>
    /// <param name="x500name"></param>
    /// <returns></returns>
    private string GetCN(string x500name) {
      // Returns the first trimmed segment that starts with "CN=", without that prefix: "O=Example,
      // CN=Test User" gives "Test User", and a name with no CN gives "".
      string[] split = x500name.Split(',');
      if (split == null || split.Length == 0) return "";
      for (int i = 0; i < split.Length; i++) {
        split[i] = split[i].Trim();
        if (split[i].StartsWith("CN=")) {
          return split[i].Substring(3);
        }
      }
      return "";
    }

    /// <summary>
    /// Puts the certificate page back into the tab control after the selection handler cleared it.
    /// The call order in pki_SelectionChanged fixes the tab order: certificate, public key, private
    /// key.
    /// </summary>
    private void InitCertPage(CardPkiObject obj) {
      tab.Controls.Add(tabPageCert);
      pkiInfoCert.Items.Clear();
      pkiInfoCert.AddPropAlways(Resources.pkiLabel, obj.CertLabel);
      pkiInfoCert.AddPropAlways(Resources.pkiID, obj.Id.ToString());
      X509Certificate2 cert = obj.X509Cert;
      if (cert != null) {
        // Size of the DER encoding held in RawData, given in bytes rather than bits.
        pkiInfoCert.AddPropAlways(Resources.pkiSize, cert.RawData.Length + Resources.strBytes);
        pkiInfoCert.AddPropAlways(Resources.pkiIssuedFor, GetCN(cert.Subject));
        pkiInfoCert.AddPropAlways(Resources.pkiPublisher, GetCN(cert.Issuer));
        pkiInfoCert.AddPropAlways(Resources.pkiValidFrom, cert.NotBefore.ToShortDateString());
        pkiInfoCert.AddPropAlways(Resources.pkiExpiresOn, cert.NotAfter.ToShortDateString());
        // The registration row is shown only when a registration service exists and the object has
        // CSP information to check against.
        if (certReg != null && obj.CertCspInfo != null) {
          pkiInfoCert.AddYesNoProperty(Resources.pkiCertRegistered, certReg.IsRegistered(cert, obj.CertCspInfo));
        }
        pkiInfoCert.AddYesNoProperty(Resources.pkiLogonToOS, obj.CertCanLoginOS);
      }
      // The default-certificate row appears only on cards that support a default certificate, even
      // for objects with no X.509 data.
      if (info.SupportsSetDefaultCertificate) {
        pkiInfoCert.AddYesNoProperty(Resources.pkiCertDefault, obj.Id == info.DefaultCertificate);
      }
      pkiInfoCert.AutoSizeColumns();
    }

    private void InitPubKPage(CardPkiObject obj) {
      tab.Controls.Add(tabPagePubK);
      pkiInfoPubK.Items.Clear();
      pkiInfoPubK.AddPropAlways(Resources.pkiLabel, obj.PubLabel);
      pkiInfoPubK.AddPropAlways(Resources.pkiID, obj.Id.ToString());
      pkiInfoPubK.AddPropAlways(Resources.pkiSize, obj.PubSize.ToString() + Resources.memStrBits);
      pkiInfoPubK.AddProp(Resources.pkiPubExp, FormatByteArray(obj.PubExponent));
      // 25 bytes per line; only the first line gets the modulus label, and the rest get an empty
      // label so the lines read as one value.
      string[] lines = FormatByteArrayToLines(obj.PubModulus, 25);
      for (int i = 0; i < lines.Length; i++) {
        pkiInfoPubK.AddPropAlways(i == 0 ? Resources.pkiModulus : "", lines[i]);
      }
      pkiInfoPubK.AutoSizeColumns();

    }

    /// <summary>
    /// The private key page shows only the label and the id.
    /// </summary>
    private void InitPrivKPage(CardPkiObject obj) {
      tab.Controls.Add(tabPagePrivK);
      pkiInfoPrivK.Items.Clear();
      pkiInfoPrivK.AddPropAlways(Resources.pkiLabel, obj.PrLabel);
      pkiInfoPrivK.AddPropAlways(Resources.pkiID, obj.Id.ToString());
      pkiInfoPrivK.AutoSizeColumns();
    }

    #endregion


    /// <summary>
    /// Reaguje na změnu výběru certifikátu. Nabízí záložky odpovídající charakteru vybraného certifikátu, naplňuje je daty, oznamuje rodiči změnu výběru certifikátu, aby se nastavilo správné kontextové menu.
    /// </summary>
    private void pki_SelectionChanged(object sender, EventArgs e) {
      // With no selection the tabs are hidden and the parent is told that the card itself is
      // selected again.
      if (pki.SelectedItems.Count == 0) {
        tab.Visible = false;
        FindParent<ManagerMain>().SelectedCard(info);
      }
      else {
        // Removes all pages, so that only those for the parts this object has (certificate, public
        // key, private key) are added back.
        tab.Controls.Clear();
        CKA_ID id = pki.SelectedItems[0].Tag as CKA_ID;
        CardPkiObject obj = info.PkiObjects[id];
        if (obj.Cert != null) {
          InitCertPage(obj);
        }
        if (obj.PubKey != null) {
          InitPubKPage(obj);
        }
        if (obj.PrKey != null) {
          InitPrivKPage(obj);
        }
        tab.Visible = true;
        // Also tells the parent whether this object may be made the default certificate.
        FindParent<ManagerMain>().SelectedPkiObject(info.PkiObjects[id], CanSetDefaultCert(info.PkiObjects[id]));
      }
      // Gives focus back to the table after the tab area has been rebuilt.
      pki.Select();
    }

    /// <summary>
    /// True only when the object allows it and is not already the card's default certificate.
    /// </summary>
    private bool CanSetDefaultCert(CardPkiObject obj) {
      return obj.CertCanBeSetDefault && obj.Id != info.DefaultCertificate;
    }
    /// <summary>
    /// Called by the table before its context menu opens. The object returned here is what the
    /// click handlers below read back through GetObjectForMenu, so they act on the row the menu was
    /// opened for. Any failure in the lookup reports false with a null object.
    /// </summary>
    private bool PrepareContextMenu(ContextMenuStrip ctxMenu, InfoTableItem itemForMenu, out object objectForMenu) {
      CardPkiObject obj;
      try {
        obj = info.PkiObjects[itemForMenu.Tag as CKA_ID];
      }
      catch {
        objectForMenu = null;
        return false;
      }
      // A row without a certificate offers only importing a certificate and deleting keys; a row
      // with one offers the certificate actions instead.
      if (obj.Cert == null) {
        menuViewCertificate.Enabled = false;
        menuExportCertificate.Enabled = false;
        menuRegisterCertificate.Enabled = false;
        menuImportCertificate.Enabled = true;
        menuDeleteOnlyCertificate.Enabled = false;
        menuDeleteCertificateIncludingKeys.Enabled = false;
        menuSetAsDefault.Enabled = false;
        menuDeleteKeys.Enabled = true;
        menuChangeCertificateLabel.Enabled = false;
      }
      else {
        menuViewCertificate.Enabled = true;
        menuExportCertificate.Enabled = true;
        menuRegisterCertificate.Enabled = obj.CertCanBeRegistered;
        menuImportCertificate.Enabled = false;
        menuDeleteOnlyCertificate.Enabled = true;
        // Deleting together with keys is offered only when the object has at least one key.
        menuDeleteCertificateIncludingKeys.Enabled = obj.PubKey != null || obj.PrKey != null;
        menuSetAsDefault.Enabled = CanSetDefaultCert(obj);
        menuDeleteKeys.Enabled = false;
        menuChangeCertificateLabel.Enabled = true;
      }
      menuChangePublicKeyLabel.Enabled = obj.PubKey != null;
      menuChangePrivateKeyLabel.Enabled = obj.PrKey != null;
      // Hidden rather than disabled when there is no registration service.
      menuRegisterCertificate.Visible = certReg != null;
      objectForMenu = obj;
      return true;
    }

    private void menuViewCertificate_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().ViewCertificate(ManagerPanel);
    }

    private void menuExportCertificate_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().ExportCertificate(ManagerPanel);
    }

    private void menuRegisterCertificate_Click(object sender, EventArgs e) {
      // Checks for null again, because certReg can be null even though the item was wired up.
      if (certReg != null) {
        pki.GetObjectForMenu<CardPkiObject>().RegisterCertificate(ManagerPanel, certReg);
      }
    }

    private void menuImportCertificate_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().ImportCertificate(ManagerPanel);
    }

    private void menuDeleteOnlyCertificate_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().DeleteCertOnly(ManagerPanel);
    }

    private void menuDeleteKeys_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().DeleteKeyPair(ManagerPanel);
    }

    private void menuDeleteCertificateIncludingKeys_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().DeletePki(ManagerPanel);
    }

    private void menuChangeCertificateLabel_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().ChangeCertLabel(ManagerPanel);
    }

    private void menuChangePrivateKeyLabel_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().ChangePrivLabel(ManagerPanel);
    }

    private void menuChangePublicKeyLabel_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().ChangePubLabel(ManagerPanel);
    }

    private void menuStrongKeyProtection_Click(object sender, EventArgs e) {
    }

    private void menuSetAsDefault_Click(object sender, EventArgs e) {
      pki.GetObjectForMenu<CardPkiObject>().SetAsDefaultCertificate(ManagerPanel);
    }

    /// <summary>
    /// Opens the certificate of the double-clicked row; any exception from the lookup or the viewer
    /// is discarded.
    /// </summary>
    private void pki_ItemDoubleClick(object sender, InfoTableItem item) {
      try {
        CardPkiObject obj = info.PkiObjects[item.Tag as CKA_ID];
        obj.ViewCertificate(ManagerPanel);
      }
      catch { }
    }

    /// <summary>
    /// A row with a certificate is deleted together with its keys; a row with keys only has its key
    /// pair deleted. Exceptions are discarded.
    /// </summary>
    private void pki_ItemDeleteCommand(object sender, InfoTableItem item) {
      try {
        CardPkiObject obj = info.PkiObjects[item.Tag as CKA_ID];
        if (obj.Cert != null) {
          obj.DeletePki(ManagerPanel);
        }
        else {
          obj.DeleteKeyPair(ManagerPanel);
        }
      }
      catch { }
    }

    private void notLoggedInPanel_LoginButtonClick(object sender, EventArgs e) {
      Login();
    }

    /// <summary>
    /// Nastaví vhodnou výšku PKI listu podle pozice notLoggedInPanel
    /// </summary>
    private void PKIView_Resize(object sender, EventArgs e) {
      // Keeps the stored gap above the login panel: a panel Top of 420, a table Top of 40 and a
      // gap of 20 give a height of 360. A result of 0 or less leaves the height unchanged.
      int h = notLoggedInPanel.Top - (pki.Top + distanceFromPkiToNotLoggedInPanel);
      if (h > 0) {
        pki.Height = h;
      }
    }

    /// <summary>
    /// Disposes the container that owns the context menu and image list before the base class
    /// disposes the controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the events. All three tab pages are added here, but
    /// pki_SelectionChanged replaces them on every selection. The image keys "klic" and "klic_cert"
    /// must match the ImageKey values set in ShowInfo, and the column order must match the sub-item
    /// order used there.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      ToolStripSeparator toolStripSeparator1;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PKIView));
      pki = new InfoTable();
      colSubject = new InfoTableColumn();
      colIssuer = new InfoTableColumn();
      colValidTo = new InfoTableColumn();
      colName = new InfoTableColumn();
      colKeySize = new InfoTableColumn();
      pkiContextMenu = new ContextMenuStrip(components);
      menuViewCertificate = new ToolStripMenuItem();
      menuExportCertificate = new ToolStripMenuItem();
      menuRegisterCertificate = new ToolStripMenuItem();
      menuImportCertificate = new ToolStripMenuItem();
      menuDeleteOnlyCertificate = new ToolStripMenuItem();
      menuDeleteCertificateIncludingKeys = new ToolStripMenuItem();
      menuSetAsDefault = new ToolStripMenuItem();
      menuDeleteKeys = new ToolStripMenuItem();
      menuChangeCertificateLabel = new ToolStripMenuItem();
      menuChangePublicKeyLabel = new ToolStripMenuItem();
      menuChangePrivateKeyLabel = new ToolStripMenuItem();
      pkiIcons = new ImageList(components);
      label1 = new Label();
      notLoggedInPanel = new NotLoggedInPanel();
      tab = new TabControlWithColor();
      tabPageCert = new TabPage();
      pkiInfoCert = new InfoTable();
      pkiInfProp = new InfoTableColumn();
      pkiInfVal = new InfoTableColumn();
      tabPagePubK = new TabPage();
      pkiInfoPubK = new InfoTable();
      pkiInfProp2 = new InfoTableColumn();
      pkiInfVal2 = new InfoTableColumn();
      tabPagePrivK = new TabPage();
      pkiInfoPrivK = new InfoTable();
      pkiInfProp3 = new InfoTableColumn();
      pkiInfVal3 = new InfoTableColumn();
      toolStripSeparator1 = new ToolStripSeparator();
      ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
      pkiContextMenu.SuspendLayout();
      tab.SuspendLayout();
      tabPageCert.SuspendLayout();
      tabPagePubK.SuspendLayout();
      tabPagePrivK.SuspendLayout();
      SuspendLayout();
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
      // 
      // pki
      // 
      resources.ApplyResources(pki, "pki");
      pki.Columns.AddRange(new InfoTableColumn[] { colSubject, colIssuer, colValidTo, colName, colKeySize });
      pki.CopyWholeRow = true;
      pki.CtxMenu = pkiContextMenu;
      pki.ImageList = pkiIcons;
      pki.Name = "pki";
      pki.ItemDoubleClick += new ItemDoubleClickEventHandler(pki_ItemDoubleClick);
      pki.SelectionChanged += new EventHandler(pki_SelectionChanged);
      pki.ItemDeleteCommand += new ItemDeleteCommandEventHandler(pki_ItemDeleteCommand);
      // 
      // colSubject
      // 
      colSubject.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(colSubject, "colSubject");
      // 
      // colIssuer
      // 
      colIssuer.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(colIssuer, "colIssuer");
      // 
      // colValidTo
      // 
      colValidTo.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(colValidTo, "colValidTo");
      // 
      // colName
      // 
      colName.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(colName, "colName");
      // 
      // colKeySize
      // 
      colKeySize.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(colKeySize, "colKeySize");
      // 
      // pkiContextMenu
      // 
      pkiContextMenu.Items.AddRange(new ToolStripItem[] {
        menuViewCertificate,
        menuExportCertificate,
        menuRegisterCertificate,
        menuImportCertificate,
        toolStripSeparator1,
        menuDeleteOnlyCertificate,
        menuDeleteCertificateIncludingKeys,
        menuSetAsDefault,
        menuDeleteKeys,
        toolStripSeparator2,
        menuChangeCertificateLabel,
        menuChangePublicKeyLabel,
        menuChangePrivateKeyLabel });
      pkiContextMenu.Name = "pkiContextMenu";
      resources.ApplyResources(pkiContextMenu, "pkiContextMenu");
      // 
      // menuViewCertificate
      // 
      menuViewCertificate.Name = "menuViewCertificate";
      resources.ApplyResources(menuViewCertificate, "menuViewCertificate");
      menuViewCertificate.Click += new EventHandler(menuViewCertificate_Click);
      // 
      // menuExportCertificate
      // 
      menuExportCertificate.Name = "menuExportCertificate";
      resources.ApplyResources(menuExportCertificate, "menuExportCertificate");
      menuExportCertificate.Click += new EventHandler(menuExportCertificate_Click);
      // 
      // menuRegisterCertificate
      // 
      menuRegisterCertificate.Name = "menuRegisterCertificate";
      resources.ApplyResources(menuRegisterCertificate, "menuRegisterCertificate");
      menuRegisterCertificate.Click += new EventHandler(menuRegisterCertificate_Click);
      // 
      // menuImportCertificate
      // 
      menuImportCertificate.Name = "menuImportCertificate";
      resources.ApplyResources(menuImportCertificate, "menuImportCertificate");
      menuImportCertificate.Click += new EventHandler(menuImportCertificate_Click);
      // 
      // menuDeleteOnlyCertificate
      // 
      menuDeleteOnlyCertificate.Name = "menuDeleteOnlyCertificate";
      resources.ApplyResources(menuDeleteOnlyCertificate, "menuDeleteOnlyCertificate");
      menuDeleteOnlyCertificate.Click += new EventHandler(menuDeleteOnlyCertificate_Click);
      // 
      // menuDeleteCertificateIncludingKeys
      // 
      menuDeleteCertificateIncludingKeys.Name = "menuDeleteCertificateIncludingKeys";
      resources.ApplyResources(menuDeleteCertificateIncludingKeys, "menuDeleteCertificateIncludingKeys");
      menuDeleteCertificateIncludingKeys.Click += new EventHandler(menuDeleteCertificateIncludingKeys_Click);
      // 
      // menuSetAsDefault
      // 
      menuSetAsDefault.Name = "menuSetAsDefault";
      resources.ApplyResources(menuSetAsDefault, "menuSetAsDefault");
      menuSetAsDefault.Click += new EventHandler(menuSetAsDefault_Click);
      // 
      // menuDeleteKeys
      // 
      menuDeleteKeys.Name = "menuDeleteKeys";
      resources.ApplyResources(menuDeleteKeys, "menuDeleteKeys");
      menuDeleteKeys.Click += new EventHandler(menuDeleteKeys_Click);
      // 
      // menuChangeCertificateLabel
      // 
      menuChangeCertificateLabel.Name = "menuChangeCertificateLabel";
      resources.ApplyResources(menuChangeCertificateLabel, "menuChangeCertificateLabel");
      menuChangeCertificateLabel.Click += new EventHandler(menuChangeCertificateLabel_Click);
      // 
      // menuChangePublicKeyLabel
      // 
      menuChangePublicKeyLabel.Name = "menuChangePublicKeyLabel";
      resources.ApplyResources(menuChangePublicKeyLabel, "menuChangePublicKeyLabel");
      menuChangePublicKeyLabel.Click += new EventHandler(menuChangePublicKeyLabel_Click);
      // 
      // menuChangePrivateKeyLabel
      // 
      menuChangePrivateKeyLabel.Name = "menuChangePrivateKeyLabel";
      resources.ApplyResources(menuChangePrivateKeyLabel, "menuChangePrivateKeyLabel");
      menuChangePrivateKeyLabel.Click += new EventHandler(menuChangePrivateKeyLabel_Click);
      // 
      // pkiIcons
      // 
      pkiIcons.ImageStream = (ImageListStreamer)resources.GetObject("pkiIcons.ImageStream");
      pkiIcons.TransparentColor = System.Drawing.Color.Transparent;
      pkiIcons.Images.SetKeyName(0, "klic");
      pkiIcons.Images.SetKeyName(1, "klic_cert");
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // notLoggedInPanel
      // 
      resources.ApplyResources(notLoggedInPanel, "notLoggedInPanel");
      notLoggedInPanel.BackColor = System.Drawing.SystemColors.Control;
      notLoggedInPanel.Name = "notLoggedInPanel";
      notLoggedInPanel.LoginButtonClick += new EventHandler(notLoggedInPanel_LoginButtonClick);
      // 
      // tab
      // 
      resources.ApplyResources(tab, "tab");
      tab.Controls.Add(tabPageCert);
      tab.Controls.Add(tabPagePubK);
      tab.Controls.Add(tabPagePrivK);
      tab.Name = "tab";
      tab.SelectedIndex = 0;
      // 
      // tabPageCert
      // 
      tabPageCert.Controls.Add(pkiInfoCert);
      resources.ApplyResources(tabPageCert, "tabPageCert");
      tabPageCert.Name = "tabPageCert";
      tabPageCert.UseVisualStyleBackColor = true;
      // 
      // pkiInfoCert
      // 
      pkiInfoCert.Columns.AddRange(new InfoTableColumn[] { pkiInfProp, pkiInfVal });
      resources.ApplyResources(pkiInfoCert, "pkiInfoCert");
      pkiInfoCert.Name = "pkiInfoCert";
      // 
      // pkiInfProp
      // 
      pkiInfProp.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(pkiInfProp, "pkiInfProp");
      // 
      // pkiInfVal
      // 
      pkiInfVal.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(pkiInfVal, "pkiInfVal");
      // 
      // tabPagePubK
      // 
      tabPagePubK.Controls.Add(pkiInfoPubK);
      resources.ApplyResources(tabPagePubK, "tabPagePubK");
      tabPagePubK.Name = "tabPagePubK";
      tabPagePubK.UseVisualStyleBackColor = true;
      // 
      // pkiInfoPubK
      // 
      pkiInfoPubK.Columns.AddRange(new InfoTableColumn[] { pkiInfProp2, pkiInfVal2 });
      resources.ApplyResources(pkiInfoPubK, "pkiInfoPubK");
      pkiInfoPubK.Name = "pkiInfoPubK";
      // 
      // pkiInfProp2
      // 
      pkiInfProp2.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(pkiInfProp2, "pkiInfProp2");
      // 
      // pkiInfVal2
      // 
      pkiInfVal2.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(pkiInfVal2, "pkiInfVal2");
      // 
      // tabPagePrivK
      // 
      tabPagePrivK.Controls.Add(pkiInfoPrivK);
      resources.ApplyResources(tabPagePrivK, "tabPagePrivK");
      tabPagePrivK.Name = "tabPagePrivK";
      tabPagePrivK.UseVisualStyleBackColor = true;
      // 
      // pkiInfoPrivK
      // 
      pkiInfoPrivK.Columns.AddRange(new InfoTableColumn[] { pkiInfProp3, pkiInfVal3 });
      resources.ApplyResources(pkiInfoPrivK, "pkiInfoPrivK");
      pkiInfoPrivK.Name = "pkiInfoPrivK";
      // 
      // pkiInfProp3
      // 
      pkiInfProp3.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(pkiInfProp3, "pkiInfProp3");
      // 
      // pkiInfVal3
      // 
      pkiInfVal3.AutoResizeStyle = InfoTableColumnAutoResizeStyle.AutoResizeToItemsOrHeader;
      resources.ApplyResources(pkiInfVal3, "pkiInfVal3");
      // 
      // PKIView
      // 
      BackColor = System.Drawing.SystemColors.Window;
      Controls.Add(tab);
      Controls.Add(notLoggedInPanel);
      Controls.Add(pki);
      Controls.Add(label1);
      MinimumSize = new System.Drawing.Size(455, 500);
      Name = "PKIView";
      resources.ApplyResources(this, "$this");
      Resize += new EventHandler(PKIView_Resize);
      pkiContextMenu.ResumeLayout(false);
      tab.ResumeLayout(false);
      tabPageCert.ResumeLayout(false);
      tabPagePubK.ResumeLayout(false);
      tabPagePrivK.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
