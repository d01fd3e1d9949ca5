namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Circuit feature packages that the naming rules treat apart from the catalog's
    /// CircuitFeaturePackageID values: none known, and the streaming package.
    /// </summary>
    public enum CircuitFeaturePackage
    {
        Unknown = 0,
        Streaming = 358
    }
}
