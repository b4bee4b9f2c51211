namespace cz.ralnoria.telvator.utils.ctl
{
    /// <summary>
    /// A connection to a card in a reader, as CTL.ConnectCard hands it out.
    /// </summary>
    public interface ICardConnection
    {
        byte[] ATR { get; }
        CTL.Protocol Protocol { get; }
        CTL.Card ConnectedCard { get; }

        Response SendAPDU(byte[] apdu);
        Response SendAPDU(byte cla, byte ins, byte p1, byte p2, byte[] data, int le);
        void Lock();
        void Unlock(CTL.DisconnectMode mode);
        void Reconnect(CTL.ConnectionMode mode);
        void Disconnect(CTL.DisconnectMode mode);
        Response PinPadVerify(byte pinOffset, byte[] apdu);
        Response PinPadModify(bool needCurrentPin, bool confirmNewPin, byte pinOffset, byte newPinOffset, byte[] apdu);
    }
}
