/*
 * Keeps at most one PKCS#11 module loaded, chosen from the list in Pkcs11ModulesConfig. It also
 * keeps every registered UI control showing the list and the current choice. LoadList reads the
 * config, fills the menus and picks an id, and DoLoadModule and DoUnloadCurrentModule swap the
 * loaded module. The ModuleLoaded, BeforeUnloadModule and AfterUnloadModule events fire around
 * these swaps. Errors are traced and passed to the optional DisplayError callback instead of being
 * thrown. The config field is assigned only in LoadConfig, so InitAndLoadDefault or
 * UpdateListOfModules must run before LoadModule or SetCurrentModuleDefault.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using cz.ralnoria.telvator.pkcs11.Properties;
using cz.ralnoria.telvator.utils;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    public class PkcsModuleSelector
    {
        private Pkcs11ModulesConfig config;

        private PkcsModuleSelectorUICollection ui;

        private String applicationId;

        /// <summary>
        /// Null means no module is loaded; it is set together with loadedModule and cleared
        /// together with it.
        /// </summary>
        private String loadedModuleId;

        private Pkcs11Module loadedModule;

        public PkcsSelectorDisplayErrorMessage DisplayError;

        /// <summary>
        /// The error and its stack trace are always traced; the callback is optional.
        /// </summary>
        private void DisplayErrorMsg(String title, Exception error)
        {
            Trace.Write(error);
            Trace.Write(error.StackTrace);
            if (DisplayError != null)
                DisplayError(title, error);
        }

        #region GETTERS / SETTERS

        public String ApplicationId
        {
            get { return applicationId; }
            set { applicationId = value; }
        }

        public String LoadedModuleId
        {
            get { return loadedModuleId; }
        }

        #endregion

        public PkcsModuleSelector()
        {
            ui = new PkcsModuleSelectorUICollection();
        }

        public void AddUI(IPkcsModuleSelectorUI uiControl)
        {
            ui.Add(uiControl);
            // Gives the control a reference back to this selector so it can call the public API
            // below.
            uiControl.SetSelectorOwner(this);
        }

        #region MODULE OPERATIONS

        private void DoUnloadCurrentModule()
        {
            try
            {
                if (loadedModuleId == null)
                    return; //no module loaded - nothing to do
                // The fields are cleared only after this returns, so if unloading throws, the old
                // module still counts as loaded.
                PkcsModuleUnloadingDlg.ProcessUnloading(this, BeforeUnloadModule, AfterUnloadModule, loadedModule);
                loadedModule = null;
                loadedModuleId = null;
            }
            catch (Exception err)
            {
                DisplayErrorMsg(Resources.errUnloadP11, err);
            }
        }

        private void DoLoadModule(String id)
        {
            // Comparing before the null check means a null id while nothing is loaded returns
            // quietly; the ArgumentNullException fires only when a module is loaded.
            if (loadedModuleId == id)
                return; //module already loaded - nothing to do

            if (id == null)
                throw new ArgumentNullException("id");

            //load driver and parameters of the module
            String driver = config.GetDriver(id);
            Dictionary<String, String> driverParams = config.GetDriverParams(id);
            // If the config has no driver or no parameters for the id, nothing changes and the
            // current module stays loaded.
            if (driver != null && driverParams != null)
            {
                Pkcs11Module newPkcs;
                try
                {
                    newPkcs = Pkcs11Drivers.Load(driver, driverParams);
                }
                catch (Exception err)
                {
                    DisplayErrorMsg(Resources.errCannotLoadP11, err);
                    newPkcs = null;
                }
                // The new module is loaded before the old one is unloaded, and the unload runs
                // whether or not that load succeeded, so a failed load also leaves no module
                // loaded.
                DoUnloadCurrentModule(); //unload any loaded driver
                if (newPkcs != null)
                {
                    loadedModule = newPkcs;
                    loadedModuleId = id;
                    try 
                    {
                        if (ModuleLoaded != null)
                            ModuleLoaded(this, loadedModule);
                    }
                    catch(Exception err) 
                    {
                        DisplayErrorMsg(Resources.errCannotLoadP11, err);
                        // A failing ModuleLoaded handler rolls back the module just loaded.
                        DoUnloadCurrentModule();
                    }
                }
            }
        }


        #endregion

        #region CONFIG FILE OPERATIONS

        public class ModuleCmbItem
        {
            public String Id;
            public String Name;
            public override String ToString()
            {
                // Returns the display name, so a control that shows items by ToString lists the
                // module names.
                return Name;
            }
        }

        /// <summary>
        /// Default rule: the application's saved default if it is in the list; with no saved
        /// default, the last module that uses the TelvaTor driver; otherwise the first entry. It is
        /// -1 only when the list is empty.
        /// </summary>
        private ModuleCmbItem[] LoadConfig(out int defaultModuleIndex)
        {
            config = Pkcs11ModulesConfig.Load();
            String defaultId;
            if (applicationId != null)
                defaultId = config.GetDefaultModuleId(applicationId);
            else
                defaultId = null;
            defaultModuleIndex = -1;
            String[] allIds = config.ModuleIDs;
            List<ModuleCmbItem> moduleCmbItems = new List<ModuleCmbItem>();
            foreach (String id in allIds)
            {
                ModuleCmbItem item = new ModuleCmbItem();
                item.Name = config.GetModuleName(id);
                item.Id = id;
                moduleCmbItems.Add(item);
                // Example: with ids A, B, C and no saved default, where B and C use the driver
                // named by Pkcs11Drivers.TelvaTorDriverName, the index ends at 2. If the saved
                // default is missing from the list, the driver rule is skipped and the first entry
                // is chosen.
                if (defaultId != null && item.Id == defaultId)
                    defaultModuleIndex = moduleCmbItems.Count - 1;
                // This test runs on every match, so with several TelvaTor modules the last one
                // wins.
                if (defaultId == null && config.GetDriver(id) == Pkcs11Drivers.TelvaTorDriverName)
                    defaultModuleIndex = moduleCmbItems.Count - 1;
            }
            if (defaultModuleIndex == -1 && moduleCmbItems.Count > 0)
                defaultModuleIndex = 0;
            return moduleCmbItems.ToArray();
        }

        /// <summary>
        /// Returns the id to load: the loaded module if it is still listed, else the default, or
        /// null when the list is empty. The menus are always filled with the default index.
        /// </summary>
        private String LoadList()
        {
            int defaultModuleIndex;
            ModuleCmbItem[] moduleCmbItems = LoadConfig(out defaultModuleIndex);
            ui.FillModulesMenu(moduleCmbItems, defaultModuleIndex);
            String defaultId;
            if (defaultModuleIndex == -1)
                defaultId = null;
            else
                defaultId = moduleCmbItems[defaultModuleIndex].Id;
            if (loadedModuleId == null)
                return defaultId;
            foreach (ModuleCmbItem item in moduleCmbItems)
                if (item.Id == loadedModuleId)
                    return (item.Id);
            return defaultId;
        }

        #endregion

        public event PkcsSelectorModuleLoadedEventHandler ModuleLoaded;

        public event PkcsSelectorBeforeUnloadModule BeforeUnloadModule;

        public event PkcsSelectorAfterUnloadModule AfterUnloadModule;

        #region API FOR UI OBJECTS

        public void InitAndLoadDefault()
        {
            String defaultId = LoadList(); //load list of modules and determine which module to load
            if (defaultId != null)
                DoLoadModule(defaultId);
            // Syncs the UI even when nothing could be loaded, in which case the loaded id is null.
            ui.SelectLoadedModule(loadedModuleId);
        }

        public void UnloadCurrentModule()
        {
            DoUnloadCurrentModule();
            ui.SelectLoadedModule(loadedModuleId);
        }

        public void ReloadCurrentModule()
        {
            if (loadedModuleId != null)
            {
                // The id is copied because unloading clears loadedModuleId. If the unload fails,
                // the field keeps this id and DoLoadModule returns at once without reloading.
                String idToReload = loadedModuleId;
                DoUnloadCurrentModule();
                DoLoadModule(idToReload);
                ui.SelectLoadedModule(loadedModuleId);
            }
        }

        public void SetCurrentModuleDefault()
        {
            config.SetDefaultModuleId(ApplicationId, loadedModuleId);
            config.Save();
            ui.DefaultModuleChanged(loadedModuleId);
        }

        public void UpdateListOfModules()
        {
            String defaultId = LoadList(); //load list of modules and determine which module to load
            if (defaultId == null)
            {//no module should be loaded - unload current
                if (loadedModuleId != null)
                    DoUnloadCurrentModule();
            }
            else
                DoLoadModule(defaultId);
            ui.SelectLoadedModule(loadedModuleId);
        }

        public void LoadModule(String id)
        {
            DoLoadModule(id);
            ui.SelectLoadedModule(loadedModuleId);
        }

        #endregion
    }
}
