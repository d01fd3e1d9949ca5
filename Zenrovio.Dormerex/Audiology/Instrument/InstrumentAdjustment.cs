/*
 * Gives each instrument-wide adjustment a shared key string. The keys are grouped as tinnitus
 * indicator tones and level control, volume control beep tones and limits, and then streaming,
 * ear-to-ear and other switches. Because the keys are const, C# copies their values into any
 * calling assembly at compile time, so a changed value only takes effect where callers are
 * rebuilt.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Names under which an instrument keeps its instrument-wide adjustments. Adjustment lookups depend on these exact strings.
    /// </summary>
    public static class InstrumentAdjustment
    {
        public const string ReserveGain = "ReserveGain";
        /// <summary>
        /// Each tinnitus indicator tone event (home, max, min and step) has the same three keys:
        /// Enabled, Frequency and Level.
        /// </summary>
        public const string TinnitusHomeIndicatorTonesEnabled = "TinnitusHomeIndicatorTonesEnabled";
        public const string TinnitusHomeIndicatorTonesFrequency = "TinnitusHomeIndicatorTonesFrequency";
        public const string TinnitusHomeIndicatorTonesLevel = "TinnitusHomeIndicatorTonesLevel";
        /// <summary>
        /// The tinnitus level control keys mirror VolumeControlAttenuationLimit and
        /// VolumeControlStepSize and add a reserve output.
        /// </summary>
        public const string TinnitusLevelControlAttenuationLimit = "TinnitusLevelControlAttenuationLimit";
        public const string TinnitusLevelControlReserveOutput = "TinnitusLevelControlReserveOutput";
        public const string TinnitusLevelControlStepSize = "TinnitusLevelControlStepSize";
        public const string TinnitusMaxIndicatorTonesEnabled = "TinnitusMaxIndicatorTonesEnabled";
        public const string TinnitusMaxIndicatorTonesFrequency = "TinnitusMaxIndicatorTonesFrequency";
        public const string TinnitusMaxIndicatorTonesLevel = "TinnitusMaxIndicatorTonesLevel";
        public const string TinnitusMinIndicatorTonesEnabled = "TinnitusMinIndicatorTonesEnabled";
        public const string TinnitusMinIndicatorTonesFrequency = "TinnitusMinIndicatorTonesFrequency";
        public const string TinnitusMinIndicatorTonesLevel = "TinnitusMinIndicatorTonesLevel";
        public const string TinnitusStepIndicatorTonesEnabled = "TinnitusStepIndicatorTonesEnabled";
        public const string TinnitusStepIndicatorTonesFrequency = "TinnitusStepIndicatorTonesFrequency";
        public const string TinnitusStepIndicatorTonesLevel = "TinnitusStepIndicatorTonesLevel";
        /// <summary>
        /// VC beep tones come as a decrease triple and an increase triple of Enabled, Frequency and
        /// Level. VolumeControlBeepTonesEnabled further down is a separate single key.
        /// </summary>
        public const string VCDecreaseBeepTonesEnabled = "VCDecreaseBeepTonesEnabled";
        public const string VCDecreaseBeepTonesFrequency = "VCDecreaseBeepTonesFrequency";
        public const string VCDecreaseBeepTonesLevel = "VCDecreaseBeepTonesLevel";
        public const string VCIncreaseBeepTonesEnabled = "VCIncreaseBeepTonesEnabled";
        public const string VCIncreaseBeepTonesFrequency = "VCIncreaseBeepTonesFrequency";
        public const string VCIncreaseBeepTonesLevel = "VCIncreaseBeepTonesLevel";
        /// <summary>
        /// DigitalVCRange, DigitalVolumeControl and PhysicalVolumeControl further down are separate
        /// keys from these three.
        /// </summary>
        public const string VolumeControlAttenuationLimit = "VolumeControlAttenuationLimit";
        public const string VolumeControlIndicatorStyle = "VolumeControlIndicatorStyle";
        public const string VolumeControlStepSize = "VolumeControlStepSize";
        /// <summary>
        /// The keys above and the keys from here on form two separate runs, each in ordinal
        /// alphabetical order.
        /// </summary>
        public const string AudioStreamingEnabled = "AudioStreamingEnabled";
        public const string CapSwitchVolumeControl = "CapSwitchVolumeControl";
        public const string CellPhoneEntertainmentDeviceEnabled = "CellPhoneEntertainmentDeviceEnabled";
        public const string DTMFVolumeControlEnabled = "DTMFVolumeControlEnabled";
        public const string DigitalVCRange = "DigitalVCRange";
        public const string DigitalVolumeControl = "DigitalVolumeControl";
        /// <summary>
        /// The five E2E keys use the prefix of the ear-to-ear settings, as in
        /// E2EPhoneStreamingMode, and each is named as an on/off Enabled switch.
        /// </summary>
        public const string E2EDynamicDirectionalityEnabled = "E2EDynamicDirectionalityEnabled";
        public const string E2EMachineNoiseEnabled = "E2EMachineNoiseEnabled";
        public const string E2EMusicAdaptationEnabled = "E2EMusicAdaptationEnabled";
        public const string E2ESelfCheckInitializationEnabled = "E2ESelfCheckInitializationEnabled";
        public const string E2EWindNoiseManagementEnabled = "E2EWindNoiseManagementEnabled";
        public const string ExperienceManagerLevel = "ExperienceManagerLevel";
        public const string MiniMobileEnabled = "MiniMobileEnabled";
        public const string PhysicalVolumeControl = "PhysicalVolumeControl";
        public const string RemoteMicEnabled = "RemoteMicEnabled";
        public const string VolumeControlBeepTonesEnabled = "VolumeControlBeepTonesEnabled";
        public const string WidebandOCLPlusEnabled = "WidebandOCLPlusEnabled";
    }
}
