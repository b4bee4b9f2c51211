using System;
using System.Security.Cryptography.X509Certificates;

namespace cz.ralnoria.telvator.utils.gui.certificateselector {
    public delegate void PkcsCertificateListUpdateEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Source of the certificates a CertificateSelector shows for its PKCS_MODULE store; it raises
    /// PkcsCertificateListUpdate when the token's certificates change.
    /// </summary>
    public interface ICertStorePkcsProvider {
        event PkcsCertificateListUpdateEventHandler PkcsCertificateListUpdate;
        X509Certificate2Collection ReadCertificates();
    }
}
