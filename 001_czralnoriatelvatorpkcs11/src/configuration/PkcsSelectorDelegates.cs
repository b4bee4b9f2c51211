using System;

using cz.ralnoria.telvator.utils;

namespace cz.ralnoria.telvator.pkcs11.configuration
{
    /// <summary>
    /// Task delegate called when about to unload module
    /// </summary>
    public delegate void PkcsSelectorBeforeUnloadModule(PkcsModuleSelector sender);

    /// <summary>
    /// Task delegate called after module was unloaded
    /// </summary>
    public delegate void PkcsSelectorAfterUnloadModule(PkcsModuleSelector sender);

    /// <summary>
    /// Task delegate called when loading another module
    /// </summary>
    /// <param name="sender">The sender.</param>
    public delegate void PkcsSelectorConfigureModules(Object sender);

    /// <summary>
    /// Task delegate called when Failed module load
    /// </summary>
    public delegate void PkcsSelectorDisplayErrorMessage(String title, Exception error);

    /// <summary>
    /// Task delegate called when module loaded
    /// </summary>
    public delegate void PkcsSelectorModuleLoadedEventHandler(PkcsModuleSelector sender, Pkcs11Module module);

}
