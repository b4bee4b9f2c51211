using System;

using cz.ralnoria.telvator.utils;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    /// <summary>
    /// Delegate called when about to unload module
    /// </summary>
    public delegate void PkcsSelectorBeforeUnloadModule(PkcsModuleSelector sender);

    /// <summary>
    /// Delegate called after module was unloaded
    /// </summary>
    public delegate void PkcsSelectorAfterUnloadModule(PkcsModuleSelector sender);

    /// <summary>
    /// Delegate called when loading another module
    /// </summary>
    /// <param name="sender">The sender.</param>
    public delegate void PkcsSelectorConfigureModules(Object sender);

    /// <summary>
    /// Delegate called when Failed module load
    /// </summary>
    public delegate void PkcsSelectorDisplayErrorMessage(String title, Exception error);

    /// <summary>
    /// Delegate called when module loaded
    /// </summary>
    public delegate void PkcsSelectorModuleLoadedEventHandler(PkcsModuleSelector sender, Pkcs11Module module);

}
