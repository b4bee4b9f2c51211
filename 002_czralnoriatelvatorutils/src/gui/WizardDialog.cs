/*
 * Hosts an ordered list of wizard pages in one panel of a fixed dialog and shows one page at a
 * time. On load it sizes every page and the form to the largest page, adds and initializes the
 * pages, then activates the first one. Next and Back build a cancellable event args naming the
 * target page, pass it to the active page, and switch pages unless it was cancelled. Finish and
 * Cancel close the form. While closing, each page may ask to wait; the form then refuses to close
 * until pages report back through hidePendingUpdate, which closes it with OK or Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    public class WizardDialog : Form {
        #region public properties

        public List<WizardPage> pages {
            get {
                return _pages;
            }
        }
        List<WizardPage> _pages = new List<WizardPage>();
        #endregion

        /// <summary>
        /// Null until the first successful activation; every navigation hook does nothing while it
        /// is null.
        /// </summary>
        WizardPage _activePage;
        /// <summary>
        /// Set only after the Finish handlers accept; decides whether closing yields
        /// DialogResult.OK or Cancel.
        /// </summary>
        bool finish;
        /// <summary>
        /// Moves NONE to WAITING when a page asks to wait while closing, and WAITING to DONE once
        /// no page is pending.
        /// </summary>
        WaitState waitState;

        enum WaitState {
            NONE,
            WAITING,
            DONE
        }
        public WizardDialog() {
            InitializeComponent();
            // These margins let resizeToFit rebuild the form size around any page size, keeping
            // the button area and borders as designed.
            clientHeightMinusPageHeight = ClientSize.Height - pagePanel.Height;
            clientWidthMinusPageWidth = ClientSize.Width - pagePanel.Width;
        }

        private void WizardDialog_Load(object sender, EventArgs e) {
            // With no pages every button is disabled and no page is ever shown.
            if (_pages.Count == 0) {
                setWizardButtons(WizardButtons.None);
                return;
            }
            resizeToFit();
            
            foreach (WizardPage p in _pages) {
                p.Visible = false;
                pagePanel.Controls.Add(p);
                // Pages added here are initialized once; the Contains check in
                // setActivePage(WizardPage) keeps them from being initialized again.
                p.onWizardInit(new EventArgs());
            }
            setActivePage(0);
        }

        int clientHeightMinusPageHeight;
        int clientWidthMinusPageWidth;

        void resizeToFit() {
            // Width starts at the button panel width so the dialog never gets narrower than its
            // buttons. Example: pages 300x200 and 400x150 with a 350 wide button panel give
            // 400x200 for every page.
            Size maxPageSize= new Size(buttonPanel.Width,0);
            foreach (WizardPage p in _pages) {
                if ( p.Width > maxPageSize.Width) maxPageSize.Width = p.Width;
                if ( p.Height > maxPageSize.Height) maxPageSize.Height = p.Height;
            }
            foreach (WizardPage p in _pages) {
                p.Size = maxPageSize;
            }
            // The difference between outer and client size is the frame, which has to be added
            // back to get the outer size.
            Size borderSize = Size - ClientSize;
            Size requiredSize = maxPageSize + borderSize + new Size(clientWidthMinusPageWidth,clientHeightMinusPageHeight);
            // Half of the growth is taken from Left and Top so the form stays centered; growing 40
            // pixels wider moves Left 20 to the left.
            this.Left -= (requiredSize.Width - this.Size.Width)/2;
            this.Top -= (requiredSize.Height - this.Size.Height)/2;
            this.Size = requiredSize;
        }
        /// <summary>
        /// Matches by Name and returns the first match, so duplicate names resolve to the earlier
        /// page; null when nothing matches.
        /// </summary>
        WizardPage findPage(string pageName) {
            foreach (WizardPage page in _pages) {
                if (page.Name == pageName) {
                    return page;
                }
            }
            return null;
        }

        void setActivePage(int pageIndex) {
            if (pageIndex < 0 || pageIndex >= _pages.Count) {
                throw new ArgumentOutOfRangeException("pageIndex");
            }
            setActivePage(_pages[pageIndex]);
        }

        void setActivePage(string newPageName) {
            WizardPage page = findPage(newPageName);
            if (page == null) {
                throw new Exception(string.Format("Can't find page named {0}", newPageName));
            }
            setActivePage(page);
        }

        /// <summary>
        /// The new page is shown and made active before onSetActive runs, so the page can inspect
        /// itself as active; on cancel the previous page is restored. Afterwards every page except
        /// the active one is hidden, and if the first activation is cancelled no page is visible at
        /// all.
        /// </summary>
        void setActivePage(WizardPage newPage) {
            WizardPage oldPage = _activePage;
            
            // A page that was not in the list at load time is added and initialized on its first
            // activation.
            if (!pagePanel.Controls.Contains(newPage)) { 
                pagePanel.Controls.Add(newPage);
                newPage.onWizardInit(new EventArgs());
            }

            
            newPage.Visible = true;
            _activePage = newPage;

            CancelEventArgs e = new CancelEventArgs();
            newPage.onSetActive(e);
            if (e.Cancel) {
                newPage.Visible = false;
                _activePage = oldPage;
            }
            foreach (WizardPage page in _pages) {
                if (page != _activePage) {
                    page.Visible = false;
                }
            }
        }

        #region internal methods called by wizard pages
        /// <summary>
        /// Finish or FinishDisabled replaces Next with Finish, and FinishDisabled disables it even
        /// when Finish is also set. Enter is bound to Finish, or to Next only when the Next flag is
        /// present; otherwise AcceptButton keeps its previous value. CancelDisabled disables both
        /// the Cancel button and the control box.
        /// </summary>
        protected internal void setWizardButtons(WizardButtons buttons) {
            backButton.Enabled = !((buttons & WizardButtons.Back) == 0);
            if (((buttons & WizardButtons.Finish) != 0) || ((buttons & WizardButtons.FinishDisabled) != 0)) {
                finishButton.Visible = true;
                finishButton.Enabled = (buttons & WizardButtons.FinishDisabled) == 0;
                nextButton.Visible = false;
                nextButton.Enabled = false;
                AcceptButton = finishButton;
            } else {
                finishButton.Visible = false;
                finishButton.Enabled = false;
                nextButton.Visible = true;
                nextButton.Enabled = !((buttons & WizardButtons.Next) == 0);
                if ((buttons & WizardButtons.Next) != 0) {
                    AcceptButton = nextButton;
                }
            }
            ControlBox = (buttons & WizardButtons.CancelDisabled) == 0;
            cancelButton.Enabled = (buttons & WizardButtons.CancelDisabled) == 0;
        }
        /// <summary>
        /// Allows wizard pages to enable/disable the next or finish button as needed
        /// </summary>
        public void setContinuationButtonEnabled(bool enabled) {
            // Only the visible one of Next and Finish is changed, so the other keeps the state
            // setWizardButtons gave it.
            if (finishButton.Visible) {
                finishButton.Enabled = enabled;
            }
            if (nextButton.Visible) {
                nextButton.Enabled = enabled;
            }
        }

        /// <summary>
        /// Takes the same path as a Next click, so pages can advance without the button.
        /// </summary>
        internal void goNext() {
            WizardPageEventArgs e = preChangePage(+1);
            onWizardNext(e);
            postChangePage(e);
        }
        #endregion

        #region page access methods

        public WizardPage getActivePage() {
            return _activePage;
        }
        /// <summary>
        /// Linear search by reference; returns -1 when no page is active.
        /// </summary>
        public int getActiveIndex() {
            WizardPage page = getActivePage();
            for (int i = 0; i < _pages.Count; i++) {
                if (page == _pages[i]) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A target beyond either end falls back to the current index. On the last of three pages,
        /// index 2 plus 1 gives 3, so the same page is named and reactivated.
        /// </summary>
        WizardPageEventArgs preChangePage(int delta) {
            int currentIdx = getActiveIndex();
            int newIdx = currentIdx + delta;
            if (newIdx < 0 || newIdx >= _pages.Count) {
                newIdx = currentIdx;
            }
            WizardPage newPage = _pages[newIdx];
            WizardPageEventArgs e = new WizardPageEventArgs();
            e.newPage = newPage.Name;
            e.Cancel = false;
            return e;
        }
        /// <summary>
        /// Navigation goes by the name held in the args, so a handler that changes newPage sends
        /// the wizard to that page instead.
        /// </summary>
        void postChangePage(WizardPageEventArgs e) {            
            if (!e.Cancel) {
                setActivePage(e.newPage);
            }
        }
        #endregion
        #region internal UI events

        private void nextButton_Click(object sender, EventArgs e) {
            goNext();
        }

        private void backButton_Click(object sender, EventArgs e) {
            WizardPageEventArgs eBack = preChangePage(-1);
            onWizardBack(eBack);
            postChangePage(eBack);
        }

        /// <summary>
        /// finish is set before Close so FormClosing skips the cancel handler and reports OK.
        /// </summary>
        private void finishButton_Click(object sender, EventArgs e) {
            CancelEventArgs eFinish = new CancelEventArgs();
            onWizardFinish(eFinish);
            if (eFinish.Cancel) return;
            finish = true;
            Close();
        }

        /// <summary>
        /// Any close without finish, including the control box, goes through onWizardCancel in
        /// FormClosing.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e) {
            finish = false;
            Close();
        }

        /// <summary>
        /// During WAITING every close is refused. DONE means the pending work has ended, so the
        /// form closes at once without notifying the pages again.
        /// </summary>
        private void WizardDialog_FormClosing(object sender, FormClosingEventArgs e) {
            if (waitState == WaitState.WAITING) {
                e.Cancel= true; return;
            }
            if (waitState == WaitState.DONE) {
                this.DialogResult = finish ? DialogResult.OK : DialogResult.Cancel;
                return;
            }
            if (!finish) {
                onWizardCancel(e);
            }
            if (e.Cancel) return; 
            // check for pending activity
            bool anyHide = false;
            // Every page gets onWizardDone even after an earlier one asked to wait, because the
            // call runs before the flags are combined.
            foreach (WizardPage p in _pages) {
                WizardDoneEventArgs doneArgs = new WizardDoneEventArgs();
                p.onWizardDone(doneArgs);
                p.hidePending = doneArgs.wait;
                anyHide = anyHide || doneArgs.wait;
            }
            if (!anyHide) {
                this.DialogResult = finish ? DialogResult.OK : DialogResult.Cancel;
                return;
            }
            // The close is cancelled and all controls are disabled so the user cannot act while
            // pages finish.
            e.Cancel = true;
            ControlBox = false;
            cancelButton.Enabled = false;
            backButton.Enabled = false;
            nextButton.Enabled = false;
            finishButton.Enabled = false;
            // don't close; only notify of pending activity
            waitState = WaitState.WAITING;
        }

        // called from pages
        internal void hidePendingUpdate() {
            // Ignored unless a close is waiting. When no page is pending anymore, the state
            // becomes DONE and Close runs through Invoke on the form's thread, which lets pages
            // call this from other threads.
            if (waitState != WaitState.WAITING) {
                return;
            }
            // check for pending activity
            bool anyHide = false;
            foreach (WizardPage p in _pages) {
                anyHide = anyHide || p.hidePending;
            }
            if (!anyHide) {
                waitState = WaitState.DONE;
                this.Invoke(new MethodInvoker(delegate() {
                    Close();
                }));
            }
        }
        #endregion
        #region overridable methods
        /// <summary>
        /// Each hook forwards to the active page; a subclass can override them to step in before or
        /// instead of the page.
        /// </summary>
        protected virtual void onWizardCancel(CancelEventArgs e) {
            if (_activePage != null)
                _activePage.onWizardCancel(e);
        }

        protected virtual void onWizardNext(WizardPageEventArgs e) {
            if (_activePage != null)
                _activePage.onWizardNext(e);
        }

        protected virtual void onWizardBack(WizardPageEventArgs e) {
            if (_activePage != null)
                _activePage.onWizardBack(e);
        }

        protected virtual void onWizardFinish(System.ComponentModel.CancelEventArgs e) {
            if (_activePage != null)
                _activePage.onWizardFinish(e);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region initialization
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// Initializes all Controls 
        /// </summary>
        void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardDialog));
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.finishButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.horizontalRule1 = new cz.ralnoria.telvator.utils.gui.HorizontalRule();
            this.pagePanel = new System.Windows.Forms.Panel();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.AccessibleDescription = null;
            this.buttonPanel.AccessibleName = null;
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.BackgroundImage = null;
            this.buttonPanel.Controls.Add(this.finishButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.backButton);
            this.buttonPanel.Controls.Add(this.nextButton);
            this.buttonPanel.Controls.Add(this.horizontalRule1);
            this.buttonPanel.Font = null;
            this.buttonPanel.Name = "buttonPanel";
            // 
            // finishButton
            // 
            this.finishButton.AccessibleDescription = null;
            this.finishButton.AccessibleName = null;
            resources.ApplyResources(this.finishButton, "finishButton");
            this.finishButton.BackgroundImage = null;
            this.finishButton.Font = null;
            this.finishButton.Name = "finishButton";
            this.finishButton.UseVisualStyleBackColor = true;
            this.finishButton.Click += new System.EventHandler(this.finishButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = null;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // backButton
            // 
            this.backButton.AccessibleDescription = null;
            this.backButton.AccessibleName = null;
            resources.ApplyResources(this.backButton, "backButton");
            this.backButton.BackgroundImage = null;
            this.backButton.Font = null;
            this.backButton.Name = "backButton";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.AccessibleDescription = null;
            this.nextButton.AccessibleName = null;
            resources.ApplyResources(this.nextButton, "nextButton");
            this.nextButton.BackgroundImage = null;
            this.nextButton.Font = null;
            this.nextButton.Name = "nextButton";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // horizontalRule1
            // 
            this.horizontalRule1.AccessibleDescription = null;
            this.horizontalRule1.AccessibleName = null;
            resources.ApplyResources(this.horizontalRule1, "horizontalRule1");
            this.horizontalRule1.BackgroundImage = null;
            this.horizontalRule1.DarkColor = System.Drawing.SystemColors.ControlDark;
            this.horizontalRule1.Edge = cz.ralnoria.telvator.utils.gui.RuleEdge.Top;
            this.horizontalRule1.Font = null;
            this.horizontalRule1.LightColor = System.Drawing.SystemColors.ControlLightLight;
            this.horizontalRule1.Name = "horizontalRule1";
            // 
            // pagePanel
            // 
            this.pagePanel.AccessibleDescription = null;
            this.pagePanel.AccessibleName = null;
            resources.ApplyResources(this.pagePanel, "pagePanel");
            this.pagePanel.BackgroundImage = null;
            this.pagePanel.Font = null;
            this.pagePanel.Name = "pagePanel";
            // 
            // WizardDialog
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.pagePanel);
            this.Controls.Add(this.buttonPanel);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardDialog";
            this.Load += new System.EventHandler(this.WizardDialog_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardDialog_FormClosing);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        System.ComponentModel.IContainer components;
        Panel buttonPanel;
        Button cancelButton;
        Button nextButton;
        Button backButton;
        HorizontalRule horizontalRule1;
        Button finishButton;
        /// <summary>
        /// Parent of all pages; only the active page is left visible.
        /// </summary>
        Panel pagePanel;
        #endregion
    }
}
