namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Names under which a channel keeps its adjustments. Adjustment lookups depend on these exact strings.
    /// </summary>
    public static class ChannelAdjustment
    {
        public const string GAverage = "GAverage";
        public const string GLoud = "GLoud";
        public const string GSoft = "GSoft";
        public const string MaxOutput = "MaxOutput";
    }
}
