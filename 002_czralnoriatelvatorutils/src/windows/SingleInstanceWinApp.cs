using System.Threading;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.windows
{
    /// <summary>
    /// One instance per user session, held by a named mutex until Dispose.
    /// </summary>
    internal sealed class SingleInstanceWinApp : SingleInstanceApp
    {
        private Mutex mutex;

        public override bool IsAppAlreadyRunning()
        {
            bool createdNew;
            mutex = new Mutex(true, "Local\\" + Application.ProductName + "-" + Application.ExecutablePath.Replace('\\', '/'), out createdNew);
            if (!createdNew && OnSingleInstanceAppRunning != null)
                OnSingleInstanceAppRunning();
            return !createdNew;
        }

        public override void Dispose()
        {
            if (mutex != null)
                mutex.Close();
            mutex = null;
        }
    }
}
