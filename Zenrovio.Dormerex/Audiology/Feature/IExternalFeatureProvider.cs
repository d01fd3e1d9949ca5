namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// Marks a provider that the host adds to an instrument's feature composition, so features can
	/// read values they cannot get from the instrument itself.
	/// </summary>
	public interface IExternalFeatureProvider
	{
	}
}
