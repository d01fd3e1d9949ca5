namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Names of HIA adjustments (their keys in the adjustment collections and taper lookup) and
    /// the name suffix of the defeatured Z-series tapers.
    /// </summary>
    public static class CommonStrings
    {
        public const string kWCTaThresholdSpectrumTypeAdjustmentName = "ThresholdSpectrumType";
        public const string kWCTaThresholdLowFrequencyFlatAdjustmentName = "ThresholdLowFrequencyFlat";
        public const string kWCTaThresholdHighFrequencyFlatAdjustmentName = "ThresholdHighFrequencyFlat";
        public const string kWCTaTieGSoftAndGAvgTogetherAdjustmentName = "TieGSoftAndGAvgTogether";
        public const string kWCTaVirtualVolumeControlAdjustmentName = "VirtualVolumeControl";
        public const string KWCTaCustomVirtualVolumeControlAdjustmentName = "VirtualVolumeControlCustom";
        public const string kWCTaOverallGainMultiAdjustmentName = "OverallGain";
        public const string kWCTaWindNoiseGainReductionAdjustmentName = "WindNoiseGainReduction";
        public const string kZSeriesSolleNiaSuffix = "_ProAkustik";
    }
}
