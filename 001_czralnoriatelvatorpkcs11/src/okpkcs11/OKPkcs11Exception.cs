/*
 * Exceptions for the two vendor-defined return codes, each fixing its code and resource message.
 */
namespace cz.ralnoria.telvator.pkcs11.okpkcs11
{
    public class OKPkcs11LicenseError : Pkcs11Exception
    {
        internal OKPkcs11LicenseError()
            : base(SOLNOLOR_NOT_REG, Properties.Resources.exP11OKNotReg)
        {
        }
    }

    public class OKPkcs11CardNotFormatted : Pkcs11Exception
    {
        internal OKPkcs11CardNotFormatted()
            : base(SOLNOLOR_CARD_NOT_FORMATTED, Properties.Resources.exP11OKCardNotFormatted)
        {
        }
    }
}
