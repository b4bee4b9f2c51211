namespace cz.ralnoria.telvator.pkcs11
{
	/// <summary>
	/// Determines whether last card inserted in slot is MCOS or Javacard.
	/// </summary>
    public interface ISlotGetCardFamily
    {
		/// <summary>
		/// True if last card insetred in this slot has been JavaCard.
		/// </summary>
		bool IsJavaCard { get; }
    }
}
