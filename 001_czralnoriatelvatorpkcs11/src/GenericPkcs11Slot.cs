/*
 * Slot subclass that forwards its setup to Slot and overrides session creation, so each session it
 * creates is a GenericPkcs11Session on this slot's module.
 */
namespace cz.ralnoria.telvator.pkcs11
{
    internal class GenericPkcs11Slot : Slot
    {
        internal GenericPkcs11Slot(Pkcs11Module pkcs11, uint _Id, P11.CK_SLOT_INFO info) : 
            base(pkcs11, _Id, info) { }

        internal override Session CreateSessionInstance(uint hSession, uint flags)
        {
            return new GenericPkcs11Session(pkcs11, hSession, flags);
        }
    }
}
