namespace AndroidApp.Activities
{
	/// <summary>
	/// Kept by the screen that hosts the memory summary tabs, so each map prompt shows once for
	/// all of them.
	/// </summary>
	public interface IHaveShownMapErrorPrompt
	{
		bool HaveShownNoLocationPrompt { get; set; }

		bool HaveShownNoNetworkPrompt { get; set; }
	}
}
