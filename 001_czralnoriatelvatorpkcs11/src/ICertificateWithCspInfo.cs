using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Support x509CertUtils 
    /// </summary>
    public interface ICertificateWithCspInfo
    {
        /// <summary>
        /// Gets <c>Csp info</c>.
        /// </summary>
        CertificateCspInfo CspInfo { get; }
    }
}
