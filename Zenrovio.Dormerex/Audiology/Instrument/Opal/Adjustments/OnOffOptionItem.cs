namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    /// <summary>
    /// Positions of an on/off adjustment (the on/off taper: 0 off, 1 on).
    /// </summary>
    public static class OnOffOptionItem
    {
        public const int OFF = 0;
        public const int ON = 1;
    }
}
