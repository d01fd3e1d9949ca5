namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The kind of an instrument feature (see Feature.Type).
    /// </summary>
    public enum FeatureType
    {
        Cut,
        Volume,
        Wind,
        WDR
    }
}
