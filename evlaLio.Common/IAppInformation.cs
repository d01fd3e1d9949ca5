namespace evlaLio.Common
{
	/// <summary>
	/// The application's name as the user sees it, for messages the shared code builds.
	/// </summary>
	public interface IAppInformation
	{
		string AppName();
	}
}
