namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// Put into a feature composition only when the instrument definition supports tinnitus; the features that
	/// import it are found unsupported without it.
	/// </summary>
	public class TinnitusFeatureSupportToken
	{
	}
}
