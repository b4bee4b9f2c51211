/*
 * Reads and writes the Windows key provider link of X509 certificates through Crypt32 and Advapi32
 * calls. CertPrivateKeyInfo acquires the provider holding a certificate's private key and asks it
 * for the unique container name. WindowsCertificateRegistration reads and writes the key provider
 * info property (CSP name, type, container, key spec) as CertificateCspInfo, and uses the current
 * user's personal store to look up and add certificates.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using cz.ralnoria.telvator.pkcs11;

namespace cz.ralnoria.telvator.manager.windows
{
	class CertPrivateKeyInfo
	{
		/// <summary>
		/// Provider parameter id for the unique container name, requested from the acquired
		/// provider below.
		/// </summary>
		const uint PP_UNIQUE_CONTAINER = 36;

		[DllImport("Crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool CryptAcquireCertificatePrivateKey(
			IntPtr pCert,
			uint dwFlags,
			IntPtr pvReserved,
			ref IntPtr phCryptProv,
			ref int pdwKeySpec,
			ref bool pfCallerFreeProv);

		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool CryptGetProvParam(
			IntPtr hCryptProv,
			uint dwParam,
			IntPtr pvData,
			ref int pcbData,
			uint dwFlags);

		[DllImport("Advapi32.dll", SetLastError = true)]
		internal static extern bool CryptReleaseContext(
			IntPtr hProv,
			uint dwFlags);


		private CertPrivateKeyInfo()
		{
			UniqueContainerName = null;
		}

		public string UniqueContainerName
		{
			get;
			private set;
		}

		/// <summary>
		/// If any call fails the result is still returned, with UniqueContainerName left null.
		/// </summary>
		public static CertPrivateKeyInfo Load(IntPtr handle)
		{
			CertPrivateKeyInfo result = new CertPrivateKeyInfo();

			IntPtr hCryptProv = IntPtr.Zero;
			bool needToFree = false;
			uint flags = 0;
			int keySpec = 0;

			byte[] data = null;

			// needToFree reports whether this code must release the provider handle; when false it
			// is not released here.
			if (CryptAcquireCertificatePrivateKey(handle, flags, IntPtr.Zero, ref hCryptProv, ref keySpec, ref needToFree))
			{
				IntPtr bufPtr = IntPtr.Zero;
				int bufLength = 0;

				try
				{
					// The first call with a null buffer only reports the size needed; the second
					// fills the buffer allocated to that size.
					if (CryptGetProvParam(hCryptProv, PP_UNIQUE_CONTAINER, IntPtr.Zero, ref bufLength, 0))
					{
						bufPtr = Marshal.AllocHGlobal(bufLength);
						if (CryptGetProvParam(hCryptProv, PP_UNIQUE_CONTAINER, bufPtr, ref bufLength, 0))
						{
							data = new byte[bufLength];
							Marshal.Copy(bufPtr, data, 0, bufLength);

							// The returned bytes end with a terminator, so one byte is dropped: 11
							// bytes give a 10-character name.
							result.UniqueContainerName = Encoding.ASCII.GetString(data, 0, data.Length - 1); // remove trailing '\0'
						}
					}
				}
				finally
				{
					// Cleanup runs whether or not the name was read.
					if (needToFree)
					{
						CryptReleaseContext(hCryptProv, 0);
					}

					if (bufPtr != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(bufPtr);
					}
				}
			}

			return result;
		}
	}

	class WindowsCertificateRegistration : ICertificateRegistration
	{
		private const uint CERT_KEY_PROV_INFO_PROP_ID = 2;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct CRYPT_KEY_PROV_INFO
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public String ContainerName;
			[MarshalAs(UnmanagedType.LPWStr)]
			public String ProvName;
			public UInt32 ProvType;
			public UInt32 Flags;
			public UInt32 ProvParam;
			public IntPtr rgProvParam;
			public UInt32 KeySpec;
		}

		[DllImport("Crypt32.dll", CharSet = CharSet.Auto)]
		private static extern bool CertGetCertificateContextProperty(
			IntPtr pCertContext,
			uint dwPropId,
			IntPtr pvData,
			ref Int32 pcbData);

		[DllImport("Crypt32.dll", CharSet = CharSet.Auto)]
		private static extern bool CertSetCertificateContextProperty(
			IntPtr pCertContext,
			uint dwPropId,
			uint dwFlags,
			IntPtr pvData);

		/// <summary>
		/// Returns null when the certificate has no such property or the read fails; uses the same
		/// size-then-fill calls as above.
		/// </summary>
		internal static CertificateCspInfo ReadKeyProvInfo(IntPtr handle)
		{
			Int32 length = 0;
			if (!CertGetCertificateContextProperty(handle, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref length))
			{
				return null;
			}

			IntPtr buff = Marshal.AllocHGlobal(length);
			try
			{
				if (!CertGetCertificateContextProperty(handle, CERT_KEY_PROV_INFO_PROP_ID, buff, ref length))
				{
					return null;
				}

				// PtrToStructure copies the pointed-to strings into managed strings, so the result
				// stays valid after the buffer is freed below.
				CRYPT_KEY_PROV_INFO provInfo = (CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(buff, typeof(CRYPT_KEY_PROV_INFO));

				CertificateCspInfo result = new CertificateCspInfo();
				result.CspName = provInfo.ProvName;
				result.CspType = provInfo.ProvType;
				result.ContainerName = provInfo.ContainerName;
				// Key spec is carried over by its numeric value.
				result.LegacyKeySpec = (CspLegacyKeySpec)(int)provInfo.KeySpec;

				return result;
			}
			finally
			{
				Marshal.FreeHGlobal(buff);
			}
		}

		public bool IsRegistered(X509Certificate2 cert, CertificateCspInfo cspInfo)
		{
			X509Store store = new X509Store(StoreName.My);
			store.Open(OpenFlags.ReadOnly);
			try
			{
				// A thumbprint match alone is not enough: a copy counts only when its stored
				// provider info equals cspInfo, so the same certificate linked to another
				// container reports false.
				X509Certificate2Collection matchingCertificates = store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false);
				foreach (X509Certificate2 matchingCert in matchingCertificates)
				{
					CertificateCspInfo cspInfoFromCert = ReadKeyProvInfo(matchingCert.Handle);
					if (cspInfoFromCert != null && cspInfoFromCert.Equals(cspInfo))
					{
						return true;
					}
				}
			}
			finally
			{
				store.Close();
			}

			return false;
		}

		internal static void WriteKeyProvInfo(IntPtr handle, CertificateCspInfo cspInfo)
		{
			CRYPT_KEY_PROV_INFO provInfo = new CRYPT_KEY_PROV_INFO();
			provInfo.Flags = 0;
			provInfo.ContainerName = cspInfo.ContainerName;
			provInfo.KeySpec = (uint)(int)cspInfo.LegacyKeySpec;
			provInfo.ProvName = cspInfo.CspName;
			provInfo.ProvParam = 0;
			provInfo.ProvType = cspInfo.CspType;
			provInfo.rgProvParam = IntPtr.Zero;

			IntPtr buf = Marshal.AllocHGlobal(Marshal.SizeOf(provInfo));
			// StructureToPtr allocates native copies of the two strings; DestroyStructure frees
			// them before the buffer itself is freed.
			Marshal.StructureToPtr(provInfo, buf, false);
			CertSetCertificateContextProperty(handle, CERT_KEY_PROV_INFO_PROP_ID, 0, buf);
			Marshal.DestroyStructure(buf, typeof(CRYPT_KEY_PROV_INFO));
			Marshal.FreeHGlobal(buf);
		}

		public void Register(X509Certificate2 cert, CertificateCspInfo cspInfo, string friendlyName)
		{
			X509Store store = new X509Store(StoreName.My);
			store.Open(OpenFlags.ReadWrite);
			try
			{
				// A null or empty name keeps the certificate's current friendly name.
				if (friendlyName != null && friendlyName.Length > 0)
				{
					cert.FriendlyName = friendlyName;
				}

				// Provider info is set on the certificate before it is added, so the stored entry
				// carries the link to its key container.
				WriteKeyProvInfo(cert.Handle, cspInfo);
				store.Add(cert);
			}
			finally
			{
				store.Close();
			}
		}
	}
}
