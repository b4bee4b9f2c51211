/*
 * Plain containers for RSA key components and usage flags. `PrivateKeyObject.Create` copies every
 * private component into a token template, and turns `Decrypt`, `Sign` and `Unwrap` into the key's
 * usage attributes.
 */
namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// RSA private key material
    /// </summary>
    public class PrivateKeyMaterial
    {
        public byte[] Modulus;
        public byte[] PrivateExponent;
        public byte[] P;
        public byte[] Q;
        public byte[] DP;
        public byte[] DQ;
        public byte[] QInv;
        public byte[] PublicExponent;
        public bool Decrypt;
        public bool Sign;
        public bool Unwrap;
    }
    /// <summary>
    /// RSA public key material
    /// </summary>
    public class PublicKeyMaterial
    {
        public byte[] Modulus;
        public byte[] PublicExponent;
        public bool Encrypt;
        public bool Verify;
        public bool Wrap;
    }

}
