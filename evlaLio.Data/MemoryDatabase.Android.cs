using System;
using SQLite;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using evlaLio.Common;

namespace evlaLio.Data
{
	/// <summary>
	/// Single process-wide connection wrapped in static methods; every table used by the class is
	/// created when the type is first touched.
	/// </summary>
	internal class MemoryDatabase : SQLiteConnection
	{
		static readonly MemoryDatabase _db;

		private MemoryDatabase (string path)
			: base (path, storeDateTimeAsTicks: false)
		{
			// sqlite-net CreateTable creates a missing table and adds new columns to an existing
			// one, so running this on every start keeps earlier data.
			CreateTable<MatrixData>();
			CreateTable<SoundPointTable>();
			CreateTable<GeoMemory>();
			CreateTable<GeoMemoryLocation>();
			CreateTable<BeaconRegion>();
			CreateTable<HearingAidLocation>();
			CreateTable<AutostreamMemory>();
		}

		static MemoryDatabase()
		{
			// The file is opened once, on the first use of any static member; an exception here
			// makes the type unusable for the rest of the process.
			_db = new MemoryDatabase(MemoryDatabaseUtils.DatabaseFile);
		}

		public static int SaveItem<T>(T item) where T : DataObjectBase
		{
			// Id 0 marks a row not yet inserted. Other ids are updated and returned unchanged; a
			// new row returns Insert's result, the count of rows added, and the key is found on
			// item.Id afterwards.
			if (item.Id != 0)
			{
				_db.Update(item);

				return item.Id;
			}
			else
				return _db.Insert(item);
		}

	    public static int DeleteItem<T>(int id) where T : DataObjectBase, new()
	    {
	        // Deletes by primary key alone, so a new T carrying only the id is enough; returns how
	        // many rows were removed.
	        return _db.Delete(new T { Id = id });
	    }



		/// <summary>
		///    Get all Geo Memory Locations in the db.
		/// </summary>
		/// <returns>
		///    The all geo memory locations.
		/// </returns>
		public static IEnumerable<GeoMemoryLocation> GetAllGeoMemoryLocations ()
		{
			return _db.Table<GeoMemoryLocation> ();
		}

		/// <summary>
		///    Gets the all HA locations.
		/// </summary>
		/// <returns>
		///    The all HA locations.
		/// </returns>
		public static IEnumerable<HearingAidLocation> GetAllHearingAidLocations()
		{
			return _db.Table<HearingAidLocation>();
		}

		/// <summary>
		///    Get all soundpoint tables.
		/// </summary>
		/// <returns>
		///    The all soundpoint tables.
		/// </returns>
		public static IEnumerable<SoundPointTable> GetAllSoundpoints ()
		{
			return _db.Table<SoundPointTable> ();
		}

		/// <summary>
		///    Gets the all autostreaming memories.
		/// </summary>
		/// <returns>
		///    The all autostreaming memories.
		/// </returns>
		public static IEnumerable<AutostreamMemory> GetAllAutostreamMemories ()
		{
			return _db.Table<AutostreamMemory> ();
		}

		/// <summary>
		///    Gets all beacon regions.
		/// </summary>
		/// <returns>
		///    The all beacon regions.
		/// </returns>
		public static IEnumerable<BeaconRegion> GetAllBeaconRegions ()
		{
			return _db.Table<BeaconRegion> ();
		}

		public static SoundPointTable GetSoundPointTable (string hash)
		{
			// SingleOrDefault throws when two tables share the same hash, and returns null when
			// none does.
			return _db.Table<SoundPointTable> ().SingleOrDefault (t => t.MD5 == hash);
		}

		public static void SaveSoundPointTable (SoundPointTable table)
		{
			SaveItem (table);
		}

		#region GeoMemories

		/// <summary>
		///    Gets the professional memories. I.E. Not user created.
		/// </summary>
		/// <returns>
		///    The professional memories.
		/// </returns>
		/// <param name='aid'>
		///    Aid.
		/// </param>
		public static IEnumerable<GeoMemory> GetProfessionalMemories (string aid)
		{
			// Written as "!= true" instead of "!IsUserCreated" so the query keeps the same form
			// the user query uses, just with the check turned around.
			return _db.Table<GeoMemory> ().Where (m => m.IsUserCreated != true && m.HASerialNumber == aid);
		}

		/// <summary>
		///    Gets the user memories.
		/// </summary>
		/// <returns>
		///    The user memories.
		/// </returns>
		/// <param name='aid'>
		///    Aid.
		/// </param>
		public static IEnumerable<GeoMemory> GetUserMemories (string aid)
		{
			return _db.Table<GeoMemory> ().Where (m => m.IsUserCreated && m.HASerialNumber == aid);
		}

		/// <summary>
		///    Gets the memory.
		/// </summary>
		/// <returns>
		///    The memory.
		/// </returns>
		/// <param name='aid'>
		///    Aid.
		/// </param>
		public static IEnumerable<GeoMemory> GetMemory (string aid)
		{
			return _db.Table<GeoMemory> ().Where (m => m.HASerialNumber == aid);
		}

		/// <summary>
		///     Gets all memories.
		/// </summary>
		/// <returns>
		///     All memories.
		/// </returns>
		public static IEnumerable<GeoMemory> GetAllMemories ()
		{
			return _db.Table<GeoMemory> ();
		}

		/// <summary>
		///    Creates the memory.
		/// </summary>
		/// <param name='memory'>
		///    Memory.
		/// </param>
		public static void CreateMemory (GeoMemory memory)
		{
			_db.Insert (memory);
		}

		/// <summary>
		///    Updates the memory.
		/// </summary>
		/// <param name='memory'>
		///    Memory.
		/// </param>
		public static void UpdateMemory (GeoMemory memory)
		{
			_db.Update (memory);
		}

		/// <summary>
		///    Deletes the memory.
		/// </summary>
		/// <param name='memory'>
		///    Memory.
		/// </param>
		public static void DeleteMemory (GeoMemory memory)
		{
			_db.Delete<GeoMemory> (memory.Id);
		}

		/// <summary>
		///    Deletes all memories for all hearing aids.
		/// </summary>
		public static void DeleteAllMemoriesForAllHearingAids ()
		{
			// Locations and beacon regions go before the memories they refer to, so a failure
			// partway never leaves them pointing at memories already removed.
			_db.DeleteAll<GeoMemoryLocation> ();
			_db.DeleteAll<BeaconRegion> ();
			_db.DeleteAll<GeoMemory> ();
		}

		/// <summary>
		///    Sets all Geomemories in the db, that are User Created, not on hearing aid.
		/// </summary>
		public static void SetAllCustomsToNotOnHearingAid ()
		{
			var q = _db.Table<GeoMemory> ().Where (m => m.IsUserCreated).ToList ();

			foreach (var m in q)
			{
				m.IsOnHearingAid = false;
			}
			
			// A single UpdateAll writes every changed row after the flags are set in memory; an
			// empty list updates nothing.
			_db.UpdateAll(q);
		}

		public static IList<string> GetAllDistinctHearingAidIDWithUserChanges()
		{
            // The rows are loaded first so the filter runs in memory, not as a translated SQL
            // query. Mock aids are skipped, and an aid counts only if it has a location, an image
            // or a user-created memory.
            return _db.Table<GeoMemory>().ToList()
                .Where(mem => 
                    mem.HASerialNumber != Constants.MockLeftAid &&
                    mem.HASerialNumber != Constants.MockRightAid &&
                    (mem.Location != null || !string.IsNullOrEmpty(mem.ImageFilename) || mem.IsUserCreated))
                .Select(m => m.HASerialNumber).Distinct().ToList();
		}

        public static IList<string> GetAllDistinctHearingAidIDs()
        {
            return _db.Table<GeoMemory>().ToList()
                .Where(mem =>
                    mem.HASerialNumber != Constants.MockLeftAid &&
                    mem.HASerialNumber != Constants.MockRightAid)
                .Select(m => m.HASerialNumber).Distinct().ToList();
        }

	    public static void DuplicateExistingMemoriesForANewHearingAid(string serialNumber)
	    {
	        // This copies every stored memory from all aids, not one source aid, so with two aids
	        // already stored the new aid gets both sets.
	        _db.Table<GeoMemory>().ToList().ForEach(mem =>
	        {
                var geoMemory = new GeoMemory
                {
                    HASerialNumber = serialNumber,
                    Name = mem.Name,
                    MemoryIndex = mem.MemoryIndex,
                    SortOrder = mem.SortOrder,
                    IsAutoLocationEnabled = mem.IsAutoLocationEnabled,
                    IsOnHearingAid = mem.IsOnHearingAid,
                    IsUserCreated = mem.IsUserCreated,
                    ImageFilename = mem.ImageFilename,
                    Footprint = mem.Footprint,
                    ParentFootprint = mem.ParentFootprint,
                    ParentIndex = mem.ParentIndex,
                    HasAutoGeneratedName = mem.HasAutoGeneratedName,
                    SoundPointXCoordinate = mem.SoundPointXCoordinate,
                    SoundPointYCoordinate = mem.SoundPointYCoordinate

	            };
	            // The copy is inserted without Location, then Location is set and the copy
	            // updated, so it first has an id of its own.
	            SaveItem(geoMemory);
                geoMemory.Location = mem.Location;
                _db.Update(geoMemory);
	        });
	    }

	    public static void UpdateMemoriesWithNewAidID(string oldAidID, string newAidID)
	    {
            // Every matching row is updated one by one; an unknown oldAidID changes nothing.
            foreach (var mem in _db.Table<GeoMemory>().Where(mem => mem.HASerialNumber == oldAidID))
            {
                mem.HASerialNumber = newAidID;
                _db.Update(mem);
            }
	    }

		/// <summary>
		///    Gets the location.
		/// </summary>
		/// <returns>
		///    The location.
		/// </returns>
		/// <param name='memory'>
		///    Memory.
		/// </param>
		public static GeoMemoryLocation GetLocation (GeoMemory memory)
		{
            // Looks first for a location keyed by MemoryIndex, then by the row Id. Either lookup
            // throws if more than one location matches.
            var gml = _db.Table<GeoMemoryLocation>().SingleOrDefault (l => l.MemoryId == memory.MemoryIndex);

            if(gml == null)
            {
                gml = _db.Table<GeoMemoryLocation>().SingleOrDefault (l => l.MemoryId == memory.Id);
            }

			return gml;
		}

		/// <summary>
		///    Adds the location.
		/// </summary>
		/// <param name='location'>
		///    Location.
		/// </param>
		public static void AddLocation (GeoMemoryLocation location)
		{
			_db.Insert (location);
		}

		/// <summary>
		///    Deletes the location.
		/// </summary>
		/// <param name='location'>
		///    Location.
		/// </param>
		public static void DeleteLocation (GeoMemoryLocation location)
		{
			_db.Delete (location);
		}

		/// <summary>
		///    Gets the beacon region.
		/// </summary>
		/// <returns>
		///    The beacon region.
		/// </returns>
		/// <param name='memory'>
		///    Memory.
		/// </param>
		public static BeaconRegion GetBeaconRegion (GeoMemory memory)
		{
			// Beacon regions are looked up by MemoryIndex alone, with no fallback to the row Id.
			return _db.Table<BeaconRegion> ().SingleOrDefault (l => l.MemoryId == memory.MemoryIndex);
		}

		/// <summary>
		///    Adds the beacon region.
		/// </summary>
		/// <param name='region'>
		///    Region.
		/// </param>
		public static void AddBeaconRegion (BeaconRegion region)
		{
			_db.Insert (region);
		}

		/// <summary>
		///    Deletes the beacon region.
		/// </summary>
		/// <param name='region'>
		///    Region.
		/// </param>
		public static void DeleteBeaconRegion (BeaconRegion region)
		{
			_db.Delete (region);
		}
		#endregion

		#region Hearing Aid Locations
		/// <summary>
		///   Adds the HA locations.
		/// </summary>
		/// <param name='locations'>
		///   Locations.
		/// </param>
		public static void AddHALocations (IEnumerable locations)
		{
			foreach (var location in locations)
			{
				// Null entries are skipped; each other item is inserted into the table that
				// matches its runtime type.
				if (location != null)
				{
					_db.Insert(location);
				}
			}
		}

		/// <summary>
		///    Gets all HA locations.
		/// </summary>
		/// <returns>
		///    The all HA location.
		/// </returns>
		/// <param name='side'>
		///    Side.
		/// </param>
		public static ILocation[] GetAllHALocation (Side side)
		{
			// Rows with no longitude or latitude are left out, so they are neither returned here
			// nor removed by DeleteHALocation.
			return _db.Table<HearingAidLocation> ().Where (s => s.AidSide == side && s.Longitude != null && s.Latitude != null).ToArray ();
		}

		/// <summary>
		///    Gets the HA location.
		/// </summary>
		/// <returns>
		///    The HA location.
		/// </returns>
		/// <param name='side'>
		///    Side.
		/// </param>
		public static ILocation GetHALocation (Side side)
		{
			return _db.Table<HearingAidLocation> ()
				.Where (s => s.AidSide == side && s.Longitude != null && s.Latitude != null)
					.FirstOrDefault ();
		}

		/// <summary>
		///    Deletes the HA location.
		/// </summary>
		/// <param name='side'>
		///    Side.
		/// </param>
		public static void DeleteHALocation (Side side)
		{
			var location = GetAllHALocation (side);
			if (location.Length != 0)
			{
				foreach (var loc in location)
				{
					_db.Delete (loc);
				}
			}
		}
		#endregion

		#region Autostreaming Memories

		/// <summary>
		/// Adds the autostream memory.
		/// </summary>
		/// <param name="memory">Memory.</param>
		public static void AddAutostreamMemory(IAutostreamMemoryData memory)
		{
			_db.Insert (memory);
		}

		/// <summary>
		/// Gets the autostream memory with the specific type.
		/// </summary>
		/// <returns>The autostream memory.</returns>
		/// <param name="type">Type.</param>
        public static IAutostreamMemoryData GetAutostreamMemory(AutomaticMemoryType type)
		{
			// Only the first match is returned when several rows share a type; null when there is
			// none.
			return _db.Table<AutostreamMemory> ().Where (t => t.StreamingMemoryType == type).ToList ().FirstOrDefault ();
		}

	    public static void SaveCurrentMemory(int memoryIndex)
	    {
            // The previous index goes on whichever autostream row comes first; with no rows,
            // nothing is saved.
            var mem = _db.Table<AutostreamMemory>().FirstOrDefault();
            if (mem != null)
            {
                mem.PreviousMemoryIndex = memoryIndex;
                _db.Update(mem);
            }
        }

		/// <summary>
		/// Updates the memory.
		/// </summary>
        /// <param name="memory">Memory.</param>
		public static void UpdateMemory (IAutostreamMemoryData memory)
		{
			_db.Update (memory);
		}

		/// <summary>
		/// Deletes the autostream memory.
		/// </summary>
		/// <param name="memoryIndex">Memory index.</param>
		public static void DeleteAutostreamMemory(int memoryIndex)
		{
			// The Any check guards First, which would throw on an empty result; the null check
			// after it can never be hit.
			if (_db.Table<AutostreamMemory>().Any(t => t.MemoryIndex == memoryIndex))
			{
				var memory = _db.Table<AutostreamMemory>().Where(t => t.MemoryIndex == memoryIndex).First();

				if (memory != null)
				{
					_db.Delete<AutostreamMemory> (memory.Id);
				}
			}
		}

		/// <summary>
		/// Deletes all autostream memory.
		/// </summary>
		public static void DeleteAllAutostreamMemory()
		{
			_db.DeleteAll<AutostreamMemory>();
		}

		/// <summary>
		/// Deletes all memory with type.
		/// </summary>
		/// <param name="type">Type.</param>
        public static void DeleteAllMemoryWithType(AutomaticMemoryType type)
		{
            // Each matching row is deleted with its own statement while the query is being read.
            foreach (var t in _db.Table<AutostreamMemory>().Where(t => t.StreamingMemoryType == type))
			{
				_db.Delete<AutostreamMemory> (t.Id);
			}
		}

		/// <summary>
		/// Gets the count of autostream memory.
		/// </summary>
		/// <returns>The count.</returns>
		public static int GetAllAutostreamMemoryCount()
		{
			return _db.Table<AutostreamMemory> ().Count ();
        }
		#endregion

        public static IGeoMemory GetCarMemory()
        {
            // The search covers every aid, so it returns the first car memory from any serial
            // number.
            return GetAllMemories().ToList().FirstOrDefault(m => m.IsCarMemory);
        }

        public static void SetCarMemory(IGeoMemory memory, string serialNumber)
        {
            // Clears the flag first so this aid keeps at most one car memory, even if no match is
            // found and nothing gets set again.
            ClearCarMemory(serialNumber);
            var geoMemory = GetMemory(serialNumber).FirstOrDefault(m => m.MemoryIndex == memory.MemoryIndex);
            if (geoMemory != null)
            {
                geoMemory.IsCarMemory = true;
                geoMemory.Name = memory.Name;
                UpdateMemory(geoMemory);
            }
        }

        public static void ClearCarMemory(string serialNumber)
        {
            GetMemory(serialNumber).ToList().ForEach(t =>
            {
                t.IsCarMemory = false;
                UpdateMemory(t);
            });
        }

		/// <summary>
		///    Removes the database.
		/// </summary>
		public static void RemoveDatabase ()
		{
			// Rows are cleared, then tables dropped, then the shared connection is closed. After
			// this any static call fails, because _db is never opened again.
			_db.DeleteAll<MatrixData>();
			_db.DeleteAll<SoundPointTable>();
			_db.DeleteAll<GeoMemory> ();
			_db.DeleteAll<GeoMemoryLocation> ();
			_db.DeleteAll<BeaconRegion> ();
			_db.DeleteAll<HearingAidLocation>();
			_db.DeleteAll<AutostreamMemory> ();

			_db.DropTable<MatrixData>();
			_db.DropTable<SoundPointTable>();
			_db.DropTable<GeoMemory>();
			_db.DropTable<GeoMemoryLocation>();
			_db.DropTable<BeaconRegion>();
			_db.DropTable<HearingAidLocation>();
			_db.DropTable<AutostreamMemory>();

			_db.Close();
			_db.Dispose();
		}
	}
}
