namespace Zenrovio.Dormerex.Audiology.InternalProviders
{
	/// <summary>
	/// Marks a provider of audiology operations that an instrument's provider factory finds and
	/// hands out by its interface.
	/// </summary>
	public interface IAudiologyProvider
	{
	}
}
