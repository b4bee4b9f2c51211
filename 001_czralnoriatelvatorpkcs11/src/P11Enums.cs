namespace cz.ralnoria.telvator.pkcs11
{
    partial class P11 {
        /// <summary>
        /// Attribute types that callers name through P11.CKAttribute; the values are the CKA_
        /// constants above.
        /// </summary>
        public enum CKAttribute : uint {
            CLASS = CKA_CLASS,
            APPLICATION = CKA_APPLICATION,
            VALUE = CKA_VALUE,
            KEY_TYPE = CKA_KEY_TYPE,
            ID = CKA_ID,
            SENSITIVE = CKA_SENSITIVE,
            DECRYPT = CKA_DECRYPT,
            UNWRAP = CKA_UNWRAP,
            SIGN = CKA_SIGN,
            MODULUS = CKA_MODULUS,
            PUBLIC_EXPONENT = CKA_PUBLIC_EXPONENT,
            PRIVATE_EXPONENT = CKA_PRIVATE_EXPONENT,
            PRIME_1 = CKA_PRIME_1,
            PRIME_2 = CKA_PRIME_2,
            EXPONENT_1 = CKA_EXPONENT_1,
            EXPONENT_2 = CKA_EXPONENT_2,
            COEFFICIENT = CKA_COEFFICIENT,
            OKSYS_RESERVED_SIZE = CKA_OKSYS_FILESIZE
        }

        public enum RV : uint {
            OK = CKR_OK,
            ATTRIBUTE_SENSITIVE = CKR_ATTRIBUTE_SENSITIVE,
            ATTRIBUTE_TYPE_INVALID = CKR_ATTRIBUTE_TYPE_INVALID,
            PIN_INVALID = CKR_PIN_INVALID,
            USER_ALREADY_LOGGED_IN = CKR_USER_ALREADY_LOGGED_IN,
            USER_NOT_LOGGED_IN = CKR_USER_NOT_LOGGED_IN
        }

        public enum CKUesrType : uint {
            CKU_SO = P11.CKU_SO,
            CKU_USER = P11.CKU_USER
        }

        public enum CKKeyType : uint {
            RSA = CKK_RSA
        }

        public enum CKM : uint {
            RSA_PKCS = CKM_RSA_PKCS
        }
    }
}
