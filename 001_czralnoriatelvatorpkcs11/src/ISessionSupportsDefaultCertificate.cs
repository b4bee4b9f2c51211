namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Optional operation. Tells, whether this module can set certificate as default
    /// (and find / set) for OS user.
    /// </summary>
    public interface ISessionSupportsDefaultCertificate
    {
        /// <summary>
        /// Find which certificate is set as default for the card/user.
        /// </summary>
        CertificateObject FindDefaultCertificate();
        /// <summary>
        /// True: if this session&#39;s driver supports set default certificate, if can be called in "non admin" mode (i.e. in GUI app if UAC is on, call this method without stoping
        /// UAC "OK" button popup. Unreliable information, just an indication.
        /// </summary>
        bool SupportsSetDefault { get; }
        /// <summary>
        /// Sets certificate as default - it allows X509 material in certificate to be used as 
        /// Windows user key material.
        /// </summary>
        /// <param name="certificate">Certificate to set as default (X509 material in certificate).</param>
        void SetDefaultCertificate(CertificateObject certificate);
        /// <summary>
        /// Tells whether setting certificate as default as it is implemented is able 
        /// to handle that certificate&#39;s material, given as binary X509 Certificate value.
        /// </summary>
        /// <param name="x509CertData">Material in X509 binary format (rawdata).</param>
        /// <returns>True if this X509 certificate can be set as default by that module.</returns>
        bool CanSetX509AsDefaultCertificate(byte[] x509CertData);
        /// <summary>
        /// Because setting of X509 certificate is only OS operation, not PKCS#11 one, both sets
        /// (slots x sessions) must be provided.
        /// This method tests whether X509 certificate found in OS slot (e.g. thru .Net X509Certificates2
        /// hierarchy) can be modified with data available in the card (in PKCS#11.
        /// </summary>
        /// <param name="x509CertData">Raw data of X509 certificate discovered on the card</param>
        /// <returns>True if certain X509 certificate can be loagged on with OS walked slots</returns>
        bool CanLoginOSX509(byte[] x509CertData);
    }
}
