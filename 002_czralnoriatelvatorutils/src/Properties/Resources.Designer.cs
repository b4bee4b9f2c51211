namespace cz.ralnoria.telvator.utils.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("cz.ralnoria.telvator.utils.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string exDAOInvalidPass {
            get {
                return ResourceManager.GetString("exDAOInvalidPass", resourceCulture);
            }
        }
        
        internal static string fileFilterDAO {
            get {
                return ResourceManager.GetString("fileFilterDAO", resourceCulture);
            }
        }
        
        internal static string exDataFileTooLarge {
            get {
                return ResourceManager.GetString("exDataFileTooLarge", resourceCulture);
            }
        }
        
        internal static string strBytes {
            get {
                return ResourceManager.GetString("strBytes", resourceCulture);
            }
        }
        
        internal static string exCmdParameterUnknownException {
            get {
                return ResourceManager.GetString("exCmdParameterUnknownException", resourceCulture);
            }
        }
        
        internal static string exCmdParameterMissingArgumentException {
            get {
                return ResourceManager.GetString("exCmdParameterMissingArgumentException", resourceCulture);
            }
        }
        
        internal static string exCmdParameterCannotBeRepeatedException {
            get {
                return ResourceManager.GetString("exCmdParameterCannotBeRepeatedException", resourceCulture);
            }
        }
        
        internal static string exCmdParameterFormatException {
            get {
                return ResourceManager.GetString("exCmdParameterFormatException", resourceCulture);
            }
        }
        
        internal static string exApplicationError {
            get {
                return ResourceManager.GetString("exApplicationError", resourceCulture);
            }
        }
        
        internal static string exApplicationErrorTerminating {
            get {
                return ResourceManager.GetString("exApplicationErrorTerminating", resourceCulture);
            }
        }
        
        internal static string propNoValue {
            get {
                return ResourceManager.GetString("propNoValue", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string colSubject {
            get {
                return ResourceManager.GetString("colSubject", resourceCulture);
            }
        }
        
        internal static string colIssuer {
            get {
                return ResourceManager.GetString("colIssuer", resourceCulture);
            }
        }
        
        internal static string colExpires {
            get {
                return ResourceManager.GetString("colExpires", resourceCulture);
            }
        }
        
        internal static string fileFilterCer {
            get {
                return ResourceManager.GetString("fileFilterCer", resourceCulture);
            }
        }
        
        internal static string certStoreFile {
            get {
                return ResourceManager.GetString("certStoreFile", resourceCulture);
            }
        }
        
        internal static string certStoreMy {
            get {
                return ResourceManager.GetString("certStoreMy", resourceCulture);
            }
        }
        
        internal static string certStoreOthers {
            get {
                return ResourceManager.GetString("certStoreOthers", resourceCulture);
            }
        }
        
        internal static string certStorePkcs {
            get {
                return ResourceManager.GetString("certStorePkcs", resourceCulture);
            }
        }
        
        internal static string lblAvailableCertificates {
            get {
                return ResourceManager.GetString("lblAvailableCertificates", resourceCulture);
            }
        }
        
        internal static string menuAddToSelection {
            get {
                return ResourceManager.GetString("menuAddToSelection", resourceCulture);
            }
        }
        
        internal static string menuShowDetails {
            get {
                return ResourceManager.GetString("menuShowDetails", resourceCulture);
            }
        }
        
        internal static string menuRemoveFromSelection {
            get {
                return ResourceManager.GetString("menuRemoveFromSelection", resourceCulture);
            }
        }
    }
}
