namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Tells whether a post-release feature is available yet.
    /// </summary>
    public interface IFeatureAvailablePostRelease
    {
        bool IsFeatureAvailable(PostReleaseFeature feature);
    }
}
