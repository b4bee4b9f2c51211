/*
 * A Windows Forms user control that lists card readers on the left of a split panel and shows one
 * info page for the selected reader on the right. A CardManager component raises card, slot-list
 * and monitor-termination events on its own threads. Each handler marshals the event to the GUI
 * thread with Invoke, where the reader menu, the status bar and the current page are updated.
 * Selecting a menu item swaps in a page view, and each page's state is saved under a key, so
 * reopening the same page restores it. The control also runs a PIN login through a progress dialog
 * and imports a single dropped file into the selected card; LoadReaders fills the menu and starts
 * monitoring.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.manager.card;

namespace cz.ralnoria.telvator.manager
{
    public class CardManagerPanel : UserControl
    {
        /// <summary>
        /// View docked in Panel2; it is null between UnloadCurrentView and SetCurrentView, and
        /// stays null when a Show method returns early because the slot has no card info.
        /// </summary>
        private InfoView currentInfoView;

        /// <summary>
        /// Saved page states keyed by StateKey, for example "ManagerInfoView" or "3_PKIView" for
        /// slot 3; entries are overwritten but never removed.
        /// </summary>
        private Dictionary<string, object> infoViewStates;

        private System.ComponentModel.IContainer components;
        private SplitContainer hlavniPanel;
        private ReaderMenu readerMenu;
        private ImageList readerImages;
        /// <summary>
        /// Created in InitializeComponent with the components container, so it is disposed together
        /// with that container.
        /// </summary>
        private CardManager cardMan;

        /// <summary>
        /// Unlike the other constructor, this one subscribes to no menu events and leaves
        /// cardMan.PKCS11 unset, so selecting a menu item does not switch pages.
        /// </summary>
        public CardManagerPanel()
        {
            InitializeComponent();
            infoViewStates = new Dictionary<string, object>();
            SetCurrentView(new ManagerInfoView(), "ManagerInfoView");
        }

        public CardManagerPanel(Pkcs11Module pkcs11)
        {
            // Must run first, because it creates readerMenu and cardMan, which the following lines
            // use.
            InitializeComponent();
            
            infoViewStates = new Dictionary<string, object>();
            SetCurrentView(new ManagerInfoView(), "ManagerInfoView");

            readerMenu.ItemSelected += readerView_ItemSelected;
            readerMenu.SelectionCleared += readerView_SelectionCleared;

            cardMan.PKCS11 = pkcs11;
        }
        
        public void BeforePkcsUnload()
        {
            cardMan.BeforePkcsUnload();
        }
        
        public void JoinPkcsThreads()
        {
            cardMan.JoinPkcsThreads();
        }

        #region Load/reinit menu

        /// <summary>
        /// A null info gives only GENERAL; otherwise GENERAL, PKI and DATA, plus MEMORY and PINPUK
        /// when their views can show something. Example: full info where only FreeSpaceView has
        /// content gives GENERAL|PKI|DATA|MEMORY.
        /// </summary>
        private ReaderMenuItem GetMenuItemsToShow(CardInfoFull info)
        {
            if (info==null)
            {
                return ReaderMenuItem.GENERAL;
            }
            ReaderMenuItem res = ReaderMenuItem.GENERAL | ReaderMenuItem.PKI | ReaderMenuItem.DATA;
            if (FreeSpaceView.CanShowAnythingFor(info))
            {
                res |= ReaderMenuItem.MEMORY;
            }
            if (PinPukView.CanShowAnythingFor(info))
            {
                res |= ReaderMenuItem.PINPUK;
            }
            return res;
        }        

        /// <summary>
        /// To be called at startup to scan available slots
        /// </summary>
        public void LoadReaders()
        {
            Slot[] currSlots = cardMan.LoadReaders();

            // The menu is filled before the monitor thread starts, so events from the monitor
            // always refer to readers already listed.
            readerMenu.LoadReaders(currSlots);
            // With no slots, monitoring still starts if cardMan can wait for slot events anyway;
            // otherwise the user sees the no-readers error and nothing is monitored.
            if (currSlots.Length > 0 || cardMan.CanWaitForSlotEventWithNoSlots)
            {
                cardMan.StartMonitorThread(currSlots);
            } else
            {
                Program.ShowError(this, SlotEventMonitor.NoReadersInSystemMessage);
            }
        }

        #endregion

        #region Card updates

        /// <summary>
        /// Runs on the GUI thread through cardMan_CardChange. The status-bar message keyed by slot
        /// id is shown on insert and hidden on removal or after loading.
        /// </summary>
        private void cardMan_CardChangeGuiCallback(Slot slot, CardManager.CardChangeType changeType, CardInfo loadedCardInfo)
        {
            switch (changeType)
            {
                case CardManager.CardChangeType.REMOVED:
                    {
                        readerMenu.CardRemoved(slot);
                        ManagerUtil.FindParent<ManagerMain>(this).statusBar.HideSlotMessage(slot.Id);
                        break;
                    }
                case CardManager.CardChangeType.INSERTED:
                    {
                        readerMenu.CardInserted(slot);
                        ManagerUtil.FindParent<ManagerMain>(this).statusBar.ShowSlotMessage(
                            slot.Id, Properties.Resources.msgCardLoading);
                        break;
                    }
                case CardManager.CardChangeType.LOADED:
                    {
                        // A LOADED result is applied only while the menu still holds this slot in
                        // the inserted state; otherwise it is dropped.
                        if (readerMenu.IsInInsertedState(slot))
                        {
                            ManagerUtil.FindParent<ManagerMain>(this).statusBar.HideSlotMessage(slot.Id);
                            // Info that is not CardInfoFull yields only the GENERAL item.
                            readerMenu.CardAvailable(slot, GetMenuItemsToShow(loadedCardInfo as CardInfoFull));
                            // A card that failed to read keeps its General page, which shows the error.
                            Pkcs11Exception pe = loadedCardInfo.ErrorWhenReadingCard as Pkcs11Exception;
                            // The unrecognized-token case must be tested before the general error
                            // test, since it is also a non-null error; a card with no error stays
                            // simply available.
                            if (pe != null && pe.ErrorCode == Pkcs11Exception.TOKEN_NOT_RECOGNIZED)
                                readerMenu.CardUnknown(slot);
                            else if (loadedCardInfo.ErrorWhenReadingCard != null)
                                readerMenu.CardError(slot);
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Invoke blocks the CardManager thread until the GUI callback finishes. Any exception,
        /// whether from Invoke itself (for example, a destroyed handle) or thrown by the callback,
        /// is discarded here.
        /// </summary>
        private void cardMan_CardChange(Slot slot, CardManager.CardChangeType changeType, CardInfo loadedCardInfo)
        {
            try
            {
                this.Invoke(new CardManager.CardChangeProc(cardMan_CardChangeGuiCallback), 
                        new object[] { slot, changeType, loadedCardInfo });
            }
            catch
            {
            }
        }

        #endregion

        #region Slot updates

        /// <summary>
        /// Drops status-bar messages whose slot is gone. Example: for slots with ids 1 and 4, the
        /// filter is {1, 4} and a message for slot 2 disappears; an empty slot list clears all of
        /// them.
        /// </summary>
        private void cardMan_SlotListChangedGuiCallback(Slot[] currentSlotList)
        {
            readerMenu.UpdateSlotList(currentSlotList);

            // remove messages with no matching readers
            UInt64[] msgFilter = new UInt64[currentSlotList.Length];
            for (int i = 0; i < currentSlotList.Length; i++)
            {
                msgFilter[i] = currentSlotList[i].Id;
            }
            ManagerUtil.FindParent<ManagerMain>(this).statusBar.FilterSlotMessages(msgFilter);
        }

        private void cardMan_SlotListChanged(Slot[] currentSlotList)
        {
            try
            {
                this.Invoke(new CardManager.SlotListChangedProc(cardMan_SlotListChangedGuiCallback),
                        new object[] { currentSlotList });
            }
            catch
            {
            }
        }

        private void cardMan_SlotMonitorTerminatedGuiCallback(SlotEventMonitor monitor, Exception error)
        {
            // An error is shown only when the monitor ended with an exception; a normal end is
            // silent.
            if (error!=null)
            {
                string msg = string.Format(Properties.Resources.strEventMonitorCrashed, error.Message);
                Program.ShowError(this, msg);
            }
        }

        private void cardMan_SlotMonitorTerminated(SlotEventMonitor monitor, Exception error)
        {
            try
            {
                // Same marshaling pattern as cardMan_CardChange; exceptions are discarded.
                Invoke(new SlotMonitorThreadTerminatedEventHandler(cardMan_SlotMonitorTerminatedGuiCallback), new object[] { monitor, error });
            }
            catch
            {
            }
        }
        #endregion

        #region Menu item selection

        private void readerView_ItemSelected(object sender, ReaderMenuItemSelectedEventArgs e)
        {
            // ci is set when cardMan has an entry for the reader; cif is set only when that entry
            // is a CardInfoFull.
            CardInfo ci = null;
            CardInfoFull cif = null;
            
            if (cardMan.CardInfos.ContainsKey(e.Reader.Id))
            {
                ci = cardMan.CardInfos[e.Reader.Id];
                cif = ci as CardInfoFull;
            }

            // Tells the main window which card is selected and enables drag-and-drop for its slot;
            // otherwise it reports an empty reader and disables drops.
            if (cif!=null && (e.MenuItem != ReaderMenuItem.GENERAL || e.CardPresent))
            {
                ManagerUtil.FindParent<ManagerMain>(this).SelectedCard(cif);
                slotIdForDrop = e.Reader.Id;
            }
            else
            {
                ManagerUtil.FindParent<ManagerMain>(this).SelectedEmptyReader();
                slotIdForDrop = null;
            }

            // Because && binds tighter than ||, this reads (no full info and not GENERAL) or (card
            // present but no info yet). Example: GENERAL chosen while a card is still loading
            // shows the manager page.
            if (cif==null && e.MenuItem!=ReaderMenuItem.GENERAL || ci==null && e.CardPresent)
            {
                ShowManagerInfo();
                return;
            }
            switch (e.MenuItem)
            {
                case ReaderMenuItem.GENERAL:
                    {
                        if (e.CardPresent)
                        {
                            ShowGeneralInfo(e.Reader);
                        } else
                        {
                            ShowManagerInfo();
                        }
                        break;
                    }
                case ReaderMenuItem.PKI:
                    {
                        ShowPKIInfo(e.Reader);
                        break;
                    }
                case ReaderMenuItem.DATA:
                    {
                        ShowDataInfo(e.Reader);
                        break;
                    }
                case ReaderMenuItem.MEMORY:
                    {
                        ShowSpaceInfo(e.Reader);
                        break;
                    }
                case ReaderMenuItem.PINPUK:
                    {
                        ShowPinPukInfo(e.Reader);
                        break;
                    }
            }
        }

        /// <summary>
        /// Clearing the selection disables drops and returns to the manager page.
        /// </summary>
        private void readerView_SelectionCleared(object sender, EventArgs e)
        {
            ManagerUtil.FindParent<ManagerMain>(this).SelectedNothing();
            slotIdForDrop = null;
            
            ShowManagerInfo();
        }
        #endregion

        #region Page contents
        /// <summary>
        /// Saves the outgoing view's state under its key before Panel2 is emptied; a view with a
        /// null key is not saved.
        /// </summary>
        private void UnloadCurrentView()
        {
            if (currentInfoView != null)
            {
                object state = currentInfoView.State;
                string key = currentInfoView.StateKey;
                if (key != null)
                {
                    infoViewStates[key] = state;
                }
            }

            hlavniPanel.Panel2.Controls.Clear();
            currentInfoView = null;
        }

        /// <summary>
        /// Slot of the selected card with full info; null makes DragEnter refuse and DragDrop do
        /// nothing.
        /// </summary>
        private ulong? slotIdForDrop = null;

        private void SetCurrentView(InfoView c, string stateKey)
        {
            this.currentInfoView = c;
            this.hlavniPanel.Panel2.Controls.Add(c);
            c.Dock = DockStyle.Fill;

            // The key must be set before the lookup, which reads c.StateKey; state is restored
            // after the view is in the panel.
            c.StateKey = stateKey;
            if (infoViewStates.ContainsKey(c.StateKey))
            {
                c.State = infoViewStates[c.StateKey];
            }
        }

        private void SetCurrentView(InfoView c, UInt64 slotId)
        {
            // Example: slot 7 with a PKIView gives "7_PKIView", so each page type of each slot
            // keeps its own state.
            this.SetCurrentView(c, slotId+"_"+c.GetType().Name);
        }

        private void ShowManagerInfo()
        {
            // Returning early keeps the existing manager view instead of saving, clearing and
            // recreating it.
            if (currentInfoView is ManagerInfoView)
            {
                return;
            }
            UnloadCurrentView();
            SetCurrentView(new ManagerInfoView(), "ManagerInfoView");
        }

        /// <summary>
        /// Each Show method unloads first; if the slot has no card info, Panel2 is left empty.
        /// GeneralInfoView takes plain CardInfo, while the other views receive the result of an as
        /// cast, which is null for basic info.
        /// </summary>
        private void ShowGeneralInfo(Slot slot)
        {
            UnloadCurrentView();
            if (!(cardMan.CardInfos.ContainsKey(slot.Id)))
            {
                return;
            }
            GeneralInfoView c = new GeneralInfoView();
            c.ShowInfo(cardMan.CardInfos[slot.Id]);            
            SetCurrentView(c, slot.Id);
        }

        private void ShowPKIInfo(Slot slot)
        {
            UnloadCurrentView();
            if (!(cardMan.CardInfos.ContainsKey(slot.Id)))
            {
                return;
            }
            PKIView c = new PKIView();
            c.ShowInfo(cardMan.CardInfos[slot.Id] as CardInfoFull);
            SetCurrentView(c, slot.Id);
        }

        private void ShowDataInfo(Slot slot)
        {
            UnloadCurrentView();
            if (!(cardMan.CardInfos.ContainsKey(slot.Id)))
            {
                return;
            }
            DataObjectsView c = new DataObjectsView();
            c.ShowInfo(cardMan.CardInfos[slot.Id] as CardInfoFull);
            SetCurrentView(c, slot.Id);
        }

        private void ShowSpaceInfo(Slot slot)
        {
            UnloadCurrentView();
            if (!(cardMan.CardInfos.ContainsKey(slot.Id)))
            {
                return;
            }
            FreeSpaceView c = new FreeSpaceView();
            c.ShowInfo(cardMan.CardInfos[slot.Id] as CardInfoFull);
            SetCurrentView(c, slot.Id);
        }

        private void ShowPinPukInfo(Slot slot)
        {
            UnloadCurrentView();
            if (!(cardMan.CardInfos.ContainsKey(slot.Id)))
            {
                return;
            }
            PinPukView c = new PinPukView();
            c.ShowInfo(cardMan.CardInfos[slot.Id] as CardInfoFull);
            SetCurrentView(c, slot.Id);
        }

        #endregion

        #region Login dialog

        /// <summary>
        /// Bundles the arguments into one boxed object, because LoginProc receives a single object
        /// parameter; pin is null when the card has a protected authentication path.
        /// </summary>
        struct LoginParams
        {
            public string pin;
            public CardInfoFull ci;
            public bool logoutFirst;
        }

        /// <summary>
        /// Runs under CardOperationDlg.Start; it logs out first only when asked and already logged
        /// in, then logs in with the pin.
        /// </summary>
        private void LoginProc(object _p)
        {
            LoginParams p = (LoginParams)_p;
            if (p.logoutFirst && p.ci.IsLoggedIn)
            {
                p.ci.Logout();
            }

            p.ci.Login(p.pin);
        }

        public void ReselectCurrentPage()
        {
            readerMenu.ReselectCurrentItem();
        }

        /// <summary>
        /// Returns false without trying when the slot has no entry (the indexer throws
        /// KeyNotFoundException), the entry is not full info, or the PIN dialog is not confirmed. A
        /// card with a protected authentication path gets no dialog and a null PIN.
        /// </summary>
        public bool Login(UInt64 slotID, bool refreshUI, bool logoutFirst)
        {
            CardInfoFull ci = null;
            try
            {
                ci = cardMan.CardInfos[slotID] as CardInfoFull;
                if (ci==null)
                {
                    return false;
                }
            } 
            catch (KeyNotFoundException)
            {
                return false;
            }

            LoginParams p = new LoginParams();
            p.ci = ci;
            p.logoutFirst = logoutFirst;
            if (ci.GeneralInfo.HasProtectedAuthPath)
            {
                p.pin = null;
            } else
            {
                cz.ralnoria.telvator.utils.card.LoginDlg dlg = new cz.ralnoria.telvator.utils.card.LoginDlg();
                dlg.ReaderName = ci.slot.Name;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                p.pin = dlg.PIN;
            }

            // Start returns the exception from LoginProc rather than throwing it, and null on
            // success.
            Exception ex = cz.ralnoria.telvator.utils.card.CardOperationDlg.Start(this, Properties.Resources.processLogin,
                LoginProc, p);
            if (ex != null)
            {
                // Pkcs11Exception with error code FUNCTION_CANCELED is not shown. Every other
                // failure is reported.
                if (!(ex is Pkcs11Exception) || ((Pkcs11Exception)ex).ErrorCode != Pkcs11Exception.FUNCTION_CANCELED)
                {
                    Program.ShowError(this, ex.Message);
                }
            }

            if (refreshUI)
            {
                // The page is refreshed after a successful login, or whenever logoutFirst was set,
                // since the logout may have changed the state even if the login failed.
                if (ci.IsLoggedIn || logoutFirst)
                {
                    ReselectCurrentPage(); // refresh button states
                }
            }
            // The result is the card's login state after the attempt, not whether an exception
            // occurred.
            return ci.IsLoggedIn;
        }

        public bool Login(UInt64 slotID, bool refreshUI)
        {
            return Login(slotID, refreshUI, false);
        }

        #endregion

        #region Operation messages
        /// <summary>
        /// Forwards to the parent ManagerMain status bar; the returned id is what
        /// HideOperationMessage expects.
        /// </summary>
        public long ShowOperationMessage(string msg)
        {
            return ManagerUtil.FindParent<ManagerMain>(this).statusBar.ShowOperationMessage(msg);
        }

        public void HideOperationMessage(long id)
        {
            ManagerUtil.FindParent<ManagerMain>(this).statusBar.HideOperationMessage(id);
        }
        #endregion

        #region Drag&drop support
        /// <summary>
        /// Returns null unless exactly one file was dropped; data without a file list fails inside
        /// the try and also gives null.
        /// </summary>
        private string GetSingleDroppedFileName(IDataObject o)
        {
            try
            {
                string[] files = (string[])o.GetData(DataFormats.FileDrop);
                if (files.Length != 1)
                {
                    return null;
                }
                return files[0].Trim();
            } 
            catch
            {
                return null;
            }
        }

        private enum DroppedFileType
        {
            UNKNOWN, PFX, CER, DAO, DO
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Example: "Key.P12" gives PFX, "cert.CRT"
        /// gives CER, and "notes.txt" gives UNKNOWN.
        /// </summary>
        private DroppedFileType GetDroppedFileType(string f)
        {
            if (f == null)
            {
                return DroppedFileType.UNKNOWN;
            }
            string fl = f.ToLower();
            if (fl.EndsWith(".pfx") || fl.EndsWith(".p12"))
            {
                return DroppedFileType.PFX;
            }
            if (fl.EndsWith(".cer") || fl.EndsWith(".crt"))
            {
                return DroppedFileType.CER;
            }
            if (fl.EndsWith(".dao"))
            {
                return DroppedFileType.DAO;
            }
            if (fl.EndsWith(".do"))
            {
                return DroppedFileType.DO;
            }
            return DroppedFileType.UNKNOWN;
        }

        /// <summary>
        /// Offers Copy only when a card slot is selected and the single dropped file has a known
        /// extension.
        /// </summary>
        private void CardManagerPanel_DragEnter(object sender, DragEventArgs e)
        {
            if (!slotIdForDrop.HasValue)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            string fn = GetSingleDroppedFileName(e.Data);
            DroppedFileType ft = GetDroppedFileType(fn);
            if (ft == DroppedFileType.UNKNOWN)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Activates the parent form before an import, whose methods take this control as owner.
        /// </summary>
        private void SetForeground()
        {            
            this.ParentForm.Activate();
        }

        /// <summary>
        /// Looks up the selected slot's info again at drop time; an UNKNOWN file type matches no
        /// case and nothing happens.
        /// </summary>
        private void CardManagerPanel_DragDrop(object sender, DragEventArgs e)
        {
            if (!slotIdForDrop.HasValue)
            {
                return;
            }
            CardInfoFull ci = cardMan.CardInfos[(ulong)slotIdForDrop] as CardInfoFull;
            if (ci==null)
            {
                return;
            }
            string fn = GetSingleDroppedFileName(e.Data);
            DroppedFileType ft = GetDroppedFileType(fn);
            switch (ft)
            {
                case DroppedFileType.PFX:
                    SetForeground();
                    ci.ImportPkcs12(this, fn);
                    break;
                case DroppedFileType.CER:
                    SetForeground();
                    ci.ImportCertToKeysAutoSelect(this, fn);
                    break;
                case DroppedFileType.DAO:
                    SetForeground();
                    ci.ImportDAOBackup(this, fn);
                    break;
                case DroppedFileType.DO:
                    SetForeground();
                    ci.ImportDAOFromFile(this, fn);
                    break;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposing components also disposes readerImages and cardMan, which were created inside
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icon names given to readerMenu must match the keys set on readerImages. The three
        /// cardMan events are wired to the marshaling handlers, and AllowDrop enables the drag
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CardManagerPanel));
            this.hlavniPanel = new System.Windows.Forms.SplitContainer();
            this.readerMenu = new ReaderMenu();
            this.readerImages = new System.Windows.Forms.ImageList(this.components);
            this.cardMan = new CardManager(this.components);
            this.hlavniPanel.Panel1.SuspendLayout();
            this.hlavniPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // hlavniPanel
            // 
            this.hlavniPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.hlavniPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hlavniPanel.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.hlavniPanel.Location = new System.Drawing.Point(0, 0);
            this.hlavniPanel.Name = "hlavniPanel";
            this.hlavniPanel.Size = new System.Drawing.Size(784, 393);
            this.hlavniPanel.SplitterDistance = 254;
            // 
            // hlavniPanel.Panel1
            // 
            this.hlavniPanel.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this.hlavniPanel.Panel1.Controls.Add(this.readerMenu);
            this.hlavniPanel.Panel1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
            this.hlavniPanel.Panel1MinSize = 150;
            // 
            // hlavniPanel.Panel2
            // 
            this.hlavniPanel.Panel2.AutoScroll = true;
            this.hlavniPanel.Panel2.BackColor = System.Drawing.SystemColors.Window;
            this.hlavniPanel.Panel2.Padding = new System.Windows.Forms.Padding(10);
            this.hlavniPanel.Panel2MinSize = 380;
            this.hlavniPanel.TabIndex = 4;
            // 
            // readerMenu
            // 
            this.readerMenu.BackColor = System.Drawing.SystemColors.Window;
            this.readerMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.readerMenu.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.readerMenu.Location = new System.Drawing.Point(10, 0);
            this.readerMenu.Name = "readerMenu";
            this.readerMenu.ReaderIconError = "cteckaVarovani";
            this.readerMenu.ReaderIconNoCard = "ctecka";
            this.readerMenu.ReaderIconReading = "cteckaSeNacita";
            this.readerMenu.ReaderIconReady = "cteckaSKartou";
            this.readerMenu.ReaderIcons = this.readerImages;
            this.readerMenu.ReaderIconUnknownCard = "cteckaSNeznamouKartou";
            this.readerMenu.Size = new System.Drawing.Size(232, 381);
            this.readerMenu.TabIndex = 0;
            // 
            // readerImages
            // 
            this.readerImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("readerImages.ImageStream")));
            this.readerImages.TransparentColor = System.Drawing.Color.Transparent;
            this.readerImages.Images.SetKeyName(0, "ctecka");
            this.readerImages.Images.SetKeyName(1, "cteckaSKartou");
            this.readerImages.Images.SetKeyName(2, "cteckaSeNacita");
            this.readerImages.Images.SetKeyName(3, "cteckaSNeznamouKartou");
            this.readerImages.Images.SetKeyName(4, "cteckaVarovani");
            // 
            // cardMan
            // 
            this.cardMan.SlotMonitorThreadTerminated += new SlotMonitorThreadTerminatedEventHandler(this.cardMan_SlotMonitorTerminated);
            this.cardMan.CardChange += new CardManager.CardChangeProc(this.cardMan_CardChange);
            this.cardMan.SlotListChanged += new CardManager.SlotListChangedProc(this.cardMan_SlotListChanged);
            // 
            // CardManagerPanel
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hlavniPanel);
            this.Name = "CardManagerPanel";
            this.Size = new System.Drawing.Size(784, 393);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.CardManagerPanel_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.CardManagerPanel_DragEnter);
            this.hlavniPanel.Panel1.ResumeLayout(false);
            this.hlavniPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
