namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Supports querying winscard.dll or linux specific card (module) implementation
    /// </summary>
    public interface ISCardInfo
    {
        /// <summary>
        /// Card name
        /// </summary>
        string CardName { get; }
        /// <summary>
        /// CSP module dll file
        /// </summary>
        string CspName { get; }
        /// <summary>
        /// KSP name (may be null)
        /// </summary>
        string KspName { get; }
    }
}
