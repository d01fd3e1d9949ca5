/*
 * Holds string constants for adjustment names, each equal to its own identifier. Lookups compare
 * whole strings, so a suffixed variant is a separate name and not a refinement of its base.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Adjustment names that taper lookups match on. Each value is the adjustment's name.
    /// </summary>
    public static class AudiologyAdjustment
    {
        /// <summary>
        /// Being const, these values are copied into calling assemblies at compile time, so a
        /// changed string takes effect only once those callers are rebuilt.
        /// </summary>
        public const string AHLPerLevel = "AHLPerLevel";
        public const string AHLPerLevelMandarin = "AHLPerLevelMandarin";
        /// <summary>
        /// The IIC and Mandarin forms add their suffix directly after the base name.
        /// </summary>
        public const string GainTableSlope = "GainTableSlope";
        public const string GainTableSlopeIIC = "GainTableSlopeIIC";
        public const string GainTableSlopeMandarin = "GainTableSlopeMandarin";
        public const string NoiseOnlyGainReduction = "NoiseOnlyGainReduction";
        public const string QuietGainReduction = "QuietGainReduction";
        /// <summary>
        /// ProAkustik variants join their suffix with an underscore, unlike the other suffixes
        /// here.
        /// </summary>
        public const string QuietGainReductionCUSTOM = "QuietGainReductionCUSTOM";
        public const string QuietGainReductionCUSTOM_ProAkustik = "QuietGainReductionCUSTOM_ProAkustik";
        public const string QuietGainReductionRIC = "QuietGainReductionRIC";
        public const string QuietGainReductionRIC_ProAkustik = "QuietGainReductionRIC_ProAkustik";
        public const string QuietGainReduction_ProAkustik = "QuietGainReduction_ProAkustik";
        /// <summary>
        /// The SMNR names are the only ones here that come in both a maximum and a minimum form.
        /// </summary>
        public const string SMNRExpansionThresholdOffsetSlope = "SMNRExpansionThresholdOffsetSlope";
        public const string SMNRMaximumAttenuation = "SMNRMaximumAttenuation";
        public const string SMNRMaximumAttenuationIIC = "SMNRMaximumAttenuationIIC";
        public const string SMNRMaximumAttenuationIIC_ProAkustik = "SMNRMaximumAttenuationIIC_ProAkustik";
        public const string SMNRMaximumAttenuationMandarin = "SMNRMaximumAttenuationMandarin";
        public const string SMNRMinimumAttenuation = "SMNRMinimumAttenuation";
        public const string SMNRMinimumAttenuationMandarin = "SMNRMinimumAttenuationMandarin";
        public const string SNROffsetDefault = "SNROffsetDefault";
        public const string SNROffsetDefaultIIC = "SNROffsetDefaultIIC";
        public const string SNROffsetDefaultMandarin = "SNROffsetDefaultMandarin";
        /// <summary>
        /// SingleMicNoiseReduction sorts after the SNR names because the ordering is ordinal, with
        /// capitals before lower case.
        /// </summary>
        public const string SingleMicNoiseReduction = "SingleMicNoiseReduction";
        public const string SingleMicNoiseReduction_ProAkustik = "SingleMicNoiseReduction_ProAkustik";
        public const string WindNoiseGainReduction = "WindNoiseGainReduction";
        public const string WindNoiseGainReduction_ProAkustik = "WindNoiseGainReduction_ProAkustik";
    }
}
