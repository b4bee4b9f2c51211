/*
 * Wraps one open card connection returned by CTL.ConnectCard. It keeps a marshaled copy of the
 * native connection structure for its fields and function pointers, plus the native pointer
 * itself, which every native call receives. The ATR and card details are copied into managed
 * objects once, in the constructor. APDUs go through the structure's transmit and PIN pad
 * routines, and CTL.CheckError turns every non-success code into a CTLException.
 */
using System;

namespace cz.ralnoria.telvator.utils.ctl
{
    sealed class CardConnection : ICardConnection
    {
        public byte[] ATR { get; private set; }
        /// <summary>
        /// Read from the copy taken at connect time, not queried again.
        /// </summary>
        public CTL.Protocol Protocol { get { return internalCC.protocol; } }
        public CTL.Card ConnectedCard { get; private set; }
        public IntPtr InternalPtr { get; private set; }

        private CTLNative.CardConnection internalCC;

        internal CardConnection(CTLNative.CardConnection internalCC, IntPtr internalPtr)
        {
            this.internalCC = internalCC;
            this.InternalPtr = internalPtr;
            if (internalCC.ATRLen > 0)
            {
                ATR = new byte[internalCC.ATRLen];
                // The ATR is copied byte by byte from native memory; a zero length leaves ATR
                // null.
                for (int i = 0; i < internalCC.ATRLen; ++i)
                    ATR[i] = System.Runtime.InteropServices.Marshal.ReadByte(internalCC.ATR, i);
            }
            else
                ATR = null;

            ConnectedCard = new CTL.Card(internalCC.card);
        }

        public Response SendAPDU(byte[] apdu)
        {
            if (apdu != null && apdu.Length > 255)
                throw new ArgumentOutOfRangeException("apdu", "Maximum length of apdu is 255");

            // 258 bytes allows up to 256 response data bytes plus two status bytes. The native
            // call overwrites recvBuffLen with the count actually written.
            int recvBuffLen = 256 + 2;
            byte[] recvBuff = new byte[recvBuffLen];
            int sw;
            CTL.CheckError("CardConnection.Transmit()", internalCC.Transmit(InternalPtr,
                    apdu,
                    apdu.Length,
                    recvBuff,
                    ref recvBuffLen, out sw));

            byte[] retBuff;
            // The result is trimmed to the received length, or is null when nothing came back; the
            // status word goes to Response separately.
            if (recvBuffLen > 0)
            {
                retBuff = new byte[recvBuffLen];
                Array.Copy(recvBuff, retBuff, recvBuffLen);
            }
            else
                retBuff = null;

            return new Response(retBuff, sw);
        }
        public Response SendAPDU(byte cla, byte ins, byte p1, byte p2, byte[] data, int le)
        {
            return SendAPDU(prepareSendBuffer(cla, ins, p1, p2, data, le));
        }

        public void Lock()
        {
            CTL.CheckError("LockCard", CTLNative.LockCard(InternalPtr));
        }

        public void Unlock(CTL.DisconnectMode mode)
        {
            CTL.CheckError("UnlockCard", CTLNative.UnlockCard(mode, InternalPtr));
        }

        public void Reconnect(CTL.ConnectionMode mode)
        {
            CTL.CheckError("Reconnect", CTLNative.ReconnectCard(InternalPtr, mode));
        }

        public void Disconnect(CTL.DisconnectMode mode)
        {
            CTL.CheckError("DisconnectCard", CTLNative.DisconnectCard(mode, InternalPtr));
        }

        public Response PinPadVerify(byte pinOffset, byte[] apdu)
        {
            if (apdu != null && apdu.Length > 255)
                throw new ArgumentOutOfRangeException("apdu", "Maximum length of apdu is 255");

            int sw;
            CTL.CheckError("PinPadVerify", internalCC.PinPadVerify(InternalPtr,
                pinOffset, apdu, apdu.Length, out sw));
            // The PIN pad call yields only a status word, so the Response carries no data.
            return new Response(null, sw);
        }

        public Response PinPadModify(bool needCurrentPin, bool confirmNewPin,
            byte currentPinOffset, byte newPinOffset, byte[] apdu)
        {
            if (apdu != null && apdu.Length > 255)
                throw new ArgumentOutOfRangeException("apdu", "Maximum length of apdu is 255");

            int sw;
            CTL.CheckError("PinPadModify", internalCC.PinPadModify(InternalPtr,
                needCurrentPin, confirmNewPin, currentPinOffset,
                newPinOffset, apdu, apdu.Length, out sw));
            return new Response(null, sw);
        }

        private static byte[] prepareSendBuffer(byte cla, byte ins, byte p1, byte p2, byte[] data, int le)
        {
            // Example: 5 data bytes and le 0 give 4 + 1 + 5 + 1 = 11 bytes, laid out as CLA INS P1
            // P2, Lc 5, the data, then Le 0. With data null and le -1, only the 4 header bytes are
            // sent.
            int buffLen = 4 + ((data == null) ? 0 : (1 + data.Length));
            buffLen += (le < 0) ? 0 : 1;

            byte[] sendBuff = new byte[buffLen];
            int offset = 0;
            sendBuff[offset++] = cla;
            sendBuff[offset++] = ins;
            sendBuff[offset++] = p1;
            sendBuff[offset++] = p2;
            if (data != null)
            {
                sendBuff[offset++] = (byte)data.Length;
                for (int i = 0; i < data.Length; ++i)
                    sendBuff[offset++] = data[i];
            }
            // A negative le leaves Le out. Values above 255 are cut by the byte cast, so 256 is
            // sent as 0.
            if (le >= 0)
                sendBuff[offset++] = (byte)le;

            return sendBuff;
        }
    }
}
