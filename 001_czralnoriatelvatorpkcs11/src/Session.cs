/*
 * Wraps one open PKCS#11 session handle and routes login, PIN management, object search, attribute
 * access, object creation and RSA decryption through the module's function table. Most native
 * calls go through `CheckOK`, which turns a failing return value into a `Pkcs11Exception` built by
 * the module. Templates are marshalled to unmanaged memory with `CopyToHGlobal` and freed in
 * `finally` blocks. Searches run `C_FindObjectsInit`, then repeated `C_FindObjects`, then
 * `C_FindObjectsFinal`, and turn each handle into a typed object via `NewObjectInstance`, which
 * subclasses can override to return their own types.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// PKCS#11 session representation
    /// </summary>
    public abstract class Session : IDisposable
    {
        /// <summary>
        /// Default value of `DataObjectMaxSize`, meaning this base class imposes no size limit.
        /// </summary>
        public const int DATA_OBJECT_SIZE_UNLIMITED = Int32.MaxValue;
        protected Pkcs11Module pkcs11;
        /// <summary>
        /// Native session handle, stored as 32 bits even though `Handle` exposes it as `UInt64`.
        /// </summary>
        protected uint _Handle;
        /// <summary>
        /// Session handle
        /// </summary>
        public UInt64 Handle { get { return _Handle; } }
        /// <summary>
        /// Session flags
        /// </summary>
        public readonly UInt64 Flags;
        /// <summary>
        /// Slot subclasses create sessions through `CreateSessionInstance`.
        /// </summary>
        internal Session(Pkcs11Module pkcs11, uint Handle, uint Flags)
        {
            this.pkcs11 = pkcs11;
            this._Handle = Handle;
            this.Flags = Flags;
        }

        /// <summary>
        /// Close session
        /// </summary>
        public void Dispose()
        {
            // Closes the native session. The return value of `C_CloseSession` is not checked, so a
            // token error on close is not reported.
            pkcs11.functions.C_CloseSession(_Handle);            
        }
        /// <summary>
        /// Maximum size of data object
        /// </summary>
        public virtual int DataObjectMaxSize
        {
            get { return DATA_OBJECT_SIZE_UNLIMITED; }
        }

        #region basic stuff
        /// <summary>
        /// Treats `OK` and `USER_ALREADY_LOGGED_IN` as success, so a second login does not throw.
        /// `userType` lets the module build a user-specific or SO-specific exception.
        /// </summary>
        protected void CheckOK(uint rv, uint userType)
        {
            if (rv != (uint)RV.OK && rv != (uint)RV.USER_ALREADY_LOGGED_IN)
                throw Pkcs11Exception.Create(rv, userType, pkcs11);
        }
        protected void CheckOK(uint rv)
        {
            if (rv != (uint)RV.OK && rv != (uint)RV.USER_ALREADY_LOGGED_IN)
                throw Pkcs11Exception.Create(rv, pkcs11);
        }
        /// <summary>
        /// A null PIN gives a null buffer and length 0. Otherwise the PIN is UTF-8 encoded and the
        /// length counts bytes, not characters: "1234" gives 4, but "é1" gives 3.
        /// </summary>
        protected byte[] GetPinBytes(string pin, out uint length)
        {
            if (pin == null)
            {
                length = 0;
                return null;
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(pin);
                length = (uint)bytes.Length;
                return bytes;
            }
        }
        private void Login(uint userType, string pin)
        {
            uint pinLength;
            byte[] bytes = GetPinBytes(pin, out pinLength);
            CheckOK(pkcs11.functions.C_Login(_Handle, userType, bytes, pinLength), userType);
        }
        /// <summary>
        /// Login user
        /// </summary>
        public virtual void LoginUser(string pin)
        {
            Login((uint)CKUesrType.CKU_USER, pin);
        }
        /// <summary>
        /// Login Security officer
        /// </summary>
        public virtual void LoginSO(string puk)
        {
            Login((uint)CKUesrType.CKU_SO, puk);
        }
        /// <summary>
        /// Logout user
        /// </summary>
        public void Logout()
        {
            // `USER_NOT_LOGGED_IN` is ignored, so logging out a session that is not logged in does
            // not throw.
            uint rv = pkcs11.functions.C_Logout(_Handle);
            if (rv != (uint)RV.USER_NOT_LOGGED_IN)
                CheckOK(rv);
        }
        /// <summary>
        /// Sets the user PIN. PKCS#11 requires an SO login on this session first, which
        /// `LoginSOAndInitPIN` provides.
        /// </summary>
        protected virtual void InitPIN(string newPin)
        {
            uint newPinLength;
            byte[] newPinBytes = GetPinBytes(newPin, out newPinLength);

            CheckOK(pkcs11.functions.C_InitPIN(_Handle, newPinBytes, newPinLength));
        }
        /// <summary>
        /// Logs in as SO, sets the user PIN, then logs out in `finally` so the SO login does not
        /// stay active when `InitPIN` throws. If `LoginSO` itself throws, no logout is attempted.
        /// </summary>
        public virtual void LoginSOAndInitPIN(string puk, string newPin)
        {
            LoginSO(puk);
            try
            {
                InitPIN(newPin);
            }
            finally
            {
                Logout();
            }
        }
        /// <summary>
        /// `settingUserPin` never reaches the token. It only selects the user type handed to
        /// `CheckOK` for building the exception.
        /// </summary>
        public virtual void SetPIN(string oldPin, string newPin, bool settingUserPin)
        {
            uint oldPinLength;
            byte[] oldPinBytes = GetPinBytes(oldPin, out oldPinLength);

            uint newPinLength;
            byte[] newPinBytes = GetPinBytes(newPin, out newPinLength);

            CheckOK(pkcs11.functions.C_SetPIN(_Handle, oldPinBytes, oldPinLength, newPinBytes, newPinLength),
                (uint)(settingUserPin ? CKUesrType.CKU_USER : CKUesrType.CKU_SO));
        }
        /// <summary>
        /// Determines, whether the SO PIN can be set
        /// </summary>
        public virtual bool CanSetPuk { get { return true; } }
        #endregion
        #region objects stuff
        /// <summary>
        /// Default is no reserved-size support, and `AddReservedSizeToTemplate` adds nothing. A
        /// subclass can override both.
        /// </summary>
        public virtual bool SupportsDataObjectReservedSize { get { return false; } }
        internal virtual void AddReservedSizeToTemplate(int reservedSize, AttributeTemplate t)
        { }
        /// <summary>
        /// Maps a `CKA_CLASS` value to its wrapper type. Any other class returns null;
        /// `InstantiateObject` passes that on and `DoFind` drops it, so such objects never appear
        /// in search results.
        /// </summary>
        protected virtual Pkcs11Object NewObjectInstance(uint cls, uint hObject)
        {
            switch (cls) {
                case (uint)ObjectClass.DATA: return new DataObject(hObject, this);
                case (uint)ObjectClass.CERTIFICATE: return new CertificateObject(hObject, this);
                case (uint)ObjectClass.PUBLIC_KEY: return new PublicKeyObject(hObject, this);
                case (uint)ObjectClass.PRIVATE_KEY: return new PrivateKeyObject(hObject, this);
            }
            return null;
        }
        /// <summary>
        /// Marshals the template, creates the object and returns the new handle. The unmanaged copy
        /// is freed whether or not `C_CreateObject` succeeds.
        /// </summary>
        internal uint DoCreateObject(AttributeTemplate template)
        {
            uint templLen;

            IntPtr pkcs11Template = template.CopyToHGlobal(out templLen);
            try
            {
                uint hObject;
                CheckOK(pkcs11.functions.C_CreateObject(_Handle, pkcs11Template, templLen, out hObject));
                return hObject;
            }
            finally
            {
                Marshal.FreeHGlobal(pkcs11Template);
            }
        }
        /// <summary>
        /// `CLASS` is read from the caller's template because it decides the wrapper type. For a
        /// class `NewObjectInstance` does not know, the object is still created on the token but
        /// null is returned.
        /// </summary>
        internal virtual Pkcs11Object CreateObject(AttributeTemplate templ)
        {
            uint cls = templ.GetULONG((uint)CKAttribute.CLASS);

            uint hObject = DoCreateObject(templ);

            return NewObjectInstance(cls, hObject);
        }
        internal virtual CKA_ID MakeCKA_ID(byte[] id) { return new CKA_ID(id); }
        /// <summary>
        /// 16 random bytes taken from a new GUID.
        /// </summary>
        protected virtual byte[] CreateRandomIdBytes() { return Guid.NewGuid().ToByteArray(); }
        public CKA_ID CreateRandomCKA_ID() { return MakeCKA_ID(CreateRandomIdBytes()); }

        /// <summary>
        /// Makes two round trips. The first reads only `CLASS` (0 is a placeholder the read
        /// overwrites) to choose the wrapper. The second reads whatever that wrapper requests in
        /// `CreateTemplateForReadingIds` and stores it via `ReadIds`.
        /// </summary>
        protected Pkcs11Object InstantiateObject(uint hObject)
        {
            Pkcs11Object o;
            AttributeTemplate t;
            t = new AttributeTemplate().AddULONG((uint)CKAttribute.CLASS, 0);
            t = GetAttributeValue(hObject, t);
            uint cls = t.GetULONG((uint)CKAttribute.CLASS);
            o = NewObjectInstance(cls, hObject);
            if (o == null) return null;

            t = o.CreateTemplateForReadingIds();
            t = GetAttributeValue(hObject, t);
            o.ReadIds(t);

            return o;
        }

        /// <summary>
        /// Fetches one handle per `C_FindObjects` call until the count is not 1, so N matches take
        /// N+1 calls. Must run between `C_FindObjectsInit` and `C_FindObjectsFinal`.
        /// </summary>
        protected uint[] DoFindHandles()
        {
            List<uint> list = new List<uint>();
            while(true)
            {
                uint hNextObject;
                uint objectCount;

                CheckOK(pkcs11.functions.C_FindObjects(this._Handle, out hNextObject, 1, out objectCount));

                if (objectCount != 1) break;
                list.Add(hNextObject);
            }
            return list.ToArray();
        }
        protected Pkcs11Object[] DoFind()
        {
            uint[] found = DoFindHandles();
            List<Pkcs11Object> found_obj = new List<Pkcs11Object>();
            foreach (uint hObject in found)
            {
                Pkcs11Object o;
                o = InstantiateObject(hObject);
                if (o != null) found_obj.Add(o);
            }
            return found_obj.ToArray();
        }

        /// <summary>
        /// `C_FindObjectsFinal` sits in an inner `finally` so the find operation ends even when
        /// instantiating objects throws; otherwise the session would keep an active search and the
        /// next `C_FindObjectsInit` on it would fail. Its result is not checked, and the template
        /// memory is freed only after it.
        /// </summary>
        internal Pkcs11Object[] FindByTemplate(AttributeTemplate templ)
        {
            uint templateLength;
            IntPtr template = templ.CopyToHGlobal(out templateLength);
            try
            {
                CheckOK(pkcs11.functions.C_FindObjectsInit(this._Handle, template, templateLength));
                try
                {
                    return DoFind();
                }
                finally
                {
                    pkcs11.functions.C_FindObjectsFinal(this._Handle);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(template);
            }
        }
        public ObjectFinder CreateFinder()
        {
            return new ObjectFinder(this);
        }
        /// <summary>
        /// `ATTRIBUTE_TYPE_INVALID` and `ATTRIBUTE_SENSITIVE` are tolerated on the first call, so a
        /// missing or protected attribute does not abort the read. The result is rebuilt from the
        /// unmanaged buffer the module filled.
        /// </summary>
        internal virtual AttributeTemplate GetAttributeValue(uint hObject, AttributeTemplate template)
        {
            uint templateLength;
            IntPtr templateMemory = template.CopyToHGlobal(out templateLength);
            try
            {
                uint rv = pkcs11.functions.C_GetAttributeValue(this._Handle, hObject, templateMemory, templateLength);
                if (rv != (uint)RV.ATTRIBUTE_TYPE_INVALID && rv != (uint)RV.ATTRIBUTE_SENSITIVE)
                    CheckOK(rv);
                AttributeTemplate ret = new AttributeTemplate(templateMemory, templateLength);
                // For null-valued entries the first call only reports lengths. The template read
                // back is marshalled again, and a second, strictly checked call fills the values.
                // The first buffer is freed here and the second in `finally`.
                if (template.HasNullValues)
                {
                    Marshal.FreeHGlobal(templateMemory);
                    templateMemory = ret.CopyToHGlobal(out templateLength);
                    CheckOK(pkcs11.functions.C_GetAttributeValue(this._Handle, hObject, templateMemory, templateLength));
                    ret = new AttributeTemplate(templateMemory, templateLength);
                }
                return ret;
            }
            finally
            {
                Marshal.FreeHGlobal(templateMemory);
            }
        }
        /// <summary>
        /// Reads `VALUE` through a null entry in a single `C_GetAttributeValue` call, then returns
        /// the length of the `VALUE` bytes the rebuilt template holds.
        /// </summary>
        internal virtual int GetLengthOfCKA_VALUE(uint hObject)
        {
            uint templateLength;
            AttributeTemplate template = new AttributeTemplate().AddNull((uint)CKAttribute.VALUE);
            IntPtr templateMemory = template.CopyToHGlobal(out templateLength);
            try
            {
                CheckOK(pkcs11.functions.C_GetAttributeValue(this._Handle, hObject, templateMemory, templateLength));
                template = new AttributeTemplate(templateMemory, templateLength);
                return template.GetBytes((uint)CKAttribute.VALUE).Length;
            }
            finally
            {
                Marshal.FreeHGlobal(templateMemory);
            }
        }
        /// <summary>
        /// Destroys the object on the token. Any wrapper still holding `hObject` is left unchanged.
        /// </summary>
        internal virtual void DeleteObject(uint hObject)
        {
            CheckOK(pkcs11.functions.C_DestroyObject(this._Handle, hObject));
        }
        internal void SetAttributeValue(uint hObject, AttributeTemplate templ)
        {
            uint templateLength;
            IntPtr templateMemory = templ.CopyToHGlobal(out templateLength);
            try
            {
                CheckOK(pkcs11.functions.C_SetAttributeValue(this._Handle, hObject, templateMemory, templateLength));
            }
            finally
            {
                Marshal.FreeHGlobal(templateMemory);
            }
        }
        
        #endregion

        #region Crypto
        
        /// <summary>
        /// Runs a single-part RSA decryption with key `hKey`: an init call, a sizing call with a
        /// null output buffer, then the real call. Any failing step throws from `CheckOK`.
        /// </summary>
        internal byte[] Decrypt(uint hKey, byte[] ciphertext)
        {           
            //Set the decryption mechanism to CKM_RSA_PKCS.            
            CK_MECHANISM mechanism;
            mechanism.mechanism = (uint)CKM.RSA_PKCS;
            mechanism.pParameter = IntPtr.Zero;
            mechanism.ulParameterLen = 0;
            CheckOK(pkcs11.functions.C_DecryptInit(this._Handle, ref mechanism, hKey));
            //First: get length
            uint plaintextlen = 0;
            CheckOK(pkcs11.functions.C_Decrypt(this._Handle, ciphertext, (uint)ciphertext.Length, null, out plaintextlen));
            //Second: decrypt
            byte[] plaintemp = new byte[plaintextlen];
            // The second call can report fewer bytes than the first. For example, a 256-byte
            // buffer for a 2048-bit key may hold a 32-byte plaintext.
            CheckOK(pkcs11.functions.C_Decrypt(this._Handle, ciphertext, (uint)ciphertext.Length, plaintemp, out plaintextlen));
            //Be carefull and use real length
            byte[] plaintext = new byte[plaintextlen];
            Array.Copy(plaintemp, plaintext, plaintext.Length);
            return (plaintext);
        }      
        #endregion
    }
}
