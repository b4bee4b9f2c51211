using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;

using cz.ralnoria.telvator.utils;
using cz.ralnoria.telvator.utils.configuration;
using System.Reflection;

using cz.ralnoria.telvator.pkcs11.okpkcs11;
using cz.ralnoria.telvator.pkcs11.gemaltonet;
using cz.ralnoria.telvator.pkcs11.Properties;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    /// <summary>
    /// Represents a PKCS#11 driver. The class mimics enums but is not enum so 
    /// that the visiblity of the constructor can be limited only to
    /// <c>Pkcs11Drivers</c> class.
    /// </summary>
    /// <seealso cref="Pkcs11DriverUIParam"/>
    public class Pkcs11Driver
    {
        #region Private fields

        public readonly string Name;
        /// <summary>
        /// Class of the driver's instance.
        /// </summary>
        private readonly Type ModulesClass;
        /// <summary>
        /// Class of the driver's params.
        /// </summary>
        private readonly Type ParamClass;

        #endregion // Private fields

        #region Constructors

        internal Pkcs11Driver(string name, Type modulesClass, Type paramClass)
        {
            Name = name;
            ModulesClass = modulesClass;
            ParamClass = paramClass;
        }
	
        #endregion // Constructors
	
        #region Public properties

        /// <summary>
        /// Specifies whether or not the driver can be added to the list referenced
        /// by <c>Pkcs11Driver.All</c> enum. The returned value is true for all
        /// drivers expect the singular <c>Pkcs11Driver.TelvaTor</c> driver.
        /// </summary>
        public virtual bool CanBeAddedOrRemoved
        {
            get { return true; }
        }

        #endregion // Public properties

        #region Public methods

        /// <summary>
        /// Leaves filter and extension null for any platform or file type not handled here.
        /// </summary>
        private void TranslateSelectFileToFilter( 
            DriverParamFieldSelectFileType fileType, 
            out string filter, out string defaultExt)
        {
            filter = null;
            defaultExt = null;

            switch (fileType)
            {
                case DriverParamFieldSelectFileType.DynamicLibrary:
                    switch (TelvaTorEnvironment.Platform)
                    {
                        case TelvaTorPlatform.Windows:
                            filter = Resources.filterDll;
                            defaultExt = "dll";
                            break;
                        case TelvaTorPlatform.Unix:
                            filter = Resources.filterSO;
                            defaultExt = "so";
                            break;
                    }
                    break;

                case DriverParamFieldSelectFileType.Directory:
                    filter = "";
                    defaultExt = "";
                    break;
            }
        }

        /// <summary>
        /// Builds a UI description of each public field of the parameter class, using a fresh
        /// instance so field initialisers give the initial values. Fields without a
        /// DriverParamField attribute are shown by field name and treated as mandatory.
        /// </summary>
        public Pkcs11DriverUIParam[] Params
        {
            get
            {
                List<Pkcs11DriverUIParam> paramList = new List<Pkcs11DriverUIParam>();

                object pars = ParamClass.GetConstructor(Type.EmptyTypes).Invoke(null);

                FieldInfo[] infos = pars.GetType().GetFields();

                foreach (FieldInfo info in infos)
                {
                    Pkcs11DriverUIParam uiParam = new Pkcs11DriverUIParam();
                    uiParam.Name = info.Name;

                    object[] attribs = info.GetCustomAttributes(
                        typeof(DriverParamField), true);
                    if (attribs != null && attribs.Length == 1 &&
                        attribs[0] is DriverParamField)
                    {
                        DriverParamField dpf = (DriverParamField)attribs[0];
                        uiParam.Mandatory = dpf.Mandatory;
                        uiParam.LocalizedName = Resources.ResourceManager.GetString(
                           dpf.ResourceKeyForName, Resources.Culture);
                        if (dpf.SelectFile != DriverParamFieldSelectFileType.None)
                            TranslateSelectFileToFilter(dpf.SelectFile,
                                out uiParam.SelectFileFilter,
                                out uiParam.SelectDefaultExt);
                    }
                    else
                    {
                        uiParam.LocalizedName = info.Name;
                        uiParam.Mandatory = true;
                    }

                    // Non-string field values give a null InitValue.
                    uiParam.InitValue = info.GetValue(pars) as String;

                    paramList.Add(uiParam);
                }

                return paramList.ToArray();
            }
        }
        
        /// <summary>
        /// Creates a new parameter object, copies in only values whose keys match public field
        /// names, ignoring the rest, then calls the module class constructor that takes the
        /// parameter type.
        /// </summary>
        public Pkcs11Module Load(Dictionary<string, string> driverParams)
        {
            object pars = ParamClass.GetConstructor(Type.EmptyTypes).Invoke(null);
            FieldInfo[] infos = pars.GetType().GetFields();
            foreach (FieldInfo info in infos)
            {
                if (driverParams.ContainsKey(info.Name))
                    info.SetValue(pars, driverParams[info.Name]);
            }

            try
            {
                return (Pkcs11Module)ModulesClass.GetConstructor(new Type[] { ParamClass }).Invoke(
                   new object[] { pars });
            }
            catch (TargetInvocationException tie)
            {
                // unwrap dynamically invoked exceptions
                throw tie.InnerException;
            }
        }

        #endregion // Public methods
    }

    #region TelvaTor driver

    /// <summary>
    /// Built-in driver with no parameters; it cannot be added or removed by the user.
    /// </summary>
    internal class OKPkcs11Driver : Pkcs11Driver
    {
        public OKPkcs11Driver(string name) :
            base(name, typeof(OKPkcs11), typeof(EmptyDriverParams))
        { }

        public override bool CanBeAddedOrRemoved
        {
            get { return false; }
        }
    }
    #endregion

    #region Driver parameters attribute

    /// <summary>
    /// Defines the GUI properties of driver parameter. Is used by 'Driver chooser'
    /// GUI component for optional parametrization of GUI of PKCS driver. Hands these
    /// properties to the GUI by using <see cref="Pkcs11DriverUIParam"/> class.
    /// </summary>
    /// <seealso cref="Pkcs11Driver.Params"/>
    [AttributeUsage(AttributeTargets.Field,
        AllowMultiple = false, Inherited = false)]
    class DriverParamField : System.Attribute
    {
        private String resourceKeyForName;
        private bool mandatory = true;
        private DriverParamFieldSelectFileType selectFile;

        public String ResourceKeyForName
        {
            get { return resourceKeyForName; }
            set { resourceKeyForName = value; }
        }

        public bool Mandatory
        {
            get { return mandatory; }
            set { mandatory = value; }
        }

        public DriverParamFieldSelectFileType SelectFile
        {
            get { return selectFile; }
            set { selectFile = value; }
        }

        public DriverParamField(String resourceKeyForName)
        {
            this.resourceKeyForName = resourceKeyForName;
        }
    }
    #endregion // Driver parameters attribute

    #region Driver parameters classes

    class EmptyDriverParams
    {
        public EmptyDriverParams() {}
    }

    #endregion // Driver classes

    /// <summary>
    /// A class with static methods for obtaining all available drivers, specific 
    /// driver by name and for loading modules using drivers.
    /// </summary>
    public static class Pkcs11Drivers
    {
        public static readonly string TelvaTorDriverName = "telvator";

        /// <summary>
        /// Array with all available drivers.
        /// </summary>
        public static readonly Pkcs11Driver[] All = {
             new OKPkcs11Driver(TelvaTorDriverName),
             new Pkcs11Driver("generic", typeof(GenericPkcs11Module),
                    typeof(GenericPkcs11DriverParams)),
             new Pkcs11Driver("gemalto.net", typeof(GemaltoNETPkcs11),
                    typeof(GemaltoNETDriverParams))
        };
        
        /// <summary>
        /// Gets/loads the driver specified by name from the array of all
        /// driver specified in <c>Pkcs11Drivers.All</c> enum.
        /// </summary>
        /// <param name="name">Name of the driver</param>
        /// <returns>
        /// The <c>Pkcs11Driver</c> instance of specified name or null if not found.
        /// </returns>
        public static Pkcs11Driver Get(String name)
        {
            foreach(Pkcs11Driver driver in All)
                if (driver.Name == name)
                    return driver;
            return null;
        }

        /// <summary>
        /// Loads PKCS#11 module with given driver and given driver parameters.
        /// </summary>
        /// <param name="name">Name of the driver.</param>
        /// <param name="driverParams">Dict of driver-dependent params</param>
        /// <returns>
        /// Loaded module on success. Throws exception on error.
        /// </returns>
        public static Pkcs11Module Load(String name, Dictionary<string, string> driverParams)
        {
            Pkcs11Driver driver = Get(name);
            if (driver != null)
                return driver.Load(driverParams);
            throw new Exception(Resources.errInvalidP11Driver);
        }

    }
    
    #region Pkcs11ModulesConfig class

    /// <summary>
    /// Provides access to system-wide configuration of PKCS#11 modules.
    /// </summary>
    public class Pkcs11ModulesConfig
    {
        #region private fields

        /// <summary>
        /// Path to modules node.
        /// </summary>
        private const string modulesNode = "modules";
        private const string driverNode = "driver";
        private const string paramNode = "param";

        private const string defaultsNode = "defaultmodules";
        private const string fileName = "p11modules.conf";

        private ConfigFile cfg;
        private List<String> ids;
        
        #endregion // private fields

        #region Private constructor

        /// <summary>
        /// Module ids are the sub-nodes of the modules node. When the file has no content, a
        /// built-in module entry is added, which marks the config changed.
        /// </summary>
        private Pkcs11ModulesConfig(ConfigFile cfg)
        {
            this.cfg = cfg;
            ids = new List<String>();
            ids.AddRange(cfg.GetSubNodes(modulesNode));
            if (cfg.Empty)
                // if no P11 Module found, add Telvator module
                Add("TelvaTor PKCS#11", Pkcs11Drivers.TelvaTorDriverName);
        }

        #endregion // Private constructor

        #region Public methods

        /// <summary>
        /// Loads configuration file with reading permissions.
        /// </summary>
        /// <returns>
        /// Configuration object.
        /// </returns>
        public static Pkcs11ModulesConfig Load()
        {
            /* pokud neexistuje, nacte se prazdny ConfigFile */
            return new Pkcs11ModulesConfig(
               ConfigFile.Read(fileName, ConfigFileLocation.Global_User_First));
        }

        /// <summary>
        /// Gets the array with ids of modules.
        /// </summary>
        public String[] ModuleIDs
        {
            get { return ids.ToArray(); }
        }

        /// <summary>
        /// Removes module from configuration file
        /// </summary>
        /// <param name="id">Valid module ID.</param>
        public void Remove(String id)
        {
            // Removing a module also clears every application default that pointed at it, so no
            // default refers to a deleted id.
            cfg.Remove(modulesNode + ConfigFile.PathSeparator + id);
            ids.Remove(id);

            /* je potreba projit vsechny defaultni prg, jestli nazdou,
                * ze jejich defaultni modul byl smazan */
            string[] defaultPrgIDs = cfg.GetSubNodes(defaultsNode);
            foreach (string prgId in defaultPrgIDs)
            {
                String defModId = cfg[defaultsNode + ConfigFile.PathSeparator + prgId];
                if (defModId == id)
                    UnsetDefaultModuleId(prgId);
            }
        }

        /// <summary>
        /// Returns the smallest positive integer not already used as an id. Only ids whose
        /// canonical integer text equals the id count, so " 2" or "02" are ignored. For ids 1, 2, 4
        /// the result is 3; for 2, 3 it is 1.
        /// </summary>
        private int FindAvailableNumericId()
        {
            /* je potreba vzit z ids vsechny numericka id a vratit
             * nejmensi nepouzite cislo od 1 */
            List<int> numericIds = new List<int>();
            /* vyzobat vsechny id */
            int n;
            foreach (string id in this.ids)
            {
                if (int.TryParse(id, out n))
                {
                    // pokud TryParse projde, je to legalni-parsovatelny int
                    // ovsem, pokud na zacatku byly mezery, projde taky, 
                    // protoze TryParse to ignoruje
                    if (id == n.ToString())
                        // tak toto zajistuje, ze mezery nejsou ignorovany
                        numericIds.Add(n);
                }
            }
            /* jsou v numericIds */
            int[] sortedIds = numericIds.ToArray();
            Array.Sort(sortedIds);
            int res = 1;
            for (int i = 0; i < sortedIds.Length; i++)
            {
                // Skips zero, negatives and duplicates, which sort before the candidate.
                if (res > sortedIds[i])
                    continue;
                if (res == sortedIds[i])
                {
                    res++;
                    continue;
                }
                if ((res < sortedIds[i]))
                    break;
            }
            return res;
        }

        /// <summary>
        /// Adds the module with specified attributes and driver.
        /// </summary>
        /// <param name="name">Label of the module. Cannot be empty.</param>
        /// <param name="driver">Valid driver name.</param>
        /// <returns>
        /// ID of just added module. Should not be null or empty.
        /// </returns>
        public String Add(String name, string driver)
        {
            // The id is taken from the current list, so it is unique only among ids known to this
            // instance.
            string id = FindAvailableNumericId().ToString();

            SetModuleName(id, name);
            SetDriver(id, driver);
            ids.Add(id);

            return id;
        }

        public void SetModuleName(String id, String name)
        {
            /* Insert zajsitujice to, ze v pripade nejake existence modulu
             * s id, zajisti prepsani atributu */
            cfg.Insert(modulesNode + ConfigFile.PathSeparator + id, name);
        }

        /// <summary>
        /// Sets driver of the module.
        /// </summary>
        /// <param name="id">Valid module ID.</param>
        /// <param name="driver">Driver name to set.</param>
        public void SetDriver(String id, String driver)
        {
            cfg.Insert(modulesNode + ConfigFile.PathSeparator + id +
                ConfigFile.PathSeparator + driverNode, driver);
        }
        /// <summary>
        /// Old parameters are removed first so keys missing from the new dictionary do not survive.
        /// </summary>
        public void SetDriverParams(String id, Dictionary<string, string> driverParams)
        {
            string paramNodePath = modulesNode + ConfigFile.PathSeparator + id +
                ConfigFile.PathSeparator + paramNode;

            /* vymazat predchozi parametry */
            cfg.Remove(paramNodePath);

            /* a znova pridat */
            foreach (KeyValuePair<string, string> pair in driverParams)
                cfg.Insert(paramNodePath + ConfigFile.PathSeparator + pair.Key, pair.Value);
        }

        public String GetDriver(String id)
        {
            return cfg[modulesNode + ConfigFile.PathSeparator + id + ConfigFile.PathSeparator +
                driverNode];
        }
        public String GetModuleName(String id)
        {
            return cfg[modulesNode + ConfigFile.PathSeparator + id];
        }
        public Dictionary<string, string> GetDriverParams(String id) 
        {
            string nodePath = modulesNode + ConfigFile.PathSeparator + id + ConfigFile.PathSeparator + paramNode;
            String[] keys = cfg.GetSubNodes(nodePath);
            Dictionary<String, String> dict = new Dictionary<string, string>();
            foreach (String paramKey in keys)
            {
                String val = cfg[nodePath + ConfigFile.PathSeparator + paramKey];
                // Empty values are dropped, so the driver keeps its own field default for them.
                if (val != null && val.Length > 0 && !dict.ContainsKey(paramKey))
                    dict.Add(paramKey, val);
            }
            return dict;
        }

        public bool Changed
        {
            get
            {
                return cfg.Changed;
            }
        }
        public void Save()
        {
            cfg.Save();
        }

        public String GetDefaultModuleId(String applicationId)
        {
            String moduleId = cfg[defaultsNode + ConfigFile.PathSeparator + applicationId];
            // An empty stored value is treated the same as no default.
            if (moduleId == null || moduleId.Length < 1)
                return null;
            return moduleId;
        }

        /// <summary>
        /// Sets default module for application.
        /// </summary>
        /// <param name="applicationId">Valid application id</param>
        /// <param name="moduleId">Valid module id. Must exist in this config.</param>
        public void SetDefaultModuleId(String applicationId, String moduleId)
        {
            cfg[defaultsNode + ConfigFile.PathSeparator + applicationId] = moduleId;
        }

        public void UnsetDefaultModuleId(String applicationId)
        {
            cfg.Remove(defaultsNode + ConfigFile.PathSeparator + applicationId);
        }
        #endregion // Public methods

    }
    #endregion // Pkcs11ModulesConfig class


    /// <summary>
    /// Forwards each selector notification to every registered UI in the order they were added.
    /// </summary>
    internal class PkcsModuleSelectorUICollection 
    {
        public void FillModulesMenu(PkcsModuleSelector.ModuleCmbItem[] items, int defaultIndex)
        {
            foreach (IPkcsModuleSelectorUI ui in all)
                ui.FillModulesMenu(items, defaultIndex);
        }

        public void SelectLoadedModule(string loadedModuleId)
        {
            foreach (IPkcsModuleSelectorUI ui in all)
                ui.SelectLoadedModule(loadedModuleId);
        }

        public void DefaultModuleChanged(string moduleId)
        {
            foreach (IPkcsModuleSelectorUI ui in all)
                ui.DefaultModuleChanged(moduleId);
        }

        public void Add(IPkcsModuleSelectorUI ui)
        {
            all.Add(ui);
        }

        List<IPkcsModuleSelectorUI> all = new List<IPkcsModuleSelectorUI>();
    }
}
