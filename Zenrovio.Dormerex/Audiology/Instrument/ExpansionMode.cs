namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The expansion mode a fitting MDA keeps per memory (its stored value). Automatic expansion
    /// is the smart expansion.
    /// </summary>
    public enum ExpansionMode
    {
        Conventional = 0,
        SmartExpansion = 1,
        AutoMatic = SmartExpansion,
        Passive = 2,
    }
}
