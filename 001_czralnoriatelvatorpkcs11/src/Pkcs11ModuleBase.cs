/*
 * Loads a PKCS#11 library, fetches its function table, calls C_Initialize on it, and turns the
 * native slot functions into Slot objects. A subclass calls LoadModule from its constructor and
 * supplies CreateSlotInstance, so both slot-listing paths and the slot-event path build the
 * subclass's own slot type. Every native return code passes through CheckOK, which turns anything
 * but CKR_OK into a Pkcs11Exception. The function table read here is used by all later calls, so
 * LoadModule must succeed before anything else on the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace cz.ralnoria.telvator.pkcs11
{
    internal abstract class Pkcs11ModuleBase : Pkcs11Module
    {
        /// <summary>
        /// Called with the slot id and the info from C_GetSlotInfo each time GetSlotList or
        /// WaitForSlotEvent keeps a slot.
        /// </summary>
        protected abstract Slot CreateSlotInstance(UInt32 slotId, P11.CK_SLOT_INFO info);

        protected Pkcs11ModuleBase()
            : base()
        {
        }

        /// <summary>
        /// CreateExceptionForUnknownCode - change this to create more specialized exception classes (classes inherited from Pkcs11Exception).
        /// </summary>
        public virtual Pkcs11Exception CreateExceptionForUnknownCode(UInt32 rv)
        {
            return Pkcs11Exception.CreateUnknown(rv);
        }

        /// <summary>
        /// The module itself is passed to the exception factory along with the return code.
        /// </summary>
        protected void CheckOK(UInt32 rv)
        {
            if (rv != P11.CKR_OK)
                throw Pkcs11Exception.Create(rv, this);
        }

        /// <summary>
        /// Reads the named field of the function table by reflection and throws when it reads as
        /// null, so a missing entry fails while loading and not at its first use.
        /// </summary>
        private void VerifyFunctionPointer(String name)
        {
            Object ptr = functions.GetType().GetField(name).GetValue(functions);
            if (ptr == null)
                throw new Exception(String.Format(Properties.Resources.exFListNullPtr, name));
        }

        private void VerifyEssentialFunctionPointers()
        {
            VerifyFunctionPointer("C_Initialize");
            VerifyFunctionPointer("C_Finalize");
            VerifyFunctionPointer("C_GetSlotList");
            VerifyFunctionPointer("C_WaitForSlotEvent");
        }

        /// <summary>
        /// On success, hModule holds the library handle and initialized is true; on any failure the
        /// library is freed again and the exception propagates.
        /// </summary>
        protected void LoadModule(String path, P11.CK_C_INITIALIZE_ARGS initArgs)
        {
            // hModule doubles as the success flag checked in the finally block, so it is cleared
            // first and set only as the last step.
            hModule = IntPtr.Zero;
            IntPtr hMod = loadLib.LoadLib(path);
            try
            {
                //load C_GetFunctionList function from library and create the structure CK_FUNCTION_LIST with pointers to all PKCS#11 functions
                IntPtr pfnGetFunctionList = loadLib.GetProcPtr(hMod, "C_GetFunctionList");
                //method cannot find any procedure - it is not a PKCS#11 library?
                if (pfnGetFunctionList == IntPtr.Zero)
                    throw new Exception(Properties.Resources.exNoGetFList);
                P11.CK_C_GetFunctionList delegateGetFunctionList = (P11.CK_C_GetFunctionList)Marshal.GetDelegateForFunctionPointer(pfnGetFunctionList, typeof(P11.CK_C_GetFunctionList));
                IntPtr ptrToFList;
                // C_GetFunctionList fills in a pointer to the library's own CK_FUNCTION_LIST,
                // which is then copied into the functions field.
                delegateGetFunctionList(out ptrToFList);
                //the GetFunctionList delegate failed ??!?!? - no (too bad) PKCS#11 library...
                if (ptrToFList == IntPtr.Zero)
                    throw new Exception(Properties.Resources.exFListNull);
                functions = (P11.CK_FUNCTION_LIST)Marshal.PtrToStructure(ptrToFList, typeof(P11.CK_FUNCTION_LIST));
                //verifies that all essential C_EntryPoint pointers will be valid
                VerifyEssentialFunctionPointers();
                //let a pkcs#11 module to initialize and handle any parameters
                IntPtr ptrToInitArgs = Marshal.AllocHGlobal(Marshal.SizeOf(initArgs));
                // The init arguments are copied into unmanaged memory for C_Initialize, and that
                // memory is freed before the return code is checked, so a failing code still
                // releases it.
                Marshal.StructureToPtr(initArgs, ptrToInitArgs, false);
                UInt32 rv = functions.C_Initialize(ptrToInitArgs);
                Marshal.FreeHGlobal(ptrToInitArgs);
                CheckOK(rv);
                initialized = true;
                hModule = hMod;
            }
            finally
            {
                // Still zero here means an exception skipped the last assignment, so the library
                // loaded above is released.
                if (hModule == IntPtr.Zero)
                {
                    loadLib.FreeLib(hMod);
                    hModule = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Uses the usual two-call pattern: the first call only asks for the count, and the loop
        /// retries with a buffer of the new size while the module reports CKR_BUFFER_TOO_SMALL, for
        /// example when a reader appears between the calls.
        /// </summary>
        public sealed override Slot[] GetSlotList(Boolean onlyWithToken)
        {
            UInt32 slotCount = 0;
            CheckOK(functions.C_GetSlotList(onlyWithToken ? P11.CK_TRUE : P11.CK_FALSE, null, ref slotCount));
            UInt32[] slots;
            UInt32 rv;
            do
            {
                slots = new UInt32[slotCount];
                rv = functions.C_GetSlotList(onlyWithToken ? P11.CK_TRUE : P11.CK_FALSE, slots, ref slotCount);
                if (rv != P11.CKR_BUFFER_TOO_SMALL)
                    CheckOK(rv);
            } while (rv == P11.CKR_BUFFER_TOO_SMALL);

            List<Slot> list = new List<Slot>();

            // slotCount is what the last call filled, which can be fewer than the array holds.
            for (int i = 0; i < slotCount; i++)
            {
                P11.CK_SLOT_INFO slotInfo;
                // A slot that became invalid since the list was read is skipped rather than
                // raising an error.
                rv = functions.C_GetSlotInfo(slots[i], out slotInfo);
                if (rv != P11.CKR_SLOT_ID_INVALID)
                {
                    CheckOK(rv);
                    Slot slot = CreateSlotInstance(slots[i], slotInfo);
                    // A slot whose Name contains the text "empty" is left out of the result.
                    if (!slot.Name.Contains("empty"))
                        list.Add(slot);
                }
            }
            return list.ToArray();
        }

        public sealed override Boolean WaitForSlotEvent(Boolean dontBlock, out UInt64 slotId)
        {
            slotId = 0;
            UInt32 slotUInt32;
            // A return of CKR_NO_EVENT means no event occurred; the output slot id stays 0.
            UInt32 rv = functions.C_WaitForSlotEvent(dontBlock ? P11.CKF_DONT_BLOCK : 0, out slotUInt32, IntPtr.Zero);
            if (rv == P11.CKR_FUNCTION_NOT_SUPPORTED && !dontBlock)
            {
                //Some modules don't support a blocking wait - they return CKR_FUNCTION_NOT_SUPPORTED.
                //In that case keep polling without blocking until an event occurs
                rv = functions.C_WaitForSlotEvent(P11.CKF_DONT_BLOCK, out slotUInt32, IntPtr.Zero);
                // Polls every 250 ms; any code other than CKR_NO_EVENT ends the loop and is
                // handled below, so an error still throws.
                while (rv == P11.CKR_NO_EVENT)
                {
                    Thread.Sleep(250);
                    rv = functions.C_WaitForSlotEvent(P11.CKF_DONT_BLOCK, out slotUInt32, IntPtr.Zero);
                }
            }
            // Reached in non-blocking mode when nothing happened; slotId stays 0.
            if (rv == P11.CKR_NO_EVENT)
                return false;
            CheckOK(rv);
            slotId = slotUInt32;
            return true;
        }

        public sealed override Slot WaitForSlotEvent(Boolean dontBlock)
        {
            UInt64 slotId;
            if (!WaitForSlotEvent(dontBlock, out slotId))
                return null;
            P11.CK_SLOT_INFO slotInfo;
            // The cast cannot lose bits, because the id came from a UInt32 in the overload above.
            UInt32 rv = functions.C_GetSlotInfo((uint)slotId, out slotInfo);
            // A slot that vanished between the event and this query is reported like no event, as
            // null.
            if (rv == P11.CKR_SLOT_ID_INVALID)
                return null;
            CheckOK(rv);
            return CreateSlotInstance((uint)slotId, slotInfo);
        }
    }
}
