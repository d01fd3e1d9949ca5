namespace AndroidApp.Adapters
{
	/// <summary>
	/// A page of the noise management pager, told when it comes to the front or goes behind and
	/// when the aid data behind it changed.
	/// </summary>
	public interface INoiseManagementPage
	{
		void HandlePageInForeground();

		void HandlePageInBackground();

		void HandleDataUpdated();
	}
}
