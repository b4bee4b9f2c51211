/*
 * Tracks card readers (PKCS#11 slots) and the cards in them, and reports every change through the
 * CardChange and SlotListChanged events. Setting PKCS11 creates a SlotEventMonitor and routes its
 * insert, remove, slot-disappeared and terminated events into the private handlers. An insertion
 * makes sure the slot has a CardLoader and asks it to load; the loader reports back through
 * CardInfoLoaded, which stores the result in CardInfos. The expected order is: set PKCS11, call
 * LoadReaders, then StartMonitorThread, and at shutdown call BeforePkcsUnload before
 * JoinPkcsThreads.
 */
using System;
using System.ComponentModel;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.manager.card;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace cz.ralnoria.telvator.manager
{
    public class CardManager : Component
    {
        private Pkcs11Module pkcs11 = null;
        private SlotEventMonitor slotMonitor;
        private Dictionary<ulong, CardLoader> cardLoaders = new Dictionary<ulong,CardLoader>();
        private Dictionary<ulong, CardInfo> cardInfos = new Dictionary<ulong, CardInfo>();
        public Dictionary<ulong, CardInfo> CardInfos
        {
            get
            {
                return cardInfos;
            }
        }

        public enum CardChangeType
        {
            REMOVED,
            INSERTED,
            LOADED
        }
        public delegate void CardChangeProc(Slot slot, CardChangeType changeType, CardInfo loadedCardInfo);
        public event CardChangeProc CardChange;

        public CardManager()
        {
            // An empty handler means CardChange always has at least one subscriber, so the
            // handlers can raise it without a null check and no NullReferenceException is thrown.
            this.CardChange += delegate(Slot slot, CardChangeType changeType, CardInfo loadedCardInfo) { };
            // Same for SlotListChanged, which slotMonitor_SlotDisappeared raises directly, and for
            // SlotMonitorThreadTerminated.
            this.SlotListChanged += delegate (Slot[] currentSlotList) { };
            this.SlotMonitorThreadTerminated += delegate { };
        }

        public CardManager(IContainer container)
            : this()
        {
            // Adding the component to a designer container lets the container dispose it together
            // with the form.
            container.Add(this);
        }

        [DefaultValue(null)]
        [Localizable(false)]
        public Pkcs11Module PKCS11
        {
            get
            {
                return pkcs11;
            }
            set
            {
                // A second set throws even when the value is the same, but a first set to null
                // leaves the field null, so a later non-null set is still allowed.
                if (pkcs11 != null)
                {
                    throw new Exception("Internal error: PKCS11 property cannot be set repeatedly.");
                }
                this.pkcs11 = value;
                if (this.pkcs11 != null)
                {
                    // The monitor exists only after a non-null module has been set, so
                    // StartMonitorThread and JoinPkcsThreads throw NullReferenceException before
                    // that.
                    slotMonitor = new SlotEventMonitor(this.pkcs11);
                    slotMonitor.CardInserted += slotMonitor_CardInserted;
                    slotMonitor.CardRemoved += slotMonitor_CardRemoved;
                    slotMonitor.SlotDisappeared += slotMonitor_SlotDisappeared;
                    slotMonitor.ThreadTerminated += slotMonitor_ThreadTerminated;
                }
            }
        }

        /// <summary>
        /// Once this is true, slotMonitor_ThreadTerminated reports the monitor ending with a null
        /// error.
        /// </summary>
        private bool isUnloading = false;
        /// <summary>
        /// Only sends a terminate command to each loader and does not wait for it; the waiting is
        /// done in JoinPkcsThreads, which is meant to be called after this.
        /// </summary>
        public void BeforePkcsUnload()
        {
            this.isUnloading = true;
            foreach (var item in cardLoaders)
            {
                item.Value.SendTerminateCommand();
            }
            // Sleep(0) gives up the rest of the current time slice so that other threads can act
            // on the terminate commands.
            System.Threading.Thread.Sleep(0);
        }

        public void JoinPkcsThreads()
        {
            foreach (var item in cardLoaders)
            {
                item.Value.Join();
            }
            slotMonitor.Join();
        }

        private void AddCardLoader(Slot s)
        {
            // Each slot gets a loader named after its id, so slot 3 gives "CardLoader 3";
            // Dictionary.Add throws if the id already has a loader.
            cardLoaders.Add(s.Id, new CardLoader(CardInfoLoaded, "CardLoader " + s.Id));
        }

        private void slotMonitor_CardInserted(Slot slot)
        {
            // A slot's loader is created once and reused for every later insertion in that slot.
            if (!cardLoaders.ContainsKey(slot.Id))
            {
                AddCardLoader(slot);
            }
            cardLoaders[slot.Id].LoadInfo(slot);
            // The INSERTED event carries no CardInfo; the card data arrives separately as a LOADED
            // change through CardInfoLoaded.
            CardChange(slot, CardChangeType.INSERTED, null);
        }

        private void CardInfoLoaded(CardInfo info)
        {
            // A new load for the same slot replaces the info stored earlier.
            if (!cardInfos.ContainsKey(info.slot.Id))
            {
                cardInfos.Add(info.slot.Id, info);
            }
            else
            {
                cardInfos[info.slot.Id] = info;
            }
            CardChange(info.slot, CardChangeType.LOADED, info);
        }

        private void slotMonitor_CardRemoved(Slot slot)
        {
            // REMOVED is raised before the entry is cleared, so handlers can still read the old
            // info from CardInfos. The key is then kept with a null value rather than removed.
            CardChange(slot, CardChangeType.REMOVED, null);
            cardInfos[slot.Id] = null;
        }

        /// <summary>
        /// Rebuilds both dictionaries so they keep only the slots still listed, and sends terminate
        /// to the loaders that were dropped. For example, loaders for slots 1, 2 and 3 with a
        /// current list of 1 and 3 leave 1 and 3, and the loader for 2 is told to terminate but is
        /// not joined.
        /// </summary>
        private void RemoveDisappearedSlotsFromDicts(Slot[] currentSlotList)
        {
            Dictionary<ulong, CardInfo> newCardInfos = new Dictionary<ulong, CardInfo>();
            Dictionary<ulong, CardLoader> newCardLoaders = new Dictionary<ulong, CardLoader>();
            foreach (Slot s in currentSlotList)
            {
                if (cardInfos.ContainsKey(s.Id))
                {
                    newCardInfos.Add(s.Id, cardInfos[s.Id]);
                }
                if (cardLoaders.ContainsKey(s.Id))
                {
                    newCardLoaders.Add(s.Id, cardLoaders[s.Id]);
                }
            }
            foreach (var item in cardLoaders)
            {
                if (!newCardLoaders.ContainsKey(item.Key))
                {
                    item.Value.SendTerminateCommand();
                }
            }
            cardInfos = newCardInfos;
            cardLoaders = newCardLoaders;
        }

        public delegate void SlotListChangedProc(Slot[] currentSlotList);
        public event SlotListChangedProc SlotListChanged;

        private void slotMonitor_SlotDisappeared()
        {
            Slot[] currentSlotList = pkcs11.GetSlotList();
            // Listeners are told before the dictionaries are pruned, so they still see the entries
            // for vanished slots.
            SlotListChanged(currentSlotList);
            RemoveDisappearedSlotsFromDicts(currentSlotList);
        }

        public event cz.ralnoria.telvator.pkcs11.SlotMonitorThreadTerminatedEventHandler SlotMonitorThreadTerminated;

        private void slotMonitor_ThreadTerminated(SlotEventMonitor monitor, Exception error)
        {
            // An error that comes while unloading is replaced by null, so an expected shutdown is
            // not reported as a failure.
            SlotMonitorThreadTerminated(monitor, isUnloading ? null : error);
        }

        public Slot[] LoadReaders()
        {
            // Creates one loader per slot it finds; calling this again for a slot that already has
            // a loader makes AddCardLoader throw.
            Slot[] slots = pkcs11.GetSlotList();
            foreach (var item in slots)
            {
                AddCardLoader(item);
            }
            return slots;
        }

        public bool CanWaitForSlotEventWithNoSlots
        {
            get
            {
                return pkcs11.CanWaitForSlotEventWithNoSlots;
            }
        }

        public void StartMonitorThread(Slot[] checkOnStart)
        {
            // The slots to check must be assigned before Start so the monitor sees them when it
            // begins.
            slotMonitor.SlotsToCheckOnStart = checkOnStart;
            slotMonitor.Start();
        }
    }
}
