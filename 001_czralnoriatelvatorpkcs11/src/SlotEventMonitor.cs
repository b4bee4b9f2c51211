using System;
using System.Threading;
using System.Diagnostics;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Handler for slot events.
    /// </summary>
    /// <param name="slot">Slot where the card was inserted/removed.</param>
    public delegate void SlotEventHandler(Slot slot);
    /// <summary>
    /// Handler for "slot disappeared" event.
    /// </summary>
    public delegate void SlotDisappearedEventHandler();

    /// <summary>
    /// Handler for separate thread termination event.
    /// </summary>
    /// <param name="error">Error that caused the thread to end, or null if the thread terminated normally.</param>
    public delegate void SlotMonitorThreadTerminatedEventHandler(SlotEventMonitor monitor , Exception error);

    /// <summary>
    /// Allows to monitor all slots of given PKCS#11 module in separate thread.
    /// </summary>
    public class SlotEventMonitor                                                                                                       
    {
        Pkcs11Module pkcs11;
        Thread thr;

        /// <summary>
        /// This event is raised when a card is inserted in to some slot.
        /// </summary>
        public event SlotEventHandler CardInserted;
        /// <summary>
        /// This event is raised when a card is removed from a slot.
        /// </summary>
        public event SlotEventHandler CardRemoved;
        /// <summary>
        /// This event is raised when PC/SC environment is in a way that monitoring is 
        /// not possible. Mostly this means that all readers disappeared.
        /// </summary>
        public event SlotDisappearedEventHandler SlotDisappeared;
        /// <summary>
        /// This event is raised when a separate monitoring thread is terminated.
        /// </summary>
        public event SlotMonitorThreadTerminatedEventHandler ThreadTerminated;

        /// <summary>
        /// Slots that should be checked first (with IsCardPresent) on the monitor start
        /// </summary>
        public Slot[] SlotsToCheckOnStart;

        //Creates dummy empty handlers
        private void EmptyHandler() { }
        /// <summary>
        /// No-op handlers keep every event non-null, so raising one needs no null check.
        /// </summary>
        private void EmptyHandler(Slot s) { }
        private void EmptyHandler(SlotEventMonitor monitor, Exception error) { }

        /// <summary>
        /// Creates new event monitor.
        /// </summary>
        /// <param name="pkcs11">PKCS#11 module to work on.</param>
        public SlotEventMonitor(Pkcs11Module pkcs11)
        {
            this.pkcs11 = pkcs11;

            //Register empty handlers to prevent later NULL dereference
            CardInserted += new SlotEventHandler(EmptyHandler);
            CardRemoved += new SlotEventHandler(EmptyHandler);
            SlotDisappeared +=new SlotDisappearedEventHandler(EmptyHandler);
            ThreadTerminated += new SlotMonitorThreadTerminatedEventHandler(EmptyHandler);

            // The thread is only built here, not started; Start runs it, and a Thread can be
            // started only once.
            thr = new Thread(new ThreadStart(MonitorThreadProc));
            // Resource messages raised on the monitor thread use the same UI language as the
            // creating thread.
            thr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture; //Copy localization settings from main thread
            thr.Name = "SlotEventMonitor";
        }
        /// <summary>
        /// Always raises ThreadTerminated, with null for a normal stop and the exception otherwise.
        /// </summary>
        private void MonitorThreadProc()
        {
            Exception err = null;
            try
            {
                // MonitorThread loops forever, so it only ends by throwing.
                MonitorThread();
            }
            catch(Pkcs11Exception ex) //CKR_CRYPTOKI_NOT_INITIALIZED
            {
                //"Normal" termination through CancelWaitForSlotEvent through Pkcs11Module.Finalize()
                if (ex.ErrorCode != P11.CKR_CRYPTOKI_NOT_INITIALIZED)
                    err = ex;
            }
            catch (Exception e)
            {
                // Any other exception ends monitoring and is handed to ThreadTerminated.
                err = e;
            }
            
            // The expected shutdown code 0x190 leaves err null, so it is not traced.
            if (err != null) //Thread terminated with errror, print that in the trace
                Trace.WriteLine(err);

            //Raise the end thread event.
            ThreadTerminated(this, err);
            
        }
        private void MonitorThread()
        {
            // Cards already in a reader cause no slot event, so these slots are checked once and
            // reported as inserted.
            if (SlotsToCheckOnStart != null)
            {
                foreach (Slot s in SlotsToCheckOnStart)
                {
                    if (s.IsCardPresent)
                        CardInserted(s);
                }
                // Cleared so the start-up check runs a single time.
                SlotsToCheckOnStart = null;
            }
            do
            {
                // The false argument makes this a blocking wait; each return is one event.
                Slot s = pkcs11.WaitForSlotEvent(false);
                // A null slot is reported as SlotDisappeared and the loop keeps waiting.
                if (s == null)
                    SlotDisappeared();
                else if (s.IsCardPresent)
                    CardInserted(s);
                else
                    CardRemoved(s);
            } while (true);
        }

        /// <summary>
        /// Message to display to the user when no readers are found (i.e. all readers disappeared).
        /// </summary>
        public static string NoReadersInSystemMessage
        {
            get
            {
                return Properties.Resources.strNoReadersInSystem;
            }
        }

        /// <summary>
        /// Starts monitoring thread. Cannot be called more than once.
        /// </summary>
        public void Start()
        {
            thr.Start();
        }
        /// <summary>
        /// Block until the monitor thread ends.
        /// </summary>
        public void Join()
        {
            // Exceptions from Join are swallowed, so Join never throws to the caller.
            try { thr.Join(); }
            catch (Exception) { }
        }
    }
} 
