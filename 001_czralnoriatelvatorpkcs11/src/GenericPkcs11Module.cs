/*
 * Loads a PKCS#11 library named by driver settings and initialises it with OS locking and no mutex
 * callbacks. Each of its slots is wrapped as a plain `GenericPkcs11Slot`.
 */
using System;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11
{
    class GenericPkcs11Module : Pkcs11ModuleBase
    {
       
        // solt creation
        protected override Slot CreateSlotInstance(uint slotId, P11.CK_SLOT_INFO info)
        {
            return new GenericPkcs11Slot(this, slotId, info);
        }

        public GenericPkcs11Module(GenericPkcs11DriverParams driverParams)
        {
            CK_C_INITIALIZE_ARGS args = new CK_C_INITIALIZE_ARGS();

            args.CreateMutex = IntPtr.Zero;
            args.DestroyMutex = IntPtr.Zero;
            args.LockMutex = IntPtr.Zero;
            args.pReserved = IntPtr.Zero;
            args.UnlockMutex = IntPtr.Zero;
            // OS locking, with no mutex callbacks supplied.
            args.flags = CKF_OS_LOCKING_OK;

            // Picks the path by pointer size: a 64-bit process (`IntPtr.Size` 8) uses `path64`,
            // and any other process uses `path`. So a 64-bit process with only `path` set reaches
            // the exception below.
            string dll_name = IntPtr.Size == 8 ? driverParams.path64 : driverParams.path;

            if (dll_name == null)
                throw new ArgumentException("GenericPkcs11DriverParams::path");

            LoadModule(dll_name, args);
		}
        
    }
}
