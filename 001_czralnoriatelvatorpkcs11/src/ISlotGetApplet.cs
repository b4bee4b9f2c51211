namespace cz.ralnoria.telvator.pkcs11
{
	/// <summary>
	/// Finds applet version (if card can identify it - not on OKprotoMCOS or on java minimal version without date etc).
	/// </summary>
    public interface ISlotGetApplet
    {
        /// <summary>
        /// Firmware version of javacard (with date?).
        /// </summary>
        AppletVersion AppletVersion { get; }
    }
}
