namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Scripting property for MCOS, defines key slot configuration.
    /// </summary>
    public interface ISlotGetKeySlots
    {
        /// <summary>
        /// MCOS card key-slot configuration.
        /// </summary>
        KeySlots KeySlots { get; }
    }
}
