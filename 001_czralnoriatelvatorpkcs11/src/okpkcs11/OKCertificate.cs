/*
 * Certificate wrapper usable only inside an `OKSession`. It derives CSP container details for the
 * certificate from the token's matching public key.
 */
using System;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    class OKCertificate : CertificateObject, ICertificateWithCspInfo
    {
        /// <summary>
        /// Name of CSP implemented in this PKCS#11 module - always "RalnoRia Cryptographic Service Provider"
        /// </summary>
        const string OKCSPName = "RalnoRia Cryptographic Service Provider";
        internal OKCertificate(uint handle, Session session)
            : base(handle, session)
        {
            // Any other session type is rejected with `ArgumentException`.
            if (!(session is OKSession))
                throw new ArgumentException();
        }
        public CertificateCspInfo CspInfo
        {
            // Each read runs a token search for public keys sharing this certificate's `Id`. The
            // result is null unless exactly one is found and it is a `PublicKeyObject`.
            get
            {
                CertificateCspInfo info = new CertificateCspInfo();
                info.ContainerName = Id.ToString();
                info.CspName = OKCSPName;
                info.CspType = (uint)CspType.PROV_RSA_FULL;
                ObjectFinder finder = _Session.CreateFinder();
                finder.Class = ObjectClass.PUBLIC_KEY;
                finder.Id = Id;

                Pkcs11Object[] publicKeys = finder.Find();

                if (publicKeys == null || publicKeys.Length != 1 || !(publicKeys[0] is PublicKeyObject))
                    return null;

                // A key that can encrypt or wrap is reported as an exchange key; a key with
                // neither flag is reported as signature-only.
                if (((PublicKeyObject)publicKeys[0]).HasEncryptAttribute || ((PublicKeyObject)publicKeys[0]).HasWrapAttribute)
                {
                    info.LegacyKeySpec = CspLegacyKeySpec.AT_KEYEXCHANGE;
                }
                else
                {
                    info.LegacyKeySpec = CspLegacyKeySpec.AT_SIGNATURE;
                }

                return info;
            }
        }
    }
}
