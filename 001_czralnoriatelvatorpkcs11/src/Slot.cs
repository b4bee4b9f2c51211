using System;
using System.Text;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// A PKCS#11 slot (a reader). Every slot event makes a new instance, so slots are equal when
    /// their ids are.
    /// </summary>
    public abstract class Slot
    {
        protected Pkcs11Module pkcs11;
        protected uint _Id;
        private string name;

        internal Slot(Pkcs11Module pkcs11, uint id, P11.CK_SLOT_INFO info)
        {
            this.pkcs11 = pkcs11;
            this._Id = id;
            this.name = P11.DecodeString(info.slotDescription, Encoding.UTF8).TrimEnd();
        }

        internal abstract Session CreateSessionInstance(uint hSession, uint flags);

        protected void CheckOK(uint rv)
        {
            if (rv != P11.CKR_OK)
                throw Pkcs11Exception.Create(rv, pkcs11);
        }

        /// <summary>
        /// Slot id
        /// </summary>
        public ulong Id { get { return _Id; } }

        /// <summary>
        /// Slot description (reader name)
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// Asks the module each time; a slot that is gone has no card.
        /// </summary>
        public bool IsCardPresent
        {
            get
            {
                P11.CK_SLOT_INFO info;
                uint rv = pkcs11.functions.C_GetSlotInfo(_Id, out info);
                if (rv == P11.CKR_SLOT_ID_INVALID)
                    return false;
                CheckOK(rv);
                return (info.flags & P11.CKF_TOKEN_PRESENT) != 0;
            }
        }

        /// <summary>
        /// Opens a session on the token in this slot; dispose it to close it.
        /// </summary>
        public Session OpenSerialSession(bool readWrite)
        {
            uint flags = P11.CKF_SERIAL_SESSION | (readWrite ? P11.CKF_RW_SESSION : 0);
            uint hSession;
            CheckOK(pkcs11.functions.C_OpenSession(_Id, flags, IntPtr.Zero, IntPtr.Zero, out hSession));
            return CreateSessionInstance(hSession, flags);
        }

        public TokenInfo GetTokenInfo()
        {
            P11.CK_TOKEN_INFO info;
            CheckOK(pkcs11.functions.C_GetTokenInfo(_Id, out info));
            return new TokenInfo(info);
        }

        public override bool Equals(object obj)
        {
            Slot other = obj as Slot;
            return !ReferenceEquals(other, null) && other._Id == _Id;
        }

        public override int GetHashCode()
        {
            return _Id.GetHashCode();
        }

        public static bool operator ==(Slot a, Slot b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Slot a, Slot b)
        {
            return !(a == b);
        }
    }
}
