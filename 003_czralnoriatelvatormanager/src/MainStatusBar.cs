/*
 * Shows one line of status text in the strip item at MessageLabelIndex. A menu tooltip message
 * takes priority, and otherwise the most recently added operation message still open is shown.
 * Operation messages sit in a list and each gets a new handle, while slot messages map a ulong
 * slot to one such handle, so a slot holds at most one message. Each change to these sources calls
 * ShowCurrentMessage to keep the label in step, and Reset clears all three.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager
{
    public class MainStatusBar : StatusStrip
    {
        private string menuItemToolTipMessage;
        private int messageLabelIndex = 0;

        List<MainStatusBarMessage> messages = new List<MainStatusBarMessage>();
        /// <summary>
        /// Starts at 1 and grows by one per message, so handles differ within one instance; Reset
        /// does not restart it.
        /// </summary>
        private long HandleCounter = 1;
        Dictionary<ulong, long> slotMessages = new Dictionary<ulong, long>();

        public MainStatusBar() : base()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public string MenuItemToolTipMessage
        {
            get { return menuItemToolTipMessage; }
            set
            {
                menuItemToolTipMessage = value;
                // An empty tooltip counts as no tooltip, so the operation messages become visible
                // again.
                if(menuItemToolTipMessage == "")
                {
                    menuItemToolTipMessage = null;
                }
                ShowCurrentMessage();
            }
        }
        public int MessageLabelIndex
        {
            get { return messageLabelIndex; }
            set
            {
                messageLabelIndex = value;
            }
        }

        private void SetMessage(string msg)
        {
            // With no items there is nothing to write to; otherwise MessageLabelIndex must be a
            // valid index into Items.
            if(this.Items.Count < 1)
            {
                return;
            }
            if(msg == null)
            {
                this.Items[messageLabelIndex].Text = "";
            }
            else
            {
                this.Items[messageLabelIndex].Text = msg;
            }
        }

        private void ShowCurrentMessage()
        {
            if(menuItemToolTipMessage != null)
            {
                this.SetMessage(menuItemToolTipMessage);
            }
            else
            {
                // Newest wins: after showing A (handle 1) and B (handle 2), hiding B shows A
                // again, while hiding A leaves B shown.
                this.SetMessage(messages.Count > 0 ? messages[messages.Count - 1].Text : null);
            }
        }

        public long ShowOperationMessage(string msg)
        {
            MainStatusBarMessage statusMessage = new MainStatusBarMessage();
            statusMessage.Handle = HandleCounter++;
            statusMessage.Text = msg;

            messages.Add(statusMessage);

            this.ShowCurrentMessage();

            return statusMessage.Handle;
        }

        /// <summary>
        /// An unknown handle is ignored, and only the first matching entry is removed.
        /// </summary>
        public void HideOperationMessage(long id)
        {
            for(int i = 0; i < messages.Count; i++)
            {
                if (messages[i].Handle == id)
                {
                    messages.RemoveAt(i);
                    ShowCurrentMessage();

                    return;
                }
            }
        }

        public void ShowSlotMessage(ulong slotId, string msg)
        {
            // Hiding first drops the slot's previous message from the list and keeps
            // Dictionary.Add from throwing on a repeated slot.
            HideSlotMessage(slotId);
            
            slotMessages.Add(slotId, ShowOperationMessage(msg));
        }

        public void HideSlotMessage(ulong slotId)
        {
            if (slotMessages.ContainsKey(slotId))
            {
                HideOperationMessage(slotMessages[slotId]);
                slotMessages.Remove(slotId);
            }
        }

        private bool IdArrayContains(ulong[] existingIds, ulong id)
        {
            for(int i = 0; i < existingIds.Length; i++)
            {
                if (existingIds[i] == id)
                    return true;
            }

            return false;
        }

        public void FilterSlotMessages(ulong[] existingIds)
        {
            List<ulong> removeIds = new List<ulong>();
            // Ids are collected before hiding because HideSlotMessage removes keys, which would
            // break enumeration of slotMessages.Keys.
            foreach (ulong id in slotMessages.Keys)
            {
                if (!IdArrayContains(existingIds, id))
                {
                    removeIds.Add(id);
                }
            }

            foreach (ulong id in removeIds)
            {
                HideSlotMessage(id);
            }
        }

        public void Reset()
        {
            slotMessages.Clear();
            messages.Clear();
            menuItemToolTipMessage = null;

            // Passing null blanks the label.
            SetMessage(null);
        }

        private class MainStatusBarMessage
        {
            internal string Text;
            internal long Handle;
        }
    }
}
