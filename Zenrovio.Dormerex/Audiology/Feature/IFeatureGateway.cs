namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// Hands out an instrument's features by their interface.
	/// </summary>
	public interface IFeatureGateway
	{
		/// <summary>
		/// The feature, or default when no creator of it is both supported and usable.
		/// </summary>
		F GetFeature<F>() where F : IFeature;

		bool IsFeatureSupported<F>() where F : IFeature;
	}
}
