namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Accessory fn. for MCOS to find out PIN and PUK status.
    /// </summary>
    /// <seealso cref="ISlotGetDataObjectInfo"/>
    public interface ISlotGetPINPUKInfo
    {
        /// <summary>
        /// PIN, PUK try/block status.
        /// </summary>
        PINPUKInfo PINPUKInfo { get; }
    }
}
