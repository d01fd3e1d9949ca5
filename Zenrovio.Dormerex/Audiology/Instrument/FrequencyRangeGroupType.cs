namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Identifies the range of frequencies.
    /// </summary>
    public enum FrequencyRangeGroupType
    {
        /// <summary>
        /// None comes first, so a default-initialized value means no range group is assigned.
        /// </summary>
        None,
        LowFrequency,
        MidFrequency,
        HighFrequency,
        UltraHighFrequency,

        /// <summary>
        /// Crossover band groups the Tatra builder sorts channels into (low, mid and high frequency).
        /// </summary>
        LowGroup = LowFrequency,
        MidGroup = MidFrequency,
        HighGroup = HighFrequency,
    }
}
