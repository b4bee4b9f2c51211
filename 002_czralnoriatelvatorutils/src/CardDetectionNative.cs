using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace cz.ralnoria.telvator.utils {
    /// <summary>
    /// This class defines P/Invoke interface to native CardDetection DLL (okcarddetection.dll)
    /// </summary>
    public static class CardDetectionNative {

        //
        //IMPORT FROM KERNEL32.DLL (mostly needed for calling ctl methods from card detection)
        //
        [DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Cached address of CtlTransmitCommand; zero means it is not resolved yet.
        /// </summary>
        private static IntPtr ctlTransmitProc = IntPtr.Zero;
        // GetProcAddress always returns ANSI string - regardless of the CharSet
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true,
            EntryPoint = "GetProcAddress", SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        
        //
        //NATIVE CALLS TO CARD DETECTION
        //

        #region PInvoke
        public enum ErrorCode : uint {
            /// <summary>
            ///No error.
            /// </summary>
            OK = 0,

            /// <summary>
            /// Card is not recognized by the library.
            /// </summary>
            NOT_RECOGNIZED = 0xFFFFFFFF,

            /// <summary>
            /// Generic internal error.
            /// </summary>
            GENERIC_ERR = 0x81020001,
        }
        /// <summary>
        /// Filled through an out parameter, so field order and types must match the native
        /// structure under the default sequential layout.
        /// </summary>
        public struct CardDescriptionNative {
            public int CardType;
            public IntPtr cardManagerAID;
            public int cardManagerAIDLength;
            public int ObjectID;
            public int TotalSpace;
        }

        /// <summary>
        /// No SetLastError here; failures are reported only through the returned ErrorCode.
        /// NOT_RECOGNIZED is 0xFFFFFFFF, which is why the enum is based on uint.
        /// </summary>
        [DllImport("okcarddetection.dll", EntryPoint = "GetCardDescription")]
        public static extern ErrorCode GetCardDescription(byte[] ATR, int ATRlength, 
            IntPtr fce, IntPtr cardHandle, out CardDescriptionNative cardDesc);

        internal static IntPtr CtlTransmitProc {
            get {
                // Resolved on first use. The library handle is never released, so the cached
                // address stays valid for the life of the process.
                if (ctlTransmitProc == IntPtr.Zero) {
                    IntPtr pDll = LoadLibrary("okctlayer.dll");
                    if (pDll == IntPtr.Zero) {
                        // The parameterless Win32Exception takes the last Win32 error, which
                        // SetLastError on both imports preserves.
                        throw new Win32Exception();
                    }
                    ctlTransmitProc = GetProcAddress(pDll, "CtlTransmitCommand");
                    if (ctlTransmitProc == IntPtr.Zero) {
                        throw new Win32Exception();
                    }
                }
                return ctlTransmitProc;
            }
        }
        #endregion
    }
}
