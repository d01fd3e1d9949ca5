namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the threshold curve that should be used when evaluating ideal inspire position.
    /// </summary>
    public enum ThresholdSpectrumPosition
    {
        /// <summary>Evalutate ideal setting based upon soft input level</summary>
        SpeechSoft = 0,

        /// <summary>Evalutate ideal setting based upon average input level</summary>
        SpeechAverage,

        /// <summary>Evalutate ideal setting based upon loud input level</summary>
        SpeechLoud,

        /// <summary>Evalutate ideal setting based upon a custom input level</summary>
        Custom,
        Average = SpeechLoud,
        Flat = Custom,
        GAverage = SpeechAverage,
        Soft = SpeechSoft,
    }
}
