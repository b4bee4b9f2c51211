using System;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.utils {
    /// <summary>
    /// Error returned by Crypto Token Library.
    /// </summary>
    public class CardDetectionException : Exception {

        /// <summary>
        /// CryptoToken error code.
        /// </summary>
        public CardDetectionNative.ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Construct CTL error.
        /// </summary>
        /// <param name="functionName">Name of the erroring function.</param>
        /// <param name="errCode">Error code.</param>
        public CardDetectionException(string functionName, CardDetectionNative.ErrorCode errCode)
            : base(String.Format("CardDetectionException in {0}() ({1} 0x{2})", functionName, 
                errCode.ToString(), ((UInt32)errCode).ToString("x2"))) {

            this.ErrorCode = errCode;
        }
    }

    /// <summary>
    /// Helper class for detecting card types.
    /// </summary>
    public static class CardDetection {
        /// <summary>
        /// Inner card description
        /// </summary>
        public class CardDescription {
            /// <summary>
            /// Enumeration of smartcard vendors.
            /// </summary>
            public enum Vendor {
                /// <summary>Schlumberger</summary>
                SCHLUMBERGER = 1,
                /// <summary>Gemplus</summary>
                GEMPLUS,
                /// <summary>Oberthur</summary>
                OBERTHUR,
                /// <summary>Gemalto</summary>
                GEMALTO,
                /// <summary>Unknown vendor</summary>
                UNKNOWN = 0x0FFFFFFF
            }

            /// <summary>
            /// Enumeration of smartcard families. 
            /// </summary>
            /// <remarks>Family GEMALTO_ONOMA was split into separate values ID_ONE and GEMALTO_ONOMA
            /// because Gemalto IDOne and eGate cards are very differentiate from classical ONOMA cards.
            /// </remarks>
            public enum Family {
                /// <summary>
                /// Family values are matched against one byte of CardTypeCode, so they must fit in
                /// 0x00 to 0xFF. UNKNOWN can never come from that byte and is only the fallback.
                /// </summary>
                CRYPTOFLEX = 0x01,
                CYBERFLEX_AC,
                GPK,
                XPRESSO,
                ID_ONE,
                GEMALTO_ONOMA,
                /// <summary>Unknown family</summary>
                UNKNOWN = 0x0FFFFFFF
            }

            /// <summary>
            /// Enumeration of smartcard types.
            /// </summary>
            public enum Type {
                /// <summary>
                /// Type values are matched against the low 16 bits of CardTypeCode. The 0x1000 bit
                /// marks the biometric variant of the same base type, e.g. 0x0102C = 0x0002C |
                /// 0x1000.
                /// </summary>
                T2k = 0x00001,
                T4k = 0x00002,
                T8k = 0x00003,
                T16k = 0x00004,
                T32k = 0x00005,
                T64k = 0x00006,
                T64kv2_pegasus = 0x00007,
                T64k_activecard = 0x00008,
                T64k_centaur = 0x0000A,
                T8kv2 = 0x00014,
                T16kv2 = 0x00017,
                T32kv2 = 0x0001A,
                T32kv4 = 0x0001C,
                TCAMP = 0x00028,
                T32kdev = 0x00029,
                T32kegate = 0x00015,
                TID_ONE_V3 = 0x0002A,
                TID_ONE_V_5_4 = 0x0002C,           /* standard */
                TID_ONE_V_5_4_BIO = 0x0102C,       /* biometria 0x0002C|0x1000 */
                TID_ONE_V_7_0a_72 = 0x01030,
                TID_ONE_V_7_0a_72D = 0x01031,
                TID_ONE_V_7_0n_73 = 0x01032,
                TID_ONE_V_7_0n_80D = 0x01033,
                TID_ONE_V_7_0a_128D = 0x01035,
                TID_ONE_V_7_0n_128D = 0x01036,

                TTOP_DM_GX4 = 0x00052,
                TTOP_DM_GX4_BIO = 0x01052,
                TTOP_IM_GX4 = 0x00053,
                TTOP_IM_GX4_BIO = 0x01053,
                TTOP_IM_GX4_2nds = 0x00054,
                TTOP_IM_GX4_2nds_BIO = 0x01054,
                TEASY_R4 = 0x00055,
                TEASY_R4_BIO = 0x01055,
                TESEAL_R4 = 0x00056,
                TESEAL_R4_BIO = 0x01056,

                /// <summary>Unknown type</summary>
                UNKNOWN = 0x0FFFFFFF
            }

            /// <summary>
            /// Enumeration of smartcard OSes. 
            /// </summary>
            public enum OS {
                /// <summary>
                /// OS values are matched against the top byte of ObjectID, so they must fit in one
                /// byte.
                /// </summary>
                CRX = 0x00000001,
                GPK = 0x00000002,
                GPK16000 = 0x00000003,
                OKJ = 0x00000011,
                OKSCOS = 0x00000012,
                OKSCOS17 = 0x00000013,
                /// <summary>Unknown OS</summary>
                UNKNOWN = 0x0FFFFFFF
            }

            /// <summary>
            /// Card ATR
            /// </summary>
            public byte[] ATR { get; private set; }

            /// <summary>
            /// Card type code
            /// </summary>
            public int CardTypeCode { get; private set; }

            /// <summary>
            /// AID of card manager present on card
            /// </summary>
            public byte[] cardManagerAID { get; private set; }

            /// <summary>
            /// Applet ID in format GGVVBBBB where GG is manufacturer ID [OCS|GPK],
            /// VV is applet major version, BBBB applet build number.
            /// </summary>
            public int ObjectID { get; private set; }

            /// <summary>
            /// Bit set in the type part of CardTypeCode for biometric variants, e.g. 0x01052 versus
            /// 0x00052.
            /// </summary>
            private const int MASK_HAS_BIO = 0x00001000;

            /// <summary>
            /// Card total memory size
            /// </summary>
            public int TotalSpace { get; private set; }

            /// <summary>
            /// The arrays are stored as passed. cardManagerAID is null when the native layer
            /// reported no AID.
            /// </summary>
            internal CardDescription(byte[] ATR, int cardType, byte[] cardManagerAID,
                int objectID, int totalSpace) {
                this.ATR = ATR;
                this.CardTypeCode = cardType;
                this.cardManagerAID = cardManagerAID;
                this.ObjectID = objectID;
                this.TotalSpace = totalSpace;
            }

            /// <summary>
            /// Object's OS
            /// </summary>
            public OS ObjectOS {
                get {
                    // Top byte of ObjectID; e.g. 0x02010005 gives 0x02, GPK.
                    int i = (ObjectID >> 24) & 0xff;
                    // Enum.IsDefined needs an exact member value, so any byte without a member
                    // maps to UNKNOWN.
                    if (Enum.IsDefined(typeof(OS), i))
                        return (OS)i;
                    else
                        return OS.UNKNOWN;
                }
            }

            /// <summary>
            /// Card vendor
            /// </summary>
            public Vendor CardVendor {
                get {
                    // Vendor is the top byte of CardTypeCode; e.g. 0x0406002C gives 0x04, GEMALTO.
                    // The mask drops sign extension from the shift.
                    int i = (CardTypeCode >> 24) & 0xff;
                    if (Enum.IsDefined(typeof(Vendor), i))
                        return (Vendor)i;
                    else
                        return Vendor.UNKNOWN;
                }
            }

            /// <summary>
            /// Card family
            /// </summary>
            public Family CardFamily {
                get {
                    // Family is bits 16 to 23; the same 0x0406002C gives 0x06, GEMALTO_ONOMA.
                    int i = (CardTypeCode >> 16) & 0xff;
                    if (Enum.IsDefined(typeof(Family), i))
                        return (Family)i;
                    else
                        return Family.UNKNOWN;
                }
            }

            /// <summary>
            /// Card type
            /// </summary>
            public Type CardType {
                get {
                    // Type is the low 16 bits, so the biometric bit stays in the value. 0x0406002C
                    // gives 0x002C, TID_ONE_V_5_4, and 0x0406102C gives TID_ONE_V_5_4_BIO.
                    int i = CardTypeCode & 0xffff;
                    if (Enum.IsDefined(typeof(Type), i))
                        return (Type)i;
                    else
                        return Type.UNKNOWN;
                }
            }
        }

#region PInvoke
        /// <summary>
        /// Detects the description of the card connected through the given handle.
        /// </summary>
        /// <param name="cardHandle">Handle of the card connection.</param>
        /// <returns>Description of the detected card.</returns>
        public static CardDescription GetCardDescription (IntPtr cardHandle) {
            // The ATR from the open connection is the input for detection. The transmit function
            // and the same handle are passed so the native detector can exchange commands with the
            // card.
            byte[] atr = CTLLayer.GetConnectionStatus(cardHandle).ATR;

            CardDetectionNative.CardDescriptionNative card_desc_native;

            // Any code other than OK throws, so the fields of card_desc_native are read only after
            // a successful call.
            CheckError("CardDescription", CardDetectionNative.GetCardDescription(atr, atr.Length, 
                CardDetectionNative.CtlTransmitProc, cardHandle, out card_desc_native));

            int aidLength = card_desc_native.cardManagerAIDLength;
            byte[] cardManagerAID = null;
            // The AID is copied byte by byte out of native memory. A zero or negative length
            // leaves cardManagerAID null rather than empty.
            if(aidLength > 0) {
                cardManagerAID = new byte[aidLength];
                for (int i = 0; i < aidLength; i++) {
                    cardManagerAID[i] = Marshal.ReadByte(card_desc_native.cardManagerAID, i);
                }
            }

            return new CardDescription(atr, card_desc_native.CardType, cardManagerAID,
                card_desc_native.ObjectID, card_desc_native.TotalSpace);
        }

        /// <summary>
        /// Only ErrorCode.OK passes. Every other value throws with functionName in the message,
        /// including values that are not enum members.
        /// </summary>
        private static void CheckError(string functionName,
                    CardDetectionNative.ErrorCode errCode) {
            if (errCode != CardDetectionNative.ErrorCode.OK)
                throw new CardDetectionException(functionName, errCode);
        }
#endregion
    }
}
