namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Enums
{
    /// <summary>
    /// The two positions of an on/off adjustment.
    /// </summary>
    public enum OnOff
    {
        Off = 0,
        On = 1,
    }
}
