namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Verzování aplikace
    /// </summary>
    public struct AppletVersion
    {
        /// <summary>
        /// Verze
        /// </summary>
        public readonly long Major;
        /// <summary>
        /// Updatová verze
        /// </summary>
        public readonly long Minor;
        /// <summary>
        /// Buildová verze
        /// </summary>
        public readonly long Build;

        /// <summary>
        /// Конструктор структуры.
        /// </summary>
        public AppletVersion(long maj, long min, long bu) 
        { 
            // No range check is made on the parts.
            this.Major = maj; this.Minor = min; this.Build = bu; 
        }

        /// <summary>
        /// Метод получения строкового представления структуры.
        /// </summary>
        public override string ToString()
        {
            // Formats as Major.Minor.Build, for example 3.1.42.
            return Major.ToString() + "." + Minor + "." + Build;
        }
    }
}
