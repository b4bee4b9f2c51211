/*
 * Represents a private key on the token. `Create` builds an RSA private key object from raw
 * components, and `Decrypt` sends ciphertext through the owning session using this key's handle.
 */
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// PKCS#11 private key object (of any known type)
    /// </summary>
    public class PrivateKeyObject : Pkcs11KeyObject
    {
        internal PrivateKeyObject(uint handle, Session session) : base(ObjectClass.PRIVATE_KEY, handle, session) { }
        /// <summary>
        /// Create PKCS#11 private key object
        /// </summary>
        /// <param name="session"></param>
        /// <param name="id"></param>
        /// <param name="prMat"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        public static PrivateKeyObject Create(Session session, byte[] id, PrivateKeyMaterial prMat, string label)
        {
            // Checks `id` and `prMat` before any field of `prMat` is read.
            Pkcs11Object.CheckNotNull(id, prMat);
            // `SENSITIVE` is always set, so under PKCS#11 rules the token will not reveal the
            // private components later. The usage flags come straight from the key material.
            AttributeTemplate t = new AttributeTemplate()
                .AddULONG((uint)CKAttribute.CLASS, (uint)ObjectClass.PRIVATE_KEY)
                .AddBBOOL((uint)CKAttribute.SENSITIVE, true)
                .AddBytes((uint)CKAttribute.MODULUS, prMat.Modulus)
                .AddBytes((uint)CKAttribute.PRIVATE_EXPONENT, prMat.PrivateExponent)
                .AddBytes((uint)CKAttribute.PUBLIC_EXPONENT, prMat.PublicExponent)
                .AddBytes((uint)CKAttribute.PRIME_1, prMat.P)
                .AddBytes((uint)CKAttribute.PRIME_2, prMat.Q)
                .AddBytes((uint)CKAttribute.EXPONENT_1, prMat.DP)
                .AddBytes((uint)CKAttribute.EXPONENT_2, prMat.DQ)
                .AddBytes((uint)CKAttribute.COEFFICIENT, prMat.QInv)
                .AddBBOOL((uint)CKAttribute.SIGN, prMat.Sign)
                .AddBBOOL((uint)CKAttribute.UNWRAP, prMat.Unwrap)
                .AddBBOOL((uint)CKAttribute.DECRYPT, prMat.Decrypt);

            // Adds `KEY_TYPE` RSA and passes true for `isPrivate`. The cast relies on the session
            // producing a `PrivateKeyObject`, or a subclass of it, for the `PRIVATE_KEY` class.
            return (PrivateKeyObject)CreateKeyObject(session, t, (uint)CKKeyType.RSA, id, label, true);
        }

        /// <summary>
        /// Uses PKCS#1 v1.5 RSA decryption with this key's handle. It needs a session in which the
        /// key is usable, typically after a user login.
        /// </summary>
        public byte[] Decrypt(byte[] cipherText)
        {
            return _Session.Decrypt(_Handle, cipherText);
        }
    }
}
