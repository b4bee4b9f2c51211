/*
 * Turns raw PKCS#11 return codes into exceptions that carry both the numeric code and a localized
 * message. Create is the entry point. Vendor-defined codes go to the module when it is a
 * Pkcs11ModuleBase. Other codes are mapped to a constant name through P11 and then to a resource
 * string. PIN-related messages get "PIN" or "PUK" filled in, depending on the user type. Codes
 * without a name, or names without a resource, fall back to two generic formatted messages.
 */
using System;

namespace cz.ralnoria.telvator.pkcs11 
{
    public class Pkcs11Exception : Exception {
        /// <summary>
        /// Only the top bit is set. Any return code with this bit set is treated as vendor-defined
        /// in Create.
        /// </summary>
        private const UInt32 VENDOR_DEFINED = 0x80000000;

        public readonly UInt32 ErrorCode;

        /// <summary>
        /// Holds the text returned by the Message override, so the base Exception message is never
        /// consulted.
        /// </summary>
        private String msg;

        /// <summary>
        /// Protected, so instances come only from the static factories below or from subclasses
        /// such as the OK license and card errors.
        /// </summary>
        protected Pkcs11Exception(UInt32 ErrorCode, String msg)
        {
            this.ErrorCode = ErrorCode;
            this.msg = msg;
        }

        // CKR errors
        public const UInt32 OK					= 0x00000000;
        public const UInt32 CANCEL				= 0x00000001;
        public const UInt32 HOST_MEMORY			= 0x00000002;
        public const UInt32 SLOT_ID_INVALID 	= 0x00000003;
        public const UInt32 GENERAL_ERROR		= 0x00000005;
        public const UInt32 FUNCTION_FAILED		= 0x00000006;
        public const UInt32 ARGUMENTS_BAD		= 0x00000007;
        public const UInt32 NO_EVENT			= 0x00000008;
        public const UInt32 NEED_TO_CREATE_THREADS 	= 0x00000009;
        public const UInt32 CANT_LOCK			= 0x0000000A;
        public const UInt32 ATTRIBUTE_READ_ONLY	= 0x00000010;
        public const UInt32 ATTRIBUTE_SENSITIVE	= 0x00000011;
        public const UInt32 ATTRIBUTE_TYPE_INVALID 	= 0x00000012;
        public const UInt32 ATTRIBUTE_VALUE_INVALID	= 0x00000013;
        public const UInt32 DATA_INVALID		= 0x00000020;
        public const UInt32 DATA_LEN_RANGE		= 0x00000021;
        public const UInt32 DEVICE_ERROR		= 0x00000030;
        public const UInt32 DEVICE_MEMORY		= 0x00000031;
        public const UInt32 DEVICE_REMOVED		= 0x00000032;
        public const UInt32 ENCRYPTED_DATA_INVALID 	= 0x00000040;
        public const UInt32 ENCRYPTED_DATA_LEN_RANGE = 0x00000041;
        public const UInt32 FUNCTION_CANCELED 	= 0x00000050;
        public const UInt32 FUNCTION_NOT_PARALLEL 	= 0x00000051;
        public const UInt32 FUNCTION_NOT_SUPPORTED 	= 0x00000054;
        public const UInt32 KEY_HANDLE_INVALID	= 0x00000060;
        public const UInt32 KEY_SIZE_RANGE		= 0x00000062;
        public const UInt32 KEY_TYPE_INCONSISTENT 	= 0x00000063;
        public const UInt32 KEY_NOT_NEEDED		= 0x00000064;
        public const UInt32 KEY_CHANGED			= 0x00000065;
        public const UInt32 KEY_NEEDED			= 0x00000066;
        public const UInt32 KEY_INDIGESTIBLE	= 0x00000067;
        public const UInt32 KEY_FUNCTION_NOT_PERMITTED = 0x00000068;
        public const UInt32 KEY_NOT_WRAPPABLE	= 0x00000069;
        public const UInt32 KEY_UNEXTRACTABLE	= 0x0000006A;
        public const UInt32 MECHANISM_INVALID	= 0x00000070;
        public const UInt32 MECHANISM_PARAM_INVALID = 0x00000071;
        public const UInt32 OBJECT_HANDLE_INVALID	= 0x00000082;
        public const UInt32 OPERATION_ACTIVE	= 0x00000090;
        public const UInt32 OPERATION_NOT_INITIALIZED = 0x00000091;
        public const UInt32 PIN_INCORRECT		= 0x000000A0;
        public const UInt32 PIN_INVALID			= 0x000000A1;
        public const UInt32 PIN_LEN_RANGE		= 0x000000A2;
        public const UInt32 PIN_EXPIRED			= 0x000000A3;
        public const UInt32 PIN_LOCKED			= 0x000000A4;
        public const UInt32 SESSION_CLOSED		= 0x000000B0;
        public const UInt32 SESSION_COUNT		= 0x000000B1;
        public const UInt32 SESSION_HANDLE_INVALID 	= 0x000000B3;
        public const UInt32 SESSION_PARALLEL_NOT_SUPPORTED = 0x000000B4;
        public const UInt32 SESSION_READ_ONLY	= 0x000000B5;
        public const UInt32 SESSION_EXISTS		= 0x000000B6;
        public const UInt32 SESSION_READ_ONLY_EXISTS = 0x000000B7;
        public const UInt32 SESSION_READ_WRITE_SO_EXISTS = 0x000000B8;
        public const UInt32 SIGNATURE_INVALID	= 0x000000C0;
        public const UInt32 SIGNATURE_LEN_RANGE	= 0x000000C1;
        public const UInt32 TEMPLATE_INCOMPLETE	= 0x000000D0;
        public const UInt32 TEMPLATE_INCONSISTENT = 0x000000D1;
        public const UInt32 TOKEN_NOT_PRESENT	= 0x000000E0;
        public const UInt32 TOKEN_NOT_RECOGNIZED = 0x000000E1;
        public const UInt32 TOKEN_WRITE_PROTECTED = 0x000000E2;
        public const UInt32 UNWRAPPING_KEY_HANDLE_INVALID = 0x000000F0;
        public const UInt32 UNWRAPPING_KEY_SIZE_RANGE = 0x000000F1;
        public const UInt32 UNWRAPPING_KEY_TYPE_INCONSISTENT = 0x000000F2;
        public const UInt32 USER_ALREADY_LOGGED_IN = 0x00000100;
        public const UInt32 USER_NOT_LOGGED_IN	= 0x00000101;
        public const UInt32 USER_PIN_NOT_INITIALIZED = 0x00000102;
        public const UInt32 USER_TYPE_INVALID	= 0x00000103;
        public const UInt32 USER_ANOTHER_ALREADY_LOGGED_IN = 0x00000104;
        public const UInt32 USER_TOO_MANY_TYPES	= 0x00000105;
        public const UInt32 WRAPPED_KEY_INVALID	= 0x00000110;
        public const UInt32 WRAPPED_KEY_LEN_RANGE = 0x00000112;
        public const UInt32 WRAPPING_KEY_HANDLE_INVALID = 0x00000113;
        public const UInt32 WRAPPING_KEY_SIZE_RANGE = 0x00000114;
        public const UInt32 WRAPPING_KEY_TYPE_INCONSISTENT = 0x00000115;
        public const UInt32 RANDOM_SEED_NOT_SUPPORTED = 0x00000120;
        public const UInt32 RANDOM_NO_RNG		= 0x00000121;
        public const UInt32 DOMAIN_PARAMS_INVALID = 0x00000130;
        public const UInt32 BUFFER_TOO_SMALL	= 0x00000150;
        public const UInt32 SAVED_STATE_INVALID	= 0x00000160;
        public const UInt32 INFORMATION_SENSITIVE	= 0x00000170;
        public const UInt32 STATE_UNSAVEABLE	= 0x00000180;
        public const UInt32 CRYPTOKI_NOT_INITIALIZED = 0x00000190;
        public const UInt32 CRYPTOKI_ALREADY_INITIALIZED = 0x00000191;
        public const UInt32 MUTEX_BAD			= 0x000001A0;
        public const UInt32 MUTEX_NOT_LOCKED	= 0x000001A1;
       
        /// <summary>
        /// The first two vendor-defined codes: VENDOR_DEFINED itself and VENDOR_DEFINED+1, i.e.
        /// 0x80000000 and 0x80000001.
        /// </summary>
        public const UInt32 SOLNOLOR_NOT_REG        = VENDOR_DEFINED;
        public const UInt32 SOLNOLOR_CARD_NOT_FORMATTED = VENDOR_DEFINED+1;

        /// <summary>
        /// Marks the five PIN codes whose resource text is treated as a format string needing the
        /// PIN/PUK word.
        /// </summary>
        private static bool IsPinRelatedError(UInt32 rv)
        {
            return rv == PIN_EXPIRED || rv == PIN_INCORRECT || rv == PIN_INVALID || rv == PIN_LEN_RANGE || rv == PIN_LOCKED;
        }

        /// <summary>
        /// Looks up the resource key "msg" plus the constant name in the current resource culture.
        /// A missing key yields null, which Create turns into the generic message. Non-PIN messages
        /// are returned unformatted, so braces in them are left as they are.
        /// </summary>
        private static string GetCKRMessage(String name, bool isPinRelatedError, UInt32 userType)
        {
            var msg = Properties.Resources.ResourceManager.GetString("msg" + name, Properties.Resources.Culture);

            if (isPinRelatedError && msg != null) { // insert text PIN/PUK according to userType
                // Only CKU_SO selects "PUK"; CKU_USER and every other user type select "PIN".
                string entity = userType == P11.CKU_SO ? "PUK" : "PIN";
                msg = String.Format(msg, entity);
            }

            return msg;
        }

        /// <summary>
        /// Order matters. The vendor check runs first, so codes with the top bit set never reach
        /// the name lookup when the module can explain them. Example: rv 0x80000001 gives
        /// 0x80000001 &amp; 0x80000000 = 0x80000000, so it is delegated. From any other
        /// Pkcs11Module type, the same code falls through to GetErrorConstantName.
        /// </summary>
        internal static Pkcs11Exception Create(UInt32 rv, UInt32 userType, Pkcs11Module source)
        {
            if ((rv & VENDOR_DEFINED) == VENDOR_DEFINED && source is Pkcs11ModuleBase)
            {
                return ((Pkcs11ModuleBase)source).CreateExceptionForUnknownCode(rv);
            }
            
            var name = P11.GetErrorConstantName(rv);
            // A code with no known constant name skips the resource lookup entirely.
            if (name == null)
            {
                return CreateUnknown(rv);
            }

            var msg = GetCKRMessage(name, IsPinRelatedError(rv), userType);
            if (msg == null) {
                // A named code with no dedicated resource still reports its constant name through
                // the generic error format.
                return CreateWithNoSpecialMessage(rv, name);
            }
            return new Pkcs11Exception(rv, msg);
        }

        /// <summary>
        /// Defaults the user type to CKU_USER, so PIN errors raised through this overload say
        /// "PIN".
        /// </summary>
        internal static Pkcs11Exception Create(UInt32 rv, Pkcs11Module source)
        {
            return Create(rv, P11.CKU_USER, source);
        }

        public static Pkcs11Exception CreateUnknown(UInt32 rv)
        {
            // The code is shown as unpadded uppercase hex: 0x1A2 becomes "1A2" and 0x5 becomes
            // "5".
            return new Pkcs11Exception(rv, String.Format(Properties.Resources.exP11Unknown, rv.ToString("X")));
        }

        internal static Pkcs11Exception CreateWithNoSpecialMessage(UInt32 rv, String name)
        {
            return new Pkcs11Exception(rv, String.Format(Properties.Resources.exP11Error, name));
        }

        public override string Message { get { return msg; } }
    }
}
