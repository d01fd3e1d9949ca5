namespace AndroidApp.Activities
{
	/// <summary>
	/// The screen that pages through the connection help.
	/// </summary>
	public interface ISwipeableHelpParent
	{
		void NextPage();
	}
}
