namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The bandwidth in which a model curve's levels are given.
    /// </summary>
    public enum AnalysisBandwidth
    {
        Undefined = 0,
        Bandwidth100Hz = 1,
        Bandwidth3rdOctave = 2,
        ThirdOctave = Bandwidth3rdOctave,
    }
}
