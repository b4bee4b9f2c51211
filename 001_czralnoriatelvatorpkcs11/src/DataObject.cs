using System;
using System.Text;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Represents a CKO_DATA object.
    /// </summary>
    public class DataObject : Pkcs11StorageObject
    {
        /// <summary>
        /// Represents the extra memory reserved in the token for this object. If the object has no special reservation assigned (i.e. it was
        /// not created with a special reservation), the value is equal to -1.
        /// </summary>
        public Int32 ReservedSize;

        /// <summary>
        /// Filled from CKA_APPLICATION, either at creation or through ReadIds.
        /// </summary>
        public String AppId;

        internal DataObject(UInt32 handle, Session session)
            : base(ObjectClass.DATA, handle, session)
        {
            // -1 means no special reservation; an object read back from the token always starts
            // without one.
            ReservedSize = -1;
        }

        /// <summary>
        /// Creates a data object with a special memory reservation in the token.
        /// The special memory reservation creates a reserve during the creation of the object — the reserve will be available for
        /// overwriting this very object. In other words, upon unsuccessful overwriting, the original object remains.
        /// </summary>
        /// <param name="session">Session for creating the object.</param>
        /// <param name="appId">Application ID.</param>
        /// <param name="content">Content of the object. Cannot be empty (zero lenght) or null.</param>
        /// <param name="label">If not null, sets the label of the object.</param>
        /// <param name="bePrivate">Indicates whether the object should be private (user login needed for the content to be accessible).</param>
        /// <param name="reservedSize">The extra memory reserved in the token for this object. If this value is -1, it is ignored.</param>
        /// <returns>A DataObject.</returns>
        public static DataObject Create(Session session, String appId, Byte[] content, String label, Boolean bePrivate, Int32 reservedSize)
        {
            // Both the application id and the content must be present before the template is
            // built.
            CheckNotNull(appId, content);
            AttributeTemplate template = new AttributeTemplate().AddULONG(P11.CKA_CLASS, (UInt32)ObjectClass.DATA)
                .AddString(P11.CKA_APPLICATION, appId).AddBytes(P11.CKA_VALUE, content);
            // -1 is the sentinel that skips adding the reservation attribute.
            if (reservedSize != -1)
                session.AddReservedSizeToTemplate(reservedSize, template);
            DataObject dataObject = (DataObject)CreateStorageObject(session, template, label, bePrivate);
            dataObject.AppId = appId;
            // The stored value may be -1. Info reports it unchanged.
            dataObject.ReservedSize = reservedSize;
            return dataObject;
        }

        /// <summary>
        /// Creates a data object.
        /// </summary>
        /// <param name="session">Session for creating the object.</param>
        /// <param name="appId">Application ID.</param>
        /// <param name="content">Content of the object. Cannot be empty (zero lenght) or null.</param>
        /// <param name="label">If not null, sets the label of the object.</param>
        /// <param name="bePrivate">Indicates whether the object should be private (user login needed for the content to be accessible).</param>
        /// <returns>A DataObject.</returns>
        public static DataObject Create(Session session, String appId, Byte[] content, String label, Boolean bePrivate)
        {
            return Create(session, appId, content, label, bePrivate, -1);
        }

        /// <summary>
        /// Only CKA_APPLICATION is asked for when the object's identifiers are read back; its value
        /// is left empty for the token to fill.
        /// </summary>
        internal override AttributeTemplate CreateTemplateForReadingIds()
        {
            return new AttributeTemplate().AddNull(P11.CKA_APPLICATION);
        }

        internal override void ReadIds(AttributeTemplate filledTemplate)
        {
            AppId = filledTemplate.GetString(P11.CKA_APPLICATION);
        }

        /// <summary>
        /// The content of the object.
        /// </summary>
        public Byte[] Content
        {
            // Each get reads the token again; nothing is cached in this object.
            get { return ReadBytesAttribute(P11.CKA_VALUE); }
            set { WriteAttribute(P11.CKA_VALUE, value); }
        }

        /// <summary>
        /// Obtains some basic information about the data object.
        /// </summary>
        public DataObjectBasicInfo Info
        {
            get
            {
                int dataSize;
                try
                {
                    // If the length query fails, the size is reported as 0 instead of throwing, so
                    // Info stays usable.
                    dataSize = _Session.GetLengthOfCKA_VALUE(_Handle);
                }
                catch
                {
                    dataSize = 0;
                }
                // CKA_PRIVATE defaults to 0, so a missing value reads as not private.
                AttributeTemplate template = new AttributeTemplate().AddNull(P11.CKA_LABEL).AddBYTE(P11.CKA_PRIVATE, 0);
                template = _Session.GetAttributeValue(_Handle, template);
                return new DataObjectBasicInfo(AppId, dataSize, ReservedSize, template.GetBYTE(P11.CKA_PRIVATE, 0) != 0, template.GetString(P11.CKA_LABEL));
            }
        }
    }

    /// <summary>
    /// Holds some basic information about a data object (its size, reserved size etc.).
    /// </summary>
    public struct DataObjectBasicInfo
    {
        /// <summary>
        /// Application ID of the data object.
        /// </summary>
        public readonly String AppId;
        /// <summary>
        /// Additional memory reserved in the card for the data object.
        /// </summary>
        public readonly Int32 ReservedSize;
        /// <summary>
        /// Indicates whether the object is a private data object (marked by card admin to require authentication for reading).
        /// </summary>
        public readonly Boolean IsPrivate;
        /// <summary>
        /// Extra label of the object.
        /// </summary>
        public String Label;
        /// <summary>
        /// Size of the data stored in the object.
        /// </summary>
        public readonly Int32 DataSize;

        internal DataObjectBasicInfo(String AppId, Int32 DataSize, Int32 ReservedSize, Boolean IsPrivate, String Label)
        {
            this.AppId = AppId;
            this.DataSize = DataSize;
            this.ReservedSize = ReservedSize;
            this.IsPrivate = IsPrivate;
            this.Label = Label;
        }
    }
}
