namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Features released after the product, switched on by date in DateDrivenFeatures.xml. None is
    /// defined at present, so no post-release feature is ever listed or converted.
    /// </summary>
    public enum PostReleaseFeature
    {
    }
}
