namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// FrequencyChannelRelationship represents the relationship between audiology frequency and corresponding hardware channels.
    /// </summary>
    public struct FrequencyChannelRelationship
    {
        /// <summary>
        /// Frequency to which the hardware channel refers.
        /// </summary>
        public int Frequency;

        /// <summary>
        /// Array of hardware channel indexes representing this audiology frequency.
        /// Use the index of the array to correspond with the index of the corresponding compression channel of the hardware.
        /// </summary>
        public int[] ChannelIndexes;

        /// <summary>Initializes a new instance of the <see cref="FrequencyChannelRelationship"/> class.</summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="channelIndexes">The channel indexes.</param>
        public FrequencyChannelRelationship(int frequency, int[] channelIndexes)
        {
            // The array is stored as given, not copied, so later changes by the caller are visible
            // here. A default instance has null ChannelIndexes.
            Frequency = frequency;
            ChannelIndexes = channelIndexes;
        }
    }
}
