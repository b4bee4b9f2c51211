namespace cz.ralnoria.telvator.manager.Properties {
    // Ta trida byla generovana automaticky s pomoci ResGen nebo Visual Studia.
    // Ke zmene nebo pridani clena musite upravit soubor .ResX a spustit ResGen znovu
    // s parametrem /str, nebo pro cely build problem znovu spustte Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        

        internal Resources() {
        }
        
        /// <summary>
        ///   Vraci mezipamet ResourceManager pouzivany toutu tridou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("cz.ralnoria.telvator.manager.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Prepisuje CurrentUICulture mezipameti ResourceManager tohoto vlakna
        ///   pro vsechny prostredky pomoci teto tridy pretypovani.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string colDefMod {
            get {
                return ResourceManager.GetString("colDefMod", resourceCulture);
            }
        }
        
        internal static string colNoDefMod {
            get {
                return ResourceManager.GetString("colNoDefMod", resourceCulture);
            }
        }
        
        internal static string doPrivate {
            get {
                return ResourceManager.GetString("doPrivate", resourceCulture);
            }
        }
        
        internal static string doPublic {
            get {
                return ResourceManager.GetString("doPublic", resourceCulture);
            }
        }
        
        internal static string exCertImportKeyAlreadyHasCert {
            get {
                return ResourceManager.GetString("exCertImportKeyAlreadyHasCert", resourceCulture);
            }
        }
        
        internal static string exCertImportKeyNotFound {
            get {
                return ResourceManager.GetString("exCertImportKeyNotFound", resourceCulture);
            }
        }
        
        internal static string exCertModulusDiffer {
            get {
                return ResourceManager.GetString("exCertModulusDiffer", resourceCulture);
            }
        }
        
        internal static string exPfxFormatInvalid {
            get {
                return ResourceManager.GetString("exPfxFormatInvalid", resourceCulture);
            }
        }
        
        internal static string exPfxNoImportableKey {
            get {
                return ResourceManager.GetString("exPfxNoImportableKey", resourceCulture);
            }
        }
        
        internal static string exPfxPasswordWrong {
            get {
                return ResourceManager.GetString("exPfxPasswordWrong", resourceCulture);
            }
        }
        
        internal static string fileFilterCer {
            get {
                return ResourceManager.GetString("fileFilterCer", resourceCulture);
            }
        }
        
        internal static string fileFilterDO {
            get {
                return ResourceManager.GetString("fileFilterDO", resourceCulture);
            }
        }
        
        internal static string fileFilterPfx {
            get {
                return ResourceManager.GetString("fileFilterPfx", resourceCulture);
            }
        }
        
        internal static string giViewAppVer {
            get {
                return ResourceManager.GetString("giViewAppVer", resourceCulture);
            }
        }
        
        internal static string giViewATR {
            get {
                return ResourceManager.GetString("giViewATR", resourceCulture);
            }
        }
        
        internal static string giViewCardId {
            get {
                return ResourceManager.GetString("giViewCardId", resourceCulture);
            }
        }
        
        internal static string giViewCsp {
            get {
                return ResourceManager.GetString("giViewCsp", resourceCulture);
            }
        }
        
        internal static string giViewHolder {
            get {
                return ResourceManager.GetString("giViewHolder", resourceCulture);
            }
        }
        
        internal static string giViewIssuer {
            get {
                return ResourceManager.GetString("giViewIssuer", resourceCulture);
            }
        }
        
        internal static string giViewKsp {
            get {
                return ResourceManager.GetString("giViewKsp", resourceCulture);
            }
        }
        
        internal static string giViewLabel {
            get {
                return ResourceManager.GetString("giViewLabel", resourceCulture);
            }
        }
        
        internal static string giViewSerial {
            get {
                return ResourceManager.GetString("giViewSerial", resourceCulture);
            }
        }
        
        internal static string lblChangePinText {
            get {
                return ResourceManager.GetString("lblChangePinText", resourceCulture);
            }
        }
        
        internal static string lblChangePinTitle {
            get {
                return ResourceManager.GetString("lblChangePinTitle", resourceCulture);
            }
        }
        
        internal static string lblChangePukText {
            get {
                return ResourceManager.GetString("lblChangePukText", resourceCulture);
            }
        }
        
        internal static string lblChangePukTitle {
            get {
                return ResourceManager.GetString("lblChangePukTitle", resourceCulture);
            }
        }
        
        internal static string lblNewPin {
            get {
                return ResourceManager.GetString("lblNewPin", resourceCulture);
            }
        }
        
        internal static string lblNewPinVerif {
            get {
                return ResourceManager.GetString("lblNewPinVerif", resourceCulture);
            }
        }
        
        internal static string lblNewPuk {
            get {
                return ResourceManager.GetString("lblNewPuk", resourceCulture);
            }
        }
        
        internal static string lblNewPukVerif {
            get {
                return ResourceManager.GetString("lblNewPukVerif", resourceCulture);
            }
        }
        
        internal static string lblOriginalPin {
            get {
                return ResourceManager.GetString("lblOriginalPin", resourceCulture);
            }
        }
        
        internal static string lblOriginalPuk {
            get {
                return ResourceManager.GetString("lblOriginalPuk", resourceCulture);
            }
        }
        
        internal static string lblPuk {
            get {
                return ResourceManager.GetString("lblPuk", resourceCulture);
            }
        }
        
        internal static string lblUnlockPinText {
            get {
                return ResourceManager.GetString("lblUnlockPinText", resourceCulture);
            }
        }
        
        internal static string lblUnlockPinTitle {
            get {
                return ResourceManager.GetString("lblUnlockPinTitle", resourceCulture);
            }
        }
        
        internal static string memSpaceFree {
            get {
                return ResourceManager.GetString("memSpaceFree", resourceCulture);
            }
        }
        
        internal static string memSpaceFreePriv {
            get {
                return ResourceManager.GetString("memSpaceFreePriv", resourceCulture);
            }
        }
        
        internal static string memSpaceFreePub {
            get {
                return ResourceManager.GetString("memSpaceFreePub", resourceCulture);
            }
        }
        
        internal static string memSpaceHeader {
            get {
                return ResourceManager.GetString("memSpaceHeader", resourceCulture);
            }
        }
        
        internal static string memSpaceTotal {
            get {
                return ResourceManager.GetString("memSpaceTotal", resourceCulture);
            }
        }
        
        internal static string memSpaceTotalPriv {
            get {
                return ResourceManager.GetString("memSpaceTotalPriv", resourceCulture);
            }
        }
        
        internal static string memSpaceTotalPub {
            get {
                return ResourceManager.GetString("memSpaceTotalPub", resourceCulture);
            }
        }
        
        internal static string memSpaceUsed {
            get {
                return ResourceManager.GetString("memSpaceUsed", resourceCulture);
            }
        }
        
        internal static string memStrBits {
            get {
                return ResourceManager.GetString("memStrBits", resourceCulture);
            }
        }
        
        internal static string menuRdrData {
            get {
                return ResourceManager.GetString("menuRdrData", resourceCulture);
            }
        }
        
        internal static string menuRdrMemory {
            get {
                return ResourceManager.GetString("menuRdrMemory", resourceCulture);
            }
        }
        
        internal static string menuRdrPinPuk {
            get {
                return ResourceManager.GetString("menuRdrPinPuk", resourceCulture);
            }
        }
        
        internal static string menuRdrPki {
            get {
                return ResourceManager.GetString("menuRdrPki", resourceCulture);
            }
        }
        
        internal static string miUserCertMgr {
            get {
                return ResourceManager.GetString("miUserCertMgr", resourceCulture);
            }
        }
        
        internal static string msgCardLoading {
            get {
                return ResourceManager.GetString("msgCardLoading", resourceCulture);
            }
        }
        
        internal static string msgCardNotFormatted {
            get {
                return ResourceManager.GetString("msgCardNotFormatted", resourceCulture);
            }
        }
        
        internal static string msgCardNotRecognized {
            get {
                return ResourceManager.GetString("msgCardNotRecognized", resourceCulture);
            }
        }
        
        internal static string msgCerSaveOk {
            get {
                return ResourceManager.GetString("msgCerSaveOk", resourceCulture);
            }
        }
        
        internal static string msgCertRegistered {
            get {
                return ResourceManager.GetString("msgCertRegistered", resourceCulture);
            }
        }
        
        internal static string msgConnectFailedWithErr {
            get {
                return ResourceManager.GetString("msgConnectFailedWithErr", resourceCulture);
            }
        }
        
        internal static string msgDeleteCertQuestion {
            get {
                return ResourceManager.GetString("msgDeleteCertQuestion", resourceCulture);
            }
        }
        
        internal static string msgDeleteDataQuestion {
            get {
                return ResourceManager.GetString("msgDeleteDataQuestion", resourceCulture);
            }
        }
        
        internal static string msgDeleteKeyPairQuestion {
            get {
                return ResourceManager.GetString("msgDeleteKeyPairQuestion", resourceCulture);
            }
        }
        
        internal static string msgDeleteP11ModQuestion {
            get {
                return ResourceManager.GetString("msgDeleteP11ModQuestion", resourceCulture);
            }
        }
        
        internal static string msgDeletePkiQuestion {
            get {
                return ResourceManager.GetString("msgDeletePkiQuestion", resourceCulture);
            }
        }
        
        internal static string msgDOBackedUp {
            get {
                return ResourceManager.GetString("msgDOBackedUp", resourceCulture);
            }
        }
        
        internal static string msgDOExported {
            get {
                return ResourceManager.GetString("msgDOExported", resourceCulture);
            }
        }
        
        internal static string msgPinChanged {
            get {
                return ResourceManager.GetString("msgPinChanged", resourceCulture);
            }
        }
        
        internal static string msgPinUnlocked {
            get {
                return ResourceManager.GetString("msgPinUnlocked", resourceCulture);
            }
        }
        
        internal static string msgPinVerified {
            get {
                return ResourceManager.GetString("msgPinVerified", resourceCulture);
            }
        }
        
        internal static string msgPkcsModuleConfigChanged {
            get {
                return ResourceManager.GetString("msgPkcsModuleConfigChanged", resourceCulture);
            }
        }
        
        internal static string msgPukChanged {
            get {
                return ResourceManager.GetString("msgPukChanged", resourceCulture);
            }
        }
        
        internal static string msgWrongPass {
            get {
                return ResourceManager.GetString("msgWrongPass", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string strBytes {
            get {
                return ResourceManager.GetString("strBytes", resourceCulture);
            }
        }
        
        internal static string strError {
            get {
                return ResourceManager.GetString("strError", resourceCulture);
            }
        }
        
        internal static string strEventMonitorCrashed {
            get {
                return ResourceManager.GetString("strEventMonitorCrashed", resourceCulture);
            }
        }
        
        internal static string strLoginFailed {
            get {
                return ResourceManager.GetString("strLoginFailed", resourceCulture);
            }
        }
        
        internal static string strNotInstalled {
            get {
                return ResourceManager.GetString("strNotInstalled", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap telvator_obrazek {
            get {
                object obj = ResourceManager.GetObject("telvator_obrazek", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TelvaTorDisk {
            get {
                object obj = ResourceManager.GetObject("TelvaTorDisk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TelvaTorFile {
            get {
                object obj = ResourceManager.GetObject("TelvaTorFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TelvaTorFormat {
            get {
                object obj = ResourceManager.GetObject("TelvaTorFormat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TelvaTorManager {
            get {
                object obj = ResourceManager.GetObject("TelvaTorManager", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon TelvaTorManagerIcon {
            get {
                object obj = ResourceManager.GetObject("TelvaTorManagerIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TelvaTorSafe {
            get {
                object obj = ResourceManager.GetObject("TelvaTorSafe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ralnoria_logo {
            get {
                object obj = ResourceManager.GetObject("ralnoria_logo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string pinPukLen {
            get {
                return ResourceManager.GetString("pinPukLen", resourceCulture);
            }
        }
        
        internal static string pkiCertDefault {
            get {
                return ResourceManager.GetString("pkiCertDefault", resourceCulture);
            }
        }
        
        internal static string pkiCertRegistered {
            get {
                return ResourceManager.GetString("pkiCertRegistered", resourceCulture);
            }
        }
        
        internal static string pkiExpiresOn {
            get {
                return ResourceManager.GetString("pkiExpiresOn", resourceCulture);
            }
        }
        
        internal static string pkiID {
            get {
                return ResourceManager.GetString("pkiID", resourceCulture);
            }
        }
        
        internal static string pkiIssuedFor {
            get {
                return ResourceManager.GetString("pkiIssuedFor", resourceCulture);
            }
        }
        
        internal static string pkiLabel {
            get {
                return ResourceManager.GetString("pkiLabel", resourceCulture);
            }
        }
        
        internal static string pkiLogonToOS {
            get {
                return ResourceManager.GetString("pkiLogonToOS", resourceCulture);
            }
        }
        
        internal static string pkiModulus {
            get {
                return ResourceManager.GetString("pkiModulus", resourceCulture);
            }
        }
        
        internal static string pkiNoCert {
            get {
                return ResourceManager.GetString("pkiNoCert", resourceCulture);
            }
        }
        
        internal static string pkiNoX509 {
            get {
                return ResourceManager.GetString("pkiNoX509", resourceCulture);
            }
        }
        
        internal static string pkiPrivKey {
            get {
                return ResourceManager.GetString("pkiPrivKey", resourceCulture);
            }
        }
        
        internal static string pkiPubExp {
            get {
                return ResourceManager.GetString("pkiPubExp", resourceCulture);
            }
        }
        
        internal static string pkiPubKey {
            get {
                return ResourceManager.GetString("pkiPubKey", resourceCulture);
            }
        }
        
        internal static string pkiPublisher {
            get {
                return ResourceManager.GetString("pkiPublisher", resourceCulture);
            }
        }
        
        internal static string pkiSize {
            get {
                return ResourceManager.GetString("pkiSize", resourceCulture);
            }
        }
        
        internal static string pkiStrongProtect {
            get {
                return ResourceManager.GetString("pkiStrongProtect", resourceCulture);
            }
        }
        
        internal static string pkiValidFrom {
            get {
                return ResourceManager.GetString("pkiValidFrom", resourceCulture);
            }
        }
        
        internal static string processChangeLabel {
            get {
                return ResourceManager.GetString("processChangeLabel", resourceCulture);
            }
        }
        
        internal static string processChangePIN {
            get {
                return ResourceManager.GetString("processChangePIN", resourceCulture);
            }
        }
        
        internal static string processChangePUK {
            get {
                return ResourceManager.GetString("processChangePUK", resourceCulture);
            }
        }
        
        internal static string processChangingAttr {
            get {
                return ResourceManager.GetString("processChangingAttr", resourceCulture);
            }
        }
        
        internal static string processCreatingDO {
            get {
                return ResourceManager.GetString("processCreatingDO", resourceCulture);
            }
        }
        
        internal static string processDeletingCert {
            get {
                return ResourceManager.GetString("processDeletingCert", resourceCulture);
            }
        }
        
        internal static string processDeletingDO {
            get {
                return ResourceManager.GetString("processDeletingDO", resourceCulture);
            }
        }
        
        internal static string processDeletingKeyPair {
            get {
                return ResourceManager.GetString("processDeletingKeyPair", resourceCulture);
            }
        }
        
        internal static string processDeletingPki {
            get {
                return ResourceManager.GetString("processDeletingPki", resourceCulture);
            }
        }
        
        internal static string processImportCert {
            get {
                return ResourceManager.GetString("processImportCert", resourceCulture);
            }
        }
        
        internal static string processImportP12 {
            get {
                return ResourceManager.GetString("processImportP12", resourceCulture);
            }
        }
        
        internal static string processLogin {
            get {
                return ResourceManager.GetString("processLogin", resourceCulture);
            }
        }
        
        internal static string processReadingDO {
            get {
                return ResourceManager.GetString("processReadingDO", resourceCulture);
            }
        }
        
        internal static string processSetDefaultCert {
            get {
                return ResourceManager.GetString("processSetDefaultCert", resourceCulture);
            }
        }
        
        internal static string processUnlockPIN {
            get {
                return ResourceManager.GetString("processUnlockPIN", resourceCulture);
            }
        }
        
        internal static string propName {
            get {
                return ResourceManager.GetString("propName", resourceCulture);
            }
        }
        
        internal static string propNoValue {
            get {
                return ResourceManager.GetString("propNoValue", resourceCulture);
            }
        }
        
        internal static string propValue {
            get {
                return ResourceManager.GetString("propValue", resourceCulture);
            }
        }
    }
}
