/*
 * Reads a card in a slot into one of two results: a CardInfoFull with an open session when the
 * card is recognized, or a plain CardInfo that holds the exception and whatever general data was
 * gathered. LoadGeneralInfo fills each field inside its own try, so a failed query only leaves
 * that field at its default and never stops the read. ReadCard then accepts the card only if it
 * reports an applet version that starts with "3".
 */
using cz.ralnoria.telvator.pkcs11;
using System;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardInfo
    {
        public readonly Slot slot;
        public readonly Exception ErrorWhenReadingCard;

        protected CardGeneralInfo generalInfo;
        public CardGeneralInfo GeneralInfo {
            get {
                return generalInfo;
            }
        }

        public static CardInfo ReadCard(Slot slot)
        {
            CardGeneralInfo generalInfo = null;
            try
            {
                TokenInfo tokInfo;
                generalInfo = LoadGeneralInfo(slot, out tokInfo);

                // For example "3.1" passes, while "2.9", or a null version because the slot gave
                // no applet version, throws the not-recognized error, which the catch below turns
                // into an error CardInfo.
                if(generalInfo.AppVersion == null || !generalInfo.AppVersion.StartsWith("3")) {
                    throw Pkcs11Exception.CreateUnknown(Pkcs11Exception.TOKEN_NOT_RECOGNIZED);
                }

                Session session = slot.OpenSerialSession(true);

                return new CardInfoFull(generalInfo, tokInfo, slot, session);
            }
            catch (Exception e)
            {
                // This guarantees that GeneralInfo is never null, even on the error result.
                if (generalInfo == null)
                {
                    generalInfo = new CardGeneralInfo();
                }
                // The error result keeps the partial general data so it can still be shown next to
                // the error.
                return new CardInfo(slot, generalInfo, e);
            }
        }

        private static CardGeneralInfo LoadGeneralInfo(Slot slot, out TokenInfo tokInfo)
        {
            CardGeneralInfo generalInfo = new CardGeneralInfo();
            
            tokInfo = null;
            try
            {
	            tokInfo = slot.GetTokenInfo();
	            // Bitwise test of the token flags for the protected authentication path.
	            generalInfo.HasProtectedAuthPath = (tokInfo.Flags & TokenInfo.CKF_PROTECTED_AUTHENTICATION_PATH) ==
	                TokenInfo.CKF_PROTECTED_AUTHENTICATION_PATH;
	            generalInfo.Name = tokInfo.Model;
	            generalInfo.Serial = tokInfo.SerialNumber;
	            generalInfo.Label = tokInfo.Label;
	        }
            catch
            {
            }

            try
            {
	            // ATR, card id, applet version and issuer/holder come only from slots that support
	            // the matching optional interface; for others those fields stay null.
	            if (slot is ISlotGetATR)
	            {
	                generalInfo.ATR = ((ISlotGetATR)slot).ATR;
	            }
	        }
            catch
            {
            }

            try
            {
                // On Unix this needs the card detection library and gives no CSP or KSP.
                if (generalInfo.ATR != null)
                {
                    // CSP and KSP names are looked up only when an ATR was read.
                    ISCardInfo sci = SCardInfoFactory.CreateWinSCardInfo(generalInfo.ATR);
                    generalInfo.Csp = sci.CspName;
                    generalInfo.Ksp = sci.KspName;
                }
            }
            catch
            {
            }

            try
            {
                if (slot is ISlotGetCardId)
                {
                    generalInfo.CardId = ((ISlotGetCardId)slot).CardId;
                }
            }
            catch
            {
            }

            try
            {
                if (slot is ISlotGetApplet)
                {
                    AppletVersion ver = ((ISlotGetApplet)slot).AppletVersion;
                    // A negative major number is taken as no version, so AppVersion stays null and
                    // ReadCard rejects the card.
                    if (ver.Major >= 0)
                    {
                        generalInfo.AppVersion = ver.ToString();
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (slot is ISlotGetIssuerAndHolder)
                {
                    CardIssuerAndHolder ih = ((ISlotGetIssuerAndHolder) slot).IssuerAndHolder;
                    generalInfo.Issuer = ih.Issuer;
                    generalInfo.Holder = ih.Holder;
                }
            }
            catch
            {
            }

            return generalInfo;
        }

        /// <summary>
        /// Used only by ReadCard, to build the error result.
        /// </summary>
        private CardInfo(Slot slot, CardGeneralInfo generalInfo, Exception errorWhenReadingCard)
        {
            this.slot = slot;
            this.generalInfo = generalInfo;
            this.ErrorWhenReadingCard = errorWhenReadingCard;
        }

        /// <summary>
        /// For subclasses that represent a successfully read card; the error is always null.
        /// </summary>
        protected CardInfo(Slot slot, CardGeneralInfo generalInfo)
        {
            this.slot = slot;
            this.generalInfo = generalInfo;
            this.ErrorWhenReadingCard = null;
        }
    }
}
