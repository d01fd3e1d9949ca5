namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// DSP platforms (FirmwareConfig.PlatformID) the HIA instruments single out by name.
    /// </summary>
    public enum PlatformID
    {
        OpalPoint2 = 5101,
    }
}
