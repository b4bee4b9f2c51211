namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// CryptoAPI provider types, stored as CertificateCspInfo.CspType.
    /// </summary>
    public enum CspType : uint
    {
        PROV_RSA_FULL = 1
    }
}
