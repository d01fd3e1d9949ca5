using Coachmarks.Core;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The main screen as its remote and tinnitus pages see it.
	/// </summary>
	public interface IRemoteScreen
	{
		/// <summary>
		/// True while a memory chosen in the drawer is being written to the aids; the pages keep
		/// their memory name unchanged meanwhile.
		/// </summary>
		bool MemoryWriteInProgress { get; }

		/// <summary>
		/// Horizontal scroll of the page pager, in pixels, to take off a view's position when
		/// coachmarks are placed over the current page.
		/// </summary>
		int ViewPagerOffset { get; }

		/// <summary>
		/// Where the control that opens the memory drawer is on screen.
		/// </summary>
		Rectangle GetDrawerRectangle();

		void SetHelpIconVisibility(bool isVisible);
	}
}
