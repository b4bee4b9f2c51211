using System.Collections.Generic;

namespace cz.ralnoria.telvator.utils.configuration
{
    /// <summary>
    /// Class Configuration holds a tree of ConfigEntries.
    /// Every entry has a name and a value. The root element of the tree is unnamed and it is not directly visible.
    /// </summary>
    internal class ConfigEntry
    {

        /// <summary>
        /// Represents the value of a config entry.
        /// </summary>
        public string Value;

        /// <summary>
        /// This list holds subentries of an entry. Every subentry is referenced 
        /// by its own name.
        /// </summary>
        private Dictionary<string, ConfigEntry> subEntries;

        /// <summary>
        /// Gets a subentry.
        /// </summary>
        /// <param name="name">subentry identifier</param>
        /// <returns>null if a subentry does not exist</returns>
        public ConfigEntry this[string name]
        {
            get
            {
                // The dictionary is created lazily on the first Add, so an entry with no children
                // holds null here.
                if (subEntries == null)
                    return null;
                if (subEntries.ContainsKey(name))
                    return subEntries[name];
                return null;
            }
        }

        /// <summary>
        /// Adds a new subentry with a given name and value. A subentry with the given name
        /// must not exist yet.
        /// </summary>
        /// <param name="name">subentry identifier</param>
        /// <param name="val">value of the entry</param>
        /// <returns>new entry just created</returns>
        public ConfigEntry Add(string name, string val)
        {
            ConfigEntry entry = new ConfigEntry();
            entry.Value = val;
            if (subEntries == null)
                subEntries = new Dictionary<string, ConfigEntry>();
            // Dictionary.Add throws ArgumentException if a subentry with this name already exists,
            // so it is never silently replaced.
            subEntries.Add(name, entry);
            return entry;
        }

        /// <summary>
        /// Adds a new subentry with given name and no value.
        /// </summary>
        /// <param name="name">identifier of the entry</param>
        /// <returns>newly created entry</returns>
        public ConfigEntry Add(string name)
        {
            // An empty value means the entry is not written by Serialize, though its subentries
            // still are.
            return Add(name, "");
        }

        /// <summary>
        /// Returns a string array of all subentries identifiers that this entry has.
        /// </summary>
        public string[] SubEntries
        {
            get
            {
                if (subEntries == null)
                    return new string[0];
                // Returns a copy of the names, so callers may Add or Remove while looping over the
                // result.
                string[] retval = new string[subEntries.Keys.Count];
                subEntries.Keys.CopyTo(retval, 0);
                return retval;
            }
        }

        /// <summary>
        /// Removes subentry with given name.
        /// </summary>
        /// <param name="name">identifier of the subentry</param>
        public void Remove(string name)
        {
            if (subEntries != null)
                subEntries.Remove(name);
        }

        /// <summary>
        /// Writes contents of config entry and its subentries into a dictionary, with keys beginning with some starting identifier.
        /// </summary>
        /// <param name="fullNameOfEntry">Starting string</param>
        public void Serialize(string fullNameOfEntry, Dictionary<string, string> target)
        {
            // Null or empty values are skipped, so pure grouping nodes produce no key of their
            // own.
            if (Value != null && Value.Length > 0)
            {
                // Throws if target already has this key, for example when the same dictionary is
                // serialized into twice.
                target.Add(fullNameOfEntry, Value); // process this entry
            }
            foreach (string subentry in SubEntries) // process subentries
            {
                // Keys join with dots and the unnamed root adds no prefix: a root holding "card"
                // with a child "pin" valued "x" yields the key "card.pin".
                this[subentry].Serialize(fullNameOfEntry.Length > 0? fullNameOfEntry + "." + subentry : subentry, target);
            }
        }
    }
}
