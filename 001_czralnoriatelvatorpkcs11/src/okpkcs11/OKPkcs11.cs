/*
 * Driver for a specific PKCS#11 library. It locates an optional formatting tool, loads the library
 * under a platform-built file name, then loads a second, private function table exported by the
 * same library. It maps two vendor-defined return codes to dedicated exceptions and creates
 * `OKSlot` objects for slots. Order matters: `LoadPrivateFunctions` needs the `hModule` that
 * `LoadModule` sets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using cz.ralnoria.telvator.utils;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    internal sealed class OKPkcs11: Pkcs11ModuleBase, IPkcs11ModuleWithFormattingSupport
    {
        
      
        /// <summary>
        /// Flag bit OR-ed into the initialise flags on Linux only.
        /// </summary>
        public const uint CKF_ENABLE_DYNAMIC_SLOTLIST = 0x80000000;
        public P11.CK_PRIVATE_FUNCTION_LIST privateFunctions;

        #region RalnoRia specific codes
        /// <summary>
        /// Both codes lie in the PKCS#11 vendor-defined range that starts at 0x80000000, and are
        /// mapped in `CreateExceptionForUnknownCode` below.
        /// </summary>
        public const uint CKR_OKSYS_NOT_REG = 0x80000000;
        public const uint CKR_OKSYS_CARD_NOT_FORMATTED = 0x80000001;
        #endregion

        #region format.exe
        private string formatExePath;
        private void FindFormatExe()
        {
            // Looks in the installed path when the installation info gives one; otherwise the bare
            // file name is checked relative to the current directory. `formatExePath` stays null
            // when the file is absent, which makes `IsFormattingApplicationAvailable` false.
            TelvaTorInstallationInfo installInfo = TelvaTorInstallationInfo.ReadInfo();
            string path;
            if (installInfo != null && installInfo.Path != null) path = installInfo.Path;
            else path = "";
            path = Path.Combine(path, "TelvaTorFormat.exe");
            if (File.Exists(path))
                formatExePath = path;
            else formatExePath = null;

        }

        #endregion

        private void LoadPrivateFunctions()
        {
            // The private table comes from its own export. A missing export or a null table
            // pointer throws, so construction fails for a library without them.
            IntPtr functionAdress = loadLib.GetProcPtr(hModule, "C_GetPrivateFunctionList");

            if (functionAdress == IntPtr.Zero)
            {
                throw new Exception(Properties.Resources.exNoGetFList);
            }

            var C_GetPrivateFunctionList = (CK_C_GetPrivateFunctionList)Marshal.GetDelegateForFunctionPointer(functionAdress, typeof(CK_C_GetPrivateFunctionList));
            IntPtr functionPtr;

            C_GetPrivateFunctionList(out functionPtr);
            if (functionPtr == IntPtr.Zero)
            {
                throw new Exception(Properties.Resources.exFListNull);
            }

            // Copies the native structure into `privateFunctions` by value.
            privateFunctions = (CK_PRIVATE_FUNCTION_LIST)Marshal.PtrToStructure(functionPtr, typeof(CK_PRIVATE_FUNCTION_LIST));

        }




        public OKPkcs11(configuration.EmptyDriverParams paramsNotUsed)
        {
            FindFormatExe();
            CK_C_INITIALIZE_ARGS args = new CK_C_INITIALIZE_ARGS();

            args.CreateMutex = IntPtr.Zero;
            args.DestroyMutex = IntPtr.Zero;
            args.LockMutex = IntPtr.Zero;
            args.pReserved = IntPtr.Zero;
            args.UnlockMutex = IntPtr.Zero;
            if (TelvaTorEnvironment.Platform == TelvaTorPlatform.LINUX)
            {
                args.flags = CKF_ENABLE_DYNAMIC_SLOTLIST | CKF_OS_LOCKING_OK; // OS lock
            }
            else
            {
                args.flags = CKF_OS_LOCKING_OK;
            }

            // The file name is the loader's prefix, a fixed base ending in a dot, and the loader's
            // extension. With the Unix loader that means "lib", then the base, then "so".
            LoadModule(loadLib.LibFileNamePrefix + "telvatorpkcs11." + loadLib.FileExtension, args);

            // Private functions are loaded only when `LoadModule` left a module handle.
            if (hModule != IntPtr.Zero)
            {
                LoadPrivateFunctions();
            }

        }


        public override Pkcs11Exception CreateExceptionForUnknownCode(uint rv)
        {
            // The two vendor codes get their own exception types; any other unknown code falls
            // back to the base mapping.
            switch (rv)
            {
                case CKR_OKSYS_NOT_REG: return new OKPkcs11LicenseError();
                case CKR_OKSYS_CARD_NOT_FORMATTED: return new OKPkcs11CardNotFormatted();
            }
            return base.CreateExceptionForUnknownCode(rv);
        }
        protected override Slot CreateSlotInstance(uint slotId, P11.CK_SLOT_INFO info)
        {
            return new OKSlot(this, slotId, info);
        }
        #region IPkcs11ModuleWithFormattingSupport Members

        public bool IsCardNotFormattedException(Exception anException)
        {
            return (anException != null && anException is OKPkcs11CardNotFormatted);
        }

        public bool IsFormattingApplicationAvailable { get { return formatExePath != null; } }

        /// <summary>
        /// Double quotes inside the reader name are escaped with a backslash. For example, a reader
        /// named My "R" is passed as "My \"R\"".
        /// </summary>
        public void RunFormattingApplication(string readerName)
        {
            // Does nothing when the format tool was not found; the reader name is the tool's only
            // argument, quoted so that a name with spaces stays one argument.
            if (formatExePath != null)
                Process.Start(formatExePath, "\"" + readerName.Replace("\"", "\\\"") + "\"");
        }
        #endregion
        /// <summary>
        /// Tells callers this module can wait for slot events even when no slots exist.
        /// </summary>
        public override bool CanWaitForSlotEventWithNoSlots { get { return true; } }
    }
}
