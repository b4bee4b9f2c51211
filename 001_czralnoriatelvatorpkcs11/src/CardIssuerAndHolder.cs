namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Information vydavatel / drzitel
    /// </summary>
    public struct CardIssuerAndHolder
    {
        /// <summary>
        /// Issuer.
        /// </summary>
        public string Issuer;
        /// <summary>
        /// Holder.
        /// </summary>
        public string Holder;

        /// <summary>
        /// Constructor
        /// </summary>
        public CardIssuerAndHolder(string issuer, string holder){
            // No value is checked; either field may be null.
            this.Issuer = issuer;
            this.Holder = holder;
        }
    }
}
