/*
 * Gathers the HIA adjustment names as string constants, each valued as its own identifier and
 * listed alphabetically. Many values repeat ones in MemoryAdjustment, StandardAdjustmentNames and
 * AdjustmentID. Because a lookup matches the whole string, a repeated name must keep one spelling
 * in every list that holds it.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Names under which the HIA instruments, memories and channels keep their adjustments, for
    /// lookups in the adjustment collections. Each value is the adjustment's name.
    /// </summary>
    public static class AdjustmentTag
    {
        /// <summary>
        /// AudioStreamingEnabled, AudioStreamingMode and AudioStreamingOverrideEnabled are three
        /// separate keys; a lookup under one does not match the others.
        /// </summary>
        public const string AudioStreamingEnabled = "AudioStreamingEnabled";
        public const string AudioStreamingMicrophoneEnabledPerMemory = "AudioStreamingMicrophoneEnabledPerMemory";
        public const string AudioStreamingMode = "AudioStreamingMode";
        public const string AudioStreamingOverrideEnabled = "AudioStreamingOverrideEnabled";
        public const string Band = "Band";
        public const string CrosBiCrosMode = "CrosBiCrosMode";
        public const string DirectAudioInput = "DirectAudioInput";
        public const string DirectAudioInputAdvanced = "DirectAudioInputAdvanced";
        public const string DirectionalLowFrequencyRollOff = "DirectionalLowFrequencyRollOff";
        public const string Directionality = "Directionality";
        public const string DirectionalityPlus = "DirectionalityPlus";
        public const string DynamicAdvantage = "DynamicAdvantage";
        public const string DynamicVolumeControl = "DynamicVolumeControl";
        public const string EnvironmentDetectionEnabled = "EnvironmentDetectionEnabled";
        public const string Expansion = "Expansion";
        public const string FeedbackCancellation = "FeedbackCancellation";
        public const string FeedbackCancellationSensitivity = "FeedbackCancellationSensitivity";
        public const string FrequencyTranslationEnabled = "FrequencyTranslationEnabled";
        public const string FrequencyTranslationGain = "FrequencyTranslationGain";
        public const string FrequencyTranslationRange = "FrequencyTranslationRange";
        public const string GLoud = "GLoud";
        public const string GMRActiveE2E = "GMRActiveE2E";
        public const string GSoft = "GSoft";
        public const string IncludeLastMemoryInRotation = "IncludeLastMemoryInRotation";
        /// <summary>
        /// LowThreshold is also an AdjustmentID member. LowThresholdPresets is a separate key
        /// shared with MemoryAdjustment, which alone adds LowThresholdPresetsActive.
        /// </summary>
        public const string LowThreshold = "LowThreshold";
        public const string LowThresholdPresets = "LowThresholdPresets";
        public const string MachineNoiseGainReduction = "MachineNoiseGainReduction";
        public const string MaxOutput = "MaxOutput";
        public const string MusicAdaptation = "MusicAdaptation";
        public const string MusicMECOEnabled = "MusicMECOEnabled";
        public const string NaturalEarEnabled = "NaturalEarEnabled";
        public const string NoiseAdaptationGainReduction = "NoiseAdaptationGainReduction";
        public const string NoiseManagement = "NoiseManagement";
        public const string NoiseOnlyGainReduction = "NoiseOnlyGainReduction";
        public const string OcclusionManagementEnabled = "OcclusionManagementEnabled";
        public const string OtherSpeechGainReduction = "OtherSpeechGainReduction";
        public const string OverrideEarToEar = "OverrideEarToEar";
        public const string OwnSpeechGainReduction = "OwnSpeechGainReduction";
        public const string PushAndHoldSwitchMemoriesEnabled = "PushAndHoldSwitchMemoriesEnabled";
        /// <summary>
        /// QuietGainReduction, like Directionality and MaxOutput, appears in three of the four name
        /// lists. Changing its value here alone would split one adjustment across two names.
        /// </summary>
        public const string QuietGainReduction = "QuietGainReduction";
        /// <summary>
        /// The RemoteControlSpecialFeature enum of the same name numbers its values from None at 0
        /// through TinnitusOnOff at 6.
        /// </summary>
        public const string RemoteControlSpecialFeature = "RemoteControlSpecialFeature";
        public const string SingleMicNoiseReduction = "SingleMicNoiseReduction";
        /// <summary>
        /// MemoryAdjustment holds the same string, so both constants look up one adjustment.
        /// </summary>
        public const string SpatialHearingEnabled = "SpatialHearingEnabled";
        public const string TelecoilMicAttenuation = "TelecoilMicAttenuation";
        public const string TelephoneEnabled = "TelephoneEnabled";
        public const string ThresholdHighFrequencyFlat = "ThresholdHighFrequencyFlat";
        public const string ThresholdLowFrequencyFlat = "ThresholdLowFrequencyFlat";
        public const string ThresholdSpectrumType = "ThresholdSpectrumType";
        public const string TieGSoftAndGAvgTogether = "TieGSoftAndGAvgTogether";
        /// <summary>
        /// StandardAdjustmentNames also holds this value, next to the physical and remote-only
        /// volume control names that this list lacks.
        /// </summary>
        public const string VirtualVolumeControl = "VirtualVolumeControl";
        public const string WindNoiseGainReduction = "WindNoiseGainReduction";
    }
}
