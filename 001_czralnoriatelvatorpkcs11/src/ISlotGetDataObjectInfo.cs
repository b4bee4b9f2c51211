namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Accessory fn. for MCOS to determine free memory size on card.
    /// </summary>
    /// <seealso cref="ISlotGetPINPUKInfo"/>
    public interface ISlotGetDataObjectInfo
    {
        /// <summary>
        /// MCOS card free memory size.
        /// </summary>
        DataObjectMemoryInfo DataObjectMemory { get; }
    }
}
