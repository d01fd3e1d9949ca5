using evlaLio.Data;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The screen that hosts the location map of a memory: the memory, the location chosen on the
	/// map and not yet saved, and the pending removals.
	/// </summary>
	public interface IMapParent
	{
		IGeoMemory MemoryForEdit { get; }

		/// <summary>
		/// True when the memory had a location when the screen opened.
		/// </summary>
		bool HadLocationOnStart { get; }

		IGeoMemoryLocation PotentialLocation { get; set; }

		bool DeleteGeoLocation { get; set; }

		bool RemoveBeaconRequested { get; set; }

		void SetSaveButtonState();

		void SetHelpIconVisibility(bool isVisible);
	}
}
