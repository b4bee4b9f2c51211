using System;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Identifier of a PKCS#11 object (CKA_ID). Two ids are equal when their bytes are equal, so
    /// the key pair and certificate sharing one id can be matched and used as dictionary keys.
    /// </summary>
    public class CKA_ID
    {
        private readonly byte[] bytes;
        /// <summary>
        /// Lower-case hex of the bytes; empty when the object has no id.
        /// </summary>
        protected string hexEncoded;

        public CKA_ID(byte[] id)
        {
            bytes = id;
            hexEncoded = id == null ? "" : BitConverter.ToString(id).Replace("-", "").ToLower();
        }

        public byte[] Bytes { get { return bytes; } }

        public override string ToString()
        {
            return hexEncoded;
        }

        public override bool Equals(object obj)
        {
            CKA_ID other = obj as CKA_ID;
            return !ReferenceEquals(other, null) && other.hexEncoded == hexEncoded;
        }

        public override int GetHashCode()
        {
            return hexEncoded.GetHashCode();
        }

        public static bool operator ==(CKA_ID a, CKA_ID b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(CKA_ID a, CKA_ID b)
        {
            return !(a == b);
        }
    }
}
