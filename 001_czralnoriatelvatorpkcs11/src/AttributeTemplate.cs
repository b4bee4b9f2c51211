/*
 * Converts PKCS#11 attribute lists between managed code and unmanaged memory. A template is an
 * ordered list of Attribute entries, each an attribute type code with a raw byte value or null.
 * Typed Add methods append entries, and typed getters read back the first entry with a given code.
 * CopyToHGlobal lays the list out as a native CK_ATTRIBUTE array followed by the packed values.
 * The IntPtr constructor reads such an array back into a new template.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.pkcs11
{
    internal struct Attribute
    {
        public uint attr;
        public byte[] bValue;

        public Attribute(uint attr, byte[] bValue)
        {
            this.attr = attr;
            this.bValue = bValue;
        }

        /// <summary>
        /// BitConverter reads the first four bytes in machine byte order. A non-null value shorter
        /// than four bytes makes it throw. A null value returns ifNull instead.
        /// </summary>
        public uint GetValueAsULONG(uint ifNull)
        {
            if (bValue == null)
                return ifNull;
            return BitConverter.ToUInt32(bValue, 0);
        }

        private string ValueToString()
        {
            if(bValue == null || bValue.Length == 0)
                return "(empty)";
            if (bValue.Length == 1)
                return "0x" + bValue[0].ToString("X");
            if (bValue.Length == 4)
                return "0x" + GetValueAsULONG(0).ToString("X");
            return "byte [" + bValue.Length + "]";
        }

        /// <summary>
        /// Scans P11's public static uint fields whose names start with "CKA_" and returns the
        /// first name whose value equals attr. When none matches, it returns the bare hex code,
        /// with no "0x" prefix.
        /// </summary>
        private string AttrToString()
        {
            System.Reflection.FieldInfo[] fields = typeof(P11).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            if (fields != null)
                foreach(System.Reflection.FieldInfo f in fields)
                    if (f.Name.StartsWith("CKA_") && f.FieldType == typeof(uint))
                    {
                        uint v = (uint) f.GetValue(null);
                        if (v == attr)
                            return f.Name;
                    }
            return attr.ToString("X");
        }

        public override string ToString()
        {
            return AttrToString() + ": " + ValueToString();
        }
    }



    internal class AttributeTemplate
    {
        private static Encoding strEncoding = Encoding.UTF8;

        /// <summary>
        /// Keeps insertion order and allows duplicate codes; every lookup goes through Find, which
        /// returns only the first entry for a code.
        /// </summary>
        List<Attribute> attributes = new List<Attribute>();

        public AttributeTemplate()
        {
        }

        public AttributeTemplate AddULONG(uint attr, uint val)
        {
            attributes.Add(new Attribute(attr, BitConverter.GetBytes(val)));
            return this;
        }
        public AttributeTemplate AddBYTE(uint attr, byte val)
        {
            attributes.Add(new Attribute(attr, new byte[] { val }));
            return this;
        }
        public AttributeTemplate AddBBOOL(uint attr, bool val)
        {
            return AddBYTE(attr, val ? P11.CK_TRUE : P11.CK_FALSE);            
        }
        public AttributeTemplate AddBytes(uint attr, byte[] data)
        {
            attributes.Add(new Attribute(attr, data));
            return this;
        }
        public AttributeTemplate AddString(uint attr, string str)
        {
            return AddBytes(attr, strEncoding.GetBytes(str));
        }
        /// <summary>
        /// The entry goes out with a null value: CopyToHGlobal writes it as pValue IntPtr.Zero with
        /// length 0.
        /// </summary>
        public AttributeTemplate AddNull(uint attr)
        {
            attributes.Add(new Attribute(attr, null));
            return this;
        }

        private Attribute? Find(uint attr)
        {
            foreach (Attribute attribute in attributes)
                if (attribute.attr == attr)
                    return attribute;
            return null;
        }

        public bool HasAttr(uint attr)
        {
            return Find(attr) != null;
        }
 
        public byte[] GetBytes(uint attr)
        {
            Attribute? a = Find(attr);
            if (a.HasValue)
                return a.Value.bValue;
            return null;        
        }
        public string GetString(uint attr)
        {
            byte[] b = GetBytes(attr);
            if (b == null)
                return null;
            return strEncoding.GetString(b);
        }
        /// <summary>
        /// An entry that exists but has a null value also yields ifNotFound, because
        /// GetValueAsULONG is given the same fallback.
        /// </summary>
        public uint GetULONG(uint attr, uint ifNotFound)
        {
            Attribute? a = Find(attr);
            if (a.HasValue)
                return a.Value.GetValueAsULONG(ifNotFound);
            return ifNotFound;
        }
        public uint GetULONG(uint attr)
        {
            return GetULONG(attr, 0);
        }
        public byte GetBYTE(uint attr, byte ifNotFound)
        {
            byte[] b = GetBytes(attr);
            if (b == null)
                return ifNotFound;
            // An entry holding an empty array makes this index throw.
            return b[0];            
        }
        public byte GetBYTE(uint attr)
        {
            return GetBYTE(attr, 0);
        }

        public bool HasNullValues
        {
            get
            {
                foreach (Attribute a in attributes)
                    if (a.bValue == null)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Lays out all structs first and then all values back to back. For example, with two
        /// attributes, a struct size S and values of 4 and 3 bytes, totalSize is 2S+7. The first
        /// pValue points to dataPtr+2S and the second to dataPtr+2S+4. The block comes from
        /// AllocHGlobal, so the receiver must free it with Marshal.FreeHGlobal. It is one block,
        /// and the pValue pointers stay valid until then.
        /// </summary>
        public IntPtr CopyToHGlobal(out uint count)
        {
            count = (uint) attributes.Count;
            // With no attributes, count is 0 and a zero-size block is still returned, so the
            // caller frees it in the same way.
            if (attributes.Count < 1)
                return Marshal.AllocHGlobal(0);

            int valueOffset = Marshal.SizeOf(typeof(P11.CK_ATTRIBUTE)) * attributes.Count;
            /* need seperate 'totalSize', as 'valueOffset' moves on while the values are copied */
            int totalSize = valueOffset;
            for (int i = 0; i < attributes.Count; i++)
                if (attributes[i].bValue != null)
                    totalSize += attributes[i].bValue.Length;

            IntPtr dataPtr = Marshal.AllocHGlobal(totalSize);

            int curOffset = 0;

            for (int i = 0; i < attributes.Count; i++)
            {
                P11.CK_ATTRIBUTE template;

                template.type = attributes[i].attr;
                /* fill ptr in template with ptr inside of dataPtr */
                if (attributes[i].bValue != null)
                {
                    template.ulValueLen = (uint)attributes[i].bValue.Length;
                    // valueOffset starts at the end of the struct area and advances past each copied
                    // value, so values are packed back to back in template order.
                    template.pValue = PtrMath.AddOffsetToPtr(dataPtr, valueOffset);
                    Marshal.Copy(attributes[i].bValue, 0, template.pValue, attributes[i].bValue.Length);
                    valueOffset += attributes[i].bValue.Length;
                }
                else
                {
                    /* set ptr to NULL when attribute is NULL */
                    template.ulValueLen = 0;
                    template.pValue = IntPtr.Zero;
                }
                // fDeleteOld is false because the target memory is freshly allocated and holds no
                // earlier structure to release.
                Marshal.StructureToPtr(template, PtrMath.AddOffsetToPtr(dataPtr, curOffset), false);
                curOffset += Marshal.SizeOf(typeof(P11.CK_ATTRIBUTE));
            }
            return dataPtr;
        }

        /// <summary>
        /// Reads count consecutive CK_ATTRIBUTE structs starting at ptr and copies each value into
        /// a managed array.
        /// </summary>
        public AttributeTemplate(IntPtr ptr, uint count)
        {
           if (count < 1)
                return;
            for (int i = 0, curOffset = 0; i < count; i++)
            {
                P11.CK_ATTRIBUTE template = (P11.CK_ATTRIBUTE) Marshal.PtrToStructure(PtrMath.AddOffsetToPtr(ptr, curOffset), typeof(P11.CK_ATTRIBUTE));
                // Entries whose length is 0xFFFFFFFF are left out entirely, so HasAttr reports
                // false for them afterwards.
                if (template.ulValueLen != 0xFFFFFFFF)
                {
                    byte[] value = new byte[template.ulValueLen];
                    // With a non-zero length but a null pValue, the entry is kept as a zero-filled
                    // array of that length. A zero length gives an empty array.
                    if (template.pValue != IntPtr.Zero)
                        Marshal.Copy(template.pValue, value, 0, (int)template.ulValueLen);
                    AddBytes(template.type, value);
                }
                curOffset += Marshal.SizeOf(typeof(P11.CK_ATTRIBUTE));
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Attribute a in attributes)
                sb.AppendLine(a.ToString());      
            return sb.ToString();
        }
    }
}
