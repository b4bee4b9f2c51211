/*
 * Extends the generic slot with card queries: ATR, card id, applet version, data-object memory,
 * key slots, issuer and holder, PIN/PUK status and card family. Each query goes to the module's
 * private functions using this slot's id. Variable-length data is fetched in two calls, first for
 * the length and then into a buffer of that size. Sessions opened here receive the same slot id
 * for their own private calls.
 */
using System;
using System.Text;

namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    class OKSlot : Slot, ISlotGetATR, ISlotGetCardId, ISlotGetApplet, ISlotGetDataObjectInfo, ISlotGetKeySlots,
        ISlotGetIssuerAndHolder, ISlotGetPINPUKInfo, ISlotGetCardFamily
    {
        internal OKSlot(Pkcs11Module pkcs11, uint Id, P11.CK_SLOT_INFO info) : base(pkcs11, Id, info)
        {
            // Required so every OKPkcs11 cast below succeeds; the base constructor has already run
            // when it throws.
            if (!(pkcs11 is OKPkcs11)) throw new ArgumentException();
        }

        internal override Session CreateSessionInstance(UInt32 hSession, UInt32 flags)
        {
            // Passes _Id so the session uses this slot's id for private functions rather than its
            // own view of the slot.
            return new OKSession(pkcs11, hSession, flags, _Id);
        }





        /// <summary>
        /// The first call with a null buffer only sets atrLen; the second fills a buffer of exactly
        /// that length.
        /// </summary>
        private byte[] GetATR()
        {
            UInt32 atrLen = 0;
            CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetATR(this._Id, null, ref atrLen));

            byte[] atrBuf = new byte[atrLen];
            CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetATR(this._Id, atrBuf, ref atrLen));

            return atrBuf;
        }

        #region Slot methods
        public String ATR
        {
            get
            {
                byte[] atrBuf = GetATR();

                // An empty ATR gives null; otherwise each byte becomes two uppercase hex digits,
                // e.g. {0x3B, 0x8F} gives "3B8F".
                if (atrBuf.Length == 0) return null;

                StringBuilder res = new StringBuilder();
                for (int i = 0; i < atrBuf.Length; i++)
                    res.Append(atrBuf[i].ToString("X2"));
                return res.ToString();
            }
        }

        public String CardId
        {
            get
            {
                UInt32 cardIdLen = 0;
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetCardId(this._Id, null, ref cardIdLen));

                byte[] cardIdBuf = new byte[cardIdLen];
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetCardId(this._Id, cardIdBuf, ref cardIdLen));

                var res = new StringBuilder();
                // Unlike ATR, an empty card id yields an empty string, not null.
                for (int i = 0; i < cardIdBuf.Length; i++)
                    res.Append(cardIdBuf[i].ToString("X2"));
                return res.ToString();
            }
        }

        public AppletVersion AppletVersion
        {
            get
            {
                int major, minor, build;
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetAppletVersion(this._Id, out major, out minor, out build));
                return new AppletVersion(major, minor, build);
            }
        }

        public DataObjectMemoryInfo DataObjectMemory
        {
            get
            {
                int total, free, used, header;
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetDataInfo(this._Id, out total, out free, out used, out header));
                return new DataObjectMemoryInfo(total, free, used, header);
            }
        }

        public KeySlots KeySlots
        {
            get
            {
                UInt32 slotCount = 0;
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetOKeiInfo(this._Id, null, ref slotCount));

                UInt32[] buf = new UInt32[slotCount];
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetOKeiInfo(this._Id, buf, ref slotCount));

                var slots = new KeySlot[slotCount];
                for (UInt32 i=0; i < slotCount; i++)
                    slots[i] = new KeySlot(buf[i] & 0xFFFF, (buf[i] >> 16 & 1) == 1);
                return new KeySlots(slots);
            }
        }

        public CardIssuerAndHolder IssuerAndHolder
        {
            get
            {
                P11.CK_P15_TOKEN_INFO infoStruct;
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetP15TokenInfo(this._Id, out infoStruct));

                // Both fields are decoded as UTF-8 and trimmed of surrounding whitespace.
                return new CardIssuerAndHolder(
                    P11.DecodeString(infoStruct.issuerID, Encoding.UTF8).Trim(),
                    P11.DecodeString(infoStruct.holderID, Encoding.UTF8).Trim()
                );
            }
        }

        public PINPUKInfo PINPUKInfo
        {
            get
            {
                int pinMax, pinMin, pinReal, pinTriesRemaining, pukMax, pukMin, pukReal, pukTriesRemaining;
                byte pinChanged, pukChanged;
                // A single call returns length limits, changed flags and remaining tries for both
                // the PIN and the PUK.
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_GetPinPuk(this._Id, out pinMax, out pinMin, out pinReal, out pinChanged, out pinTriesRemaining, out pukMax, out pukMin, out pukReal, out pukChanged, out pukTriesRemaining));
                // Any nonzero changed byte counts as changed.
                var pin = new CardAuthInfo(pinMax, pinMin, pinReal, pinChanged != P11.CK_FALSE, pinTriesRemaining);
                var puk = new CardAuthInfo(pukMax, pukMin, pukReal, pukChanged != P11.CK_FALSE, pukTriesRemaining);
                return new PINPUKInfo(pin, puk);
            }
        }

        public bool IsJavaCard
        {
            get
            {
                byte[] atr = GetATR();
                byte retVal;
                // The ATR is read fresh on each access and handed over with its length; any
                // nonzero result means true.
                CheckOK(((OKPkcs11)pkcs11).privateFunctions.C_IsJavaCardFamily(this._Id, atr, (uint)atr.Length, out retVal));
                return retVal != P11.CK_FALSE;
            }
        }
        #endregion
    }
}
