/*
 * Base user control for card views: it finds its enclosing CardManagerPanel by walking up the
 * control tree and can ask that panel to log in to the card's slot. State has a null getter and an
 * ignored setter unless a subclass overrides it.
 */
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.card;
using cz.ralnoria.telvator.utils.gui;
using cz.ralnoria.telvator.utils;
using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.pkcs11;

namespace cz.ralnoria.telvator.manager
{
    public class InfoView : UserControl
    {
        protected CardInfoFull info;

        protected T FindParent<T>() where T : Control
        {
            return ManagerUtil.FindParent<T>(this);
        }

        /// <summary>
        /// Does nothing when there is no parent panel, no card info or no slot; otherwise it logs
        /// in to the slot by its Id.
        /// </summary>
        public void Login()
        {
            CardManagerPanel manager = ManagerPanel;
            if (manager == null)
                return;
            if (info == null)
                return;
            if (info.slot == null)
                return;
            manager.Login(info.slot.Id, true);
        }

        public CardManagerPanel ManagerPanel
        {
            get 
            {
                return FindParent<CardManagerPanel>(); 
            }
        }

        public virtual object State { get { return null; } set { } }

        public string StateKey { get; set; }
    }
}
