namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Fixed strings of the audiology layer.
    /// </summary>
    public static class AudiologyString
    {
        /// <summary>
        /// Names under which the instruments and memories keep their adjustments.
        /// </summary>
        public static class Adjustment
        {
            public const string DirectAudioInput = "DirectAudioInput";
            public const string Directionality = "Directionality";
            public const string FeedbackCancellationSensitivity = "FeedbackCancellationSensitivity";
            public const string FrequencyTranslationGain = "FrequencyTranslationGain";
            public const string FrequencyTranslationRange = "FrequencyTranslationRange";
            public const string SpatialHearingEnabled = "SpatialHearingEnabled";
            public const string WhoopManagementEnabled = "WhoopManagementEnabled";
        }
    }
}
