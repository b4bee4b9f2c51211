using System;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Object finder
    /// </summary>
    public class ObjectFinder
    {
        private Session session;

        /// <summary>
        /// Object class
        /// </summary>
        public ObjectClass? Class;
        /// <summary>
        /// Object CKA_ID - <see cref="CKA_ID"/>
        /// </summary>
        public CKA_ID Id;
        /// <summary>
        /// Object CKA_APPLICATION value
        /// </summary>
        public string AppId;
        internal ObjectFinder(Session session) { this.session = session; }
        /// <summary>
        /// Find PKCS#11 objects
        /// </summary>
        public Pkcs11Object[] Find()
        {
            AttributeTemplate templ = new AttributeTemplate();
            if (Class != null)
                templ.AddULONG((uint)P11.CKAttribute.CLASS, (uint)Class.Value);
            if (Id != null)
                templ.AddBytes((uint)P11.CKAttribute.ID, Id.Bytes);
            // The application ID is matched as a string value of CKA_APPLICATION.
            if(AppId != null)
                templ.AddString((uint)P11.CKAttribute.APPLICATION, AppId);
            return session.FindByTemplate(templ);
        }
    }
}
