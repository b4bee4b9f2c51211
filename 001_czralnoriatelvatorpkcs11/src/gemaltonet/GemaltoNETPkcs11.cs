/*
 * Loads the vendor's .NET PKCS#11 library from the configured directory. It asks the library to
 * use OS locking, and wraps every slot it reports in a GemaltoNETSlot.
 */
using System;
using System.Linq;
using System.IO;

namespace cz.ralnoria.telvator.pkcs11.gemaltonet
{
    /// <summary>
    /// Handles PKCS#11 module from Gemalto.
    /// </summary>
    internal sealed class GemaltoNETPkcs11 : Pkcs11ModuleBase
    {
        protected override Slot CreateSlotInstance(uint slotId, P11.CK_SLOT_INFO info)
        {
            return new GemaltoNETSlot(this, slotId, info);
        }

        public GemaltoNETPkcs11(GemaltoNETDriverParams driverParams)
            : base()
        {
            P11.CK_C_INITIALIZE_ARGS cinit = new P11.CK_C_INITIALIZE_ARGS();
            cinit.CreateMutex = IntPtr.Zero;
            cinit.DestroyMutex = IntPtr.Zero;
            // With all mutex callbacks zero and CKF_OS_LOCKING_OK set, the module uses the
            // operating system's own locking primitives.
            cinit.flags = P11.CKF_OS_LOCKING_OK;
            cinit.LockMutex = IntPtr.Zero;
            cinit.pReserved = IntPtr.Zero;
            cinit.UnlockMutex = IntPtr.Zero;
            // Path.Combine throws if dir is null, and LoadModule throws if the library cannot be
            // loaded or initialized.
            LoadModule(Path.Combine(driverParams.dir, GemaltoNETDriverParams.GetDllName()), cinit);
        }
    }
}
