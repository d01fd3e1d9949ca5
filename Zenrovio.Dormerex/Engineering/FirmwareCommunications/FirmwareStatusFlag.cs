namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Instrument status flags whose support a protocol reports through IsStatusSupported.
    /// </summary>
    public enum FirmwareStatusFlag
    {
        MuteStatus,
    }
}
