/*
 * Returns the Windows certificate registration helper when running on Windows and null on every
 * other platform, so callers must handle null.
 */
using cz.ralnoria.telvator.utils;
using cz.ralnoria.telvator.manager.windows;

namespace cz.ralnoria.telvator.manager
{
    internal static class CertifcateRegistration
    {
        public static ICertificateRegistration CreateInstance()
        {
            if (TelvaTorEnvironment.Platform == TelvaTorPlatform.WINDOWS)
            {
                return new WindowsCertificateRegistration();
            }

            return null;
        }
    }
}
