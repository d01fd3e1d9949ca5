/*
 * Holds memory adjustment names as string constants. Each constant's value equals its own
 * identifier, so callers look an adjustment up through the constant rather than a typed literal.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Names under which a memory keeps its adjustments. Adjustment lookups depend on these exact strings.
    /// </summary>
    public static class MemoryAdjustment
    {
        /// <summary>
        /// Eleven of these fourteen values also appear in AdjustmentTag. Changing one here and not
        /// there leaves the two constants naming different adjustments.
        /// </summary>
        public const string AudioStreamingMicrophoneEnabledPerMemory = "AudioStreamingMicrophoneEnabledPerMemory";
        /// <summary>
        /// This value, E2EPhoneStreamingMode and LowThresholdPresetsActive appear only here among
        /// the four name lists.
        /// </summary>
        public const string E2EDynamicDirectionalityEnabled = "E2EDynamicDirectionalityEnabled";
        public const string E2EPhoneStreamingMode = "E2EPhoneStreamingMode";
        public const string AudioStreamingOverrideEnabled = "AudioStreamingOverrideEnabled";
        public const string CrosBiCrosMode = "CrosBiCrosMode";
        public const string DirectionalLowFrequencyRollOff = "DirectionalLowFrequencyRollOff";
        public const string Directionality = "Directionality";
        public const string DirectionalityPlus = "DirectionalityPlus";
        public const string Expansion = "Expansion";
        public const string FrequencyTranslationEnabled = "FrequencyTranslationEnabled";
        public const string LowThresholdPresets = "LowThresholdPresets";
        public const string LowThresholdPresetsActive = "LowThresholdPresetsActive";
        public const string QuietGainReduction = "QuietGainReduction";
        public const string SpatialHearingEnabled = "SpatialHearingEnabled";
    }
}
