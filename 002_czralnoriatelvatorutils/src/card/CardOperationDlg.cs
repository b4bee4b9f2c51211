using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.card {
    /// <summary>
    /// A card operation; its result goes back through param.
    /// </summary>
    public delegate void CardOperationProc(object param);

    /// <summary>
    /// Modal "working" window shown while a card operation runs on another thread, so the UI
    /// stays painted while, for example, a PIN pad waits for the PIN.
    /// </summary>
    public class CardOperationDlg : Form {
        private CardOperationProc proc;
        private object param;
        private Exception error;
        private bool running;

        public CardOperationDlg() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs proc(param) behind the modal window and returns the exception it threw, as thrown,
        /// or null.
        /// </summary>
        public static Exception Start(IWin32Window owner, string text, CardOperationProc proc, object param) {
            using (CardOperationDlg dlg = new CardOperationDlg()) {
                dlg.lblText.Text = text;
                dlg.proc = proc;
                dlg.param = param;
                dlg.ShowDialog(owner);
                return dlg.error;
            }
        }

        /// <summary>
        /// Runs the operation like Start; a failure is shown to the user and gives false.
        /// </summary>
        public static bool StartAndCheck(IWin32Window owner, string text, CardOperationProc proc, object param) {
            Exception ex = Start(owner, text, proc, param);
            if (ex != null) {
                TelvaTorApplication.ShowError(owner, ex.Message);
                return false;
            }
            return true;
        }

        private void CardOperationDlg_Shown(object sender, EventArgs e) {
            running = true;
            Thread t = new Thread(delegate() {
                try {
                    proc(param);
                } catch (Exception ex) {
                    error = ex;
                }
                BeginInvoke(new MethodInvoker(delegate() {
                    running = false;
                    Close();
                }));
            });
            t.IsBackground = true;
            t.Start();
        }

        private void CardOperationDlg_FormClosing(object sender, FormClosingEventArgs e) {
            // The window stays until the operation ends.
            e.Cancel = running;
        }

        private Label lblText;
        private ProgressBar progress;

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CardOperationDlg));
            this.lblText = new Label();
            this.progress = new ProgressBar();
            this.SuspendLayout();
            this.lblText.Location = new Point(12, 12);
            this.lblText.Size = new Size(296, 34);
            this.lblText.Name = "lblText";
            this.progress.Location = new Point(12, 52);
            this.progress.Size = new Size(296, 18);
            this.progress.Style = ProgressBarStyle.Marquee;
            this.progress.Name = "progress";
            this.ClientSize = new Size(320, 84);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.progress);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "CardOperationDlg";
            resources.ApplyResources(this, "$this");
            this.Shown += new EventHandler(this.CardOperationDlg_Shown);
            this.FormClosing += new FormClosingEventHandler(this.CardOperationDlg_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
