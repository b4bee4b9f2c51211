/*
 * Slot whose sessions are created as the hex-PUK session subclass, so SO login and SO PIN changes
 * parse hex text.
 */
namespace cz.ralnoria.telvator.pkcs11.gemaltonet
{
    class GemaltoNETSlot : Slot
    {
        internal GemaltoNETSlot(Pkcs11Module pkcs11, uint _Id, P11.CK_SLOT_INFO info) : base(pkcs11, _Id, info) { }

        internal override Session CreateSessionInstance(uint hSession, uint flags)
        {
            return new GemaltoNETSession(pkcs11, hSession, flags);
        }
    }
}
