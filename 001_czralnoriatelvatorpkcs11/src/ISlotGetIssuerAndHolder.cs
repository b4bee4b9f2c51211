namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Scripting proprty for MCOS, defines card issuer and holder id.
    /// </summary>
    public interface ISlotGetIssuerAndHolder
    {
        /// <summary>
        /// MCOS card issuer and holder id.
        /// </summary>
        CardIssuerAndHolder IssuerAndHolder { get; }
    }
}
