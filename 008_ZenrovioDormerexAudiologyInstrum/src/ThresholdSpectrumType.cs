namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The threshold spectrum type a fitting MDA keeps per memory (its stored value).
    /// </summary>
    public enum ThresholdSpectrumType
    {
        Powerful = 0,
        Tonality = 1,
        LinearSpectrum = 2,
    }
}
