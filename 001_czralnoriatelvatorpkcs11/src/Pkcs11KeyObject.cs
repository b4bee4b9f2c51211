/*
 * Base for key objects. It adds the `KEY_TYPE` attribute to a creation template and then hands it
 * to the shared id-based object creation.
 */
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// PKCS#11 key object
    /// </summary>
    public abstract class Pkcs11KeyObject : Pkcs11ObjectWithId
    {
        protected Pkcs11KeyObject(ObjectClass cls, uint handle, Session session)
            : base(cls, handle, session)
        { }

        internal static Pkcs11KeyObject CreateKeyObject(Session session, AttributeTemplate template, uint keyType, byte[] id, string label, bool? isPrivate)
        {
            // Adds to the caller's template in place, so after this call the template already
            // carries this key type.
            template.AddULONG((uint)CKAttribute.KEY_TYPE, keyType);
            return (Pkcs11KeyObject)CreateObjectWithId(session, template, id, label, isPrivate);
        }
        internal static Pkcs11ObjectWithId CreateKeyObject(Session session, AttributeTemplate template, uint keyType, byte[] id, string label)
        {
            // Passes null for `isPrivate`, leaving that choice to `CreateObjectWithId`.
            return CreateKeyObject(session, template, keyType, id, label, null);
        }
    }
}
