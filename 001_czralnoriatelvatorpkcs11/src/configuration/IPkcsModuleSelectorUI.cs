using cz.ralnoria.telvator.pkcs11.configuration;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    /// <summary>
    /// Supports UIDPkcsModuleSelector access: main app can fill combo and be notified
    /// on loaded/registered PKCS#11 module change.
    /// </summary>
    public interface IPkcsModuleSelectorUI
    {
        /// <summary>
        /// Fills module menu with localized module names (in current UI culture)
        /// </summary>
        void FillModulesMenu(PkcsModuleSelector.ModuleCmbItem[] items, int defaultIndex);
        /// <summary>
        /// Selects UI menu item in a category of current active module selector
        /// </summary>
        void SelectLoadedModule(string loadedModuleId);
        /// <summary>
        /// Called when loaded module changes
        /// </summary>
        /// <param name="moduleId">moduleId of new default and loaded module</param>
        void DefaultModuleChanged(string moduleId);
        /// <summary>
        /// Called to attach calling module to selector
        /// </summary>
        void SetSelectorOwner(PkcsModuleSelector selectorOwner);
    }
}
