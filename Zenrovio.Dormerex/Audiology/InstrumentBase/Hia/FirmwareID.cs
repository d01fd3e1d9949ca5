namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Firmware (FirmwareConfig.FirmwareID) the HIA instruments single out by name.
    /// </summary>
    public enum FirmwareID
    {
        Argon = 5101,
    }
}
