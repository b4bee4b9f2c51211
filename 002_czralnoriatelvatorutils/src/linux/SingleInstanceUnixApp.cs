using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.linux
{
    /// <summary>
    /// One instance per user, held by an exclusive flock on a lock file in the temporary folder
    /// until Dispose (a named Mutex does not reach other processes under Mono).
    /// </summary>
    internal sealed class SingleInstanceUnixApp : SingleInstanceApp
    {
        private const int O_RDWR = 2, O_CREAT = 0x40, LOCK_EX = 2, LOCK_NB = 4;

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags, int mode);
        [DllImport("libc")]
        private static extern int flock(int fd, int operation);
        [DllImport("libc")]
        private static extern int close(int fd);

        private int fd = -1;

        public override bool IsAppAlreadyRunning()
        {
            string lockFile = Path.Combine(Path.GetTempPath(),
                Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "-" + Environment.UserName + ".lock");
            fd = open(lockFile, O_RDWR | O_CREAT, Convert.ToInt32("600", 8));
            if (fd < 0 || flock(fd, LOCK_EX | LOCK_NB) == 0)
                return false;
            if (OnSingleInstanceAppRunning != null)
                OnSingleInstanceAppRunning();
            return true;
        }

        public override void Dispose()
        {
            if (fd >= 0)
                close(fd);
            fd = -1;
        }
    }
}
