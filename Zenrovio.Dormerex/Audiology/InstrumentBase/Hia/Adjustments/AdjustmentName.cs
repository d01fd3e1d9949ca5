/*
 * Declares string constants under which HIA memory adjustments are looked up by name; each
 * constant's value is spelled exactly as its identifier.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Names under which the HIA memories keep their adjustments.
    /// </summary>
    public static class AdjustmentName
    {
        public const string AutocoilEnabled = "AutocoilEnabled";
        /// <summary>
        /// Same string the direct audio input adjustment uses as its name and taper key, so a
        /// lookup only matches while both spellings agree.
        /// </summary>
        public const string DirectAudioInput = "DirectAudioInput";
        public const string EnableMT = "EnableMT";
        public const string Expansion = "Expansion";
        public const string FeedbackCancellation = "FeedbackCancellation";
        public const string FeedbackCancellationSensitivity = "FeedbackCancellationSensitivity";
        public const string TelecoilEnabled = "TelecoilEnabled";
    }
}
