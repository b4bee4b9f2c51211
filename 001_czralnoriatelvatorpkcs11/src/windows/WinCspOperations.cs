/*
 * Finds whether a legacy CryptoAPI container holds an exchange or a signature key: the public
 * GetKeySpec acquires the container silently and fetches a user key, the private overload reads
 * that key's algorithm id, and then the key is destroyed and the context released.
 */
using System;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.pkcs11.windows
{
  //*
  //* Specifics for work with legacy CSP keys.
  //*

  class WinCspOperations : cz.ralnoria.telvator.pkcs11.ICspOperations
  {
    [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

    [DllImport("advapi32.dll")]
    static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool CryptGetUserKey(
      IntPtr hProv,
      uint dwKeySpec,
      ref IntPtr hKey
    );

    [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool CryptDestroyKey(IntPtr phKey);

    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool CryptGetKeyParam(
      IntPtr hKey,
      uint dwParam,
      [Out] byte[] pbData,
      [In, Out] ref uint pdwDataLen,
      uint dwFlags
    );

    const uint CRYPT_SILENT = 0x00000040;
    const uint KP_ALGID = 7;
    const uint CALG_RSA_KEYX = 0xA400;

    bool GetKeySpec(IntPtr hKey, ref CspLegacyKeySpec keySpec)
    {
      try
      {
        byte[] algid = null;
        uint ulDataLen = 0;
        // The first call passes a null buffer only to learn the needed length in ulDataLen; the
        // second call fills a buffer of that size.
        if (!CryptGetKeyParam(hKey, KP_ALGID, algid, ref ulDataLen, 0))
          return false;
        algid = new byte[ulDataLen];
        if (!CryptGetKeyParam(hKey, KP_ALGID, algid, ref ulDataLen, 0))
          return false;
        uint nAlgId = BitConverter.ToUInt32(algid, 0);
        // Only the RSA key-exchange algorithm id maps to AT_KEYEXCHANGE; any other id is reported
        // as AT_SIGNATURE.
        keySpec = (nAlgId == CALG_RSA_KEYX) ?
          CspLegacyKeySpec.AT_KEYEXCHANGE :
          CspLegacyKeySpec.AT_SIGNATURE;
        return true;
      }
      catch
      {
        return false;
      }
    }

    public bool GetKeySpec(string cspName, uint cspType, string container, out CspLegacyKeySpec keySpec)
    {
      keySpec = CspLegacyKeySpec.AT_KEYEXCHANGE;
      IntPtr hProv = IntPtr.Zero;
      // CRYPT_SILENT stops the provider from showing UI; on failure keySpec keeps its
      // AT_KEYEXCHANGE default.
      if (!CryptAcquireContext(ref hProv, container, cspName, cspType, CRYPT_SILENT))
        return false;
      try
      {
        IntPtr hKey = IntPtr.Zero;
        // The exchange key is tried first; the signature key is tried only if that fails.
        if (!CryptGetUserKey(hProv, (uint)CspLegacyKeySpec.AT_KEYEXCHANGE, ref hKey))
          if (!CryptGetUserKey(hProv, (uint)CspLegacyKeySpec.AT_SIGNATURE, ref hKey))
            return false;
        bool ret = GetKeySpec(hKey, ref keySpec);
        CryptDestroyKey(hKey);
        return ret;
      }
      finally
      {
        // Runs on every path after a successful acquire, including the early false return.
        CryptReleaseContext(hProv, 0);
      }
    }
  }
}
