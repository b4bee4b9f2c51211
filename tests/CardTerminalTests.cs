/*
 * Exercises both card terminal layers against a virtual card: CTLLayer with its native calls for
 * listing readers, card presence, connecting, locking, sending APDUs, reading connection status
 * and waiting for card events, and the higher CTL layer with its connection object and event
 * detection. Two reader names are used, one holding the card and one empty, and the tests check
 * both the success paths and the error codes each layer gives for an unknown or empty reader. Card
 * detection is started and stopped inside a test, with its handler removed afterwards.
 */
using System;
using System.Threading;
using cz.ralnoria.telvator.utils;
using cz.ralnoria.telvator.utils.ctl;
using Xunit;

namespace cz.ralnoria.telvator.tests
{
    /// <summary>
    /// CTLLayer and CTL over the stand-ins libokctlayer.so and libokctl.so (LD_LIBRARY_PATH), against the
    /// virtual card that stubs/start-virtual-card.sh puts in the first virtual reader.
    /// </summary>
    public class CardTerminalTests
    {
        /// <summary>
        /// Reader holds the card; EmptyReader has none and gives the absent state and the no-card
        /// errors.
        /// </summary>
        private const string Reader = "Virtual PCD 00 00", EmptyReader = "Virtual PCD 00 01";
        // SELECT of the master file, which the card has, and of an application, which it has not.
        private static readonly byte[] SelectMF = { 0x00, 0xA4, 0x00, 0x0C, 0x02, 0x3F, 0x00 };
        private static readonly byte[] SelectAid = { 0x00, 0xA4, 0x04, 0x00, 0x05, 0xA0, 0x00, 0x00, 0x00, 0x01 };

        private static int Transmit(IntPtr card, byte[] apdu)
        {
            // 258 bytes leave room for up to 256 data bytes plus the two status bytes; len goes in
            // as the buffer size and comes back as the response length.
            byte[] recv = new byte[258];
            int len = recv.Length;
            Assert.Equal(CTLLayerNative.ErrorCode.OK, CTLLayerNative.TransmitCommand(card, apdu, apdu.Length, recv, ref len));
            // The status word is the last two response bytes, high byte first: a response ending
            // 0x6A, 0x82 gives 0x6A82.
            return recv[len - 2] << 8 | recv[len - 1];
        }

        [Fact]
        public void LayerListsConnectsLocksAndTransmits()
        {
            Assert.Contains(Reader, CTLLayer.ListReaders());
            Assert.True(CTLLayer.IsCardPresent(Reader));
            Assert.False(CTLLayer.IsCardPresent(EmptyReader));

            IntPtr card = CTLLayer.ConnectCard(Reader, CTLLayer.ConnectMode.SHARED);
            // Lock and unlock are paired around the transmits, and unlocking comes before
            // disconnecting.
            CTLLayer.LockCard(card);
            Assert.Equal(0x9000, Transmit(card, SelectMF));
            Assert.Equal(0x6A82, Transmit(card, SelectAid));
            CTLLayer.ConnectionStatus status = CTLLayer.GetConnectionStatus(card);
            Assert.Equal(CTLLayer.CardState.PRESENT, status.CardState);
            Assert.Equal(0x3B, status.ATR[0]);
            CTLLayer.UnlockCard(card);
            CTLLayer.DisconnectCard(card, CTLLayer.DisconnectMode.LEAVE_CARD);
        }

        [Fact]
        public void LayerWaitsForACardEventWithATimeout()
        {
            // Each ReaderState works both ways: AppState tells the wait what the caller believes,
            // and EventState returns what the wait found.
            CTLLayerNative.ReaderState[] states = { new CTLLayerNative.ReaderState(Reader), new CTLLayerNative.ReaderState(EmptyReader) };
            // Told of no card, the wait ends at once with the card that is there.
            Assert.Equal(CTLLayerNative.ErrorCode.OK, CTLLayerNative.WaitForEvent(5000, states, states.Length));
            Assert.Equal(CTLLayer.CardState.PRESENT, states[0].EventState);
            Assert.Equal(CTLLayer.CardState.ABSENT, states[1].EventState);
            // Told now that the card is present, the wait sees no change and runs out its 300 ms;
            // the range of 250 to 3000 ms allows for timer granularity and a slow machine.
            states[0].AppState = CTLLayer.CardState.PRESENT;
            DateTime start = DateTime.UtcNow;
            Assert.Equal(CTLLayerNative.ErrorCode.TIMEOUT, CTLLayerNative.WaitForEvent(300, states, states.Length));
            Assert.InRange((DateTime.UtcNow - start).TotalMilliseconds, 250, 3000);

            // The monitor thread waits without a timeout; stopping it cancels the wait, with no error.
            Exception error = null;
            // Kept in a variable so the same delegate can be removed afterwards.
            CardStatusChangedErrorHandler onError = ex => error = ex;
            CTLLayer.CardStatusChangedError += onError;
            CTLLayer.StartCardStatusDetection();
            // Gives the monitor thread time to enter its wait before it is stopped.
            Thread.Sleep(300);
            // Stopping runs on its own thread so that Join(5000) fails the test if the stop hangs,
            // instead of hanging the run.
            Thread stop = new Thread(CTLLayer.StopCardStatusDetection);
            stop.Start();
            Assert.True(stop.Join(5000));
            CTLLayer.CardStatusChangedError -= onError;
            Assert.Null(error);
        }

        [Fact]
        public void UnknownReaderAndEmptyReaderAreErrors()
        {
            // The layer's exception carries the error code, and its message names the call that
            // failed.
            CTLLayerException ex = Assert.Throws<CTLLayerException>(() => CTLLayer.ConnectCard("No such reader", CTLLayer.ConnectMode.SHARED));
            Assert.Equal(CTLLayerNative.ErrorCode.READER_NAME, ex.ErrorCode);
            Assert.Contains("ConnectCard", ex.Message);
            Assert.Equal(CTLLayerNative.ErrorCode.READER_NAME, Assert.Throws<CTLLayerException>(() => CTLLayer.IsCardPresent("No such reader")).ErrorCode);
            Assert.Equal(CTLLayerNative.ErrorCode.NO_CARD, Assert.Throws<CTLLayerException>(() => CTLLayer.ConnectCard(EmptyReader, CTLLayer.ConnectMode.SHARED)).ErrorCode);

            // CTL maps the same two failures to its own, distinct error codes.
            Assert.Equal(CTL.ErrorCode.CTL_E_UNKNOWN_READER, Assert.Throws<CTLException>(() => CTL.ConnectCard("No such reader", CTL.ConnectionMode.MODE_SHARED, CTL.Protocol.T0 | CTL.Protocol.T1)).ErrorCode);
            Assert.Equal(CTL.ErrorCode.CTL_E_NO_SMARTCARD, Assert.Throws<CTLException>(() => CTL.ConnectCard(EmptyReader, CTL.ConnectionMode.MODE_SHARED, CTL.Protocol.T0 | CTL.Protocol.T1)).ErrorCode);
        }

        [Fact]
        public void CtlListsConnectsLocksTransmitsAndReportsTheCard()
        {
            Assert.Contains(Reader, CTL.ListReaders());
            ICardConnection connection = CTL.ConnectCard(Reader, CTL.ConnectionMode.MODE_SHARED, CTL.Protocol.T0 | CTL.Protocol.T1);
            Assert.Equal(0x3B, connection.ATR[0]);
            connection.Lock();
            // The master file select again, given as separate header bytes and data instead of one
            // array.
            Response response = connection.SendAPDU(0x00, 0xA4, 0x00, 0x0C, new byte[] { 0x3F, 0x00 }, -1);
            Assert.Equal(0x9000, response.SW);
            Assert.Equal(0x6A82, connection.SendAPDU(SelectAid).SW);
            // Here unlocking takes a disconnect mode, unlike CTLLayer.UnlockCard.
            connection.Unlock(CTL.DisconnectMode.LEAVE_CARD);
            connection.Disconnect(CTL.DisconnectMode.LEAVE_CARD);

            // Detection reports the card already in the reader, and stops when asked.
            string inserted = null;
            // The handler runs on the detection thread, so the event lets the test wait for it and
            // the captured name carries the reader back.
            ManualResetEvent seen = new ManualResetEvent(false);
            WaitForEventHandler onEvent = (reader, what) => { if (what == CTL.Event.CARD_INSERTED) { inserted = reader; seen.Set(); } };
            CTL.ReaderStatusChanged += onEvent;
            CTL.StartCardStatusDetection();
            // The card already in the reader is reported as CARD_INSERTED; the test waits up to 5
            // seconds for it.
            bool reported = seen.WaitOne(5000);
            // Detection is stopped and the handler removed before asserting, so a failed assert
            // leaves no detection running.
            CTL.StopCardStatusDetection();
            CTL.ReaderStatusChanged -= onEvent;
            Assert.True(reported);
            Assert.Equal(Reader, inserted);
        }
    }
}
