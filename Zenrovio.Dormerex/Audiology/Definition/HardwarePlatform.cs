namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// The catalogs that stand for a hardware platform.
    /// </summary>
    public static class HardwarePlatform
    {
        public const Catalog Florence = Catalog.Florence;
    }
}
