namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Int values as used for CSP: Signature, KeyExchange
    /// </summary>
    public enum CspLegacyKeySpec
    {
        /// <summary>
        /// Key exchange key.
        /// </summary>
        AT_KEYEXCHANGE = 1,
        /// <summary>
        /// Signature key.
        /// </summary>
        AT_SIGNATURE = 2
    }
}
