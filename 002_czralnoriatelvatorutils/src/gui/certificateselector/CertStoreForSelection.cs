using System.Security.Cryptography.X509Certificates;

namespace cz.ralnoria.telvator.utils.gui.certificateselector
{
    /// <summary>
    /// Abstract class for reading certificates.
    /// </summary>
    internal abstract class CertStoreForSelection
    {
        /// <summary>
        /// CertificateStore type
        /// </summary>
        public abstract CertificateSelectorStore StoreType { get; }

        /// <summary>
        /// Gets X509 certificate collection.
        /// </summary>
        public abstract X509Certificate2Collection GetCertificates();
    }
}
