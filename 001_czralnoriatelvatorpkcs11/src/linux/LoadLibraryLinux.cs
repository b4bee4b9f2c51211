/*
 * Unix implementations of the library-loader and card-info interfaces. The loader wraps `dlopen`,
 * `dlsym`, `dlerror` and `dlclose` from `libdl.so.2`. The card info looks up a card name by ATR
 * through a native detection library.
 */
using System;
using System.Runtime.InteropServices;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11.linux
{
    class LoadPkcsUnixDl : ILoadPkcsLibrary
    {
        [DllImport("libdl.so.2", CharSet = CharSet.Ansi)]
        private static extern IntPtr dlerror();
        [DllImport("libdl.so.2", CharSet = CharSet.Ansi)]
        private static extern IntPtr dlopen(string filename, int flag);
        [DllImport("libdl.so.2", CharSet = CharSet.Ansi)]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);
        [DllImport("libdl.so.2", CharSet = CharSet.Ansi)]
        private static extern int dlclose(IntPtr handle);

        const int RTLD_LAZY = 0x00001;
        const int RTLD_NOW = 0x00002;

        public IntPtr LoadLib(string path)
        {
            // `RTLD_NOW` resolves every symbol at load time, so a library with unresolved
            // dependencies fails here, with `dlerror`'s text as the message, instead of at the
            // first call.
            IntPtr h = dlopen(path, RTLD_NOW);
            if (h != IntPtr.Zero) return h;
            throw new Exception(Marshal.PtrToStringAnsi(dlerror()));
        }

        public IntPtr GetProcPtr(IntPtr hModule, string procName)
        {
            // Returns `IntPtr.Zero` when the symbol is absent, so callers compare against zero, as
            // `LoadPrivateFunctions` does.
            return dlsym(hModule, procName);
        }

        public void FreeLib(IntPtr hModule)
        {
            dlclose(hModule);
        }

        /// <summary>
        /// Callers build file names from the prefix and extension. For example, prefix "lib", base
        /// "x." and extension "so" give "libx.so".
        /// </summary>
        public string FileExtension { get { return "so"; } }

        public string LibFileNamePrefix { get { return "lib"; } }
    }

    class UnixSCardInfo : ISCardInfo
    {
        [DllImport("libokcarddetection.so")]
        private static extern bool GetCardInfoByAtr(byte[] atr, IntPtr atrLength, out IntPtr cardName, out IntPtr atrMask, out IntPtr atrMaskLength);
        private string name;
        public UnixSCardInfo(byte[] ATR)
        {
            IntPtr cardName, atrMask, atrMaskLength;
            // The name is kept only when the lookup succeeds and returns a non-null name pointer;
            // otherwise `CardName` is null. `CspName` and `KspName` are always null in this class.
            if (GetCardInfoByAtr(ATR, new IntPtr(ATR.Length), out cardName, out atrMask, out atrMaskLength) && cardName != IntPtr.Zero)
                name = Marshal.PtrToStringAnsi(cardName);
            else
                name = null;
        }
        public string CardName { get { return name; } }
        public string CspName { get { return null; } }
        public string KspName { get { return null; } }
    }
}
