using System;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// OS stuff of loading C .dll (HMODULE win) / .so (&quot;handle&quot; linux)
    /// </summary>
    public interface ILoadPkcsLibrary
    {
        /// <summary>
        /// Tester helper - returns proper pkcs11 file extension for plattform
        /// </summary>
        string FileExtension { get; }
        /// <summary>
        /// Tester helper - Pkcs11 file prefix
        /// </summary>
        string LibFileNamePrefix { get; }

        /// <summary>
        /// Load a pkcs11 module
        /// </summary>
        /// <param name="path">full path to pkcs11 module</param>
        IntPtr LoadLib(string path);
        /// <summary>
        /// Get proc address of function in pkcs11 module
        /// </summary>
        /// <param name="hModule">Reference from LoadLibrary</param>
        /// <param name="procName">Function to load</param>
        IntPtr GetProcPtr(IntPtr hModule, string procName);
        /// <summary>
        /// Unload pkcs11 module
        /// </summary>
        /// <param name="hModule">Reference from LoadLibrary</param>
        void FreeLib(IntPtr hModule);
    }
}
