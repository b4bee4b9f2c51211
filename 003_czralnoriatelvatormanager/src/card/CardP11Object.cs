/*
 * Base for objects read from a card: holds the CardInfoFull they belong to and lets subclasses ask
 * that card to log in if needed before they run an operation.
 */
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.utils.card;
using System.Windows.Forms;
using cz.ralnoria.telvator.manager.Properties;
using cz.ralnoria.telvator.manager.dialogs;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardP11Object
    {
        protected CardInfoFull card;

        public CardInfoFull Card
        {
            get { return card; }
        }

        public CardP11Object(CardInfoFull card)
        {
            this.card = card;
        }

        protected bool LoginIfNeeded(CardManagerPanel cardManager)
        {
            return card.LoginIfNeeded(cardManager);
        }
    }
}
