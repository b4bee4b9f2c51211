using System;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// This class provides PKCS#11 Token Information CK_TOKEN_INFO translated into single class.
    /// </summary>
    public class TokenInfo
    {
        #region Appropriate flags
        /// <summary>
        /// True if token has random generator
        /// </summary>
        public const ulong CKF_RNG = 0x00000001;
        /// <summary>
        /// True if token is write protected
        /// </summary>
        public const ulong CKF_WRITE_PROTECTED = 0x00000002;
        /// <summary>
        /// True if User Pin is needed to perform crypto operations
        /// </summary>
        public const ulong CKF_LOGIN_REQUIRED = 0x00000004;
        /// <summary>
        /// True if token has User Pin initalized.
        /// </summary>
        public const ulong CKF_USER_PIN_INITIALIZED = 0x00000008;
        /// <summary>
        /// If not set, application needs to execute some crypto operations to restore any padding information given by that crypto mechanism. 
        /// </summary>
        public const ulong CKF_RESTORE_KEY_NOT_NEEDED = 0x00000020;
        /// <summary>
        /// True if token has it's own hardware clock.
        /// </summary>
        public const ulong CKF_CLOCK_ON_TOKEN = 0x00000040;
        /// <summary>
        /// True if protected authentication path is supported for given token (e.g. PIN pad or biometric reader is present).
        /// </summary>
        public const ulong CKF_PROTECTED_AUTHENTICATION_PATH = 0x00000100;
        /// <summary>
        /// True if this token supports both dual crypto operations CKF_SIGN_ENCRYPT and CKF_DECRYPT_VERIFY.
        /// </summary>
        public const ulong CKF_DUAL_CRYPTO_OPERATIONS = 0x00000200;
        /// <summary>
        /// True if this token is initialized.
        /// </summary>
        public const ulong CKF_TOKEN_INITIALIZED = 0x00000400;
        /// <summary>
        /// Flag values are bit masks and are tested against Flags with a bitwise AND.
        /// </summary>
        public const ulong CKF_SECONDARY_AUTHENTICATION = 0x00000800;
        /// <summary>
        /// True if number of wrong Pin inputs has risen above normal level yet.
        /// </summary>
        public const ulong CKF_USER_PIN_COUNT_LOW = 0x00010000;
        /// <summary>
        /// True if User Pin will be locked with next wrong Pin input.
        /// </summary>
        public const ulong CKF_USER_PIN_FINAL_TRY = 0x00020000;
        /// <summary>
        /// True if User Pin is locked.
        /// </summary>
        public const ulong CKF_USER_PIN_LOCKED = 0x00040000;
        /// <summary>
        /// True if User Pin must be changed, because it was marked as expired.
        /// </summary>
        public const ulong CKF_USER_PIN_TO_BE_CHANGED = 0x00080000;
        /// <summary>
        /// True if number of wrong SO Pin inputs has risen above normal level yet.
        /// </summary>
        public const ulong CKF_SO_PIN_COUNT_LOW = 0x00100000;
        /// <summary>
        /// True if SO Pin will be locked with next wrong Pin input.
        /// </summary>
        public const ulong CKF_SO_PIN_FINAL_TRY = 0x00200000;
        /// <summary>
        /// True if SO Pin is locked.
        /// </summary>
        public const ulong CKF_SO_PIN_LOCKED = 0x00400000;
        /// <summary>
        /// True if SO Pin must be changed, because it was marked as expired.
        /// </summary>
        public const ulong CKF_SO_PIN_TO_BE_CHANGED = 0x00800000;
        #endregion
        /// <summary>
        /// Contains card label.
        /// </summary>
        public readonly string Label;
        /// <summary>
        /// Contains manufacturers ID.
        /// </summary>
        public readonly string ManufacturerID;
        /// <summary>
        /// Contains model of smart card.
        /// </summary>
        public readonly string Model;
        /// <summary>
        /// Contains serial number of smart card.
        /// </summary>
        public readonly string SerialNumber;
        /// <summary>
        /// Contains bit flags for this token, for details see constants in this class starting with CKF_ prefix.
        /// </summary>
        public readonly ulong Flags;
        /// <summary>
        /// Contains maximum number of open sessions for this token. If no limit is known, 
        /// this value is 0xFFFFFFFF - tester helper IsUnavailable is provided for this. 
        /// </summary>
        public readonly ulong MaxSessionCount;
        /// <summary>
        /// Contains number of open sessions. If this value is not known, 
        /// it is set to 0xFFFFFFFF - tester helper IsUnavailable is provided for this. 
        /// </summary>
        public readonly ulong SessionCount;
        /// <summary>
        /// Contains maximum number of open read/write sessions for this token.
        /// If no limit is known, this value is 0xFFFFFFFF - tester helper IsUnavailable is provided for this. 
        /// </summary>
        public readonly ulong MaxRwSessionCount;
        /// <summary>
        /// Contains number of open read/write sessions for this token.
        /// If this value is not known, this value is 0xFFFFFFFF - tester helper IsUnavailable is provided for this. 
        /// </summary>
        public readonly ulong RwSessionCount;

        /// <summary>
        /// Contains maximum in bytes length for card Pin codes.
        /// </summary>
        public readonly ulong MaxPinLen;
        /// <summary>
        /// Contains minimum in bytes length for card Pin codes.
        /// </summary>
        public readonly ulong MinPinLen;

        /// <summary>
        /// Contains in bytes (public) total memory available on the token.
        /// </summary>
        public readonly ulong TotalPublicMemory;
        /// <summary>
        /// Contains in bytes (public) free memory available on the token, or 0xFFFFFFFF if this information is not available.
        /// </summary>
        public readonly ulong FreePublicMemory;
        /// <summary>
        /// Contains in bytes (private) total memory available on the token.
        /// </summary>
        public readonly ulong TotalPrivateMemory;
        /// <summary>
        /// Contains in bytes (private) free memory available on the token, or 0xFFFFFFFF if this information is not available.
        /// </summary>
        public readonly ulong FreePrivateMemory;

        /// <summary>
        /// Major version of the hardware.
        /// </summary>
        public readonly ulong HwMajor;
        /// <summary>
        /// Minor version of the hardware.
        /// </summary>
        public readonly ulong HwMinor;
        /// <summary>
        /// Major version of the firmware.
        /// </summary>
        public readonly ulong FwMajor;
        /// <summary>
        /// Minor version of the firmeware.
        /// </summary>
        public readonly ulong FwMinor;

        /// <summary>
        /// Tester helper method. Some token information can be not available for certain PKCS#11
        /// lib implmenetations - this indication is done by half-filled unsigned long value (64 bits),
        /// where the lower section holds value 0xFFFFFFFF. This helper function tests this case.
        /// </summary>
        /// <param name="val">Value to test if it represents unsigned long (e.g. MaxSessionCount)</param>
        /// <returns>True if so</returns>
        public static bool IsUnavailable(ulong val)
        {
            // Only the low 32 bits are compared, so 0x00000000FFFFFFFF and 0xFFFFFFFFFFFFFFFF both
            // count as unavailable, and 0xFFFFFFFE does not.
            return (val & 0x00000000FFFFFFFF) == 0x00000000FFFFFFFF;
        }

        /// <summary>
        /// Text fields are fixed-width and space-padded, so each is decoded and trailing whitespace
        /// is trimmed.
        /// </summary>
        internal TokenInfo(P11.CK_TOKEN_INFO info)
        {
            // UTF-8 decoding keeps non-ASCII labels readable.
            Label = P11.DecodeString(info.label, System.Text.Encoding.UTF8).TrimEnd();
            ManufacturerID = P11.DecodeString(info.manufacturerID, System.Text.Encoding.UTF8).TrimEnd();
            Model = P11.DecodeString(info.model, System.Text.Encoding.UTF8).TrimEnd();
            SerialNumber = P11.DecodeString(info.serialNumber, System.Text.Encoding.UTF8).TrimEnd();
            // Counts and memory sizes are copied raw; check them with IsUnavailable before using
            // them as numbers.
            Flags = info.flags;
            MaxSessionCount = info.ulMaxSessionCount;
            SessionCount = info.ulSessionCount;
            MaxRwSessionCount = info.ulMaxRwSessionCount;
            RwSessionCount = info.ulRwSessionCount;
            MaxPinLen = info.ulMaxPinLen;
            MinPinLen = info.ulMinPinLen;
            TotalPublicMemory = info.ulTotalPublicMemory;
            FreePublicMemory = info.ulFreePublicMemory;
            TotalPrivateMemory = info.ulTotalPrivateMemory;
            FreePrivateMemory = info.ulFreePrivateMemory;
            // Version parts are widened to ulong so they match the other numeric fields.
            HwMajor = info.hardwareVersion.major;
            HwMinor = info.hardwareVersion.minor;
            FwMajor = info.firmwareVersion.major;
            FwMinor = info.firmwareVersion.minor;
        }
    }
}
