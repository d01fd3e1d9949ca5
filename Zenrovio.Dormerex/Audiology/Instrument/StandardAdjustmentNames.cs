/*
 * Collects standard adjustment names as string constants, each valued as its own identifier.
 * Several of them recur in AdjustmentTag and AdjustmentID, so those pairs must keep one spelling.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Names under which the instruments, memories and channels keep their standard adjustments.
    /// Adjustment lookups depend on these exact strings.
    /// </summary>
    public static class StandardAdjustmentNames
    {
        public const string CapSwitchVolumeControl = "CapSwitchVolumeControl";
        public const string DTMFVolumeControl = "DTMFVolumeControl";
        /// <summary>
        /// DigitalVolumeControl and DigitalVolumeControlEnabled are two separate keys. Only the
        /// Enabled form is also an AdjustmentID member.
        /// </summary>
        public const string DigitalVolumeControl = "DigitalVolumeControl";
        public const string DigitalVolumeControlEnabled = "DigitalVolumeControlEnabled";
        /// <summary>
        /// Directionality, GLoud, GSoft, MaxOutput and VirtualVolumeControl hold the same values in
        /// AdjustmentTag, so each pair names one adjustment and must change together.
        /// </summary>
        public const string Directionality = "Directionality";
        public const string GLoud = "GLoud";
        public const string GSoft = "GSoft";
        /// <summary>
        /// GestureExtendedPress, GestureRotate and GestureShortPress are also AdjustmentID members;
        /// GestureCapacativeSweep is not.
        /// </summary>
        public const string GestureCapacativeSweep = "GestureCapacativeSweep";
        public const string GestureExtendedPress = "GestureExtendedPress";
        public const string GestureRotate = "GestureRotate";
        public const string GestureShortPress = "GestureShortPress";
        /// <summary>
        /// MaxOutput is also an AdjustmentID member whose ToString() yields this same string.
        /// </summary>
        public const string MaxOutput = "MaxOutput";
        public const string PhysicalVolumeControl = "PhysicalVolumeControl";
        public const string RemoteOnlyVolumeControl = "RemoteOnlyVolumeControl";
        public const string ReserveGain = "ReserveGain";
        public const string VCDecreaseBeepTonesEnabled = "VCDecreaseBeepTonesEnabled";
        public const string VCIncreaseBeepTonesEnabled = "VCIncreaseBeepTonesEnabled";
        public const string VirtualVolumeControl = "VirtualVolumeControl";
        public const string VoiceLanguage = "VoiceLanguage";
    }
}
