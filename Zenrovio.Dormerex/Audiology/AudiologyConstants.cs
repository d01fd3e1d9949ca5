namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Values the audiology layer writes to and reads from the firmware as they are.
    /// </summary>
    public static class AudiologyConstants
    {
        /// <summary>
        /// The speech in noise enable switch: adaptation off (the adjustment's first position) or on.
        /// </summary>
        public enum SpeechInNoiseOption
        {
            AdaptationDisabled = 0,
            AdaptationEnabled = 1
        }
    }
}
