using System;
using System.Collections.Generic;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Represents a PKCS#11 module (a pkcs11 driver).
    /// Typical usage for Pkcs11Module: load the module (by constructing an specific instance), then call GetSlotList to obtain the list of 
    /// PKCS#11 slots for token operations (generally token == smart card); for each token call operations in Session.
    /// After the end of work with PKCS#11 module, call Dispose (or use the "using" construction...) to close resources.
    /// </summary>
    public abstract class Pkcs11Module : IDisposable
    {
        protected IntPtr hModule;

        internal P11.CK_FUNCTION_LIST functions;

        protected ILoadPkcsLibrary loadLib;

        /// <summary>
        /// True only between a successful C_Initialize and C_Finalize, so that finalize runs at
        /// most once.
        /// </summary>
        protected Boolean initialized;

        protected Pkcs11Module()
        {
            initialized = false;
            switch(utils.TelvaTorEnvironment.Platform) {
                case utils.TelvaTorPlatform.Unix:
                    loadLib = new linux.LoadPkcsUnixDl();
                    break;
                case utils.TelvaTorPlatform.Windows:
                    loadLib = new windows.LoadPkcsDll();
                    break;
                default:
                    throw new NotSupportedException("DLL loading is not supported on this platform.");
            }
        }

        /// <summary>
        /// Frees the PKCS#11 module (Unloads PKCS#11 library and frees its resources). Call this after the work with module is finished. Running "inside" "using" construction is preferred.
        /// </summary>
        public void Dispose()
        {
            // Finalize runs before the library is freed, because C_Finalize lives in that library.
            // Calling Dispose again does nothing.
            if (hModule != IntPtr.Zero)
            {
                FinalizePkcsModule();
                loadLib.FreeLib(hModule);
                hModule = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Finalizes the PKCS#11 module — calls C_Finalize PKCS#11 function. Usually unused, and you'll call Dispose instead.
        /// </summary>
        public void FinalizePkcsModule()
        {
            if (initialized)
            {
                functions.C_Finalize(IntPtr.Zero);
                initialized = false;
            }
        }

        /// <summary>
        /// Gets the list of PKCS#11 slots — it is the first step towards performing any operations on a token (smart card) via PKCS#11.
        /// </summary>
        /// <returns>Array of slots — can be empty if there are no tokens inserted to readers.</returns>
        public Slot[] GetSlotList()
        {
            return GetSlotList(false);
        }

        /// <summary>
        /// Obtains a list of pkcs#11 slots
        /// </summary>
        /// <param name="onlyWithToken">if true, list only slots with token present in it.</param>
        /// <returns>List of slots.</returns>
        public abstract Slot[] GetSlotList(Boolean onlyWithToken);

        /// <summary>
        /// Obtains the Id of a slot where some action (such as insertion or removal of a token) occurred. This could be considered event-driven approach to obtaining a list of PKCS#11 slots. Applications can repeatedly call this function with dontBlock == false to watch for changes in PKCS#11 slots.
        /// </summary>
        /// <param name="dontBlock">If true, the function will return immediately. If false, the function will block until some event (token insertion or removal) occurs.</param>
        /// <param name="slotId">Receives id of the slot for which the action occurred</param>
        /// <returns>true = some event occurred. false = no event occurred (allowed only if dontBlock == true).</returns>
        public abstract Boolean WaitForSlotEvent(Boolean dontBlock, out UInt64 slotId);

        /// <summary>
        /// Obtains the first slot where some action (such as insertion or removal of a token) occurred. This could be considered event-driven approach to obtaining a Slot object. Applications can repeatedly call this function with dontBlock == false to watch for changes in PKCS#11 slots.
        /// </summary>
        /// <param name="dontBlock">If true, the function will return immediately. If false, the function will block until some event (token insertion or removal) occurs.</param>
        /// <returns>A slot for the event, or null (allowed only if dontBlock == true and no slot event occurred).</returns>
        public abstract Slot WaitForSlotEvent(Boolean dontBlock);

        /// <summary>
        /// Verifies if the WaitForSlotEvent function can wait for slot event even if there are no slots (i.e. no readers attached).
        /// C_GetSlotList with flags = CKF_TOKEN_PRESENT and the C_WaitForSlotEvent then both return CKR_NO_EVENT as defined in the PKCS#11 standard. 
        /// </summary>
        /// <returns>true if can wait for slot event, false if not</returns>
        public virtual bool CanWaitForSlotEventWithNoSlots
        {
            get { return false; }
        }
    }
}
