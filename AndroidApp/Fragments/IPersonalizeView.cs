namespace AndroidApp.Fragments
{
	/// <summary>
	/// A card of the personalize list, which is open or closed and follows the page coming to
	/// the front, going behind and the aid data changing.
	/// </summary>
	public interface IPersonalizeView
	{
		bool IsExpanded { get; }

		void Contract();

		void HandleForegrounded();

		void HandleBackgrounded();

		void HandleDataUpdated();
	}
}
