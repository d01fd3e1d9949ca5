namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// Put into a feature composition only when the instrument definition supports SoundPoint; the features that
	/// import it are found unsupported without it.
	/// </summary>
	public class SoundPointFeatureSupportToken
	{
	}
}
