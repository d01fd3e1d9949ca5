namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Firmware transducer type a memory is fitted for in a CROS receiver.
    /// </summary>
    public enum CrosBiCrosMode
    {
        HearingAid = 0,
        Neither = 1
    }
}
