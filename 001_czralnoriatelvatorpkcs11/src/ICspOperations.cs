namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Can determine key specification (signature | key exchange) specific key container
    /// </summary>
    public interface ICspOperations
    {
        /// <summary>
        /// Gets key spec for a key container
        /// </summary>
        /// <param name="container">containerName in *form* "\\.\aet1000#0268000001"</param>
        bool GetKeySpec(string cspName, uint cspType, string container, out CspLegacyKeySpec keySpec);
    }
}
