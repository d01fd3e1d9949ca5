namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// Why a protocol exchange with the instrument failed; ProtocolException carries it as an int.
    /// </summary>
    public enum ProtocolError
    {
        None = 0,
        IOFailure,
        NoAcknowledge,
        Timeout,
        NO_PROTOCOL_DRIVER_FOR_ID
    }
}
