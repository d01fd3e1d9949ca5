namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The long-term average speech spectrum an input level is spread over. Bryne is the
    /// international long-term average speech spectrum.
    /// </summary>
    public enum InputStimuliSpectrumType
    {
        Bryne = 0
    }
}
