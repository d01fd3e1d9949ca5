/*
 * Lists the beacon proximity choices with localized descriptions in a fixed static order that
 * GetAll and the index lookup share, built the same way as the volume-change list.
 */
using evlaLio.Common;
using System.Collections.Generic;

namespace evlaLio.Data
{
	/// <summary>
	/// The list order Immediate, Near, Far gives indexes 0, 1 and 2;
	/// GetIndexForBeaconProximityChangeType returns -1 for a type not in the list.
	/// </summary>
	public class BeaconProximityChange
	{
		// Member Variables
		private static List<BeaconProximityChange> _listOfAllChanges = new List<BeaconProximityChange>()
		{
			BeaconProximityChange.Create(BeaconProximityType.Immediate),
			BeaconProximityChange.Create(BeaconProximityType.Near),
			BeaconProximityChange.Create(BeaconProximityType.Far)
		};

		public string Description { get; private set; }
		public BeaconProximityType BeaconChangeType { get; private set; }

		// Creators
		public static BeaconProximityChange Create(BeaconProximityType beaconType) 
		{
			if (beaconType == BeaconProximityType.Immediate)
			{
				return new BeaconProximityChange(beaconType, "beacon_proximity_immediate");
			}

			if (beaconType == BeaconProximityType.Near) 
			{
				return new BeaconProximityChange(beaconType, "beacon_proximity_near");
			}

			//otherwise return BeaconProximityType.Far
			return new BeaconProximityChange(beaconType, "beacon_proximity_far");
		}

		public static IList<BeaconProximityChange> GetAll() {
			// Returns the shared list itself, so a caller that changes it changes every later
			// index lookup.
			return _listOfAllChanges;
		}

		public static int GetIndexForBeaconProximityChangeType(BeaconProximityType beaconType)
		{
			return _listOfAllChanges.FindIndex(delegate(BeaconProximityChange beaconChange) {
				return beaconChange.BeaconChangeType == beaconType;
			});
		}

		private BeaconProximityChange(BeaconProximityType beaconChangeType, string descriptionKey)
		{
			BeaconChangeType = beaconChangeType;
			// The description is looked up once, when the entry is created, so the list entries
			// keep the text from the class's first use.
			Description = evlaLio.Common.StringProvider.GetString(descriptionKey);
		}
	}
}
