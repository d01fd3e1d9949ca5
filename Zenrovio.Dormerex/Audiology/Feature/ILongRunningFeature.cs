namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// A feature that lives as long as its instrument; the feature builder creates it once all
	/// instrument adjustments exist.
	/// </summary>
	public interface ILongRunningFeature
	{
		void CreateForLongRunning();
	}
}
