namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The threshold spectrum a memory's compression thresholds follow, as the fitting MDA keeps
    /// it per memory: the powerful (speech shaped) spectrum, or the tonal one, which is flat
    /// (linear) across frequency.
    /// </summary>
    public enum ThresholdSpectrumType
    {
        Powerful = 0,
        Tonality = 1,
        LinearSpectrum = Tonality,
    }
}
