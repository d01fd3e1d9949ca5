namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A Band is a Channel's Frequency Region. For example, If we have 20 channels, we have 20 IBands!
    /// Bands represent 1/3 octave bands. This is interesting because the 1/3 octave spec says we should have 30 bands, not 20.
    /// But we make lots of gross assumptions everywhere, such as in our fitting formulas, about channel 19 and channel 20 meeting
    /// at 5.623 kHz. 
    /// NOTE: This is a remnant and bad naming of Audiology 1.0. Keeping this for mostly legacy reasons. It should say what it really is, a Channel Frequency.
    /// If it helps, an experiment once gave Iso band interpretation to channel indexes and the first few channels didn't work properly, because we don't do this
    /// consistently at the lowest frequency area.
    /// </summary>
    public interface IBand
    {
        /// <summary>
        /// BandIndex is the channel index; bands are not a true one-third-octave series, so do not
        /// map them to ISO bands.
        /// </summary>
        int BandIndex { get; }
        /// <summary>
        /// Bounds are doubles here, while IChannel gives integer frequencies.
        /// </summary>
        double HighFrequency { get; }
        double LowFrequency { get; }
        /// <summary>
        /// An integer frequency for display, apart from the exact bounds.
        /// </summary>
        int DisplayFrequency { get; }
    }
}
