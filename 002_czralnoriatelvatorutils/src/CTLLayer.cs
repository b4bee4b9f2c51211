/*
 * Wraps a native card reader library through P/Invoke. CTLLayerNative declares the imported
 * functions and the structs they marshal. CTLLayer is the public static facade: each call passes
 * through CheckError, which turns any non-OK native code into a CTLLayerException. ConnectCard
 * returns a handle that the other card calls take until DisconnectCard releases it. A background
 * thread, started and stopped through static state, waits on native reader events and raises the
 * CardStatusChanged or CardStatusChangedError events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace cz.ralnoria.telvator.utils
{
    public static class CTLLayer
    {
        /// <summary>
        /// Passed unchanged to the native connect and reconnect calls, so the native side receives
        /// the ordinals SHARED=0 and EXCLUSIVE=1.
        /// </summary>
        public enum ConnectMode
        {
            SHARED,
            EXCLUSIVE
        }

        /// <summary>
        /// Passed unchanged to the native disconnect, so the ordinals LEAVE_CARD=0 through
        /// EJECT_CARD=3 are what the library receives.
        /// </summary>
        public enum DisconnectMode
        {
            LEAVE_CARD,
            RESET_CARD,
            UNPOWER_CARD,
            EJECT_CARD
        }

        /// <summary>
        /// Backed by uint so the raw native CardState field can be cast straight in; the cast does
        /// not validate, so a native value other than 0 or 1 comes through as an unnamed enum
        /// value.
        /// </summary>
        public enum CardState : uint
        {
            ABSENT = 0,
            PRESENT = 1,
        }

        // status returned by calling SCardStatus function
        public class ConnectionStatus
        {
            public CardState CardState { get; private set; }
            public byte[] ATR { get; private set; }
            public int Protocol { get; private set; }

            /// <summary>
            /// Copies the native status into immutable properties, trimming the fixed 33-byte ATR
            /// buffer to ATRlength bytes; for example, ATRlength 11 yields an 11-byte ATR, and a
            /// length above 33 makes Array.Copy throw.
            /// </summary>
            internal ConnectionStatus(CTLLayerNative.ConnectionStatus status)
            {
                this.CardState = (CardState) status.CardState;

                this.ATR = new byte[status.ATRlength];
                Array.Copy(status.ATR, this.ATR, this.ATR.Length);

                this.Protocol = status.Protocol;
            }
        }

        private static CardStatusChangedHandler cardStatusChanged;
        public static event CardStatusChangedHandler CardStatusChanged
        {
            // Lock-free subscribe: combine the handler with the delegate read earlier, and store
            // it only if the field still holds that delegate; otherwise retry with the value
            // CompareExchange returned, so handlers added concurrently are all kept.
            add
            {
                CardStatusChangedHandler current = cardStatusChanged;
                CardStatusChangedHandler expected;
                do
                {
                    expected = current;
                    CardStatusChangedHandler updated = (CardStatusChangedHandler)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref cardStatusChanged, updated, expected);
                }while(current != expected);
            }
            // Same compare-exchange loop with Delegate.Remove; removing a handler that is not
            // subscribed leaves the list as it is and ends after one pass.
            remove
            {
				CardStatusChangedHandler current = cardStatusChanged;
                CardStatusChangedHandler expected;
                do
                {
                    expected = current;
                    CardStatusChangedHandler updated = (CardStatusChangedHandler)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref cardStatusChanged, updated, expected);
                }while(current != expected);
            }
        }

        private static CardStatusChangedErrorHandler cardStatusChangedError;
        /// <summary>
        /// Raised on the monitor thread with the exception that ended monitoring; it uses the same
        /// lock-free add and remove pattern as CardStatusChanged.
        /// </summary>
        public static event CardStatusChangedErrorHandler CardStatusChangedError
        {
            add
            {
				CardStatusChangedErrorHandler current = cardStatusChangedError;
                CardStatusChangedErrorHandler expected;
                do
                {
                    expected = current;
                    CardStatusChangedErrorHandler updated = (CardStatusChangedErrorHandler)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref cardStatusChangedError, updated, expected);
                }while(current != expected);
            }
            remove
            {
				CardStatusChangedErrorHandler current = cardStatusChangedError;
                CardStatusChangedErrorHandler expected;
                do
                {
                    expected = current;
                    CardStatusChangedErrorHandler updated = (CardStatusChangedErrorHandler)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref cardStatusChangedError, updated, expected);
                }while(current != expected);
            }
        }

        /// <summary>
        /// Two-call pattern: the first call with a null buffer only reports the size, and the
        /// second fills the buffer. The size is treated as a count of UTF-16 characters, so for
        /// example 20 characters need 40 bytes. Splitting on NUL with RemoveEmptyEntries drops the
        /// separators and the final terminator, so a system with no readers yields an empty array.
        /// </summary>
        public static string[] ListReaders()
        {
            int readersSize = 0;
            CheckError("ListReaders", CTLLayerNative.ListReaders(null, ref readersSize));

            // allocate response
            int bufferSize = readersSize*2;
            byte[] buffer = new byte[bufferSize];   //nabufferujeme znaminkovy retezec, kde kazdy znak je 16 bitu, anebo UNICODE retezec s nultym znakem na konci
            CheckError("ListReaders", CTLLayerNative.ListReaders(buffer, ref readersSize));

 			// parsing response
     		// reader coded in UNICODE, separated by trailing zero and terminated by '\0' character
            string readers = System.Text.Encoding.Unicode.GetString(buffer);
			return readers.Split(new string[]{"\0"}, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The returned native handle must be passed to the other card calls and finally released
        /// with DisconnectCard; nothing here releases it automatically.
        /// </summary>
        public  static IntPtr ConnectCard(string readerName, ConnectMode connectionMode)
        {
            IntPtr cardHandle;
            CheckError("ConnectCard", CTLLayerNative.ConnectCard(readerName, connectionMode, out cardHandle));
            return cardHandle;
        }

        public  static void DisconnectCard(IntPtr cardHandle, DisconnectMode disconnectMode)
        {
            CheckError("DisconnectCard", CTLLayerNative.DisconnectCard(cardHandle, disconnectMode));
        }

        /// <summary>
        /// Also called by LockCard to recover a card that reports it was reset.
        /// </summary>
        public static void ReconnectCard(IntPtr cardHandle, ConnectMode connectionMode)
        {
            CheckError("ReconnectCard", CTLLayerNative.ReconnectCard(cardHandle, connectionMode));
        }

        // zamknuti karty, pokud je prave odpojena (CARD_RESETED), pak se znovu pripoji (nejvyse 3x)
		public static void LockCard(IntPtr cardHandle)
		{
            // Retries the lock after CARD_RESETED by reconnecting in SHARED mode, at most three
            // times. Trace: three resets in a row cause three reconnects, and a fourth reset finds
            // cnt == 3 and is rethrown. Any other error is rethrown at once, and a failing
            // ReconnectCard throws out of the catch block.
            int cnt = 0;
            for (; ; )
            {
                try
                {
                    CheckError("LockCard", CTLLayerNative.LockCard(cardHandle));
                }
                catch (CTLLayerException ex)
                {
                    if (ex.ErrorCode == CTLLayerNative.ErrorCode.CARD_RESETED && cnt < 3)
                    {
                        cnt++;
                        ReconnectCard(cardHandle, ConnectMode.SHARED);
                    }
                    else
                        throw;
                    // Goes back for another lock attempt after a reconnect; the break below is
                    // reached only when the lock succeeds.
                    continue;
                }
                break;
            }
		}
        public static void UnlockCard(IntPtr cardHandle)
        {
            CheckError("UnlockCard", CTLLayerNative.UnlockCard(cardHandle));
        }

        /// <summary>
        /// Backed by the native CtlGetReaderState, which reports presence through an out bool.
        /// </summary>
        public static bool IsCardPresent(string readerName)
        {
            bool cardPresent;
            CheckError("IsCardPresent", CTLLayerNative.IsCardPresent(readerName, out cardPresent));
            return cardPresent;
        }
        // v nekonecnem cyklu sleduje pritomnost karet a posila notifikace pres CardStatusChanged
        static Thread thread = null;

		/// <summary>
		/// Starts at most one monitor thread. A new Thread is a foreground thread by default, so
		/// the process keeps running until StopCardStatusDetection is called.
		/// </summary>
		public static void StartCardStatusDetection()
        {
			if (thread == null)
            {
                thread = new Thread(MonitorProc);
                thread.Start();
            }
        }

        /// <summary>
        /// CancelWaiting makes the pending WaitForEvent return CANCELLED, which ends the monitor
        /// loop. Join then waits for the thread, and resetting the field lets detection be started
        /// again. If the thread has already died from an error, Join returns at once.
        /// </summary>
        public static void StopCardStatusDetection()
        {
            if (thread != null)
            {
                CTLLayerNative.CancelWaiting();
                thread.Join();
                thread = null;
            }
        }

        // interni vlakno
        static void MonitorProc()
        {
            // Any exception ends monitoring and is sent to CardStatusChangedError rather than
            // rethrown. This includes exceptions from listing readers, the first presence query,
            // waiting, or a CardStatusChanged subscriber. The thread field stays set until
            // StopCardStatusDetection is called.
            try
            {
            // prvotni octeni karet
            string[] readers = ListReaders();
			// The reader list is taken once, so readers attached after monitoring starts are not
			// watched.
			CTLLayerNative.ReaderState[] readerStates = new CTLLayerNative.ReaderState[readers.Length];
            for (int i = 0; i < readers.Length; i++ )
            {
                string reader = readers[i];
                CTLLayerNative.ReaderState readerState = new CTLLayerNative.ReaderState(reader);
                // AppState is set to the current presence, so the first wait reports only real
                // changes and not every card already inserted.
                readerState.AppState = IsCardPresent(reader) ? CardState.PRESENT : CardState.ABSENT;
                readerStates[i] = readerState;
            }

            for (;;)
            {
                    // zde zas cekeni na zmeny
				CTLLayerNative.ErrorCode error = CTLLayerNative.WaitForEvent(uint.MaxValue, readerStates, readerStates.Length);
				// Checked before CheckError so that a cancel from StopCardStatusDetection ends the
				// loop normally instead of being reported as an error.
				if (error == CTLLayerNative.ErrorCode.CANCELLED)
					break;
				CheckError("WaitForEvent", error);

                for (int i = 0; i < readerStates.Length; i++)
                {
                    // ReaderState is a struct, so this is a copy; it must be written back to the
                    // array below, or the next wait would still see the old AppState and raise the
                    // same change again.
                    CTLLayerNative.ReaderState readerState = readerStates[i];
                    if (readerState.EventState != readerState.AppState)
                    {
                        // update state
                        CardStatusChangedHandler handler = cardStatusChanged;
                        if(handler!=null)
                            handler(readerState.ReaderName, readerState.EventState);
                        readerState.AppState = readerState.EventState;
                        readerStates[i] = readerState;
                    }
                }
            }
            }
            catch(Exception ex)
            {
                CardStatusChangedErrorHandler errorHandler = cardStatusChangedError;
                if (errorHandler != null)
                    errorHandler(ex);
            }
        }

        /// <summary>
        /// The native call fills the class instance in place because it is marshaled in and out;
        /// the result is then wrapped so that only the valid ATR bytes are exposed.
        /// </summary>
        public static CTLLayer.ConnectionStatus GetConnectionStatus(IntPtr cardHandle)
        {
            CTLLayerNative.ConnectionStatus status = new CTLLayerNative.ConnectionStatus();
            CheckError("ConnectionStatus", CTLLayerNative.GetConnectionStatus(cardHandle, status));
            return new CTLLayer.ConnectionStatus(status);
        }


        // throws CTLLayerException
        static void CheckError(string functionName, CTLLayerNative.ErrorCode errCode)
        {
            // Every native result except OK throws, and the function name is stored with the error
            // code for the caller.
            if (errCode != CTLLayerNative.ErrorCode.OK)
                throw new CTLLayerException(functionName, errCode);
        }
    }

    // imports cardlayer dll
    public static class CTLLayerNative
    {
        /// <summary>
        /// Only OK and GENERIC_ERR have explicit values; each later member counts up by one, so
        /// SMALL_BUFF is 0x81006002, CANCELLED is 0x81006003 and CARD_RESETED is 0x81006017.
        /// </summary>
        public enum ErrorCode : uint
        {
            OK = 0x00000000,                                // no error
            GENERIC_ERR = 0x81006001,                       // some error occurred, see more details in log files
            SMALL_BUFF,                                     // input buffer is to small
            CANCELLED,                                      // waiting for reader event was cancelled
            READER_NAME,                                    // invalid reader name
            SHARE_VIOL,                                     // sharing violation while making connect
            BAD_PARAM,                                      // bad argument(s) to a function
            NO_CARD,                                        // no card is present in the reader
            INVALID_HANDLE,                                 // invalid card handle
            FTR_NOT_SUPP,                                   // feature is not supported
            VRF_FAILED,                                     // VerifyPin failed
            VRF_TIMEOUT,                                    // verification timed out
            INVALID_PATH,                                   // invalid path
            INVALID_HANDLER,                                // invalid ctlreader handler
            HDLR_NOT_REG,                                   // handler is not registered
            READER_EXISTS,                                  // reader with the same name already exists
            RDR_NOT_REG,                                    // unknown reader
            FILE_IO_ERR,                                    // error while using file for reading or writing
            TIMEOUT,                                        // operation timed out
            NOT_STARTED,                                    // functionality not started
            TRANS_STARTED,                                  // transaction already started
            NO_TRANS,                                       // no transaction pending
            NO_MORE_READERS,                                // no reader configured any more
            CARD_RESETED,                                   // card was reseted
            DETECTION_ERR,                                  // card detection error
            PIN_CONFIRMATION,                               // user manually cancelled active pinpad confirmation box
            NO_SERVICE,
            REMOVED_CARD
        }


        /// <summary>
        /// The layout must match the native reader-state record: packed to 1 byte, with ReaderName
        /// marshaled as a pointer to a UTF-16 string, followed by the two state values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct ReaderState
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string ReaderName;
            public CTLLayer.CardState AppState;
            public CTLLayer.CardState EventState;

            public ReaderState(string readerName)
            {
                this.ReaderName = readerName;
                this.AppState = CTLLayer.CardState.ABSENT;
                this.EventState = CTLLayer.CardState.ABSENT;
            }
        }

        //****************************************************************************************
        // status returned by calling SCardStatus function
        [StructLayout(LayoutKind.Sequential)]
        public class ConnectionStatus
        {
            /// <summary>
            /// This is a class rather than a struct, so it is passed by reference and its fields
            /// are copied back after the native call fills them.
            /// </summary>
            public uint CardState = 0;
            /// <summary>
            /// Marshaled as 33 inline bytes; ATRlength says how many of them hold the ATR.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
            public byte[] ATR = new byte[33];
            public byte ATRlength = 0;
            public int Protocol = 0;
        }

        //****************************************************************************************
        // manage reader names
        [DllImport("okctlayer.dll", EntryPoint = "CtlListReaders")]
        public static extern ErrorCode ListReaders(byte[] readers, ref int bufSize);

        //****************************************************************************************
        // card management
        [DllImport("okctlayer.dll", EntryPoint = "CtlConnectCard", CharSet = CharSet.Unicode)]
        public static extern ErrorCode ConnectCard(string readerName, CTLLayer.ConnectMode connectionMode, out IntPtr cardHandle);

        [DllImport("okctlayer.dll", EntryPoint = "CtlDisconnectCard", CharSet = CharSet.Unicode)]
        public static extern ErrorCode DisconnectCard(IntPtr cardHandle, CTLLayer.DisconnectMode disconnectMode);

        [DllImport("okctlayer.dll", EntryPoint = "CtlReconnectCard", CharSet = CharSet.Unicode)]
        public static extern ErrorCode ReconnectCard(IntPtr cardHandle, CTLLayer.ConnectMode connectionMode);

        [DllImport("okctlayer.dll", EntryPoint = "CtlLock", CharSet = CharSet.Unicode)]
        public static extern ErrorCode LockCard(IntPtr cardHandle);

        [DllImport("okctlayer.dll", EntryPoint = "CtlUnlock", CharSet = CharSet.Unicode)]
        public static extern ErrorCode UnlockCard(IntPtr cardHandle);

        [DllImport("okctlayer.dll", EntryPoint = "CtlGetReaderState", CharSet = CharSet.Unicode)]
        public static extern ErrorCode IsCardPresent(string readerName, out bool isCardPresent);

        [DllImport("okctlayer.dll", EntryPoint = "CtlWaitForEvent", CharSet = CharSet.Unicode)]
        public static extern ErrorCode WaitForEvent(uint timeout, [In, Out]ReaderState[] readerStates, int readersCount);  // non-blocking by call the CancelWaiting

        [DllImport("okctlayer.dll", EntryPoint = "CtlCancelWaiting", CharSet = CharSet.Unicode)]
        public static extern ErrorCode CancelWaiting();

		[DllImport("okctlayer.dll", EntryPoint="CtlGetConnectionStatus", CharSet = CharSet.Unicode)]
		public static extern ErrorCode GetConnectionStatus(IntPtr cardHandle, [In, Out] ConnectionStatus status);

        //****************************************************************************************
        // transport
        [DllImport("okctlayer.dll", EntryPoint = "CtlTransmitCommand", CharSet = CharSet.Unicode)]
        public static extern ErrorCode TransmitCommand(IntPtr cardHandle, byte[] sendBuffer, int sendBufferLength, [Out] byte[] recvBuffer, ref int recvBufferLength);

    }
}
