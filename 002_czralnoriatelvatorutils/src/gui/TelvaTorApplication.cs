/*
 * Starts a Windows Forms program. Run and RunSingleInstanceApplication hook both routes for
 * unhandled exceptions, set the working directory to the user's documents or profile folder and
 * apply the saved UI language. They then optionally stop when another instance is running, and
 * otherwise create and run the main form. An unhandled exception goes to its own log file in a
 * directory fetched once from a native library and cached, and the user sees a message naming that
 * file. Message boxes use AppTitle, which defaults to the entry assembly's title.
 * SingleInstanceApp chooses a Windows or Unix instance check by platform.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Text;
using cz.ralnoria.telvator.utils.Properties;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.gui
{
    /// <summary>
    /// Slouzi pro zakladni nastaveni aplikace.
    /// </summary>
    /// 
    /// <remarks>
    /// Tato trida slouzi pro zakladni nastaveni pracovniho adresare
    /// a jazyka.
    /// Dale zachycuje vsechny vyjimky, ktere nebyly zachyceny v rutine
    /// zobrazujici hlavni aplikacni formular.
    /// </remarks>
    public static class TelvaTorApplication
    {

        #region konstanty

        /// <summary>
        /// Byte size of the buffer passed to the native log-path call; the result is read up to the
        /// first zero byte.
        /// </summary>
        private const int MAX_PATH_BUFFER_SIZE = 271;

        #endregion

        /// <summary>
        /// Null means the title is read from the entry assembly on next use; a set value replaces
        /// that.
        /// </summary>
        private static string appTitle;

        #region importy z DLL

        [DllImport("okcommon")]
        private static extern bool GetTelvaTorLogPath(byte[] okLogPath, uint maxlen);

        #endregion

        #region visible stuff

        /// <summary>
        ///  Vraci nastaveny jazyk.
        /// </summary>
        public static string Language
        {
            get
            {
                // A new settings instance is asked on every read; the value is not cached here.
                return TelvaTorUserSettings.CreateInstance().Language;
            }
        }

        /// <summary>
        /// Nastavuje jazyk z uzivatelskeho nastaveni. 
        /// </summary>
        private static void SetLanguage()
        {
            try
            {
                // Sets both the resource culture and the thread's UI culture; any failure, such as
                // an unknown culture name, leaves both at their defaults.
                string language = Language;
                if (language != null)
                {
                    Resources.Culture = CultureInfo.GetCultureInfo(language);
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(language);
                }
            }
            catch
            { }
        }

        /// <summary>
        ///  Nastavuje pracovni adresar na uzivatelsky adresar.
        /// </summary>
        private static void SetCurrentDirectory()
        {
            // The documents folder wins; the profile folder is used only when that path is empty,
            // and if both are empty the directory stays unchanged.
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dir != null && dir.Length > 0)
            {
                Directory.SetCurrentDirectory(dir);
                return;
            }

            dir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (dir != null && dir.Length > 0)
            {
                Directory.SetCurrentDirectory(dir);
            }
        }

        /// <summary>
        /// Vraci nazev aplikace, ktery se pouziva jako titulek dialogovych oken.
        /// </summary>
        public static string AppTitle
        {
            get
            {
                // Without a set title, the entry assembly must carry an AssemblyTitleAttribute.
                if (appTitle == null)
                {
                    Assembly execAssembly;
                    AssemblyTitleAttribute att;
                    execAssembly = Assembly.GetEntryAssembly();
                    att = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(execAssembly, typeof(AssemblyTitleAttribute));
                    appTitle = att.Title;
                }
                return appTitle;
            }
            set
            {
                appTitle = value;
            }
        }

        /// <summary>
        ///  Zobrazi chybovou hlasku s nastavenym parametrem.
        /// </summary>
        public static void ShowError(IWin32Window owner, string msg)
        {
            MessageBox.Show(owner, msg, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string msg, MessageBoxButtons buttons,
                MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, msg, AppTitle, buttons, icon);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string msg)
        {
            return MessageBox.Show(owner, msg, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Vraci informaci, zda je proces spusten s admin pravy nebo ne.
        /// </summary>
        private static bool IsAdministrator
        {
            get
            {
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// The form is built by reflection, so an exception in its constructor arrives wrapped in
        /// TargetInvocationException. Before rethrowing the inner exception, its stack trace is
        /// copied into the runtime's private _remoteStackTraceString field so the rethrow keeps the
        /// constructor's frames.
        /// </summary>
        private static void RunApplication(Type mainFormType)
        {
            Form form;
            try
            {
                form = (Form)Activator.CreateInstance(mainFormType);
            }
            catch (TargetInvocationException e)
            {
                FieldInfo remoteStackTraceField = typeof(Exception).GetField("_remoteStackTraceString", BindingFlags.Instance | BindingFlags.NonPublic);
                remoteStackTraceField.SetValue(e.InnerException, e.InnerException.StackTrace + Environment.NewLine);
                throw e.InnerException;
            }
            // OnBeforeRun returning false ends start-up without showing the form; OnAfterRun runs
            // once the message loop has ended.
            if (form is IFormWithOnRun)
            {
                if (!((IFormWithOnRun)form).OnBeforeRun()) return;
            }
            Application.Run(form);
            if (form is IFormWithOnRun)
                ((IFormWithOnRun)form).OnAfterRun();
        }

        /// <summary>
        /// Rutina sestavi pracovni prostredi a spusti hlavni formular.
        /// </summary>
        private static void Run(Type mainFormType, bool singleInstanceApplication, OnSingleInstanceAppRunningProc OnSingleInstanceAppRunning)
        {
            // Hooked first, so exceptions in the setup steps below also get logged and shown.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // ThrowException sends UI-thread exceptions on as unhandled instead of to the standard
            // exception dialog, so they reach the AppDomain handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            // Mono catches the exceptions of UI event handlers itself and gives them only to
            // ThreadException; without it the application closes with no log and no message.
            Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
            {
                // Reported as not terminating, since the process carries on after ThreadException.
                CurrentDomain_UnhandledException(sender, new UnhandledExceptionEventArgs(e.Exception, false));
            };

            // Run before the form is created, so its constructor already sees the working
            // directory and culture.
            SetCurrentDirectory();
            SetLanguage();

            if (singleInstanceApplication)
            {
                // The instance object lives for the whole run of the form and is disposed after it
                // closes. The callback is set before the check runs.
                using (SingleInstanceApp sia = SingleInstanceApp.CreateInstance())
                {
                    sia.OnSingleInstanceAppRunning = OnSingleInstanceAppRunning;
                    if (!sia.IsAppAlreadyRunning())
                        RunApplication(mainFormType);
                }
            }
            else
            {
                RunApplication(mainFormType);
            }
        }

        public static void Run(Type mainFormType)
        {
            Run(mainFormType, false, null);
        }

        /// <summary>
        /// Rutina sestavi pracovni prostredi a spusti hlavni formular jen v jedne instanci.
        /// </summary>
        public static void RunSingleInstanceApplication(Type mainFormType)
        {
            Run(mainFormType, true, null);
        }

        public static void RunSingleInstanceApplication(Type mainFormType, OnSingleInstanceAppRunningProc OnSingleInstanceAppRunning)
        {
            Run(mainFormType, true, OnSingleInstanceAppRunning);
        }



        #endregion


        #region unhandled exception stuff

        private static string GetUnixLogPath()
        {
            string homeDir = Environment.GetEnvironmentVariable("HOME");
            if (homeDir == null)
                return "~/.telvator-log";
            return Path.Combine(homeDir, ".telvator-log");
        }

        static string _logPath;
        private static string LogPath
        {
            get
            {
                // Cached only when the native call succeeds; otherwise an empty string is returned
                // and the call is tried again on the next access.
                if (_logPath == null)
                {
                    uint maxlen = MAX_PATH_BUFFER_SIZE;
                    byte[] pathBuffer = new byte[maxlen];
                    if (GetTelvaTorLogPath(pathBuffer, maxlen))
                    {
                        // On Windows the bytes are decoded with the system ANSI code page,
                        // elsewhere as UTF-8; the length stops at the first zero byte or at the
                        // end of the buffer.
                        Encoding enc = TelvaTorEnvironment.Platform == TelvaTorPlatform.WINDOWS ? Encoding.Default : Encoding.UTF8;
                        int len = 0;
                        for (; len < pathBuffer.Length; len++)
                        {
                            if (pathBuffer[len] == 0)
                                break;
                        }
                        _logPath = enc.GetString(pathBuffer, 0, len);
                    }
                }
                // With an empty path, Path.Combine returns just the file name, so the log is
                // written to the working directory.
                return _logPath != null ? _logPath : "";
            }
        }

        private static string GetUnhandledExceptionLogFileName()
        {
            string progName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            // The executable name plus the current tick count gives a fresh file name for each
            // exception.
            return "app-" + progName + DateTime.Now.Ticks + ".log";
        }

        private static void LogUnhandledException(object ExceptionObject, string fileName)
        {
            string path = Path.Combine(LogPath, fileName);
            // AppendAllText creates the file when it does not exist.
            File.AppendAllText(path, ExceptionObject.ToString());
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string logFile = GetUnhandledExceptionLogFileName();
            // A failure to write the log is swallowed so that the message still appears, though it
            // then names a file that was not written.
            try
            {
                LogUnhandledException(e.ExceptionObject, logFile);
            }
            catch
            { }
            Exception ex = e.ExceptionObject as Exception;
            StringBuilder errMsg = new StringBuilder();
            // The resource string is filled with the log file name as its first argument.
            errMsg.AppendFormat(Resources.exApplicationError, logFile);
            if (e.IsTerminating)
            {
                errMsg.AppendLine(" " + Resources.exApplicationErrorTerminating);
            }
            else
            {
                errMsg.AppendLine();
            }
            // Only an Exception adds a message line; other thrown objects get just the file
            // notice.
            if (ex != null)
            {
                errMsg.AppendLine();
                errMsg.AppendLine(ex.Message);
            }
            // A null owner shows the box without a parent window.
            ShowError(null, errMsg.ToString());
        }

        #endregion


    }


    internal abstract class SingleInstanceApp : IDisposable
    {

        /// <summary>
        /// Windows gets the Windows implementation; every other platform gets the Unix one.
        /// </summary>
        static public SingleInstanceApp CreateInstance()
        {
            switch (TelvaTorEnvironment.Platform)
            {
                case TelvaTorPlatform.WINDOWS:
                    return new cz.ralnoria.telvator.utils.windows.SingleInstanceWinApp();
                default:
                    return new cz.ralnoria.telvator.utils.linux.SingleInstanceUnixApp();
            }
        }

        public OnSingleInstanceAppRunningProc OnSingleInstanceAppRunning;

        public abstract bool IsAppAlreadyRunning();
        public abstract void Dispose();

    }
}
