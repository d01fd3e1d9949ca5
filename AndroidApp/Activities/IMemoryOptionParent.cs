using evlaLio.Data;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The memory hub as its choice list sees it: the memory being edited and the actions of the
	/// list's rows.
	/// </summary>
	public interface IMemoryOptionParent
	{
		IGeoMemory Memory { get; }

		void GoToLocationActivity();

		void GoToAutomaticMemoryActivity();

		void HandleDeletePressed();
	}
}
