namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// A feature that is created when asked for and not kept with the instrument.
	/// </summary>
	public interface IShortRunningFeature
	{
	}
}
