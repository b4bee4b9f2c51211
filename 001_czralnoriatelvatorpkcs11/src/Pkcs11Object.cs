/*
 * Wraps objects stored on a token as a class hierarchy that holds only a handle and the session
 * that owns it. Each attribute read or write builds a one-entry AttributeTemplate and sends it
 * through Session.GetAttributeValue or Session.SetAttributeValue, so nothing is cached. Creation
 * runs down the chain from CertificateObject.Create to CreateObjectWithId, CreateStorageObject,
 * CreateObject and finally Session.CreateObject. Each layer appends its own attributes to the same
 * template, and each casts the object the session returns to its own type.
 */
using System;
using System.Text;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using cz.ralnoria.telvator;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Represents PKCS11 object stored on token
    /// </summary>
    public abstract class Pkcs11Object
    {
        /// <summary>
        /// Handle of object.
        /// </summary>
        public ulong Handle { get { return _Handle; } }

        /// <summary>
        /// Returns the class of PKCS11 object.
        /// </summary>
        public readonly ObjectClass Class;

        /// <summary>
        /// Handle exposes this value widened to ulong.
        /// </summary>
        protected uint _Handle;
        protected Session _Session;

        protected Pkcs11Object(ObjectClass cls, uint handle, Session session)
        {
            this.Class = cls;
            this._Handle = handle;
            this._Session = session;
        }

        /// <summary>
        /// Delete PKCS11 object from token.
        /// </summary>
        public void Delete()
        {
            _Session.DeleteObject(_Handle);
        }              

        /// <summary>
        /// Throws an ArgumentNullException with no parameter name at the first null argument.
        /// </summary>
        protected static void CheckNotNull(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
                if (args[i] == null)
                    throw new ArgumentNullException();
        }

        #region Helpers for accessing attributes

        /// <summary>
        /// The template carries a zeroed four-byte value for attr. If the template returned by the
        /// session has no entry for attr, ul is set to 0 and the result is false.
        /// </summary>
        protected bool ReadUlongAttribute(uint attr, out uint ul)
        {
            AttributeTemplate template = new AttributeTemplate().AddULONG(attr, 0);

            template = _Session.GetAttributeValue(_Handle, template);

            if (!template.HasAttr(attr))
            {
                ul = 0;
                return false;
            }

            ul = template.GetULONG(attr);
            return true;
        }

        /// <summary>
        /// The request reserves four bytes, like ReadUlongAttribute, but only the first byte of the
        /// returned value is used.
        /// </summary>
        protected bool ReadByteAttribute(uint attr, out byte b)
        {
            AttributeTemplate template = new AttributeTemplate().AddULONG(attr, 0);

            template = _Session.GetAttributeValue(_Handle, template);

            if (!template.HasAttr(attr))
            {
                b = 0;
                return false;
            }

            b = template.GetBYTE(attr);
            return true;
        }

        /// <summary>
        /// Any non-zero byte counts as true, and a missing attribute gives defaultValue.
        /// </summary>
        protected bool ReadBBoolAttribute(uint attr, bool defaultValue)
        {            
            byte b;
            if (!ReadByteAttribute(attr, out b))
                return defaultValue;
            return (b != 0);
        }

        /// <summary>
        /// Sends the attribute with a null value and returns whatever bytes come back. The result
        /// is null when the session's template has no entry for attr.
        /// </summary>
        protected byte[] ReadBytesAttribute(uint attr)
        {
            AttributeTemplate template = new AttributeTemplate().AddNull(attr);

            template = _Session.GetAttributeValue(_Handle, template);

            return template.GetBytes(attr);
        }
        
        /// <summary>
        /// Same request as ReadBytesAttribute, with the returned bytes decoded as UTF-8.
        /// </summary>
        protected string ReadStringAttribute(uint attr)
        {
            AttributeTemplate template = new AttributeTemplate().AddNull(attr);

            template = _Session.GetAttributeValue(_Handle, template);

            return template.GetString(attr);
        }

        protected void WriteAttribute(uint attr, byte[] val)
        {
            AttributeTemplate template = new AttributeTemplate().AddBytes(attr, val);

            _Session.SetAttributeValue(_Handle, template);
        }

        protected void WriteAttribute(uint attr, string val)
        {
            AttributeTemplate template = new AttributeTemplate().AddString(attr, val);

            _Session.SetAttributeValue(_Handle, template);
        }
        protected void WriteAttribute(uint attr, byte val)
        {
            AttributeTemplate template = new AttributeTemplate().AddBYTE(attr, val);

            _Session.SetAttributeValue(_Handle, template);
        }

        #endregion

        #region internal methods

        internal static Pkcs11Object CreateObject(Session session, AttributeTemplate template)
        {
            return session.CreateObject(template);
        }

        /// <summary>
        /// Used as a pair: the template made here is filled through the session, and the filled
        /// template is then passed to ReadIds.
        /// </summary>
        internal abstract AttributeTemplate CreateTemplateForReadingIds();
        internal abstract void ReadIds(AttributeTemplate filledTemplate);
        #endregion
    }

    public abstract class Pkcs11StorageObject : Pkcs11Object
    {
        protected Pkcs11StorageObject(ObjectClass cls, uint handle, Session session)
            :
            base(cls, handle, session)
        {
        }

        /// <summary>
        /// Gets or sets the label ot PKCS#11 object. Label is intended fo users
        /// </summary>
        public string Label
        {
            get
            {
                return ReadStringAttribute(P11.CKA_LABEL);
            }
            set
            {
                // A null label is stored as an empty string.
                WriteAttribute(P11.CKA_LABEL, value == null ? "" : value);
            }
        }

        #region Internal methods
        /// <summary>
        /// The label is added only when it is non-null. CKA_TOKEN is always set to true. A null
        /// isPrivate leaves CKA_PRIVATE out of the template. The cast throws if the session returns
        /// an object that is not a storage object.
        /// </summary>
        internal static Pkcs11StorageObject CreateStorageObject(Session session, AttributeTemplate template, string label, bool? isPrivate)
        {
            if (label != null)
                template.AddString(P11.CKA_LABEL, label);
            /* keep this object in the token */
            template.AddBBOOL(P11.CKA_TOKEN, true);

            if (isPrivate != null)
                template.AddBBOOL(P11.CKA_PRIVATE, isPrivate ?? default(bool));

            return (Pkcs11StorageObject)Pkcs11Object.CreateObject(session, template);
        }
        internal static Pkcs11StorageObject CreateStorageObject(Session session, AttributeTemplate template, string label)
        {
            return CreateStorageObject(session, template, label, null);
        }
        #endregion
    }

    public abstract class Pkcs11ObjectWithId : Pkcs11StorageObject
    {
        /// <summary>
        /// Gets identifier of PKCS#11 object
        /// </summary>
        public CKA_ID Id;

        #region Internal methods
        protected Pkcs11ObjectWithId(ObjectClass cls, uint handle, Session session)
            :
            base(cls, handle, session)
        {
        }

        /// <summary>
        /// CKA_ID is appended before the storage attributes. Id is built from the id bytes passed
        /// in, not read back from the token.
        /// </summary>
        internal static Pkcs11ObjectWithId CreateObjectWithId(Session session, AttributeTemplate template, byte[] id, string label, bool? isPrivate)
        {
            template.AddBytes(P11.CKA_ID, id);
            Pkcs11ObjectWithId obj = (Pkcs11ObjectWithId)Pkcs11StorageObject.CreateStorageObject(session, template, label, isPrivate);
            obj.Id = session.MakeCKA_ID(id);
            return obj;
        }
        internal static Pkcs11ObjectWithId CreateObjectWithId(Session session, AttributeTemplate template, byte[] id, string label)
        {
            return CreateObjectWithId(session, template, id, label, null);
        }

        internal override AttributeTemplate CreateTemplateForReadingIds()
        {
            return new AttributeTemplate().AddNull(P11.CKA_ID);
        }
        /// <summary>
        /// GetBytes returns null when the template lacks CKA_ID, and that null is handed on to
        /// MakeCKA_ID.
        /// </summary>
        internal override void ReadIds(AttributeTemplate filledTemplate)
        {
            Id = _Session.MakeCKA_ID(filledTemplate.GetBytes(P11.CKA_ID));
        }
        #endregion
    }

    public class CertificateObject : Pkcs11ObjectWithId
    {
        internal CertificateObject(uint handle, Session session)
            :
            base(ObjectClass.CERTIFICATE, handle, session)
        {

        }

        /// <summary>
        /// id and content must be non-null, while label may be null. The X509Certificate2
        /// constructor throws if content cannot be parsed as a certificate. The subject is stored
        /// as its raw encoded name, next to the full content as CKA_VALUE. CKA_PRIVATE is not set.
        /// </summary>
        public static CertificateObject Create(Session session, byte[] id, byte[] content, string label)
        {
            CheckNotNull(id, content);

            X509Certificate2 cert = new X509Certificate2(content);
            AttributeTemplate template = new AttributeTemplate().
               AddULONG(P11.CKA_CLASS, P11.CKO_CERTIFICATE).
               AddULONG(P11.CKA_CERTIFICATE_TYPE, P11.CKC_X_509).
               AddBytes(P11.CKA_SUBJECT, cert.SubjectName.RawData).
               AddBytes(P11.CKA_VALUE, content);

            return (CertificateObject)Pkcs11ObjectWithId.CreateObjectWithId(session, template, id, label);
        }

        public static CertificateObject Create(Session session, CKA_ID id, byte[] content, string label)
        {
            return Create(session, id.Bytes, content, label);
        }

        #region Attribute accessors
        /// <summary>
        /// Gets value of PKCS#11 object.
        /// </summary>
        public byte[] Value
        {
            get
            {
                // Read from the token on every access.
                return ReadBytesAttribute(P11.CKA_VALUE);
            }
        }
        #endregion
    }
}
