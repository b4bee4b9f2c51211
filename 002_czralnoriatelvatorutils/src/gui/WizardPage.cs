/*
 * Provides the base pages for a wizard dialog. WizardPage declares the wizard's events for
 * activation, next, back, finish, cancel, init and done, and raises each through a public virtual
 * on... method that does nothing when no handler is attached. Handlers receiving CancelEventArgs
 * can veto a step by setting Cancel. Pages reach their dialog through ParentForm, so
 * setWizardButtons, hidingDone and goNext work only while the page sits on a WizardDialog.
 * WizardPageWithBanner adds a banner docked at the top of the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui
{
    /// <summary>
    /// Makes setActive the event the forms designer wires up by default.
    /// </summary>
    [DefaultEvent("setActive")]
    public class WizardPage : System.Windows.Forms.UserControl
    {
        [Category("Wizard")]
        public event System.ComponentModel.CancelEventHandler setActive;
        [Category("Wizard")]
        public event WizardPageEventHandler wizardNext;
        [Category("Wizard")]
        public event WizardPageEventHandler wizardBack;
        [Category("Wizard")]
        public event System.ComponentModel.CancelEventHandler wizardFinish;
        [Category("Wizard")]
        public event System.ComponentModel.CancelEventHandler wizardCancel;
        [Category("Wizard")]
        public event System.EventHandler wizardInit;
        [Category("Wizard")]
        public event WizardDoneEventHandler wizardDone;

        /// <summary>
        /// Cleared by hidingDone just before it calls hidePendingUpdate on the wizard.
        /// </summary>
        internal bool hidePending = false;

        public WizardPage()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();                
        }


        /// <summary>
        /// Each on... method passes this page as sender, and overriding one lets a subclass run
        /// code before its handlers or instead of them.
        /// </summary>
        public virtual void onSetActive(System.ComponentModel.CancelEventArgs e)
        {
            if (setActive != null) setActive(this, e);
        }

        public virtual void onWizardNext(WizardPageEventArgs e)
        {
            if (wizardNext != null) wizardNext(this, e);
        }

        public virtual void onWizardBack(WizardPageEventArgs e)
        {
            if (wizardBack != null) wizardBack(this, e);
        }

        public virtual void onWizardFinish(System.ComponentModel.CancelEventArgs e)
        {
            if (wizardFinish != null) wizardFinish(this, e);
        }

        public virtual void onWizardInit(System.EventArgs e)
        {
            if (wizardInit != null) wizardInit(this, e);
        }

        public virtual void onWizardDone(WizardDoneEventArgs e)
        {
            if (wizardDone != null) wizardDone(this, e);
        }

        public virtual void onWizardCancel(System.ComponentModel.CancelEventArgs e)
        {
            if (wizardCancel != null) wizardCancel(this, e);
        }

        /// <summary>
        /// This is a direct cast: a parent form of another type throws InvalidCastException, and a
        /// page with no parent form yields null.
        /// </summary>
        protected WizardDialog getWizard()
        {
            return (WizardDialog)ParentForm;
        }

        /// <summary>
        /// Only the active page may change the buttons, so a call from an inactive page is silently
        /// ignored.
        /// </summary>
        protected void setWizardButtons(WizardButtons buttons)
        {
            WizardDialog wnd = getWizard();
            if (wnd.getActivePage() == this) wnd.setWizardButtons(buttons);
        }

        protected void hidingDone()
        {
            // The flag is reset before the wizard is notified, so the wizard already sees the page
            // as no longer hiding.
            hidePending = false;
            getWizard().hidePendingUpdate();
        }

        protected void goNext()
        {
            getWizard().goNext();
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// Required designer variable.
        private System.ComponentModel.IContainer components;

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WizardPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "WizardPage";
            this.ResumeLayout(false);

        }
        #endregion
    }

    public class WizardPageWithBanner : WizardPage
    {
        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// Required designer variable.
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Public, which lets derived pages such as BackupRestorePage2 apply resources to the
        /// banner in their own InitializeComponent.
        /// </summary>
        public WizardBanner wizardBanner1;
        

        public WizardPageWithBanner()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.wizardBanner1 = new WizardBanner();
            this.SuspendLayout();
            // 
            // wizardBanner1
            // 
            this.wizardBanner1.BackColor = System.Drawing.SystemColors.Window;
            this.wizardBanner1.Dock = System.Windows.Forms.DockStyle.Top;
            this.wizardBanner1.image = null;
            this.wizardBanner1.imageWidth = 25;
            this.wizardBanner1.Location = new System.Drawing.Point(0, 0);
            this.wizardBanner1.Margin = new System.Windows.Forms.Padding(4);
            this.wizardBanner1.Name = "wizardBanner1";
            this.wizardBanner1.Size = new System.Drawing.Size(502, 91);
            this.wizardBanner1.Subtitle = "Subtitle";
            this.wizardBanner1.TabIndex = 0;
            this.wizardBanner1.Title = "Title";
            this.wizardBanner1.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            // 
            // WizardPageWithBanner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.wizardBanner1);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "WizardPageWithBanner";
            this.Size = new System.Drawing.Size(502, 412);
            this.ResumeLayout(false);

        }
        #endregion


    }
}
