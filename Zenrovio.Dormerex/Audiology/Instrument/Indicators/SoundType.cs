namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    /// <summary>
    /// Indicates the type sound the IndicatorPlayer should play.
    /// </summary>
    public enum SoundType
    {
        /// <summary>Play a cue</summary>
        Cue = 0,

        /// <summary>Play a tone</summary>
        Tone = 1,

        /// <summary>Play a voice</summary>
        Voice = 2
    }
}
