namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Informace o pameti
    /// </summary>
    public struct DataObjectMemoryInfo
    {
        /// <summary>
        /// Celková velikost v bajtech
        /// </summary>
        public readonly long Total;
        /// <summary>
        /// Volno v bajtech
        /// </summary>
        public readonly long Free;
        /// <summary>
        /// Využito v bajtech
        /// </summary>
        public readonly long Used;
        /// <summary>
        /// Pevně alokováno (typicky na filesystem)
        /// </summary>
        public readonly long Header;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DataObjectMemoryInfo(long tot, long free, long used, long hdr)
        {
            // Nothing checks that Used plus Free plus Header adds up to Total; the values are
            // stored as given.
            this.Total = tot;
            this.Free = free;
            this.Used = used;
            this.Header = hdr;
        }
    }
}
