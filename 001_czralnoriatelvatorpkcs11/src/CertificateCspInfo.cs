/*
 * Holds the CSP name, container name, CSP type and legacy key spec tied to a certificate/key pair,
 * and compares two instances by these four values.
 */
using System;

namespace cz.ralnoria.telvator.pkcs11
{
  // Additional information associated with certificate/key pair.
  public class CertificateCspInfo
  {
    public string CspName = null;
    public string ContainerName = null;
    public UInt32 CspType = 0;
    public CspLegacyKeySpec LegacyKeySpec;

    public override bool Equals(Object obj)
    {
      // Any other object, including null, falls back to reference equality.
      if (!(obj is CertificateCspInfo))
        return base.Equals(obj);
      CertificateCspInfo other = obj as CertificateCspInfo;
      if (CspName != other.CspName)
        return false;
      if (ContainerName != other.ContainerName)
        return false;
      if (CspType != other.CspType)
        return false;
      if (LegacyKeySpec != other.LegacyKeySpec)
        return false;
      return true;
    }

    public override int GetHashCode()
    {
      // Concatenating all four values keeps the hash consistent with Equals: field-by-field equal
      // instances give the same string.
      return (CspName+ContainerName+CspType+LegacyKeySpec).GetHashCode();
    }
  }
}
