/*
 * Session subclass adding no behaviour; its constructor passes the module, native handle and flags
 * to Session.
 */
using System;

namespace cz.ralnoria.telvator.pkcs11
{
    internal class GenericPkcs11Session : Session
    {
        internal GenericPkcs11Session(Pkcs11Module pkcs11, uint Handle, uint Flags)
            : base(pkcs11, Handle, Flags)
        {
        }
    }
}
