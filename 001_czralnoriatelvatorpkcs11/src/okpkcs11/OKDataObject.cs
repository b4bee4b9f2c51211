/*
 * Data object variant that also reads a vendor-defined reserved-size attribute when its ids are
 * loaded, and declares a maximum size of 32764 bytes.
 */
namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    /// <summary>
    /// OK specific DataObject
    /// </summary>
    public class OKDataObject : DataObject
    {
        /// <summary>
        /// maximum size of DataObject in bytes
        /// </summary>
        public const int MAX_SIZE_IN_BYTES = 32764;
        internal OKDataObject(uint handle, Session session) : base(handle, session) { }
        internal override AttributeTemplate CreateTemplateForReadingIds()
        {
            // Requests `OKSYS_RESERVED_SIZE` along with the base attributes; the 0 is only a
            // placeholder that the read replaces.
            return base.CreateTemplateForReadingIds().
                AddULONG((uint)P11.CKAttribute.OKSYS_RESERVED_SIZE, 0);
        }
        internal override void ReadIds(AttributeTemplate filledTemplate)
        {
            base.ReadIds(filledTemplate);
            // `ReservedSize` becomes -1 when the filled template lacks the attribute, which keeps
            // "unknown" apart from a real size of 0.
            if (filledTemplate.HasAttr((uint)P11.CKAttribute.OKSYS_RESERVED_SIZE))
                this.ReservedSize = (int)filledTemplate.GetULONG((uint)P11.CKAttribute.OKSYS_RESERVED_SIZE);
            else
                this.ReservedSize = -1;
        }
    }
}
