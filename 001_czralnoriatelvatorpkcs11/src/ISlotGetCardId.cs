namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Determines card unique id - reported from driver itself (i.e. on MCOS using MCOS functions),
    /// based on ATR value (javacard), but all this through unified interface.
    /// </summary>
    public interface ISlotGetCardId
    {
        /// <summary>
        /// Card unique id.
        /// </summary>
        string CardId { get; }
    }
}
