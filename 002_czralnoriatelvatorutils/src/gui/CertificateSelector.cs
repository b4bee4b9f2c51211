using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace cz.ralnoria.telvator.utils.gui
{
    /// <summary>
    /// Enables the user to select a certificate from available stores and present it as a list.
    /// </summary>
    public class CertificateSelector : UserControl
    {
        /// <summary>
        /// Shared with the DefaultValue attribute below. The field itself starts false anyway.
        /// </summary>
        const bool defaultShowValidOnly = false;

        cz.ralnoria.telvator.utils.gui.certificateselector.ICertStorePkcsProvider pkcsProvider;
        public cz.ralnoria.telvator.utils.gui.certificateselector.ICertStorePkcsProvider PkcsProvider
        {
            get { return this.pkcsProvider; }
            set
            {
                if (pkcsProvider != null)
                    pkcsProvider.PkcsCertificateListUpdate -= pkcsProvider_PkcsCertificateListUpdate;
                this.pkcsProvider = value;
                if (pkcsProvider != null)
                {
                    // List updates reload the view only while the token store is the one shown;
                    // see pkcsProvider_PkcsCertificateListUpdate.
                    pkcsProvider.PkcsCertificateListUpdate += new
                        cz.ralnoria.telvator.utils.gui.certificateselector.PkcsCertificateListUpdateEventHandler(pkcsProvider_PkcsCertificateListUpdate);
                }
            }
        }

        /// <summary>
        /// Occurs when the size of some column has changed.
        /// </summary>
        public event ColumnSizeChangedEventHandler ColumnSizeChanged;
        public delegate void ColumnSizeChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Creates new instance of CertificateSelector.
        /// The users can add and remove certificates to
        /// get by <see cref="SelectedCertificates"/> property.
        /// <para>Default stores to look for are: MY and file.</para>
        /// </summary>
        public CertificateSelector()
        {
            InitializeComponent();
            this.lblAvailableCertificates.Text =
                cz.ralnoria.telvator.utils.Properties.Resources.lblAvailableCertificates;
            this.addToSelectionToolStripMenuItem.Text =
                cz.ralnoria.telvator.utils.Properties.Resources.menuAddToSelection;
            this.showDetailsToolStripMenuItem.Text =
                cz.ralnoria.telvator.utils.Properties.Resources.menuShowDetails;
            this.showDetailsToolStripMenuItem1.Text =
                cz.ralnoria.telvator.utils.Properties.Resources.menuShowDetails;
            this.removeFromTheSelectionToolStripMenuItem.Text =
                cz.ralnoria.telvator.utils.Properties.Resources.menuRemoveFromSelection;
            this.lstSource.DoubleClickCustomHandler = new CertListView.CertificateDoubleClickedProc(CertDClick);
            this.lstDest.DoubleClickCustomHandler = new CertListView.CertificateDoubleClickedProc(CertDClick);
            // Must follow InitializeComponent, because the setter fills cmbSourceStore and
            // selecting an entry reads that store into lstSource.
            AvailableStores = CertificateSelectorStore.WINSTORE_MY | CertificateSelectorStore.CER_FILE;
        }

        /// <summary>
        /// Sets or gets the destination list label.
        /// </summary>
        [Localizable(true)]
        public string DestinationListLabel
        {
            get { return this.lblDestination.Text; }
            set { this.lblDestination.Text = value; }
        }

        /// <summary>
        /// A callback procedure to validate added certificates.
        /// If dontShowUI == true, you shoudn't show UI to user.
        /// </summary>
        public delegate bool ValidateProc(X509Certificate2 cert, bool dontShowUI);

        /// <summary>
        /// A callback procedure to validate certificate, e. g. check whether it's for encryption etc.
        /// </summary>
        [Localizable(false)]
        public ValidateProc ValidateCertificate
        {
            get { return this.validateCert; }
            set
            {
                this.validateCert = value;
                // Refilters the source list at once with the new callback.
                UpdateSourceView();
            }
        }
        private ValidateProc validateCert;

        /// <summary>
        /// Sets true if the only valid certificates should be shown.
        /// </summary>
        [DefaultValue(defaultShowValidOnly)]
        [Localizable(false)]
        public bool ShowValidCertificatesOnly
        {
            get { return this.showValidOnly; }
            set
            {
                this.showValidOnly = value;
                // Refilters the source list at once.
                UpdateSourceView();
            }
        }
        bool showValidOnly;

        public X509Certificate2Collection SelectedCertificates
        {
            get
            {
                return this.lstDest.GetCertificates();
            }
            set
            {
                // Each current selection goes back through the no-event path, so listeners hear of
                // the replacement only once, at the end. A certificate that is not in the shown
                // store leaves the selection without reappearing in the source list.
                foreach (X509Certificate2 cert in lstDest.GetCertificates())
                {
                    RmToSourceNoEvent(new X509Certificate2[] { cert });
                }
                // New values go straight into the destination without the ValidateCertificate
                // callback. Duplicates are skipped, and certificates the shown store lacks are
                // still accepted.
                foreach (X509Certificate2 cert in value)
                {
                    if (lstSource.Contains(cert)) lstSource.RemoveCertificate(cert);
                    if (!lstDest.Contains(cert)) lstDest.AddCertificate(cert);
                }
                if (SelectedCertificatesChanged != null)
                    SelectedCertificatesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the selection has been changed.
        /// </summary>
        public event SelectedCertificatesChangedEventHandler SelectedCertificatesChanged;
        public delegate void SelectedCertificatesChangedEventHandler(object sender, EventArgs e);

        CertificateSelectorStore availStores;
        /// <summary>
        /// Keep this in step with the value assigned in the constructor, or the designer will
        /// serialize the wrong default.
        /// </summary>
        [Localizable(false)]
        [DefaultValue(CertificateSelectorStore.WINSTORE_MY | CertificateSelectorStore.CER_FILE)]
        public CertificateSelectorStore AvailableStores
        {
            get { return availStores; }
            set
            {
                availStores = value;
                int MYIndex = -1;
                int OtherPeopleIndex = -1;
                int FileIndex = -1;
                this.cmbSourceStore.Items.Clear();
                if ((value & CertificateSelectorStore.WINSTORE_MY) == CertificateSelectorStore.WINSTORE_MY)
                {
                    MYIndex = this.cmbSourceStore.Items.Add(new
                        cz.ralnoria.telvator.utils.gui.certificateselector.CertStoreMy());
                }
                if ((value & CertificateSelectorStore.WINSTORE_OTHER_PEOPLE) == CertificateSelectorStore.WINSTORE_OTHER_PEOPLE)
                {
                    OtherPeopleIndex = this.cmbSourceStore.Items.Add(
                        new cz.ralnoria.telvator.utils.gui.certificateselector.CertStoreOtherPeople());
                }
                if ((value & CertificateSelectorStore.CER_FILE) == CertificateSelectorStore.CER_FILE)
                {
                    FileIndex = this.cmbSourceStore.Items.Add(
                        new cz.ralnoria.telvator.utils.gui.certificateselector.CertStoreFile());
                }
                if ((value & CertificateSelectorStore.PKCS_MODULE) == CertificateSelectorStore.PKCS_MODULE)
                {
                    this.cmbSourceStore.Items.Add(
                        new cz.ralnoria.telvator.utils.gui.certificateselector.CertStorePkcs(this));
                }
                // Preferred default order is the personal store, then other people, then file. The
                // token module is chosen only when it is the sole entry. Setting SelectedIndex
                // raises SelectedIndexChanged, which loads the store.
                if ((this.cmbSourceStore.SelectedIndex < 0) && (this.cmbSourceStore.Items.Count > 0))
                {
                    if (MYIndex != -1) this.cmbSourceStore.SelectedIndex = MYIndex;
                    else if (OtherPeopleIndex != -1) this.cmbSourceStore.SelectedIndex = OtherPeopleIndex;
                    else if (FileIndex != -1) this.cmbSourceStore.SelectedIndex = FileIndex;
                    else this.cmbSourceStore.SelectedIndex = 0;
                }
            }
        }

        #region Private helper methods
        private void ReadStoreIntoList()
        {
            X509Certificate2Collection certs;
            if (this.cmbSourceStore.SelectedItem != null)
            {
                cz.ralnoria.telvator.utils.gui.certificateselector.CertStoreForSelection cs =
                    (cz.ralnoria.telvator.utils.gui.certificateselector.CertStoreForSelection)cmbSourceStore.SelectedItem;

                certs = cs.GetCertificates();
            }
            else
            {
                // With no store selected, the source list is cleared instead of keeping stale
                // entries.
                certs = new X509Certificate2Collection();
            }
            // The full, unfiltered contents of the store are kept, so changes to the filter and
            // removals from the selection can restore entries.
            allSourceCertificates = certs;
            UpdateSourceView();
        }

        X509Certificate2Collection allSourceCertificates;

        private void cmbSourceStore_SelectedIndexChanged(object sender, EventArgs e)
        {
            ReadStoreIntoList();
        }

        /// <summary>
        /// The display filter runs for every certificate on each refresh, so the callback is told
        /// not to show UI. With no callback, everything passes.
        /// </summary>
        private bool ValidateCertIfRequired(X509Certificate2 c)
        {
            if (ShowValidCertificatesOnly && ValidateCertificate != null)
            {
                return ValidateCertificate(c, true);
            }
            else
            {
                return true;
            }
        }

        private void UpdateSourceView()
        {
            // Null until a store has been read. With no available stores nothing is ever selected,
            // so this stays null and filter changes do nothing.
            if (allSourceCertificates == null) return;
            X509Certificate2Collection notSel = new X509Certificate2Collection();
            foreach (X509Certificate2 cert in allSourceCertificates)
            {
                // Certificates already selected are kept out of the source list, so switching
                // stores or refiltering never shows one on both sides.
                if (lstDest.Contains(cert)) continue;
                if (!ValidateCertIfRequired(cert)) continue;
                notSel.Add(cert);
            }
            this.lstSource.SetCertificates(notSel);
        }

        private void AddToDest(X509Certificate2[] certs) {
            foreach (X509Certificate2 cert in certs)
            {
                // Adding always asks the callback, with UI allowed, whether or not
                // ShowValidCertificatesOnly is set. A rejected certificate stays in the source
                // list.
                if ((ValidateCertificate == null)
                    || (ValidateCertificate(cert, false)))
                {
                    if (!lstDest.Contains(cert))
                        lstDest.AddCertificate(cert);
                    lstSource.RemoveCertificate(cert);
                }
            }
            // Raised even when the callback rejected every certificate and nothing changed.
            if (SelectedCertificatesChanged != null)
                SelectedCertificatesChanged(this, EventArgs.Empty);
        }

        private void RmToSourceNoEvent(X509Certificate2[] certs)
        {
            foreach (X509Certificate2 cert in certs)
            {
                lstDest.RemoveCertificate(cert);
                // A removed certificate returns to the source list only if it belongs to the store
                // now shown and passes the display filter. Otherwise it just drops out of the
                // selection.
                if (allSourceCertificates != null
                    && allSourceCertificates.Contains(cert)
                    && ValidateCertIfRequired(cert))
                    lstSource.AddCertificate(cert);
            }
        }

        private void RmToSource(X509Certificate2[] certs)
        {
            RmToSourceNoEvent(certs);
            if (SelectedCertificatesChanged != null)
                SelectedCertificatesChanged(this, EventArgs.Empty);
        }

        private void AddSelected()
        {
            AddToDest(this.lstSource.SelectedCertificates);
        }
        #endregion

        #region Event Handlers
        private void bAdd_Click(object sender, EventArgs e)
        {
            AddSelected();
        }

        private void RemoveSelected()
        {
            RmToSource(this.lstDest.SelectedCertificates);
        }

        private void bRm_Click(object sender, EventArgs e)
        {
            RemoveSelected();
        }

        private void addToSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddSelected();
        }

        private void removeFromTheSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveSelected();
        }

        private void CertDClick(object list, X509Certificate2 cert)
        {
            // Anything other than lstSource is treated as the destination list.
            if (list == this.lstSource)
            {
                AddToDest(new X509Certificate2[] { cert });
            }
            else
            {
                RmToSource(new X509Certificate2[] { cert });
            }
        }

        private void showDetailsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item under the context menu carries its certificate in Tag.
            X509Certificate2 cert = (X509Certificate2)this.lstSource.ItemForMenu.Tag;
            ViewCertificateOKSCrypt.Display(cert, this);
        }

        private void showDetailsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            X509Certificate2 cert = (X509Certificate2)this.lstDest.ItemForMenu.Tag;
            ViewCertificateOKSCrypt.Display(cert, this);
        }

        private void pkcsProvider_PkcsCertificateListUpdate(object sender, EventArgs e)
        {
            // Updates from the provider are ignored while another store is shown. They are picked
            // up when that store is selected again.
            if ((this.cmbSourceStore.SelectedItem != null) &&
                (this.cmbSourceStore.SelectedItem is
                    cz.ralnoria.telvator.utils.gui.certificateselector.CertStorePkcs))
            {
                ReadStoreIntoList();
            }
        }
        #endregion

        /// <summary>
        /// Splits the width evenly around the fixed middle panel. For example, with Width 769 and a
        /// middle width of 36, each side gets (769 - 36) / 2 = 366. The middle panel starts at 366,
        /// the right panel at 402, and each list is 360 wide. An odd remainder pixel is dropped.
        /// </summary>
        private void CertificateSelector_SizeChanged(object sender, EventArgs e)
        {
            // resize
            this.panLeft.Width = this.panRight.Width = (this.Width - this.panMiddle.Width) / 2;
            this.panLeft.Left = 0;
            this.panMiddle.Left = panLeft.Width;
            this.panRight.Left = panLeft.Width + panMiddle.Width;
            this.lstSource.Width = panLeft.Width - 6;
            this.lstDest.Width = panRight.Width - 6;
            this.panMiddle.Height = this.Height - panMiddle.Top;
            // Centres the add and remove buttons vertically in the middle column.
            this.panControls.Top = panMiddle.Height / 2 - panControls.Height / 2;
            this.panLeft.Height = this.panRight.Height = this.Height;
            this.lstSource.Height = this.panLeft.Height - this.lstSource.Top - 3;
            this.lstDest.Height = this.panRight.Height - this.lstDest.Top - 3;
            // Keeps the store combo right-aligned with the source list.
            this.cmbSourceStore.Left = this.lstSource.Right - this.cmbSourceStore.Width;
            // Raised after the layout is done, so handlers read the new values from
            // LeftPanelWidth, RightPanelXPosition and RightPanelWidth.
            if (this.ColumnSizeChanged != null)
                ColumnSizeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Left panel width
        /// </summary>
        public int LeftPanelWidth
        {
            get { return this.panLeft.Width; }
        }

        /// <summary>
        /// Right panel position
        /// </summary>
        public int RightPanelXPosition
        {
            get { return this.panRight.Left; }
        }

        /// <summary>
        /// Right panel width
        /// </summary>
        public int RightPanelWidth
        {
            get { return this.panRight.Width; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
                PkcsProvider = null;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private CertListView lstDest;
        private CertListView lstSource;
        private System.Windows.Forms.Label lblAvailableCertificates;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.Button bRm;
        private System.Windows.Forms.ComboBox cmbSourceStore;
        private System.Windows.Forms.Label lblDestination;
        private System.Windows.Forms.ContextMenuStrip ctxMenuSource;
        private System.Windows.Forms.ToolStripMenuItem addToSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showDetailsToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ctxMenuDest;
        private System.Windows.Forms.ToolStripMenuItem removeFromTheSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showDetailsToolStripMenuItem1;
        private System.Windows.Forms.Panel panControls;
        private System.Windows.Forms.Panel panMiddle;
        private System.Windows.Forms.Panel panLeft;
        private System.Windows.Forms.Panel panRight;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblAvailableCertificates = new System.Windows.Forms.Label();
            this.bAdd = new System.Windows.Forms.Button();
            this.bRm = new System.Windows.Forms.Button();
            this.cmbSourceStore = new System.Windows.Forms.ComboBox();
            this.lblDestination = new System.Windows.Forms.Label();
            this.ctxMenuSource = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuDest = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeFromTheSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDetailsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.panLeft = new System.Windows.Forms.Panel();
            this.lstSource = new CertListView();
            this.panMiddle = new System.Windows.Forms.Panel();
            this.panControls = new System.Windows.Forms.Panel();
            this.panRight = new System.Windows.Forms.Panel();
            this.lstDest = new CertListView();
            this.ctxMenuSource.SuspendLayout();
            this.ctxMenuDest.SuspendLayout();
            this.panLeft.SuspendLayout();
            this.panMiddle.SuspendLayout();
            this.panControls.SuspendLayout();
            this.panRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAvailableCertificates
            // 
            this.lblAvailableCertificates.AutoSize = true;
            this.lblAvailableCertificates.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAvailableCertificates.Location = new System.Drawing.Point(3, 9);
            this.lblAvailableCertificates.Name = "lblAvailableCertificates";
            this.lblAvailableCertificates.Size = new System.Drawing.Size(112, 13);
            this.lblAvailableCertificates.TabIndex = 0;
            this.lblAvailableCertificates.Text = "lblAvailableCertificates";
            // 
            // bAdd
            // 
            this.bAdd.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.bAdd.Location = new System.Drawing.Point(5, 3);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(27, 23);
            this.bAdd.TabIndex = 3;
            this.bAdd.Text = ">>";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bRm
            // 
            this.bRm.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.bRm.Location = new System.Drawing.Point(5, 32);
            this.bRm.Name = "bRm";
            this.bRm.Size = new System.Drawing.Size(27, 23);
            this.bRm.TabIndex = 4;
            this.bRm.Text = "<<";
            this.bRm.UseVisualStyleBackColor = true;
            this.bRm.Click += new System.EventHandler(this.bRm_Click);
            // 
            // cmbSourceStore
            // 
            this.cmbSourceStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSourceStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSourceStore.FormattingEnabled = true;
            this.cmbSourceStore.Location = new System.Drawing.Point(192, 6);
            this.cmbSourceStore.Name = "cmbSourceStore";
            this.cmbSourceStore.Size = new System.Drawing.Size(150, 21);
            this.cmbSourceStore.TabIndex = 1;
            this.cmbSourceStore.SelectedIndexChanged += new System.EventHandler(this.cmbSourceStore_SelectedIndexChanged);
            // 
            // lblDestination
            // 
            this.lblDestination.AutoSize = true;
            this.lblDestination.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDestination.Location = new System.Drawing.Point(3, 9);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new System.Drawing.Size(70, 13);
            this.lblDestination.TabIndex = 5;
            this.lblDestination.Text = "lblDestination";
            // 
            // ctxMenuSource
            // 
            this.ctxMenuSource.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToSelectionToolStripMenuItem,
            this.showDetailsToolStripMenuItem});
            this.ctxMenuSource.Name = "ctxMenuSource";
            this.ctxMenuSource.Size = new System.Drawing.Size(190, 48);
            // 
            // addToSelectionToolStripMenuItem
            // 
            this.addToSelectionToolStripMenuItem.Name = "addToSelectionToolStripMenuItem";
            this.addToSelectionToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.addToSelectionToolStripMenuItem.Text = "menuAddToSelection";
            this.addToSelectionToolStripMenuItem.Click += new System.EventHandler(this.addToSelectionToolStripMenuItem_Click);
            // 
            // showDetailsToolStripMenuItem
            // 
            this.showDetailsToolStripMenuItem.Name = "showDetailsToolStripMenuItem";
            this.showDetailsToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.showDetailsToolStripMenuItem.Text = "menuShowDetails";
            this.showDetailsToolStripMenuItem.Click += new System.EventHandler(this.showDetailsToolStripMenuItem_Click);
            // 
            // ctxMenuDest
            // 
            this.ctxMenuDest.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeFromTheSelectionToolStripMenuItem,
            this.showDetailsToolStripMenuItem1});
            this.ctxMenuDest.Name = "ctxMenuSource";
            this.ctxMenuDest.Size = new System.Drawing.Size(225, 48);
            // 
            // removeFromTheSelectionToolStripMenuItem
            // 
            this.removeFromTheSelectionToolStripMenuItem.Name = "removeFromTheSelectionToolStripMenuItem";
            this.removeFromTheSelectionToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
            this.removeFromTheSelectionToolStripMenuItem.Text = "menuRemoveFromSelection";
            this.removeFromTheSelectionToolStripMenuItem.Click += new System.EventHandler(this.removeFromTheSelectionToolStripMenuItem_Click);
            // 
            // showDetailsToolStripMenuItem1
            // 
            this.showDetailsToolStripMenuItem1.Name = "showDetailsToolStripMenuItem1";
            this.showDetailsToolStripMenuItem1.Size = new System.Drawing.Size(224, 22);
            this.showDetailsToolStripMenuItem1.Text = "menuShowDetails";
            this.showDetailsToolStripMenuItem1.Click += new System.EventHandler(this.showDetailsToolStripMenuItem1_Click);
            // 
            // panLeft
            // 
            this.panLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panLeft.Controls.Add(this.lblAvailableCertificates);
            this.panLeft.Controls.Add(this.cmbSourceStore);
            this.panLeft.Controls.Add(this.lstSource);
            this.panLeft.Location = new System.Drawing.Point(0, 0);
            this.panLeft.Name = "panLeft";
            this.panLeft.Size = new System.Drawing.Size(345, 195);
            this.panLeft.TabIndex = 0;
            // 
            // lstSource
            // 
            this.lstSource.AllowSorting = true;
            this.lstSource.SortColumn = 0;
            this.lstSource.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.lstSource.CtxMenu = this.ctxMenuSource;
            this.lstSource.Location = new System.Drawing.Point(3, 33);
            this.lstSource.MultiSelect = true;
            this.lstSource.Name = "lstSource";
            this.lstSource.Size = new System.Drawing.Size(339, 159);
            this.lstSource.TabIndex = 2;
            // 
            // panMiddle
            // 
            this.panMiddle.Controls.Add(this.panControls);
            this.panMiddle.Location = new System.Drawing.Point(367, 33);
            this.panMiddle.Name = "panMiddle";
            this.panMiddle.Size = new System.Drawing.Size(36, 162);
            this.panMiddle.TabIndex = 7;
            // 
            // panControls
            // 
            this.panControls.Controls.Add(this.bAdd);
            this.panControls.Controls.Add(this.bRm);
            this.panControls.Location = new System.Drawing.Point(0, 52);
            this.panControls.Name = "panControls";
            this.panControls.Size = new System.Drawing.Size(36, 58);
            this.panControls.TabIndex = 7;
            // 
            // panRight
            // 
            this.panRight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panRight.Controls.Add(this.lblDestination);
            this.panRight.Controls.Add(this.lstDest);
            this.panRight.Location = new System.Drawing.Point(419, 0);
            this.panRight.Name = "panRight";
            this.panRight.Size = new System.Drawing.Size(350, 195);
            this.panRight.TabIndex = 8;
            // 
            // lstDest
            // 
            this.lstDest.AllowSorting = true;
            this.lstDest.SortColumn = 0;
            this.lstDest.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.lstDest.CtxMenu = this.ctxMenuDest;
            this.lstDest.Location = new System.Drawing.Point(3, 33);
            this.lstDest.MultiSelect = true;
            this.lstDest.Name = "lstDest";
            this.lstDest.Size = new System.Drawing.Size(344, 159);
            this.lstDest.TabIndex = 6;
            // 
            // CertificateSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panLeft);
            this.Controls.Add(this.panRight);
            this.Controls.Add(this.panMiddle);
            this.Name = "CertificateSelector";
            this.Size = new System.Drawing.Size(769, 195);
            this.SizeChanged += new System.EventHandler(this.CertificateSelector_SizeChanged);
            this.ctxMenuSource.ResumeLayout(false);
            this.ctxMenuDest.ResumeLayout(false);
            this.panLeft.ResumeLayout(false);
            this.panLeft.PerformLayout();
            this.panMiddle.ResumeLayout(false);
            this.panControls.ResumeLayout(false);
            this.panRight.ResumeLayout(false);
            this.panRight.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
