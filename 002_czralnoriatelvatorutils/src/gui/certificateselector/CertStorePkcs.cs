/*
 * Reads certificates through the PKCS provider held by the owning CertificateSelector rather than
 * a provider of its own.
 */
using System.Security.Cryptography.X509Certificates;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.gui.certificateselector
{
    /// <summary>
    /// Reads certificates from a PKCS.11 module.
    /// </summary>
    internal class CertStorePkcs : CertStoreForSelection
    {
        private CertificateSelector selectorOwner;

        /// <summary>
        /// Only the owner is stored; its PkcsProvider is read on each GetCertificates call, so a
        /// provider set after construction is still used.
        /// </summary>
        public CertStorePkcs(CertificateSelector selectorOwner)
        {
            this.selectorOwner = selectorOwner;
        }

        public override CertificateSelectorStore StoreType
        {
            get
            {
                return CertificateSelectorStore.PKCS_MODULE;
            }
        }

        public override X509Certificate2Collection GetCertificates()
        {
            // Without a provider this store yields an empty collection instead of failing, so
            // callers handle it like a store with no certificates.
            if (selectorOwner.PkcsProvider == null)
            {
                return new X509Certificate2Collection();
            }

            return selectorOwner.PkcsProvider.ReadCertificates();
        }
		
		public override string ToString()
		{
			return Resources.certStorePkcs;
		}
    }
}
