namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// Marks an instrument feature that a feature builder creates and hands out by its interface.
	/// </summary>
	public interface IFeature
	{
	}
}
