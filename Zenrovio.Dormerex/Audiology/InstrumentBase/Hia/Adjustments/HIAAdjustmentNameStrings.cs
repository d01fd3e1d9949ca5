namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Names the HIA memory adjustments are registered under.
    /// </summary>
    public static class HIAAdjustmentNameStrings
    {
        public const string NoiseOnlyGainReduction = "NoiseOnlyGainReduction";
        public const string MusicAdaptation = "MusicAdaptation";
    }
}
