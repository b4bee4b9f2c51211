/*
 * Private key wrapper usable only inside an `OKSession`; its constructor throws
 * `ArgumentException` for any other session.
 */
using System;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    class OKPrivateKey : PrivateKeyObject
    {
        internal OKPrivateKey(uint handle, Session session)
            : base(handle, session)
        {
            if (!(session is OKSession))
                throw new ArgumentException();
        }
    }
}
