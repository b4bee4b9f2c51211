/*
 * Extends the generic session with card-specific behaviour. It chooses OK wrapper classes for
 * data, certificate and private-key objects. It creates random 16-byte object ids. It reads and
 * sets a default certificate, reports PUK capability, and unblocks a PIN with the PUK through the
 * module's private function table. Every private call is cast through OKPkcs11, which the
 * constructor requires. Default-certificate lookup enumerates certificate handles first, then
 * matches their CKA_ID bytes against the id the card reports.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    class OKSession : Session, ISessionSupportsDefaultCertificate
    {
        /// <summary>
        /// Both extended-key-usage values are accepted by CanLoginOSX509.
        /// </summary>
        const string OID_KP_SMARTCARD_LOGON = "1.3.6.1.4.1.311.20.2.2";
        const string OID_ENROLLMENT_AGENT = "1.3.6.1.4.1.311.20.2.1";



        uint slotId; // Id needed (for privateFunctions) exactly as OKSlot.Id (sessions show them differently)

        internal OKSession(Pkcs11Module pkcs11, uint Handle, uint Flags, uint slotId)
            : base(pkcs11, Handle, Flags)
        {
            this.slotId = slotId;
            // The base constructor has already run when this check throws. The check guarantees
            // the OKPkcs11 casts in the other members succeed.
            if (!(pkcs11 is OKPkcs11))
                throw new ArgumentException();
        }

        public override int DataObjectMaxSize
        {
            get { return OKDataObject.MAX_SIZE_IN_BYTES; }
        }

        /// <summary>
        /// Only data, certificate and private-key classes get OK-specific wrappers; every other
        /// class uses the base factory.
        /// </summary>
        protected override Pkcs11Object NewObjectInstance(UInt32 cls, UInt32 hObject)
        {
            switch (cls)
            {
                case P11.CKO_DATA: return new OKDataObject(hObject, this);
                case P11.CKO_CERTIFICATE: return new OKCertificate(hObject, this);
                case P11.CKO_PRIVATE_KEY: return new OKPrivateKey(hObject, this);
                default: return base.NewObjectInstance(cls, hObject);
            }
        }




        /// <summary>
        /// OK ids print as uppercase hex through OKCKA_ID.ToString.
        /// </summary>
        internal override CKA_ID MakeCKA_ID(byte[] id)
        {
            return new OKCKA_ID(id);
        }

        protected override byte[] CreateRandomIdBytes()
        {
            // Sixteen random bytes from the cryptographic generator form a new object id.
            byte[] idBuf = new byte[16];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(idBuf);
            return idBuf;
        }

        public override bool SupportsDataObjectReservedSize { get { return false; } }
        /// <summary>
        /// Puts the reserved size into the template as a ULONG under CKA_VENDOR_DEFINED.
        /// </summary>
        internal override void AddReservedSizeToTemplate(int reservedSize, AttributeTemplate t)
        {
            t.AddULONG(P11.CKA_VENDOR_DEFINED, (uint)reservedSize);
        }

        public override bool CanSetPuk
        {
            get
            {
                byte canSet;
                // Each read queries the card again for this session's slot; any nonzero byte
                // counts as true.
                CheckOK((this.pkcs11 as OKPkcs11).privateFunctions.C_CanSetPUK(slotId, out canSet));
                return canSet != P11.CK_FALSE;
            }
        }





        /// <summary>
        /// The template is copied to unmanaged memory for the search. The nested finally blocks
        /// call C_FindObjectsFinal after C_FindObjectsInit even if DoFindHandles throws, and free
        /// the template last.
        /// </summary>
        private UInt32[] FindAllCerts()
        {
            AttributeTemplate t = new AttributeTemplate();
            t.AddULONG(P11.CKA_CLASS, P11.CKO_CERTIFICATE);
            UInt32 templateLength;
            IntPtr templatePtr = t.CopyToHGlobal(out templateLength);

            try
            {
                CheckOK(pkcs11.functions.C_FindObjectsInit(_Handle, templatePtr, templateLength));
                try
                {
                    return DoFindHandles();
                }
                finally
                {
                    pkcs11.functions.C_FindObjectsFinal(_Handle);
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(templatePtr);
            }
        }

        /// <summary>
        /// Requests CKA_VALUE with a null placeholder; GetAttributeValue returns a new filled
        /// template, which replaces t before the bytes are read.
        /// </summary>
        private byte[] ReadObjectValue(UInt32 h)
        {
            AttributeTemplate t = new AttributeTemplate();
            t.AddNull(P11.CKA_VALUE);
            t = GetAttributeValue(h, t);
            return t.GetBytes(P11.CKA_VALUE);
        }

        public CertificateObject FindDefaultCertificate()
        {
            UInt32[] certHandles = FindAllCerts();

            UInt32 sizeBuf = 0;
            // This first call passes a null buffer only to learn the id length in sizeBuf; the
            // second call fills a buffer of exactly that size.
            CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetDefaultCert(_Handle, null, ref sizeBuf));
            if (sizeBuf == 0) // getting certificate is not supported. This is quite rare (new cards). It is safer to assume there is NO default certificate than to throw Exception
                return null;

            byte[] defaultCertId = new byte[sizeBuf];
            CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetDefaultCert(_Handle, defaultCertId, ref sizeBuf));

            // Zero is the PKCS#11 invalid handle, so it marks "no match" here.
            UInt32 foundHandle = 0;
            var t = new AttributeTemplate().AddNull(P11.CKA_ID);
            // The same single-attribute template is reused for every handle. The first certificate
            // whose CKA_ID matches in both length and every byte wins. Example: a 3-byte id never
            // matches a 16-byte default id.
            foreach (var h in certHandles)
            {
                t = GetAttributeValue(h, t);
                byte[] certId = t.GetBytes(P11.CKA_ID);

                bool eq = true;
                if (certId.Length == defaultCertId.Length)
                    for (int i = 0; i < certId.Length; i++)
                    {
                        if (certId[i] != defaultCertId[i]) { eq = false; break; }
                    }
                else
                    eq = false;

                if (eq) { foundHandle = h; break; }
            }

            if (foundHandle == 0) return null;
            else return InstantiateObject(foundHandle) as CertificateObject;
        }

        public bool SupportsSetDefault { get { return true; } }

        public void SetDefaultCertificate(CertificateObject certificate)
        {
            byte[] id = certificate.Id.Bytes;
            // The id length is passed by reference, as the private function expects.
            UInt32 idLen = Convert.ToUInt32(id.Length);

            CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_SetDefaultCert(_Handle, id, ref idLen));
        }

        // indicates (returns false) certificates that definitely won't work for current OK card
        public bool CanSetX509AsDefaultCertificate(byte[] x509CertData)
        {
            return true;
        }

        // indicates (returns false) certificates that are not supported by Windows Smart card logon
        public bool CanLoginOSX509(byte[] x509CertData)
        {
            if (x509CertData == null) return false;
            var cert = new X509Certificate2(x509CertData);
            foreach (var ext in cert.Extensions)
            {
                if (ext.Oid.Value == "2.5.29.37" && ext is X509EnhancedKeyUsageExtension)
                {
                    foreach (var usage in ((X509EnhancedKeyUsageExtension)ext).EnhancedKeyUsages)
                    {
                        if (usage.Value == OID_KP_SMARTCARD_LOGON || usage.Value == OID_ENROLLMENT_AGENT)
                            return true;
                    }

                }
            }
            return false;
        }

        public override void LoginSOAndInitPIN(String puk, String newPin)
        {
            uint pukLen, newPinLen;
            byte[] pukBytes = GetPinBytes(puk, out pukLen), newPinBytes = GetPinBytes(newPin, out newPinLen);
            // Passing CKU_SO lets a PIN-related failure reach the PUK wording in
            // Pkcs11Exception.GetCKRMessage.
            CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_UnblockPIN(_Handle, pukBytes, pukLen, newPinBytes, newPinLen), P11.CKU_SO);
        }

        class CertHandleAndIndex : IComparable<CertHandleAndIndex>
        {
            public uint Handle, Index;
            public CertHandleAndIndex(uint h, uint i) { this.Handle = h; this.Index = i; }

            /// <summary>
            /// Orders by Index alone, so entries with equal Index compare as equal whatever their
            /// Handle.
            /// </summary>
            public int CompareTo(CertHandleAndIndex other)
            {
                return Index.CompareTo(other.Index);
            }
        }
    }







    internal class OKCKA_ID : CKA_ID
    {
        internal OKCKA_ID(byte[] id) : base(id) { }

        public override string ToString()
        {
            // Returns the hex form held by CKA_ID in upper case, e.g. "0a1f" becomes "0A1F".
            return this.hexEncoded.ToUpper();
        }
    }
}
