/*
 * Holds the string keys under which HIA adjustments are registered and found by name, so the
 * string value, not the constant's name, must match each adjustment's m_name. Several values
 * repeat strings kept elsewhere, so a change here has to be made there too. Being const, each
 * value is copied into the code that uses it, so changing one needs every dependent assembly
 * rebuilt.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Names under which the HIA instruments and memories keep their adjustments (each is the
    /// m_name of the adjustment class). Adjustment lookups depend on these exact strings.
    /// </summary>
    public static class StandardHIAAdjustmentNames
    {
        public const string DTMF_UNLOCK_BEEP_TONE_LEVEL = "DTMFUnlockBeepToneLevel";
        public const string DYNAMIC_VOLUME_CONTROL = "DynamicVolumeControl";
        /// <summary>
        /// Expansion and the gain reduction names below equal the AdjustmentTypeKeys strings of the
        /// data log recommendations; NoiseManagement does too.
        /// </summary>
        public const string EXPANSION = "Expansion";
        public const string LOW_BATTERY_BEEPTONES_LEVEL = "LowBatteryBeepTonesLevel";
        public const string MACHINE_NOISE_GAIN_REDUCTION = "MachineNoiseGainReduction";
        public const string MEMORY_CHANGE_BEEP_TONES_ENABLED = "MemoryChangeBeepTonesEnabled";
        public const string MEMORY_CHANGE_BEEP_TONES_LEVEL = "MemoryChangeBeepTonesLevel";
        public const string MUSIC_ADAPTATION = "MusicAdaptation";
        public const string NOISE_MANAGEMENT = "NoiseManagement";
        public const string NOISE_ONLY_GAIN_REDUCTION = "NoiseOnlyGainReduction";
        public const string OTHER_SPEECH_GAIN_REDUCTION = "OtherSpeechGainReduction";
        public const string OWN_SPEECH_GAIN_REDUCTION = "OwnSpeechGainReduction";
        public const string PHYSICAL_VOLUME_CONTROL = "PhysicalVolumeControl";
        public const string POWER_ON_BEEP_TONES_LEVEL = "PowerOnBeepTonesLevel";
        public const string QUIET_GAIN_REDUCTION = "QuietGainReduction";
        public const string REMINDER_BEEP_TONES_LEVEL = "ReminderBeepTonesLevel";
        public const string RESERVE_GAIN = "ReserveGain";
        /// <summary>
        /// The value ends in Enable, not Enabled, so always use the constant rather than spelling
        /// the name out.
        /// </summary>
        public const string SELFDIAG_ENABLED = "SelfDiagEnable";
        public const string SELFDIAG_FAIL_BEEPTONE_LEVEL = "SelfDiagFailBeepToneLevel";
        public const string SELFDIAG_PASS_BEEPTONE_LEVEL = "SelfDiagPassBeepToneLevel";
        public const string SHUTDOWN_TONE_LEVEL = "ShutdownToneLevel";
        public const string SINGLE_MIC_NOISE_REDUCTION = "SingleMicNoiseReduction";
        public const string STANDBY_BEEP_TONES_LEVEL = "StandbyBeepTonesLevel";
        /// <summary>
        /// These two equal the Tatra AdjustmentNameStrings and IndicatorNameStrings values.
        /// </summary>
        public const string TELEPHONE_BEEP_TONES_ENABLED = "TelephoneBeepTonesEnabled";
        public const string TELEPHONE_BEEP_TONES_LEVEL = "TelephoneBeepTonesLevel";
        public const string VOLUME_CONTROL_ATTENUATION_LIMIT = "VolumeControlAttenuationLimit";
        /// <summary>
        /// Must equal the m_name of HIAVolumeControlBeepTonesLevelAdjustment and the level name
        /// that the volume control enabled and frequency adjustments look up.
        /// </summary>
        public const string VOLUME_CONTROL_BEEP_TONES_LEVEL = "VolumeControlBeepTonesLevel";
        public const string VOLUME_CONTROL_STEP_SIZE = "VolumeControlStepSize";
        public const string WIND_NOISE_GAIN_REDUCTION = "WindNoiseGainReduction";
    }
}
