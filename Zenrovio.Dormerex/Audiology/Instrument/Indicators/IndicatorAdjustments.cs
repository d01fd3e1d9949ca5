/*
 * Prebuilds, for nine voice indicators, the pair of enable and frequency adjustment names, in a
 * dictionary keyed by indicator. The pairs are the same as those chosen by
 * AdjustmentNames.GetAdjustmentNames. Cue has no entry, so reading it through the indexer throws
 * KeyNotFoundException, and TryGetValue yields a default IndicatorAdjustment whose two names are
 * null.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    /// <summary>
    /// This inherits Dictionary directly, so callers can add, replace or remove entries after
    /// construction.
    /// </summary>
    public class IndicatorAdjustments : Dictionary<VoiceIndicator, IndicatorAdjustment>
    {

        public const string VoiceLanguage = "VoiceLanguage";
        private const string VolumeControlBeepTonesEnabled = "VolumeControlBeepTonesEnabled";
        private const string VolumeControlBeepTonesFrequency = "VolumeControlBeepTonesFrequency";
        private const string LowBatteryBeepTonesEnabled = "LowBatteryBeepTonesEnabled";
        private const string LowBatteryBeepTonesFrequency = "LowBatteryBeepTonesFrequency";
        private const string LowBatteryShutdownToneEnabled = "ShutdownToneEnabled";
        private const string LowBatteryShutdownToneFrequency = "ShutdownToneFrequency";
        private const string MemoryChangeBeepTonesEnabled = "MemoryChangeBeepTonesEnabled";
        private const string MemoryChangeBeepTonesFrequency = "MemoryChangeBeepTonesFrequency";
        private const string StandbyBeepTonesEnabled = "StandbyBeepTonesEnabled";
        private const string StandbyBeepTonesFrequency = "StandbyBeepTonesFrequency";
        private const string TelephoneBeepTonesEnabled = "TelephoneBeepTonesEnabled";
        private const string TelephoneBeepTonesFrequency = "TelephoneBeepTonesFrequency";
        /// <summary>
        /// Both self-check enable constants hold the same string, so the pass and fail entries
        /// share one enable adjustment.
        /// </summary>
        private const string SelfDiagPassBeepToneEnabled = "SelfDiagEnable";
        private const string SelfDiagPassBeepToneFrequency = "SelfDiagPassBeepToneFrequency";
        private const string SelfDiagFailAndReminderEnabled = "SelfDiagEnable";
        private const string SelfDiagFailAndReminderBeepTonesFrequency = "SelfDiagFailAndReminderBeepToneFrequency";
        private const string ReminderBeepTonesEnabled = "ReminderBeepTonesEnabled";


        /// <summary>
        /// The constructor uses Add, so a repeated indicator here would throw ArgumentException
        /// during construction.
        /// </summary>
        public IndicatorAdjustments()
        {

            this.Add(VoiceIndicator.MemoryChange, new IndicatorAdjustment(MemoryChangeBeepTonesEnabled, MemoryChangeBeepTonesFrequency));


            this.Add(VoiceIndicator.Telephone, new IndicatorAdjustment(TelephoneBeepTonesEnabled, TelephoneBeepTonesFrequency));
            this.Add(VoiceIndicator.Standby, new IndicatorAdjustment(StandbyBeepTonesEnabled, StandbyBeepTonesFrequency));
            this.Add(VoiceIndicator.Shutdown, new IndicatorAdjustment(LowBatteryShutdownToneEnabled, LowBatteryShutdownToneFrequency));
            this.Add(VoiceIndicator.SelfCheckPass, new IndicatorAdjustment(SelfDiagPassBeepToneEnabled, SelfDiagPassBeepToneFrequency));
            this.Add(VoiceIndicator.SelfCheckFail, new IndicatorAdjustment(SelfDiagFailAndReminderEnabled, SelfDiagFailAndReminderBeepTonesFrequency));
            this.Add(VoiceIndicator.VolumeControl, new IndicatorAdjustment(VolumeControlBeepTonesEnabled, VolumeControlBeepTonesFrequency));
            this.Add(VoiceIndicator.LowBattery, new IndicatorAdjustment(LowBatteryBeepTonesEnabled, LowBatteryBeepTonesFrequency));
            // Reminder reuses the self-check-fail frequency name, so these two entries share one
            // frequency adjustment.
            this.Add(VoiceIndicator.Reminder, new IndicatorAdjustment(ReminderBeepTonesEnabled, SelfDiagFailAndReminderBeepTonesFrequency));
        }
        
    }

    /// <summary>
    /// This is an immutable pair of names: the fields are set only by the constructor and exposed
    /// through getters. The parameterless default leaves both names null.
    /// </summary>
    public struct IndicatorAdjustment
    {
        private string _enabledAdjustment;
        private string _frequencyAdjustment;

        public string EnabledAdjustment
        {
            get { return _enabledAdjustment; }
        }

        public string FrequencyAdjustment
        {
            get { return _frequencyAdjustment; }
        }

        public IndicatorAdjustment(string enabledAdjustment
            , string frequencyAdjustment)
        {
            _enabledAdjustment = enabledAdjustment;
            _frequencyAdjustment = frequencyAdjustment;
        }
    }
}
