namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of an on/off adjustment.
    /// </summary>
    public enum OnOffPosition
    {
        Off = 0,
        On = 1
    }
}
