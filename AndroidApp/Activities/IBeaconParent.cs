using System.Collections.Generic;
using AltBeaconOrg.BoundBeacon;
using evlaLio.Data;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The screen that hosts the beacon list of a memory: the beacons in range, the beacon chosen
	/// and not yet saved, and the pending removals.
	/// </summary>
	public interface IBeaconParent
	{
		IGeoMemory MemoryForEdit { get; }

		IEnumerable<Beacon> BeaconList { get; }

		IBeaconRegion PotentialBeaconRegion { get; set; }

		bool RemoveBeaconRequested { get; set; }

		bool DeleteGeoLocation { get; set; }

		void StartScanForBeacons();

		void SetSaveButtonState();
	}
}
