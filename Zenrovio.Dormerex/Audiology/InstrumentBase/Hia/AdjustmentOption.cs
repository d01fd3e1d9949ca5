namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The positions of an on/off adjustment.
    /// </summary>
    public enum AdjustmentOption
    {
        Off = 0,
        On = 1
    }
}
