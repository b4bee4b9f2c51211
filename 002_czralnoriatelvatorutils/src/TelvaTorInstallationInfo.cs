using System;

namespace cz.ralnoria.telvator.utils
{
    /// <summary>
    /// Where the TelvaTor programs are installed: the folder of the running program.
    /// </summary>
    public class TelvaTorInstallationInfo
    {
        public string Path { get; private set; }

        public static TelvaTorInstallationInfo ReadInfo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (string.IsNullOrEmpty(dir))
                return null;
            return new TelvaTorInstallationInfo { Path = dir };
        }
    }
}
