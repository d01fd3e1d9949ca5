namespace Zenrovio.Dormerex.Audiology.InternalProviders
{
	/// <summary>
	/// Finds the provider of an instrument that implements the requested provider interface.
	/// </summary>
	public interface IAudiologyProviderFactory
	{
		/// <summary>
		/// The provider, or default when none is found or the instrument does not support it.
		/// </summary>
		T GetAudiologyProvider<T>() where T : IAudiologyProvider;
	}
}
