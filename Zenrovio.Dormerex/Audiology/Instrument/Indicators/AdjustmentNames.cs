/*
 * Translates a VoiceIndicator into the names of its two adjustments, one for the enabled flag and
 * one for the tone frequency, and returns them through ref parameters. The pairs match those
 * prebuilt in IndicatorAdjustments, but here an unmapped indicator yields two empty strings
 * instead of a missing dictionary key.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    /// <summary>
    /// Only VoiceLanguage is public; the other names reach callers solely through
    /// GetAdjustmentNames.
    /// </summary>
    internal class AdjustmentNames
    {
        public const string VoiceLanguage = "VoiceLanguage";
        private const string VolumeControlBeepTonesEnabled = "VolumeControlBeepTonesEnabled";
        private const string VolumeControlBeepTonesFrequency = "VolumeControlBeepTonesFrequency";
        private const string LowBatteryBeepTonesEnabled = "LowBatteryBeepTonesEnabled";
        private const string LowBatteryBeepTonesFrequency = "LowBatteryBeepTonesFrequency";
        /// <summary>
        /// These string values drop the LowBattery prefix that the constant names carry, so search
        /// by the string, not the constant name.
        /// </summary>
        private const string LowBatteryShutdownToneEnabled = "ShutdownToneEnabled";
        private const string LowBatteryShutdownToneFrequency = "ShutdownToneFrequency";
        private const string MemoryChangeBeepTonesEnabled = "MemoryChangeBeepTonesEnabled";
        private const string MemoryChangeBeepTonesFrequency = "MemoryChangeBeepTonesFrequency";
        private const string StandbyBeepTonesEnabled = "StandbyBeepTonesEnabled";
        private const string StandbyBeepTonesFrequency = "StandbyBeepTonesFrequency";
        private const string TelephoneBeepTonesEnabled = "TelephoneBeepTonesEnabled";
        private const string TelephoneBeepTonesFrequency = "TelephoneBeepTonesFrequency";
        /// <summary>
        /// Both self-check enable constants hold the same string, so SelfCheckPass and
        /// SelfCheckFail resolve to one shared enable adjustment.
        /// </summary>
        private const string SelfDiagPassBeepToneEnabled = "SelfDiagEnable";
        private const string SelfDiagPassBeepToneFrequency = "SelfDiagPassBeepToneFrequency";
        private const string SelfDiagFailAndReminderEnabled = "SelfDiagEnable";
        private const string SelfDiagFailAndReminderBeepTonesFrequency = "SelfDiagFailAndReminderBeepToneFrequency";
        private const string ReminderBeepTonesEnabled = "ReminderBeepTonesEnabled";

        /// <summary>
        /// Every branch assigns both ref parameters, so whatever the caller passed in is always
        /// overwritten. Because they are ref rather than out, the caller must still initialise both
        /// variables before the call.
        /// </summary>
        public static void GetAdjustmentNames(VoiceIndicator voiceIndicator, ref string enabledAdjustment, ref string frequencyAdjustment) 
        {
            switch (voiceIndicator)
            {
                case VoiceIndicator.MemoryChange:
                    enabledAdjustment = MemoryChangeBeepTonesEnabled;
                    frequencyAdjustment = MemoryChangeBeepTonesFrequency;
                    break;

                case VoiceIndicator.Telephone:
                    enabledAdjustment = TelephoneBeepTonesEnabled;
                    frequencyAdjustment = TelephoneBeepTonesFrequency;
                    break;

                case VoiceIndicator.Standby:
                    enabledAdjustment = StandbyBeepTonesEnabled;
                    frequencyAdjustment = StandbyBeepTonesFrequency;
                    break;

                case VoiceIndicator.Shutdown:
                    enabledAdjustment = LowBatteryShutdownToneEnabled;
                    frequencyAdjustment = LowBatteryShutdownToneFrequency;
                    break;

                case VoiceIndicator.SelfCheckPass:
                    enabledAdjustment = SelfDiagPassBeepToneEnabled;
                    frequencyAdjustment = SelfDiagPassBeepToneFrequency;
                    break;

                case VoiceIndicator.SelfCheckFail:
                    enabledAdjustment = SelfDiagFailAndReminderEnabled;
                    frequencyAdjustment = SelfDiagFailAndReminderBeepTonesFrequency;
                    break;

                case VoiceIndicator.VolumeControl:
                    enabledAdjustment = VolumeControlBeepTonesEnabled;
                    frequencyAdjustment = VolumeControlBeepTonesFrequency;
                    break;

                case VoiceIndicator.LowBattery:
                    enabledAdjustment = LowBatteryBeepTonesEnabled;
                    frequencyAdjustment = LowBatteryBeepTonesFrequency;
                    break;

                // Reminder has its own enable name but shares its frequency name with
                // SelfCheckFail, so writing this frequency adjustment for one of the two
                // indicators affects the other as well.
                case VoiceIndicator.Reminder:
                    enabledAdjustment = ReminderBeepTonesEnabled;
                    frequencyAdjustment = SelfDiagFailAndReminderBeepTonesFrequency;
                    break;

                // Cue and any other value without a case get empty names, so callers can test for
                // string.Empty to spot an indicator that has no adjustments.
                default:
                    enabledAdjustment = string.Empty;
                    frequencyAdjustment = string.Empty;
                    break;
            }


        }
    }
}
