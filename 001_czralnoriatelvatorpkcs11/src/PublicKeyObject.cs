using System;

namespace cz.ralnoria.telvator.pkcs11                                
{
    /// <summary>
    /// Represents PKCS#11 public key object.
    /// </summary>
    public class PublicKeyObject : Pkcs11KeyObject                                                                              
    {
        /// <summary>
        /// Only created from a handle the token already holds; the class is fixed to PUBLIC_KEY so
        /// reads target that object.
        /// </summary>
        internal PublicKeyObject(uint handle, Session session) :
            base(ObjectClass.PUBLIC_KEY, handle, session) { }                                                                   

        /// <summary>
        /// Creates public key object with given attributes on the card.
        /// If certain attributes are not specified the defaults are used as specified in PKCS#11.
        /// </summary>
        /// <param name="session">Open read write session to the card</param>
        /// <param name="id">Unique identifier of the key object (CKA_ID)</param>
        /// <param name="pubMat">Key material</param>
        /// <param name="label">Object label (CKA_LABEL)</param>
        public static PublicKeyObject Create(Session session, byte[] id, PublicKeyMaterial pubMat, string label)                          
        {
            // Fails before any template is built, so a null id or key material never reaches the
            // token.
            Pkcs11Object.CheckNotNull(id, pubMat);
            // Only RSA fields are set: modulus and public exponent, plus the three usage flags
            // taken from the key material.
            AttributeTemplate template = new AttributeTemplate().
                    AddULONG(P11.CKA_CLASS, (uint)ObjectClass.PUBLIC_KEY).          
                    AddBytes(P11.CKA_MODULUS, pubMat.Modulus).                      
                    AddBytes(P11.CKA_PUBLIC_EXPONENT, pubMat.PublicExponent).       
                    AddBBOOL(P11.CKA_VERIFY, pubMat.Verify).
                    AddBBOOL(P11.CKA_WRAP, pubMat.Wrap).                            
                    AddBBOOL(P11.CKA_ENCRYPT, pubMat.Encrypt);                      
            // The cast holds only while CreateKeyObject returns a PublicKeyObject for a PUBLIC_KEY
            // template.
            return (PublicKeyObject)                                                          
                    Pkcs11KeyObject.CreateKeyObject(session, template, P11.CKK_RSA, id, label);
        }

        /// <summary>
        /// Number of modulus key bits.
        /// </summary>
        public int ModulusBits
        {
            get
            {
                uint bits;
                // A failed read gives 0 rather than an exception, so 0 means "unknown", not a
                // zero-length key.
                if (ReadUlongAttribute(P11.CKA_MODULUS_BITS, out bits))
                    return (int)bits;
                return 0;
            }
        }
        /// <summary>
        /// Value of modulus.
        /// </summary>
        public byte[] Modulus
        {
            get { return ReadBytesAttribute(P11.CKA_MODULUS); }
        }
        /// <summary>
        /// Value of public exponent.
        /// </summary>
        public byte[] PublicExponent
        {
            get { return ReadBytesAttribute(P11.CKA_PUBLIC_EXPONENT); }
        }
        /// <summary>
        /// True if key was created with encrypt privilege.
        /// </summary>
        public bool HasEncryptAttribute
        {
            // Reports false when the attribute cannot be read, the same as a key without encrypt.
            get { return ReadBBoolAttribute(P11.CKA_ENCRYPT, false); }
        }
        /// <summary>
        /// True if key was created with wrap privilege.
        /// </summary>
        public bool HasWrapAttribute
        {
            get { return ReadBBoolAttribute(P11.CKA_WRAP, false); }
        }
        /// <summary>
        /// True if key was created with verify privilege.
        /// </summary>
        public bool HasVerifyAttribute
        {
            get { return ReadBBoolAttribute(P11.CKA_VERIFY, false); }
        }
    }                                                                                                               
}                                                                                                                   
