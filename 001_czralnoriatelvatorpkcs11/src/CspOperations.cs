namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Factory for the platform's CSP operations. Callers must handle null on platforms other than
    /// Windows.
    /// </summary>
    public static class CspOperations
    {
        /// <summary>
        /// Returns an instance of ICspOperations or null. Currently works only on Windows.
        /// </summary>
        public static ICspOperations CreateInstance()
        {
            if (utils.TelvaTorEnvironment.Platform != utils.TelvaTorPlatform.Windows)
                return null;
            else
                return new windows.WinCspOperations();
        }
    }
}
