/*
 * Points the shared read logic in CertStoreWindowsStore at the current user's personal "My"
 * Windows store, tagging it as WINSTORE_MY.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.gui.certificateselector
{
    /// <summary>
    /// Reads certificates from the MY system store.
    /// </summary>
    internal class CertStoreMy : CertStoreWindowsStore
    {
        public override CertificateSelectorStore StoreType
        {
            get
            {
                return CertificateSelectorStore.WINSTORE_MY;
            }
        }

        protected override StoreName StoreName
        {
            get
            {
                return StoreName.My;
            }
        }

        /// <summary>
        /// The localized resource text serves as this store's display name.
        /// </summary>
        public override string ToString()
        {
            return Resources.certStoreMy;
        }
    }
}
