/*
 * Declares the P/Invoke entry points of okctl.dll, and the structure layouts that the CTL and
 * CardConnection wrappers read from the pointers it returns. Errors come back as CTL.ErrorCode
 * values, which callers pass to CTL.CheckError. Transmit and PIN pad operations go through
 * function pointers stored in the returned connection structure, marshaled here as delegates.
 */
using System;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.utils.ctl
{
    internal static class CTLNative
    {
        /// <summary>
        /// The monitoring thread passes this as the WaitForEvent timeout, so the call blocks until
        /// an event arrives or CancelWaiting ends it.
        /// </summary>
        public const uint INFINITE = 0xFFFFFFFF;

        /// <summary>
        /// Sequential layout maps the fields in declaration order, so order and types must match
        /// the native structure. SerialNumber is a 64-byte inline array of which only
        /// SerialNumberLen bytes count, Isd points to IsdLen bytes, and Type points to a CardType.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Card
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] SerialNumber;
            public byte SerialNumberLen;
            public IntPtr Isd;
            public byte IsdLen;
            public IntPtr Type;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class CardConnection
        {
            public Int32 Version;
            /// <summary>
            /// Marshaled as delegates so CardConnection can call the native transmit and PIN pad
            /// routines directly.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public TransmitProc Transmit;
            public Card card;
            public CTL.Protocol protocol;
            public IntPtr ATR;
            public Int32 ATRLen;
            public bool pinPadAvailable;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public PinPadVerifyProc PinPadVerify;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public PinPadModifyProc PinPadModify;
        }

        /// <summary>
        /// CTL.CardType decodes CardName as UTF-8 and cuts it at the first null, and reads
        /// IsJavaCard as true when it is above zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CardType
        {
            public Int32 Id;  // unique identifier
            // Type of an individual smart card.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] CardName; // for card types, which aren't acessible via CTL
            // friendly name of card
            public byte IsJavaCard;
        }

        /// <summary>
        /// Called first with a null buffer to get the required size in bufSize, then again with a
        /// buffer. CTL sizes that buffer as bufSize times two bytes and decodes it as UTF-16 text
        /// holding null-separated names.
        /// </summary>
        [DllImport("okctl.dll", EntryPoint = "CtlListReaders")]
        public static extern CTL.ErrorCode ListReaders(byte[] readers, ref Int32 bufSize);

        /// <summary>
        /// CharSet.Unicode marshals the string parameters of these imports as UTF-16.
        /// </summary>
        [DllImport("okctl.dll", EntryPoint = "CtlPrepareWaitForEvent", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode PrepareWaitForEvent(ref UInt64 handle);

        [DllImport("okctl.dll", EntryPoint = "CtlWaitForEvent", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode WaitForEvent(UInt64 handle, uint timeout,
            ref CTL.Event what, byte[] reader);

        [DllImport("okctl.dll", EntryPoint = "CtlCancelWaitForEvent", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode CancelWaiting(UInt64 handle);

        [DllImport("okctl.dll", EntryPoint = "CtlConnectCard", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode ConnectCard(string readerName, CTL.ConnectionMode mode,
            CTL.Protocol procotol, out IntPtr connection);

        [DllImport("okctl.dll", EntryPoint = "CtlLockCardConnection", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode LockCard(IntPtr connection);

        [DllImport("okctl.dll", EntryPoint = "CtlUnlockCardConnection", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode UnlockCard(CTL.DisconnectMode mode,
            IntPtr connection);

        [DllImport("okctl.dll", EntryPoint = "CtlDisconnectCard", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode DisconnectCard(CTL.DisconnectMode mode, IntPtr connection);

        [DllImport("okctl.dll", EntryPoint = "CtlReconnectCardConnection", CharSet = CharSet.Unicode)]
        public static extern CTL.ErrorCode ReconnectCard(IntPtr connection,
            CTL.ConnectionMode mode);

        [DllImport("okctl.dll", EntryPoint = "CtlSetupCardDetectionScript", CharSet = CharSet.Unicode)]
        public static extern bool SetupCardDetectionScript(string script);

        /// <summary>
        /// recvBuffLen carries the buffer size in and the received length out; sw receives the
        /// status word separately from the data.
        /// </summary>
        public delegate CTL.ErrorCode TransmitProc(IntPtr connection,
                byte[] sendBuff, Int32 sendBuffLen, byte[] recvBuff,
                ref Int32 recvBuffLen, out Int32 sw);
        public delegate CTL.ErrorCode PinPadVerifyProc(IntPtr connection,
            byte pinOffset, byte[] apdu, Int32 apduLen, out Int32 sw);
        public delegate CTL.ErrorCode PinPadModifyProc(IntPtr connection,
            bool needCurrentPin, bool confirmNewPin,
            Byte currentPinOffset, Byte newPinOffset,
            byte[] apdu, Int32 apduLen, out Int32 sw);
    }
}
