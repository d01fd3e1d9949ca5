/*
 * Routes sound point table lookups, saves and deletes to one of two stores, choosing on every call
 * from a persisted boolean setting, so changing the setting redirects later calls.
 */
using SQLite;

using evlaLio.Common;

namespace evlaLio.Data
{
	/// <summary>
	/// Access point.
	/// </summary>
	public static class SoundPointTableAccessPoint
	{
		#region Methods

		/// <summary>
		/// Gets the sound point table.
		/// </summary>
		/// <returns>The sound point table.</returns>
		/// <param name="hash">Hash.</param>
		public static SoundPointTable GetSoundPointTable(string hash)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				return CouchbaseDatabase.GetSoundPointTable(hash);
			}

			return MemoryDatabase.GetSoundPointTable(hash);
		}

		public static void SaveSoundPointTable(SoundPointTable table)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.SaveSoundPointTable(table);
			}
			else
			{
				MemoryDatabase.SaveSoundPointTable(table);
			}
		}

		/// <summary>
		/// Only the store used when the setting is on is cleared; with the setting off this call
		/// does nothing.
		/// </summary>
		public static void DeleteAllSoundPointTable()
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.DeleteAllSoundPointTable();
			}
		}

		#endregion Methods
	}
}
