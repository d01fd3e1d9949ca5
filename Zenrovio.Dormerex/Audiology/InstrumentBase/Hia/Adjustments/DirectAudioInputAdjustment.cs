namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Settings of the direct audio input adjustment.
    /// </summary>
    public static class DirectAudioInputAdjustment
    {
        /// <summary>
        /// Positions of the direct audio input adjustment.
        /// </summary>
        public enum DirectAudioInputMode
        {
            Off = 0,
            AllAlgorithmsOn = 1,
            MicsOffAdjustmentsOn = 2
        }
    }
}
