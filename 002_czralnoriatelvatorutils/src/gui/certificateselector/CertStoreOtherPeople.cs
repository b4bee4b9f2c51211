/*
 * Points the shared read logic in CertStoreWindowsStore at the Windows store of other people's
 * certificates, tagging it as WINSTORE_OTHER_PEOPLE.
 */
using System.Security.Cryptography.X509Certificates;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.gui.certificateselector
{
    /// <summary>
    /// Reads certificates from the OTHER_PEOPLE certificate store.
    /// </summary>
    internal class CertStoreOtherPeople : CertStoreWindowsStore
    {
        public override CertificateSelectorStore StoreType
        {
            get
            {
                return CertificateSelectorStore.WINSTORE_OTHER_PEOPLE;
            }
        }

        protected override StoreName StoreName
        {
            get
            {
                // .NET names the Windows store for other people's certificates AddressBook, so
                // this maps to the OTHER_PEOPLE store type.
                return StoreName.AddressBook;
            }
        }

        public override string ToString()
        {
            return Resources.certStoreOthers;
        }
    }
}
