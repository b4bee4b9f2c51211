/*
 * Declares the managed side of a PKCS#11-style native interface. It holds the numeric constants
 * (mechanisms, object classes, flags, user types, attribute types and return codes), delegate
 * types that match each native entry point, and byte-packed structs that copy native tables and
 * info records into managed values. A caller loads the table address from the C_GetFunctionList
 * delegate and marshals it into CK_FUNCTION_LIST, which turns each native pointer into a callable
 * delegate. Each delegate returns a UInt32 code that can be compared with CKR_OK or turned into a
 * name by GetErrorConstantName. Fixed-size text fields arrive as byte arrays and are turned into
 * strings by DecodeString.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.pkcs11
{
    partial class P11 {
        /// <summary>
        /// Mechanism type codes, meant for the mechanism field of CK_MECHANISM, which the *Init
        /// delegates take by ref.
        /// </summary>
        public const UInt32 CKM_RSA_PKCS_KEY_PAIR_GEN  = 0x00000000;
        public const UInt32 CKM_RSA_PKCS               = 0x00000001;
        public const UInt32 CKM_RSA_9796               = 0x00000002;
        public const UInt32 CKM_RSA_X_509              = 0x00000003;
        /// <summary>
        /// One-byte booleans, used where the native side takes a single byte, such as the
        /// tokenPresent argument of CK_C_GetSlotList, or where a boolean attribute value sits in a
        /// one-byte buffer.
        /// </summary>
        public const byte CK_TRUE = 1;
        public const byte CK_FALSE = 0;
        /// <summary>
        /// Object class values, read or written as the four-byte value of a CKA_CLASS attribute.
        /// </summary>
        public const UInt32 CKO_DATA = 0x00000000;
        public const UInt32 CKO_CERTIFICATE = 0x00000001;
        public const UInt32 CKO_PUBLIC_KEY = 0x00000002;
        public const UInt32 CKO_PRIVATE_KEY = 0x00000003;
        public const UInt32 CKO_SECRET_KEY = 0x00000004;
        /// <summary>
        /// Flags for CK_C_INITIALIZE_ARGS.flags. CKF_ values in different groups reuse the same
        /// bits, so each group has meaning only in the flags field it belongs to.
        /// </summary>
        public const UInt32 CKF_LIBRARY_CANT_CREATE_OS_THREADS = 0x00000001;
        public const UInt32 CKF_OS_LOCKING_OK = 0x00000002;
        /// <summary>
        /// Bits tested against CK_SLOT_INFO.flags; for example, flags 0x5 means a token is present
        /// in a hardware slot that is not removable.
        /// </summary>
        public const UInt32 CKF_TOKEN_PRESENT = 0x00000001;
        public const UInt32 CKF_REMOVABLE_DEVICE = 0x00000002;
        public const UInt32 CKF_HW_SLOT = 0x00000004;
        /// <summary>
        /// Flag for the flags argument of CK_C_WaitForSlotEvent; it has the same bit as
        /// CKF_TOKEN_PRESENT but a different meaning.
        /// </summary>
        public const UInt32 CKF_DONT_BLOCK = 0x00000001;
        /// <summary>
        /// Bits for the flags argument of CK_C_OpenSession; a read-write session combines them as
        /// 0x2 | 0x4 = 0x6.
        /// </summary>
        public const UInt32 CKF_RW_SESSION = 0x00000002;
        public const UInt32 CKF_SERIAL_SESSION = 0x00000004;
        /// <summary>
        /// Values for the userType argument of CK_C_Login.
        /// </summary>
        public const UInt32 CKU_SO = 0x00000000;
        public const UInt32 CKU_USER = 0x00000001;
        /// <summary>
        /// Attribute type codes, placed in CK_ATTRIBUTE.type inside the templates that the object,
        /// find and key delegates take.
        /// </summary>
        public const UInt32 CKA_CLASS = 0x00000000;
        public const UInt32 CKA_TOKEN = 0x00000001;
        public const UInt32 CKA_PRIVATE = 0x00000002;
        public const UInt32 CKA_LABEL = 0x00000003;
        public const UInt32 CKA_APPLICATION = 0x00000010;
        public const UInt32 CKA_VALUE = 0x00000011;
        public const UInt32 CKA_OBJECT_ID = 0x00000012;
        public const UInt32 CKA_CERTIFICATE_TYPE = 0x00000080;
        public const UInt32 CKA_ISSUER = 0x00000081;
        public const UInt32 CKA_SERIAL_NUMBER = 0x00000082;
        public const UInt32 CKA_AC_ISSUER = 0x00000083;
        public const UInt32 CKA_OWNER = 0x00000084;
        public const UInt32 CKA_ATTR_TYPES = 0x00000085;
        public const UInt32 CKA_TRUSTED = 0x00000086;
        public const UInt32 CKA_KEY_TYPE = 0x00000100;
        public const UInt32 CKA_SUBJECT = 0x00000101;
        public const UInt32 CKA_ID = 0x00000102;
        public const UInt32 CKA_SENSITIVE = 0x00000103;
        public const UInt32 CKA_ENCRYPT = 0x00000104;
        public const UInt32 CKA_DECRYPT = 0x00000105;
        public const UInt32 CKA_WRAP = 0x00000106;
        public const UInt32 CKA_UNWRAP = 0x00000107;
        public const UInt32 CKA_SIGN = 0x00000108;
        public const UInt32 CKA_SIGN_RECOVER = 0x00000109;
        public const UInt32 CKA_VERIFY = 0x0000010A;
        public const UInt32 CKA_VERIFY_RECOVER = 0x0000010B;
        public const UInt32 CKA_DERIVE = 0x0000010C;
        public const UInt32 CKA_START_DATE = 0x00000110;
        public const UInt32 CKA_END_DATE = 0x00000111;
        public const UInt32 CKA_MODULUS = 0x00000120;
        public const UInt32 CKA_MODULUS_BITS = 0x00000121;
        public const UInt32 CKA_PUBLIC_EXPONENT = 0x00000122;
        public const UInt32 CKA_PRIVATE_EXPONENT = 0x00000123;
        public const UInt32 CKA_PRIME_1 = 0x00000124;
        public const UInt32 CKA_PRIME_2 = 0x00000125;
        public const UInt32 CKA_EXPONENT_1 = 0x00000126;
        public const UInt32 CKA_EXPONENT_2 = 0x00000127;
        public const UInt32 CKA_COEFFICIENT = 0x00000128;
        public const UInt32 CKA_PRIME = 0x00000130;
        public const UInt32 CKA_SUBPRIME = 0x00000131;
        public const UInt32 CKA_BASE = 0x00000132;
        public const UInt32 CKA_PRIME_BITS = 0x00000133;
        public const UInt32 CKA_SUBPRIME_BITS = 0x00000134;
        /// <summary>
        /// Second name for the same value, so both spellings compile to 0x134.
        /// </summary>
        public const UInt32 CKA_SUB_PRIME_BITS = CKA_SUBPRIME_BITS;
        public const UInt32 CKA_VALUE_BITS = 0x00000160;
        public const UInt32 CKA_VALUE_LEN = 0x00000161;
        public const UInt32 CKA_EXTRACTABLE = 0x00000162;
        public const UInt32 CKA_LOCAL = 0x00000163;
        public const UInt32 CKA_NEVER_EXTRACTABLE = 0x00000164;
        public const UInt32 CKA_ALWAYS_SENSITIVE = 0x00000165;
        public const UInt32 CKA_KEY_GEN_MECHANISM = 0x00000166;
        public const UInt32 CKA_MODIFIABLE = 0x00000170;
        /// <summary>
        /// CKA_ECDSA_PARAMS and CKA_EC_PARAMS share 0x180, so a switch cannot have case labels for
        /// both.
        /// </summary>
        public const UInt32 CKA_ECDSA_PARAMS = 0x00000180;
        public const UInt32 CKA_EC_PARAMS = 0x00000180;
        public const UInt32 CKA_EC_POINT = 0x00000181;
        public const UInt32 CKA_SECONDARY_AUTH = 0x00000200;
        public const UInt32 CKA_AUTH_PIN_FLAGS = 0x00000201;
        public const UInt32 CKA_HW_FEATURE_TYPE = 0x00000300;
        public const UInt32 CKA_RESET_ON_INIT = 0x00000301;
        public const UInt32 CKA_HAS_RESET = 0x00000302;
        /// <summary>
        /// Vendor range base; CKA_OKSYS_FILESIZE has the same value, and the other CKA_OKSYS_ codes
        /// count up from it by one.
        /// </summary>
        public const UInt32 CKA_VENDOR_DEFINED = 0x80000000;
        public const UInt32 CKA_OKSYS_FILESIZE = 0x80000000;
        public const UInt32 CKA_OKSYS_INDEX = 0x80000001;
        public const UInt32 CKA_OKSYS_KEYSTRONGPROTECT = 0x80000002;
        public const UInt32 CKA_OKSYS_READONLY = 0x80000003;
        /// <summary>
        /// Certificate type values for a CKA_CERTIFICATE_TYPE attribute.
        /// </summary>
        public const UInt32 CKC_X_509 = 0x00000000;
        public const UInt32 CKC_X_509_ATTR_CERT = 0x00000001;
        /// <summary>
        /// Key type value for a CKA_KEY_TYPE attribute.
        /// </summary>
        public const UInt32 CKK_RSA = 0x00000000;
        /// <summary>
        /// Return codes of every delegate below. No two CKR_ constants here share a value, so
        /// looking a code up by value finds at most one name.
        /// </summary>
        public const UInt32 CKR_OK = 0x00000000;
        public const UInt32 CKR_CANCEL = 0x00000001;
        public const UInt32 CKR_HOST_MEMORY = 0x00000002;
        public const UInt32 CKR_SLOT_ID_INVALID = 0x00000003;
        public const UInt32 CKR_GENERAL_ERROR = 0x00000005;
        public const UInt32 CKR_FUNCTION_FAILED = 0x00000006;
        public const UInt32 CKR_ARGUMENTS_BAD = 0x00000007;
        public const UInt32 CKR_NO_EVENT = 0x00000008;
        public const UInt32 CKR_NEED_TO_CREATE_THREADS = 0x00000009;
        public const UInt32 CKR_CANT_LOCK = 0x0000000A;
        public const UInt32 CKR_ATTRIBUTE_READ_ONLY = 0x00000010;
        public const UInt32 CKR_ATTRIBUTE_SENSITIVE = 0x00000011;
        public const UInt32 CKR_ATTRIBUTE_TYPE_INVALID = 0x00000012;
        public const UInt32 CKR_ATTRIBUTE_VALUE_INVALID = 0x00000013;
        public const UInt32 CKR_DATA_INVALID = 0x00000020;
        public const UInt32 CKR_DATA_LEN_RANGE = 0x00000021;
        public const UInt32 CKR_DEVICE_ERROR = 0x00000030;
        public const UInt32 CKR_DEVICE_MEMORY = 0x00000031;
        public const UInt32 CKR_DEVICE_REMOVED = 0x00000032;
        public const UInt32 CKR_ENCRYPTED_DATA_INVALID = 0x00000040;
        public const UInt32 CKR_ENCRYPTED_DATA_LEN_RANGE = 0x00000041;
        public const UInt32 CKR_FUNCTION_CANCELED = 0x00000050;
        public const UInt32 CKR_FUNCTION_NOT_PARALLEL = 0x00000051;
        public const UInt32 CKR_FUNCTION_NOT_SUPPORTED = 0x00000054;
        public const UInt32 CKR_KEY_HANDLE_INVALID = 0x00000060;
        public const UInt32 CKR_KEY_SIZE_RANGE = 0x00000062;
        public const UInt32 CKR_KEY_TYPE_INCONSISTENT = 0x00000063;
        public const UInt32 CKR_KEY_NOT_NEEDED = 0x00000064;
        public const UInt32 CKR_KEY_CHANGED = 0x00000065;
        public const UInt32 CKR_KEY_NEEDED = 0x00000066;
        public const UInt32 CKR_KEY_INDIGESTIBLE = 0x00000067;
        public const UInt32 CKR_KEY_FUNCTION_NOT_PERMITTED = 0x00000068;
        public const UInt32 CKR_KEY_NOT_WRAPPABLE = 0x00000069;
        public const UInt32 CKR_KEY_UNEXTRACTABLE = 0x0000006A;
        public const UInt32 CKR_MECHANISM_INVALID = 0x00000070;
        public const UInt32 CKR_MECHANISM_PARAM_INVALID = 0x00000071;
        public const UInt32 CKR_OBJECT_HANDLE_INVALID = 0x00000082;
        public const UInt32 CKR_OPERATION_ACTIVE = 0x00000090;
        public const UInt32 CKR_OPERATION_NOT_INITIALIZED = 0x00000091;
        public const UInt32 CKR_PIN_INCORRECT = 0x000000A0;
        public const UInt32 CKR_PIN_INVALID = 0x000000A1;
        public const UInt32 CKR_PIN_LEN_RANGE = 0x000000A2;
        public const UInt32 CKR_PIN_EXPIRED = 0x000000A3;
        public const UInt32 CKR_PIN_LOCKED = 0x000000A4;
        public const UInt32 CKR_SESSION_CLOSED = 0x000000B0;
        public const UInt32 CKR_SESSION_COUNT = 0x000000B1;
        public const UInt32 CKR_SESSION_HANDLE_INVALID = 0x000000B3;
        public const UInt32 CKR_SESSION_PARALLEL_NOT_SUPPORTED = 0x000000B4;
        public const UInt32 CKR_SESSION_READ_ONLY = 0x000000B5;
        public const UInt32 CKR_SESSION_EXISTS = 0x000000B6;
        public const UInt32 CKR_SESSION_READ_ONLY_EXISTS = 0x000000B7;
        public const UInt32 CKR_SESSION_READ_WRITE_SO_EXISTS = 0x000000B8;
        public const UInt32 CKR_SIGNATURE_INVALID = 0x000000C0;
        public const UInt32 CKR_SIGNATURE_LEN_RANGE = 0x000000C1;
        public const UInt32 CKR_TEMPLATE_INCOMPLETE = 0x000000D0;
        public const UInt32 CKR_TEMPLATE_INCONSISTENT = 0x000000D1;
        public const UInt32 CKR_TOKEN_NOT_PRESENT = 0x000000E0;
        public const UInt32 CKR_TOKEN_NOT_RECOGNIZED = 0x000000E1;
        public const UInt32 CKR_TOKEN_WRITE_PROTECTED = 0x000000E2;
        public const UInt32 CKR_UNWRAPPING_KEY_HANDLE_INVALID = 0x000000F0;
        public const UInt32 CKR_UNWRAPPING_KEY_SIZE_RANGE = 0x000000F1;
        public const UInt32 CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT = 0x000000F2;
        public const UInt32 CKR_USER_ALREADY_LOGGED_IN = 0x00000100;
        public const UInt32 CKR_USER_NOT_LOGGED_IN = 0x00000101;
        public const UInt32 CKR_USER_PIN_NOT_INITIALIZED = 0x00000102;
        public const UInt32 CKR_USER_TYPE_INVALID = 0x00000103;
        public const UInt32 CKR_USER_ANOTHER_ALREADY_LOGGED_IN = 0x00000104;
        public const UInt32 CKR_USER_TOO_MANY_TYPES = 0x00000105;
        public const UInt32 CKR_WRAPPED_KEY_INVALID = 0x00000110;
        public const UInt32 CKR_WRAPPED_KEY_LEN_RANGE = 0x00000112;
        public const UInt32 CKR_WRAPPING_KEY_HANDLE_INVALID = 0x00000113;
        public const UInt32 CKR_WRAPPING_KEY_SIZE_RANGE = 0x00000114;
        public const UInt32 CKR_WRAPPING_KEY_TYPE_INCONSISTENT = 0x00000115;
        public const UInt32 CKR_RANDOM_SEED_NOT_SUPPORTED = 0x00000120;
        public const UInt32 CKR_RANDOM_NO_RNG = 0x00000121;
        public const UInt32 CKR_DOMAIN_PARAMS_INVALID = 0x00000130;
        public const UInt32 CKR_BUFFER_TOO_SMALL = 0x00000150;
        public const UInt32 CKR_SAVED_STATE_INVALID = 0x00000160;
        public const UInt32 CKR_INFORMATION_SENSITIVE = 0x00000170;
        public const UInt32 CKR_STATE_UNSAVEABLE = 0x00000180;
        public const UInt32 CKR_CRYPTOKI_NOT_INITIALIZED = 0x00000190;
        public const UInt32 CKR_CRYPTOKI_ALREADY_INITIALIZED = 0x00000191;
        public const UInt32 CKR_MUTEX_BAD = 0x000001A0;
        public const UInt32 CKR_MUTEX_NOT_LOCKED = 0x000001A1;
        /// <summary>
        /// Vendor code base. Its name does not start with "CKR_", so GetErrorConstantName never
        /// returns it, and any code at or above it gets null unless a CKR_ constant has the same
        /// value.
        /// </summary>
        public const UInt32 CODE_CKR_VENDOR_DEFINED = 0x80000000;

        /// <summary>
        /// Maps a return code to the name of the matching CKR_ constant by reflection, for example
        /// 0xA0 gives "CKR_PIN_INCORRECT". It does a linear scan on every call and keeps no cache.
        /// </summary>
        public static string GetErrorConstantName(UInt32 ckrValue)
        {
            // Const fields count as public static fields, so every constant in this class is
            // listed here, not only the CKR_ ones.
            FieldInfo[] constants = typeof(P11).GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (FieldInfo constant in constants)
            {
                // Checks the field type before the name, so a non-UInt32 field can never reach the
                // unboxing cast below, and other prefixes such as CKA_ or CKF_ with equal numbers
                // are skipped.
                if (constant.FieldType == typeof(UInt32) && constant.Name.StartsWith("CKR_"))
                {
                    // A null target is enough for GetValue because the field is static. The
                    // unboxing cannot fail, because the type was checked above.
                    uint fieldValue = (UInt32)constant.GetValue(null);
                    if (fieldValue == ckrValue)
                    {
                        return constant.Name;
                    }
                }
            }
            // Returned for codes with no CKR_ constant, such as 0x04 or 0x80000001, so callers
            // must handle null before printing.
            return null; // Not found or not a CKR_ constant
        }

        /// <summary>
        /// Turns a fixed-size native text buffer into a string using the encoding the caller picks;
        /// the struct fields carry no encoding of their own.
        /// </summary>
        public static string DecodeString(byte[] bStr, Encoding encoding) {
            string decoded = encoding.GetString(bStr);
            // Cuts at the first NUL character after decoding. For example, bytes 'A','B',0,'C'
            // with ASCII give "AB", and the text after the terminator is dropped.
            int index = decoded.IndexOf('\0');
            if (index != -1) {
                return decoded.Substring(0, index);
            }
            // With no NUL the whole decoded buffer is returned, including any trailing space
            // padding, which this method does not trim.
            return decoded;
        }

        /// <summary>
        /// Pack = 1 removes all padding, so the size is 4 + IntPtr.Size + 4: 16 bytes in a 64-bit
        /// process and 12 in a 32-bit one. A template of n attributes then takes n times that size
        /// in unmanaged memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_ATTRIBUTE {
            public UInt32 type;
            /// <summary>
            /// Address of an unmanaged value buffer that the caller allocates and frees; ulValueLen
            /// gives its length in bytes, for example 4 for a CKA_CLASS value.
            /// </summary>
            public IntPtr pValue;
            public UInt32 ulValueLen;
        }

        /// <summary>
        /// Each delegate below matches one native entry point in CK_FUNCTION_LIST or
        /// CK_PRIVATE_FUNCTION_LIST. Slot, session, object and key handles are all passed as
        /// UInt32.
        /// </summary>
        public delegate UInt32 CK_C_CanSetPUK(UInt32 slotID, out byte bChange);

        public delegate UInt32 CK_C_CancelFunction(UInt32 hSession);

        public delegate UInt32 CK_C_CloseAllSessions(UInt32 slotID);

        public delegate UInt32 CK_C_CloseSession(UInt32 hSession);

        /// <summary>
        /// Templates are passed as a raw pointer plus a count, so the caller must marshal an array
        /// of CK_ATTRIBUTE structs into unmanaged memory and keep it alive for the duration of the
        /// call.
        /// </summary>
        public delegate UInt32 CK_C_CopyObject(UInt32 hSession, UInt32 hObject, IntPtr pTemplate, UInt32 ulCount, out UInt32 phNewObject);

        public delegate UInt32 CK_C_CreateObject(UInt32 hSession, IntPtr pTemplate, UInt32 ulCount, out UInt32 phObject);

        /// <summary>
        /// Data goes in as managed byte arrays with an explicit length, and the number of bytes
        /// written comes back through the out parameter.
        /// </summary>
        public delegate UInt32 CK_C_Decrypt(UInt32 hSession, byte[] pEncryptedData, UInt32 ulEncryptedDataLen, byte[] pData, out UInt32 pulDataLen);

        public delegate UInt32 CK_C_DecryptDigestUpdate(UInt32 hSession, byte[] pEncryptedPart, UInt32 ulEncryptedPartLen, byte[] pPart, out UInt32 pulPartLen);

        public delegate UInt32 CK_C_DecryptFinal(UInt32 hSession, byte[] pLastPart, out UInt32 pulLastPartLen);

        /// <summary>
        /// The mechanism is passed by reference, so the native side receives the address of a
        /// CK_MECHANISM.
        /// </summary>
        public delegate UInt32 CK_C_DecryptInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);

        public delegate UInt32 CK_C_DecryptUpdate(UInt32 hSession, byte[] pEncryptedPart, UInt32 ulEncryptedPartLen, byte[] pPart, out UInt32 pulPartLen);

        public delegate UInt32 CK_C_DecryptVerifyUpdate(UInt32 hSession, byte[] pEncryptedPart, UInt32 ulEncryptedPartLen, byte[] pPart, out UInt32 pulPartLen);

        public delegate UInt32 CK_C_DeriveKey(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hBaseKey, IntPtr pTemplate, UInt32 ulAttributeCount, out UInt32 phKey);

        public delegate UInt32 CK_C_DestroyObject(UInt32 hSession, UInt32 hObject);

        public delegate UInt32 CK_C_Digest(UInt32 hSession, byte[] pData, UInt32 ulDataLen, byte[] pDigest, out UInt32 pulDigestLen);

        public delegate UInt32 CK_C_DigestEncryptUpdate(UInt32 hSession, byte[] pPart, UInt32 ulPartLen, byte[] pEncryptedPart, out UInt32 pulEncryptedPartLen);

        public delegate UInt32 CK_C_DigestFinal(UInt32 hSession, byte[] pDigest, out UInt32 pulDigestLen);

        public delegate UInt32 CK_C_DigestInit(UInt32 hSession, ref CK_MECHANISM pMechanism);

        public delegate UInt32 CK_C_DigestKey(UInt32 hSession, UInt32 hKey);

        public delegate UInt32 CK_C_DigestUpdate(UInt32 hSession, byte[] pPart, UInt32 ulPartLen);

        public delegate UInt32 CK_C_Encrypt(UInt32 hSession, byte[] pData, UInt32 ulDataLen, byte[] pEncryptedData, out UInt32 pulEncryptedDataLen);

        public delegate UInt32 CK_C_EncryptFinal(UInt32 hSession, byte[] pLastEncryptedPart, out UInt32 pulLastEncryptedPartLen);

        public delegate UInt32 CK_C_EncryptInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);

        public delegate UInt32 CK_C_EncryptUpdate(UInt32 hSession, byte[] pPart, UInt32 ulPartLen, byte[] pEncryptedPart, out UInt32 pulEncryptedPartLen);

        /// <summary>
        /// Takes a raw pointer for the reserved argument, which lets the caller pass IntPtr.Zero.
        /// </summary>
        public delegate UInt32 CK_C_Finalize(IntPtr pReserved);

        public delegate UInt32 CK_C_FindObjects(UInt32 hSession, out UInt32 phObject, UInt32 ulMaxObjectCount, out UInt32 pulObjectCount);

        public delegate UInt32 CK_C_FindObjectsFinal(UInt32 hSession);

        public delegate UInt32 CK_C_FindObjectsInit(UInt32 hSession, IntPtr pTemplate, UInt32 ulCount);

        public delegate UInt32 CK_C_GenerateKey(UInt32 hSession, ref CK_MECHANISM pMechanism, IntPtr pTemplate, UInt32 ulCount, out UInt32 phKey);

        public delegate UInt32 CK_C_GenerateKeyPair(UInt32 hSession, ref CK_MECHANISM pMechanism, IntPtr pPublicKeyTemplate, UInt32 ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, UInt32 ulPrivateKeyAttributeCount, out UInt32 phPublicKey, out UInt32 phPrivateKey);

        public delegate UInt32 CK_C_GenerateRandom(UInt32 hSession, byte[] pRandomData, UInt32 ulRandomLen);

        /// <summary>
        /// ulSize is ref, so the caller passes in the capacity of pcATR, and the value afterwards
        /// is whatever the native side writes back.
        /// </summary>
        public delegate UInt32 CK_C_GetATR(UInt32 slotID, byte[] pcATR, ref UInt32 ulSize);

        public delegate UInt32 CK_C_GetAppletVersion(UInt32 slotID, out Int32 major, out Int32 minor, out Int32 build);

        public delegate UInt32 CK_C_GetAttributeValue(UInt32 hSession, UInt32 hObject, IntPtr pTemplate, UInt32 ulCount);

        public delegate UInt32 CK_C_GetCardId(UInt32 slotId, byte[] cardId, ref UInt32 idSize);

        public delegate UInt32 CK_C_GetDataInfo(UInt32 slotID, out Int32 all, out Int32 free, out Int32 used, out Int32 header);

        public delegate UInt32 CK_C_GetDefaultCert(UInt32 hSession, byte[] pkcs11Id, ref UInt32 idSize);

        /// <summary>
        /// Gives back only the table address. The caller must marshal it into CK_FUNCTION_LIST
        /// before any other entry point can be called.
        /// </summary>
        public delegate UInt32 CK_C_GetFunctionList(out IntPtr ppFunctionList);

        public delegate UInt32 CK_C_GetFunctionStatus(UInt32 hSession);

        public delegate UInt32 CK_C_GetInfo(out CK_INFO pInfo);

        public delegate UInt32 CK_C_GetLastDataIndex(UInt32 slotID, out UInt32 ulIndex);

        public delegate UInt32 CK_C_GetMechanismInfo(UInt32 slotID, UInt32 type, out CK_MECHANISM_INFO pInfo);

        public delegate UInt32 CK_C_GetMechanismList(UInt32 slotID, out UInt32 pMechanismList, out UInt32 pulCount);

        public delegate UInt32 CK_C_GetOKeiInfo(UInt32 slotID, UInt32[] puOkei, ref UInt32 size);

        public delegate UInt32 CK_C_GetObjectSize(UInt32 hSession, UInt32 hObject, out UInt32 pulSize);

        public delegate UInt32 CK_C_GetOperationState(UInt32 hSession, byte[] pOperationState, out UInt32 pulOperationStateLen);

        public delegate UInt32 CK_C_GetP15TokenInfo(UInt32 slotID, out CK_P15_TOKEN_INFO pInfo);

        public delegate UInt32 CK_C_GetPinPuk(UInt32 slotID, out Int32 pinMax, out Int32 pinMin, out Int32 pinReal, out byte pinChanged, out Int32 pinRem, out Int32 pukMax, out Int32 pukMin, out Int32 pukReal, out byte pukChanged, out Int32 pukRem);

        /// <summary>
        /// Gives back the address of a CK_PRIVATE_FUNCTION_LIST table, which must be marshaled the
        /// same way as the standard table.
        /// </summary>
        public delegate UInt32 CK_C_GetPrivateFunctionList(out IntPtr ppList);

        public delegate UInt32 CK_C_GetSessionInfo(UInt32 hSession, out CK_SESSION_INFO pInfo);

        public delegate UInt32 CK_C_GetSlotInfo(UInt32 slotID, out CK_SLOT_INFO pInfo);

        /// <summary>
        /// tokenPresent takes CK_TRUE or CK_FALSE. pulCount is ref, so it carries the capacity of
        /// pSlotList in and the count written by the library out.
        /// </summary>
        public delegate UInt32 CK_C_GetSlotList(byte tokenPresent, UInt32[] pSlotList, ref UInt32 pulCount);

        public delegate UInt32 CK_C_GetTokenInfo(UInt32 slotID, out CK_TOKEN_INFO pInfo);

        /// <summary>
        /// Argument block for CK_C_Initialize. That delegate takes an IntPtr, so the caller must
        /// copy this struct to unmanaged memory and pass its address, or pass IntPtr.Zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_C_INITIALIZE_ARGS {
            /// <summary>
            /// Mutex callbacks are kept as raw pointers and are not marshaled as delegates;
            /// IntPtr.Zero leaves each one unset.
            /// </summary>
            public IntPtr CreateMutex;
            public IntPtr DestroyMutex;
            public IntPtr LockMutex;
            public IntPtr UnlockMutex;
            /// <summary>
            /// Takes CKF_LIBRARY_CANT_CREATE_OS_THREADS and CKF_OS_LOCKING_OK, which may be
            /// combined.
            /// </summary>
            public UInt32 flags;
            public IntPtr pReserved;
        }

        public delegate UInt32 CK_C_InitPIN(UInt32 hSession, byte[] pPin, UInt32 ulPinLen);

        public delegate UInt32 CK_C_InitToken(UInt32 slotID, byte[] pPin, UInt32 ulPinLen, byte[] pLabel);

        /// <summary>
        /// pInitArgs is a raw pointer to a CK_C_INITIALIZE_ARGS block or IntPtr.Zero.
        /// </summary>
        public delegate UInt32 CK_C_Initialize(IntPtr pInitArgs);

        public delegate UInt32 CK_C_IsJavaCardFamily(UInt32 slotID, byte[] pcATR, UInt32 ulSize, out byte oFamily);

        /// <summary>
        /// userType takes CKU_SO or CKU_USER, and the PIN is passed as raw bytes with an explicit
        /// length.
        /// </summary>
        public delegate UInt32 CK_C_Login(UInt32 hSession, UInt32 userType, byte[] pPin, UInt32 ulPinLen);

        public delegate UInt32 CK_C_Logout(UInt32 hSession);

        public delegate UInt32 CK_C_MoveCertLast(UInt32 hSession, UInt32 hCert);

        /// <summary>
        /// flags combine CKF_SERIAL_SESSION with CKF_RW_SESSION as needed. The application pointer
        /// and notify callback are raw pointers, so IntPtr.Zero can be passed for both.
        /// </summary>
        public delegate UInt32 CK_C_OpenSession(UInt32 slotID, UInt32 flags, IntPtr pApplication, IntPtr Notify, out UInt32 phSession);

        public delegate UInt32 CK_C_SeedRandom(UInt32 hSession, byte[] pSeed, UInt32 ulSeedLen);

        public delegate UInt32 CK_C_SetAttributeValue(UInt32 hSession, UInt32 hObject, IntPtr pTemplate, UInt32 ulCount);

        public delegate UInt32 CK_C_SetDefaultCert(UInt32 hSession, byte[] pkcs11Id, ref UInt32 idSize);

        public delegate UInt32 CK_C_SetOperationState(UInt32 hSession, byte[] pOperationState, UInt32 ulOperationStateLen, UInt32 hEncryptionKey, UInt32 hAuthenticationKey);

        public delegate UInt32 CK_C_SetPIN(UInt32 hSession, byte[] pOldPin, UInt32 ulOldLen, byte[] pNewPin, UInt32 ulNewLen);

        public delegate UInt32 CK_C_SetPUK(UInt32 hSession, byte[] pOldPuk, UInt32 ulOldLen, byte[] pNewPuk, UInt32 ulNewLen);

        public delegate UInt32 CK_C_Sign(UInt32 hSession, byte[] pData, UInt32 ulDataLen, byte[] pSignature, out UInt32 pulSignatureLen);

        public delegate UInt32 CK_C_SignEncryptUpdate(UInt32 hSession, byte[] pPart, UInt32 ulPartLen, byte[] pEncryptedPart, out UInt32 pulEncryptedPartLen);

        public delegate UInt32 CK_C_SignFinal(UInt32 hSession, byte[] pSignature, out UInt32 pulSignatureLen);

        public delegate UInt32 CK_C_SignInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);

        public delegate UInt32 CK_C_SignRecover(UInt32 hSession, byte[] pData, UInt32 ulDataLen, byte[] pSignature, out UInt32 pulSignatureLen);

        public delegate UInt32 CK_C_SignRecoverInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);

        public delegate UInt32 CK_C_SignUpdate(UInt32 hSession, byte[] pPart, UInt32 ulPartLen);

        public delegate UInt32 CK_C_UnblockPIN(UInt32 hSession, byte[] pPuk, UInt32 ulPukLen, byte[] pNewPin, UInt32 ulNewPinLen);

        public delegate UInt32 CK_C_UnwrapKey(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hUnwrappingKey, byte[] pWrappedKey, UInt32 ulWrappedKeyLen, IntPtr pTemplate, UInt32 ulAttributeCount, out UInt32 phKey);

        public delegate UInt32 CK_C_Verify(UInt32 hSession, byte[] pData, UInt32 ulDataLen, byte[] pSignature, UInt32 ulSignatureLen);

        public delegate UInt32 CK_C_VerifyFinal(UInt32 hSession, byte[] pSignature, UInt32 ulSignatureLen);

        public delegate UInt32 CK_C_VerifyInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);

        public delegate UInt32 CK_C_VerifyRecover(UInt32 hSession, byte[] pSignature, UInt32 ulSignatureLen, byte[] pData, out UInt32 pulDataLen);

        public delegate UInt32 CK_C_VerifyRecoverInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);

        public delegate UInt32 CK_C_VerifyUpdate(UInt32 hSession, byte[] pPart, UInt32 ulPartLen);

        /// <summary>
        /// flags takes CKF_DONT_BLOCK or 0, and the slot that had the event is written to pSlot.
        /// </summary>
        public delegate UInt32 CK_C_WaitForSlotEvent(UInt32 flags, out UInt32 pSlot, IntPtr pReserved);

        public delegate UInt32 CK_C_WrapKey(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hWrappingKey, UInt32 hKey, byte[] pWrappedKey, out UInt32 pulWrappedKeyLen);

        /// <summary>
        /// Native entry table read in sequential order, so each field must stay at the same
        /// position as in the native table. Because CK_VERSION is 2 bytes and there is no padding,
        /// C_Initialize sits at offset 2 and C_Finalize at offset 2 + IntPtr.Size, which is 10 in a
        /// 64-bit process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_FUNCTION_LIST {
            /// <summary>
            /// Version header that comes before the pointers; it is why every pointer offset is
            /// shifted by two bytes.
            /// </summary>
            public CK_VERSION Version;
            /// <summary>
            /// FunctionPtr marshaling turns each native address into a delegate of the field's type
            /// when the table is copied from unmanaged memory.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Initialize C_Initialize;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Finalize C_Finalize;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetInfo C_GetInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetFunctionList C_GetFunctionList;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetSlotList C_GetSlotList;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetSlotInfo C_GetSlotInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetTokenInfo C_GetTokenInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetMechanismList C_GetMechanismList;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetMechanismInfo C_GetMechanismInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_InitToken C_InitToken;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_InitPIN C_InitPIN;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SetPIN C_SetPIN;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_OpenSession C_OpenSession;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_CloseSession C_CloseSession;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_CloseAllSessions C_CloseAllSessions;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetSessionInfo C_GetSessionInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetOperationState C_GetOperationState;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SetOperationState C_SetOperationState;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Login C_Login;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Logout C_Logout;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_CreateObject C_CreateObject;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_CopyObject C_CopyObject;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DestroyObject C_DestroyObject;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetObjectSize C_GetObjectSize;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetAttributeValue C_GetAttributeValue;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SetAttributeValue C_SetAttributeValue;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_FindObjectsInit C_FindObjectsInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_FindObjects C_FindObjects;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_FindObjectsFinal C_FindObjectsFinal;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_EncryptInit C_EncryptInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Encrypt C_Encrypt;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_EncryptUpdate C_EncryptUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_EncryptFinal C_EncryptFinal;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DecryptInit C_DecryptInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Decrypt C_Decrypt;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DecryptUpdate C_DecryptUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DecryptFinal C_DecryptFinal;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DigestInit C_DigestInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Digest C_Digest;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DigestUpdate C_DigestUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DigestKey C_DigestKey;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DigestFinal C_DigestFinal;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SignInit C_SignInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Sign C_Sign;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SignUpdate C_SignUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SignFinal C_SignFinal;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SignRecoverInit C_SignRecoverInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SignRecover C_SignRecover;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_VerifyInit C_VerifyInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_Verify C_Verify;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_VerifyUpdate C_VerifyUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_VerifyFinal C_VerifyFinal;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_VerifyRecoverInit C_VerifyRecoverInit;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_VerifyRecover C_VerifyRecover;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DigestEncryptUpdate C_DigestEncryptUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DecryptDigestUpdate C_DecryptDigestUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SignEncryptUpdate C_SignEncryptUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DecryptVerifyUpdate C_DecryptVerifyUpdate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GenerateKey C_GenerateKey;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GenerateKeyPair C_GenerateKeyPair;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_WrapKey C_WrapKey;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_UnwrapKey C_UnwrapKey;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_DeriveKey C_DeriveKey;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SeedRandom C_SeedRandom;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GenerateRandom C_GenerateRandom;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetFunctionStatus C_GetFunctionStatus;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_CancelFunction C_CancelFunction;
            /// <summary>
            /// Last slot of the table. Adding, removing or reordering any field above would shift
            /// every later pointer and bind delegates to the wrong native functions.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_WaitForSlotEvent C_WaitForSlotEvent;
        }

        /// <summary>
        /// Library information record; with Pack = 1 it takes 2 + 32 + 4 + 32 + 2 = 72 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_INFO {
            public CK_VERSION cryptokiVersion;
            /// <summary>
            /// Fixed-length text copied inline as bytes; DecodeString turns it into a string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType=UnmanagedType.U1)]
            public byte[] manufacturerID;
            public UInt32 flags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType=UnmanagedType.U1)]
            public byte[] libraryDescription;
            public CK_VERSION libraryVersion;
        }

        /// <summary>
        /// Mechanism selector. For mechanisms without parameters, pParameter can be IntPtr.Zero
        /// with length 0; otherwise it points to a caller-owned unmanaged parameter block of
        /// ulParameterLen bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_MECHANISM {
            public UInt32 mechanism;
            public IntPtr pParameter;
            public UInt32 ulParameterLen;
        }

        /// <summary>
        /// Three packed 32-bit values, 12 bytes in all, filled in by CK_C_GetMechanismInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_MECHANISM_INFO {
            UInt32 ulMinKeySize;
            UInt32 ulMaxKeySize;
            UInt32 flags;
        }

        /// <summary>
        /// Two 64-byte inline text fields, 128 bytes in all, filled in by CK_C_GetP15TokenInfo and
        /// decoded with DecodeString.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_P15_TOKEN_INFO {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType=UnmanagedType.U1)]
            public byte[] holderID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType=UnmanagedType.U1)]
            public byte[] issuerID;
        }

        /// <summary>
        /// Three packed 32-bit values, 12 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_PIN_INFO {
            UInt32 size;
            UInt32 pinTriesLeft;
            UInt32 pukTriesLeft;
        }

        /// <summary>
        /// Second native table. It has no version header, so its first pointer sits at offset 0,
        /// and its fields must also keep the native order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_PRIVATE_FUNCTION_LIST {
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetP15TokenInfo C_GetP15TokenInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetPrivateFunctionList C_GetPrivateFunctionList;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_UnblockPIN C_UnblockPIN;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetOKeiInfo C_GetOKeiInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetDataInfo C_GetDataInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetATR C_GetATR;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetLastDataIndex C_GetLastDataIndex;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetPinPuk C_GetPinPuk;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_MoveCertLast C_MoveCertLast;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_CanSetPUK C_CanSetPUK;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SetPUK C_SetPUK;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_IsJavaCardFamily C_IsJavaCardFamily;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetAppletVersion C_GetAppletVersion;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetDefaultCert C_GetDefaultCert;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_SetDefaultCert C_SetDefaultCert;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CK_C_GetCardId C_GetCardId;
            /// <summary>
            /// Trailing slots kept as raw pointers; they belong to the layout, so marshaling the
            /// table reads them without turning them into delegates.
            /// </summary>
            IntPtr C_RfuFunction1;
            IntPtr C_RfuFunction2;
            IntPtr C_RfuFunction3;
        }

        /// <summary>
        /// Four packed 32-bit values, 16 bytes in all, filled in by CK_C_GetSessionInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_SESSION_INFO {
            UInt32 slotID;
            UInt32 state;
            UInt32 flags;
            UInt32 ulDeviceError;
        }

        /// <summary>
        /// Slot record of 64 + 32 + 4 + 4 = 104 bytes; flags is tested against CKF_TOKEN_PRESENT,
        /// CKF_REMOVABLE_DEVICE and CKF_HW_SLOT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_SLOT_INFO {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType=UnmanagedType.U1)]
            public byte[] slotDescription;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType=UnmanagedType.U1)]
            public byte[] manufacturerID;
            public UInt32 flags;
            /// <summary>
            /// Hardware and firmware versions are spread over four single bytes instead of two
            /// CK_VERSION fields; with Pack = 1 the byte layout is the same.
            /// </summary>
            public byte hwMajor;
            public byte hwMinor;
            public byte fwMajor;
            public byte fwMinor;
        }

        /// <summary>
        /// Token record of 96 bytes of text, eleven 32-bit counters (44 bytes), two 2-byte versions
        /// and 16 bytes of time: 160 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_TOKEN_INFO {
            /// <summary>
            /// Inline text fields of 32, 32, 16 and 16 bytes, each decoded with DecodeString.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType=UnmanagedType.U1)]
            public byte[] label;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType=UnmanagedType.U1)]
            public byte[] manufacturerID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType=UnmanagedType.U1)]
            public byte[] model;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType=UnmanagedType.U1)]
            public byte[] serialNumber;
            /// <summary>
            /// Token flags, followed by session counts, PIN length limits and memory figures, in
            /// native order.
            /// </summary>
            public UInt32 flags;
            public UInt32 ulMaxSessionCount;
            public UInt32 ulSessionCount;
            public UInt32 ulMaxRwSessionCount;
            public UInt32 ulRwSessionCount;
            public UInt32 ulMaxPinLen;
            public UInt32 ulMinPinLen;
            public UInt32 ulTotalPublicMemory;
            public UInt32 ulFreePublicMemory;
            public UInt32 ulTotalPrivateMemory;
            public UInt32 ulFreePrivateMemory;
            /// <summary>
            /// Two CK_VERSION values back to back, taking four bytes with no padding.
            /// </summary>
            public CK_VERSION hardwareVersion;
            public CK_VERSION firmwareVersion;
            /// <summary>
            /// Time text copied inline as 16 raw bytes, left undecoded here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType=UnmanagedType.U1)]
            public byte[] utcTime;
        }

        /// <summary>
        /// Two-byte version value; because it has no padding it can lead CK_INFO and
        /// CK_FUNCTION_LIST without shifting later fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CK_VERSION {
            public byte major;
            public byte minor;
        }
    }
}
