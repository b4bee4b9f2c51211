using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    /// <summary>
    /// Small modal window shown while a module is unloaded. The work runs on a worker thread, so the
    /// UI thread keeps pumping messages for the card threads that Invoke onto it while they stop.
    /// </summary>
    internal class PkcsModuleUnloadingDlg : Form
    {
        private ThreadStart work;
        private Exception error;
        private bool done;

        private PkcsModuleUnloadingDlg(ThreadStart work)
        {
            this.work = work;
            Text = "PKCS #11";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 60);
            Label label = new Label();
            label.Text = "Unloading PKCS #11 module...";
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            Controls.Add(label);
            Shown += delegate { new Thread(Run).Start(); };
            FormClosing += delegate(object s, FormClosingEventArgs e) { e.Cancel = !done; };
        }

        private void Run()
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                error = e;
            }
            done = true;
            BeginInvoke(new MethodInvoker(Close));
        }

        /// <summary>
        /// Calls before, unloads the module, then calls after (either event may be null); an error
        /// of any step is rethrown to the caller.
        /// </summary>
        public static void ProcessUnloading(PkcsModuleSelector sender, PkcsSelectorBeforeUnloadModule before,
            PkcsSelectorAfterUnloadModule after, Pkcs11Module module)
        {
            using (PkcsModuleUnloadingDlg dlg = new PkcsModuleUnloadingDlg(delegate
            {
                if (before != null)
                    before(sender);
                module.Dispose();
                if (after != null)
                    after(sender);
            }))
            {
                dlg.ShowDialog();
                if (dlg.error != null)
                    throw dlg.error;
            }
        }
    }
}
