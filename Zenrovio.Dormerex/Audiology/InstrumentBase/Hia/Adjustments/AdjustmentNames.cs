/*
 * Holds string constants naming HIA adjustments, each value spelled exactly as its identifier.
 * Code passes them as keys to the adjustment collections and the taper lookup, so a value changed
 * here no longer finds an adjustment still registered under the old string.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Names of HIA adjustments: their keys in the adjustment collections and the taper lookup.
    /// </summary>
    public static class AdjustmentNames
    {
        public const string BalanceControl = "BalanceControl";
        public const string BassMusicEq = "BassMusicEq";
        /// <summary>
        /// The positions of the adjustment under this name are given by CrosBiCrosPosition, where 1
        /// is CROS and 0 is the hearing aid alone.
        /// </summary>
        public const string CrosBiCrosMode = "CrosBiCrosMode";
        public const string GainForLoudMusic = "GainForLoudMusic";
        public const string GainForSoftMusic = "GainForSoftMusic";
        public const string MidMusicEq = "MidMusicEq";
        public const string ReminderBeepTonesLevel = "ReminderBeepTonesLevel";
        /// <summary>
        /// The self-diagnostic names below come as parallel pass and fail sets, each set having its
        /// own enabled, alert, frequency and level key.
        /// </summary>
        public const string SelfDiagEnable = "SelfDiagEnable";
        /// <summary>
        /// A single key shared by the fail tone and the reminder tone frequency, separate from the
        /// fail-only frequency key below.
        /// </summary>
        public const string SelfDiagFailAndReminderBeepToneFrequency = "SelfDiagFailAndReminderBeepToneFrequency";
        public const string SelfDiagFailBeepToneAlert = "SelfDiagFailBeepToneAlert";
        public const string SelfDiagFailBeepToneFrequency = "SelfDiagFailBeepToneFrequency";
        public const string SelfDiagFailBeepToneLevel = "SelfDiagFailBeepToneLevel";
        public const string SelfDiagFailBeepTonesEnabled = "SelfDiagFailBeepTonesEnabled";
        public const string SelfDiagPassBeepToneAlert = "SelfDiagPassBeepToneAlert";
        public const string SelfDiagPassBeepToneFrequency = "SelfDiagPassBeepToneFrequency";
        public const string SelfDiagPassBeepToneLevel = "SelfDiagPassBeepToneLevel";
        public const string SelfDiagPassBeepTonesEnabled = "SelfDiagPassBeepTonesEnabled";
        public const string TrebleMusicEq = "TrebleMusicEq";
    }
}
