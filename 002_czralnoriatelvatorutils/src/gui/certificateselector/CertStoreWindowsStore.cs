/*
 * Holds the read logic shared by the Windows system stores: subclasses supply only the StoreName,
 * and GetCertificates opens that store read-only and returns its certificates.
 */
using System.Security.Cryptography.X509Certificates;

namespace cz.ralnoria.telvator.utils.gui.certificateselector
{
    /// <summary>
    /// Handles access to certificate stores in Windows.
    /// </summary>
    internal abstract class CertStoreWindowsStore : CertStoreForSelection
    {
        protected abstract StoreName StoreName { get; }

		public override X509Certificate2Collection GetCertificates()
        {
            X509Store store = new X509Store(StoreName);
            store.Open(OpenFlags.ReadOnly);

            // Copying into an array lets the store be closed before the returned collection is
            // built.
            var certArray = new X509Certificate2[store.Certificates.Count];
            store.Certificates.CopyTo(certArray, 0);
            store.Close();

            return new X509Certificate2Collection(certArray);
        }
    }
}
