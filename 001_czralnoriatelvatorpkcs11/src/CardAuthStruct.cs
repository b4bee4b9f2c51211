namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Minimum a maximum APDU dat
    /// </summary>
    public struct CardAuthInfo
    {
        /// <summary>
        /// Maximalni datova delka v bajtech
        /// </summary>
        public readonly int Max;
        /// <summary>
        /// Minimalni datova delka v bajtech
        /// </summary>
        public readonly int Min;    
        /// <summary>
        /// Skutecna delka v bajtech
        /// </summary>
        public readonly int Real;
        /// <summary>
        /// Zda byl zmenen
        /// </summary>
        public readonly bool Changed;
        /// <summary>
        /// Počet pokusů, které ještě zbývají do zablokování
        /// </summary>
        public readonly int TriesRemaining;

        /// <summary>
        /// Constructor
        /// </summary>
        public CardAuthInfo(int Max, int Min, int Real, bool Changed, int TriesRemaining){
            // Values are stored exactly as given; nothing checks that Min is at most Max or that
            // Real lies between them.
            this.Max = Max;
            this.Min = Min;
            this.Real = Real;
            this.Changed = Changed;
            this.TriesRemaining = TriesRemaining;
        }
    }



    /// <summary>
    /// Minimum a maximum APDU dat pro PIN a PUK
    /// </summary>
    public struct PINPUKInfo
    {
        public readonly CardAuthInfo Pin;
        public readonly CardAuthInfo Puk;

        /// <summary>
        /// Groups the PIN and PUK limits of one card.
        /// </summary>
        public PINPUKInfo(CardAuthInfo Pin, CardAuthInfo Puk) { 
            this.Pin = Pin;
            this.Puk = Puk;
        }
    }
}
