using System;

namespace cz.ralnoria.telvator.utils
{
    /// <summary>
    /// Platform families the libraries tell apart; the other spellings name the same values.
    /// </summary>
    public enum TelvaTorPlatform
    {
        WINDOWS,
        UNIX,
        Windows = WINDOWS,
        Unix = UNIX,
        LINUX = UNIX
    }

    public static class TelvaTorEnvironment
    {
        /// <summary>
        /// Win32 platforms are Windows; Unix and MacOSX (as Mono reports them) are Unix.
        /// </summary>
        public static TelvaTorPlatform Platform
        {
            get
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        return TelvaTorPlatform.UNIX;
                    default:
                        return TelvaTorPlatform.WINDOWS;
                }
            }
        }
    }
}
