/*
 * Static gateway for hearing-aid locations per Side, forwarding each save, delete and lookup to
 * CouchbaseDatabase or MemoryDatabase according to the UseCouchbaseOptions default read on every
 * call.
 */
using System.Collections.Generic;

using Android.Locations;
using evlaLio.Common;

namespace evlaLio.Data
{
	public static class HALocationDataAccess
    {
		/// <summary>
		/// Takes a non-generic IEnumerable and hands it unchanged to whichever store is selected.
		/// </summary>
		public static void SaveHALocation(System.Collections.IEnumerable locations)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.AddHALocations(locations);
			}
			else
			{
				MemoryDatabase.AddHALocations(locations);
			}
		}

		public static void RemoveHALocation(Side side)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.DeleteHALocation(side);
			}
			else
			{
				MemoryDatabase.DeleteHALocation(side);
			}
		}

		/// <summary>
		/// Returns all stored locations for the side as an array, whereas RetreieveHALocation
		/// returns a single one.
		/// </summary>
		public static ILocation[] RetreieveAllHALocation(Side side)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				return CouchbaseDatabase.GetAllHALocation(side);
			}
			else
			{
				return MemoryDatabase.GetAllHALocation(side);
			}

		}

		public static ILocation RetreieveHALocation(Side side)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				return CouchbaseDatabase.GetHALocation(side);
			}
			else
			{
				return MemoryDatabase.GetHALocation(side);
			}
		}
    }
}
