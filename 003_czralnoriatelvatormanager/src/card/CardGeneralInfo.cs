/*
 * Plain holder of descriptive card and token fields with no behaviour of its own; CardInfoFull
 * passes it to its CardInfo base.
 */
using cz.ralnoria.telvator.pkcs11;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardGeneralInfo
    {
        public bool HasProtectedAuthPath;
        public string Name;
        public string ATR;
        public string Csp;
        public string Ksp;
        public string Serial;
        public string CardId;
        public string AppVersion;
        public string Label;
        public string Holder;
        public string Issuer;
    }
}
