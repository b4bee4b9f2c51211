/*
 * Lets the user pick one certificate file through an open-file dialog and returns it as a
 * single-element collection, or an empty collection when the dialog is cancelled.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.gui.certificateselector
{
    /// <summary>
    /// Reads certificates from a CER file.
    /// </summary>
    internal class CertStoreFile : CertStoreForSelection
    {
        /// <summary>
        /// Created once in the constructor and reused by every GetCertificates call, so the filter
        /// is set only once.
        /// </summary>
        private OpenFileDialog openFileDlg;

        public CertStoreFile()
        {
            openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = Resources.fileFilterCer;
        }

        public override CertificateSelectorStore StoreType
        {
            get
            {
                return CertificateSelectorStore.CER_FILE;
            }
        }

        public override X509Certificate2Collection GetCertificates()
        {
            X509Certificate2Collection selectedCerts = new X509Certificate2Collection();

            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                // Only one file is read per call; the X509Certificate2 constructor throws if the
                // file cannot be loaded, and that exception is not caught here.
                selectedCerts.Add(new X509Certificate2(openFileDlg.FileName));
            }

            return selectedCerts;
        }
				
		public override string ToString()
		{
			return Resources.certStoreFile;
		}
    }
}
