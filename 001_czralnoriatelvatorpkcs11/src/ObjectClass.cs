namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Represents type of token object.
    /// </summary>
    public enum ObjectClass //CKA_CLASS                                          
    {
        /// <summary>
        /// Values must match the PKCS#11 CKO_ codes, because they are written to the token as
        /// CKA_CLASS.
        /// </summary>
        DATA = 0, //CKO_DATA
        CERTIFICATE = 1, //CKO_CERTIFICATE
        PUBLIC_KEY = 2, //CKO_PUBLIC_KEY
        PRIVATE_KEY = 3 //CKO_PRIVATE_KEY
    }
}
