namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Each channel has an upper and low frequency bounds
    /// ex) between 1 and 5 kHz
    /// </summary>
    public struct HIAChannelFrequency
    {
        /// <summary>
        /// Bounds are in hertz; LowFrequency is expected to be at or below HighFrequency.
        /// </summary>
        public readonly int HighFrequency;

        public readonly int LowFrequency;

        /// <summary>
        /// Position of this pair in the owning list of valid frequencies.
        /// </summary>
        public readonly int ChannelIndex;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="lowFrequency">low frequency</param>
        /// <param name="highFrequency">high frequency</param>
        /// <param name="channelIndex">channel index</param> 
        public HIAChannelFrequency(int lowFrequency, int highFrequency, int channelIndex)
        {
            HighFrequency = highFrequency;
            LowFrequency = lowFrequency;
            ChannelIndex = channelIndex;
        }
    }
}
