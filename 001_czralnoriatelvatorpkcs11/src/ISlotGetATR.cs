namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Provides ATR value of the card in a slot.
    /// </summary>
    public interface ISlotGetATR
    {
        /// <summary>
        /// Slot ATR value
        /// </summary>
        string ATR { get; }
    }
}
