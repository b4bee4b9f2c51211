using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.utils.ctl
{
    /// <summary>
    /// Smart card layer
    /// </summary>
    public static class CTL
    {
        public enum ErrorCode : uint
        {
            CTL_S_SUCCESS = 0,
            CTL_F_INTERNAL_ERROR,
            CTL_E_CANCELLED,
            CTL_E_INVALID_HANDLE,
            CTL_E_INVALID_PARAMETER,
            CTL_E_INVALID_TARGET,
            CTL_E_NO_MEMORY,
            CTL_F_WAITED_TOO_LONG,
            CTL_E_INSUFFICIENT_BUFFER,
            CTL_E_UNKNOWN_READER,
            CTL_E_TIMEOUT,
            CTL_E_SHARING_VIOLATION,
            CTL_E_NO_SMARTCARD,
            CTL_E_UNKNOWN_CARD,
            CTL_E_CANT_DISPOSE,
            CTL_E_PROTO_MISMATCH,
            CTL_E_NOT_READY,
            CTL_E_INVALID_VALUE,
            CTL_E_SYSTEM_CANCELLED,
            CTL_F_COMM_ERROR,
            CTL_F_UNKNOWN_ERROR,
            CTL_E_INVALID_ATR,
            CTL_E_NOT_TRANSACTED,
            CTL_E_READER_UNAVAILABLE,
            CTL_P_SHUTDOWN,
            CTL_E_PCI_TOO_SMALL,
            CTL_E_READER_UNSUPPORTED,
            CTL_E_DUPLICATE_READER,
            CTL_E_CARD_UNSUPPORTED,
            CTL_E_NO_SERVICE,
            CTL_E_SERVICE_STOPPED,
            CTL_E_UNEXPECTED,
            CTL_E_ICC_INSTALLATION,
            CTL_E_ICC_CREATEORDER,
            CTL_E_UNSUPPORTED_FEATURE,
            CTL_E_DIR_NOT_FOUND,
            CTL_E_FILE_NOT_FOUND,
            CTL_E_NO_DIR,
            CTL_E_NO_FILE,
            CTL_E_NO_ACCESS,
            CTL_E_WRITE_TOO_MANY,
            CTL_E_BAD_SEEK,
            CTL_E_INVALID_CHV,
            CTL_E_UNKNOWN_RES_MNG,
            CTL_E_NO_SUCH_CERTIFICATE,
            CTL_E_CERTIFICATE_UNAVAILABLE,
            CTL_E_NO_READERS_AVAILABLE,
            CTL_E_COMM_DATA_LOST,
            CTL_E_NO_KEY_CONTAINER,
            CTL_E_SERVER_TOO_BUSY,
            CTL_E_PIN_CACHE_EXPIRED,
            CTL_E_NO_PIN_CACHE,
            CTL_E_READ_ONLY_CARD,
            CTL_W_UNSUPPORTED_CARD,
            CTL_W_UNRESPONSIVE_CARD,
            CTL_W_UNPOWERED_CARD,
            CTL_W_RESET_CARD,
            CTL_W_REMOVED_CARD,
            CTL_W_SECURITY_VIOLATION,
            CTL_W_WRONG_CHV,
            CTL_W_CHV_BLOCKED,
            CTL_W_EOF,
            CTL_W_CANCELLED_BY_USER,
            CTL_W_CARD_NOT_AUTHENTICATED,
            CTL_W_CACHE_ITEM_NOT_FOUND,
            CTL_W_CACHE_ITEM_STALE,
            CTL_W_CACHE_ITEM_TOO_BIG,
            CTL_E_UNKNOWN = 999
        }

        /// <summary>
        /// Type of change on reader or connected card
        /// </summary>
        public enum Event
        {
            /// <summary>
            /// Card is inserted to reader
            /// </summary>
            CARD_INSERTED = 1,
            /// <summary>
            /// Card is removed from reader
            /// </summary>
            CARD_REMOVED,
            /// <summary>
            /// New reader is inserted
            /// </summary>
            READER_INSERTED,
            /// <summary>
            /// Reader is removed
            /// </summary>
            READER_REMOVED
        }

        [Flags]
        public enum Protocol
        {
            T0=1,
            T1=2,
        }

        public enum ConnectionMode
        {
            MODE_SHARED = 1,
            MODE_EXCLUSIVE = 2
        }

        public enum DisconnectMode
        {
            LEAVE_CARD = 1,
            RESET_CARD,
            UNPOWER_CARD,
            EJECT_CARD
        }


        /// <summary>
        /// Contents of connected smart card
        /// </summary>
        public class Card
        {
            public Byte[] SerialNumber { get; private set; }
            public Byte[] ISD { get; private set; }
            public CardType Type { get; private set; }
            internal Card(CTLNative.Card internalCard)
            {
                if (internalCard.IsdLen > 0)
                {
                    ISD = new byte[internalCard.IsdLen];
                    for (int i = 0; i < internalCard.IsdLen; ++i)
                        ISD[i] = System.Runtime.InteropServices.Marshal.ReadByte(internalCard.Isd, i);
                }
                else
                    ISD = null;
                if (internalCard.SerialNumberLen > 0)
                {
                    SerialNumber = new byte[internalCard.SerialNumberLen];
                    for (int i = 0; i < internalCard.SerialNumberLen && i < internalCard.SerialNumber.Length; ++i)
                        SerialNumber[i] = internalCard.SerialNumber[i];
                }
                else
                    SerialNumber = null;

                CTLNative.CardType internalType = (CTLNative.CardType)System.Runtime.InteropServices.Marshal
                    .PtrToStructure(internalCard.Type, typeof(CTLNative.CardType));
                Type = new CardType(internalType);
            }
        }

        public class CardType
        {
            public Int32 Id { get; private set; }  // unique identifier
            // Type of an individual smart card.
            public string Name { get; private set; } // for card types, which aren't acessible via CTL
            // friendly name of card
            public bool IsJavaCard { get; private set; }

            internal CardType(CTLNative.CardType internalCardType)
            {
                Id = internalCardType.Id;
                IsJavaCard = (internalCardType.IsJavaCard > 0);
                Name = Encoding.UTF8.GetString(internalCardType.CardName);
                // Cuts the fixed 64-byte name at the first null, if it has one.
                Name = Name.Split('\0')[0];
            }
        }

        /// <summary>
        /// Non-zero while a wait handle is prepared; the monitor thread resets it to 0 when it
        /// exits.
        /// </summary>
        private static ulong waitingHandle = 0;

        /// <summary>
        /// Occurs when some change on reader or card is detected (only if <see cref="StartCardStatusDetection()"/> has been called before).
        /// Changes are card inserted, card removed, new reader inserted, reader removed.
        /// </summary>
        public static event WaitForEventHandler ReaderStatusChanged;
        /// <summary>
        /// Occurs when there was an error during card detection monitoring. This error stops detecting.
        /// </summary>
        public static event CardStatusChangedErrorHandler ReaderStatusChangedError;

        /// <summary>
        /// Lists accesible card readers.
        /// </summary>
        /// <returns>Card readers names.</returns>
        public static string[] ListReaders()
        {
            // Two-step call: first gets the length in characters, then fills a buffer of twice
            // that many bytes for UTF-16 text.
            int bufSize = 0;
            CheckError("ListReaders", CTLNative.ListReaders(null, ref bufSize));
            byte[] readers = new byte[bufSize * sizeof(char)];
            CheckError("ListReaders", CTLNative.ListReaders(readers, ref bufSize));

            string readersStr = System.Text.Encoding.Unicode.GetString(readers);
            // The native buffer holds names separated by nulls; empty entries from the terminators
            // are dropped.
            return readersStr.Split(new string[] { "\0" }, StringSplitOptions.RemoveEmptyEntries);
        }


        private static Thread thread;

        /// <summary>
        /// Assigns <see cref="ReaderStatusChanged"/> event to be called when a card changes (occurs on separated
        /// thread). Call <see cref="StopCardStatusDetection()"/> to stop handling.
        /// </summary>
        public static void StartCardStatusDetection()
        {
            // Only one monitor thread runs; repeated calls while it runs do nothing.
            if (thread == null)
            {
                CheckError("PrepareWaitForEvent", CTLNative.PrepareWaitForEvent(ref waitingHandle));
                thread = new Thread(MonitorProc);
                thread.Start();
            }
        }

        /// <summary>
        /// Stops card status detection that started with <see cref="StartCardStatusDetection()"/>
        /// </summary>
        public static void StopCardStatusDetection()
        {
            // Cancelling makes WaitForEvent return CTL_E_CANCELLED, which ends the loop, so Join
            // can finish. If the thread already stopped on an error the handle is 0 and no cancel
            // is sent.
            if (thread != null)
            {
                if(waitingHandle != 0)
                    CheckError("CancelWaiting", CTLNative.CancelWaiting(waitingHandle));
                thread.Join();
                thread = null;
            }
        }


        /// <summary>
        /// Connects to selected card reader and returns a connection if success.
        /// </summary>
        /// <param name="readerName">Name of the card reader. Use <see cref="ListReaders()"/> to list available readers.</param>
        /// <param name="mode">Sharing mode. Usually SHARED.</param>
        /// <param name="protocol">Communication protocol. Use or combination of Protocol.T0 | Protocol.T1</param>
        /// <returns>Connection instance. A <see cref="CTLException"/> is thrown when connection fails.</returns>
        public static ICardConnection ConnectCard(string readerName, ConnectionMode mode, Protocol protocol)
        {
            IntPtr internalCCPtr;
            CheckError("ConnectCard", CTLNative.ConnectCard(readerName, mode, protocol, out internalCCPtr));
            // Copies the native struct into managed memory; the pointer is kept too, since native
            // calls need the original.
            CTLNative.CardConnection internalCC = (CTLNative.CardConnection)Marshal.PtrToStructure(internalCCPtr, typeof(CTLNative.CardConnection));
            return new cz.ralnoria.telvator.utils.ctl.CardConnection(internalCC, internalCCPtr);
        }


        /// <summary>
        /// Runs on its own thread; ReaderStatusChanged handlers are called there, not on the
        /// caller's thread.
        /// </summary>
        private static void MonitorProc()
        {
            try
            {
                while (true)
                {
                    byte[] readerName = new byte[1024];
                    CTL.Event what = CTL.Event.CARD_INSERTED;
                    // Blocks with no timeout until an event arrives or the wait is cancelled.
                    ErrorCode errCode = CTLNative.WaitForEvent(waitingHandle, CTLNative.INFINITE, ref what, readerName);
                    if (errCode == ErrorCode.CTL_E_CANCELLED)
                        break;
                    CheckError("WaitForEvent", errCode);
                    // The name arrives as UTF-16 in a zero-filled buffer; the trailing nulls are
                    // removed.
                    string readerNameStr = System.Text.UnicodeEncoding.Unicode.GetString(readerName).Replace("\0", "");
                    WaitForEventHandler handler = ReaderStatusChanged;
                    if (handler != null)
                        handler(readerNameStr, what);
                }
            }
            catch (Exception ex)
            {
                CardStatusChangedErrorHandler errorHandler = ReaderStatusChangedError;
                if (errorHandler != null)
                    errorHandler(ex);
            }
            finally
            {
                waitingHandle = 0;
            }
        }

        /// <summary>
        /// Sets a lua script which is executed instead of <see cref="ReaderStatusChanged"/> event.
        /// </summary>
        /// <param name="script">Content of lua script.</param>
        public static bool SetupCardDetectionScript(string script)
        {
            return CTLNative.SetupCardDetectionScript(script);
        }

        /// <summary>
        /// Any code other than success becomes a CTLException naming the failed call.
        /// </summary>
        internal static void CheckError(string functionName, ErrorCode errCode)
        {
            if (errCode != ErrorCode.CTL_S_SUCCESS)
                throw new CTLException(functionName, errCode);
        }
    }
}
