/*
 * Contract for checking whether a certificate is already registered with given CSP details, and
 * for registering it.
 */
using System.Security.Cryptography.X509Certificates;
using cz.ralnoria.telvator.pkcs11;

namespace cz.ralnoria.telvator.manager
{
	public interface ICertificateRegistration
	{
		bool IsRegistered(X509Certificate2 cert, CertificateCspInfo cspInfo);
		void Register(X509Certificate2 cert, CertificateCspInfo cspInfo, string friendlyName);
	}
}
