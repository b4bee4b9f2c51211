using cz.ralnoria.telvator.utils.configuration;

namespace cz.ralnoria.telvator.utils
{
    /// <summary>
    /// The user's settings of the TelvaTor programs, kept in the configuration file
    /// "settings.conf" (the user's file, else the all-users file).
    /// </summary>
    public class TelvaTorUserSettings
    {
        private const string settingsFileName = "settings.conf";

        private readonly ConfigFile config;

        private TelvaTorUserSettings(ConfigFile config)
        {
            this.config = config;
        }

        public static TelvaTorUserSettings CreateInstance()
        {
            return new TelvaTorUserSettings(ConfigFile.Read(settingsFileName, ConfigFileLocation.CurrentUserOrAllUsers));
        }

        /// <summary>
        /// Culture name of the user interface, or null for the system default.
        /// </summary>
        public string Language
        {
            get { return config["Language"]; }
        }
    }
}
