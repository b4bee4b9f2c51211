using System;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    /// <summary>
    /// Describes one driver parameter as shown in the module configuration UI.
    /// </summary>
    public struct Pkcs11DriverUIParam
    {
        /// <summary>
        /// Param name
        /// </summary>
        public String Name;
        /// <summary>
        /// Param name (localized, app)
        /// </summary>
        public String LocalizedName;
        
        /// <summary>
        /// True if this param must not be null/empty
        /// </summary>
        public Boolean Mandatory;

        /// <summary>
        /// Null or *string* filter in "Select" dialog 
        /// </summary>
        public String SelectFileFilter;
        /// <summary>
        /// Default extension applied in the file-select dialog, paired with SelectFileFilter.
        /// </summary>
        public String SelectDefaultExt;
        /// <summary>
        /// Value the field shows before the user edits it.
        /// </summary>
        public String InitValue;
    }

    /// <summary>
    /// Chooses which kind of picker, if any, a parameter field offers.
    /// </summary>
    internal enum DriverParamFieldSelectFileType
    {
        None,
        Directory,
        DynamicLibrary
    }
}
