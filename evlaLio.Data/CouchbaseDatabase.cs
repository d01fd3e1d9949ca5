/*
 * Keeps one Couchbase Lite database in static state and maps its documents to and from the app's
 * model objects. Init opens a manager in the personal folder, opens the database and registers one
 * map view per document type, and must run before any other member because every read and write
 * goes through the shared _database field. Reads go through GetDocumentsByView, and the typed
 * getters then filter those documents in memory by properties such as HASerialNumber, MemoryIndex
 * or AidSide. Writes either create a new document or overwrite the document found by id with the
 * model's ToCouchbaseProperties output. Replication, migration to and from SQLite, and
 * ReleaseDatabase, which clears state so Init can run again, make up the rest of the lifecycle.
 */
using CCL = Couchbase.Lite;
using System;
using evlaLio.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLitePCL;


namespace evlaLio.Data
{
    public static class CouchbaseDatabase
    {
		private static CCL.Manager _manager;
		private static CCL.Database _database;
		private static CCL.Replication _push;
		private static CCL.Replication _pull;
		/// <summary>
		/// Set only at the end of Init, so a throw while opening the database leaves it false and
		/// the next Init call starts over.
		/// </summary>
		private static bool _isInitialized;

		/// <summary>
		/// Used both as the database name passed to GetDatabase and as the substring that the file
		/// helpers match file and folder names against.
		/// </summary>
		private const string DB_NAME = "usermemories_cb";
		private const string REMOTE_URL = "https://sync.example:8091/sync_gateway/";


		public static void Init()
		{
			Logger.Debug("CouchbasDatabase init");

			// Repeated calls return here after the first success, although the debug line above is
			// still logged on every call.
			if (_isInitialized)
			{
				return;
			}

			// CreateDirectory returns the folder's DirectoryInfo, creating the folder if it is
			// missing, and the manager is rooted in it.
			var app_folder = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			// Sets up the SQLitePCL native provider before the manager is constructed below.
			Batteries.Init ();

			// A failure on the first construction is only logged, which leaves _manager null for
			// the retry below.
			try
			{
				_manager = new CCL.Manager(app_folder, CCL.ManagerOptions.Default);
			}
			catch (Exception ex)
			{
				Logger.Debug(ex.Message);
				Logger.Debug(ex.StackTrace);
				if (ex.InnerException != null)
				{
					Logger.Debug(ex.InnerException.Message);
					Logger.Debug(ex.InnerException.StackTrace);
				}
			}
			// There is exactly one retry, and it has no catch, so a second failure propagates out
			// of Init with _isInitialized still false.
			if (_manager == null)
			{
				Logger.Debug("Database manager creation failed the first time, re-attempting to create database manager");

				_manager = new CCL.Manager(app_folder, CCL.ManagerOptions.Default);
			}

			// Unlike the manager, a failure to open the database is logged and then rethrown to
			// the caller.
			try
			{
				_database = _manager.GetDatabase(DB_NAME);
			}
			catch (Exception ex)
			{
				Logger.Debug(ex.Message);
				Logger.Debug(ex.StackTrace);

				if (ex.InnerException != null)
				{
					Logger.Debug(ex.InnerException.Message);
					Logger.Debug(ex.InnerException.StackTrace);
				}

				throw ex;
			}

			// One view is registered per document type; GetDocumentsByView needs these view names
			// to have maps before it is called.
			InitializeViews(CouchbaseConstants.GeoMemoryView, CouchbaseConstants.GeoMemoryType, CouchbaseConstants.GeoMemoryViewVersion);
			InitializeViews(CouchbaseConstants.GeoMemoryLocationView, CouchbaseConstants.GeoMemoryLocationType, CouchbaseConstants.GeoMemoryLocationViewVersion);
			InitializeViews(CouchbaseConstants.HearingAidLocationView, CouchbaseConstants.HearingAidLocationType, CouchbaseConstants.HearingAidLocationViewVersion);
			InitializeViews(CouchbaseConstants.AutostreamMemoryView, CouchbaseConstants.AutostreamMemoryType, CouchbaseConstants.AutostreamMemoryViewVersion);
			InitializeViews(CouchbaseConstants.MatrixDataView, CouchbaseConstants.MatrixDataType, CouchbaseConstants.MatrixDataViewVersion);
			InitializeViews(CouchbaseConstants.SoundPointView, CouchbaseConstants.SoundPointType, CouchbaseConstants.SoundpointViewVersion);
			InitializeViews(CouchbaseConstants.BeaconRegionView, CouchbaseConstants.BeaconRegionType, CouchbaseConstants.BeaconRegionViewVersion);
			// Set only after every view is registered, so an exception anywhere above leaves the
			// class uninitialized.
			_isInitialized = true;
		}

		/// <summary>
		/// Returns early when Personal/Library already holds any file or folder whose name contains
		/// DB_NAME. Otherwise, if the Library folder one level above Personal has a top-level file
		/// containing DB_NAME, the matching entries are copied across. If neither holds, an empty
		/// Personal/Library is created.
		/// </summary>
		private static void CleanupOldDatabase()
		{
			//look for a old database first
			var app_folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			var couchbase_dir = Path.Combine(app_folder, "Library");

			var lib_storage = Path.Combine(app_folder, "../Library/");

			if (Directory.Exists(couchbase_dir))
			{
				// Either a matching file or a matching folder counts as existing data, and nothing
				// is copied over it.
				if (Directory.EnumerateFiles(couchbase_dir).Any(f => f.Contains(DB_NAME)) || Directory.EnumerateDirectories(couchbase_dir).Any(d => d.Contains(DB_NAME)))
				{
					//there is already a version of the database, return
					return;
				}
			}

			//if we made it this far, we need to move the data
			if (Directory.Exists(lib_storage))
			{
				// Only top-level files decide whether a copy happens, although CopyDirectory also
				// copies matching subfolders.
				if (Directory.EnumerateFiles(lib_storage).Any(f => f.Contains(DB_NAME)))
				{
					CopyDirectory(lib_storage, couchbase_dir);
					return;
				}
			}

			Directory.CreateDirectory(couchbase_dir);
		}

		/// <summary>
		/// Copies only entries whose names contain DB_NAME and recurses into matching subfolders.
		/// Inside a recursive call, each file must also contain DB_NAME in its own name to be
		/// copied.
		/// </summary>
		private static void CopyDirectory(string sourceDirName, string destDirName)
		{
			var dir = new DirectoryInfo(sourceDirName);

			var dirs = dir.GetDirectories();
			if (!dir.Exists)
			{
				return;
			}

			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			foreach (var file in dir.GetFiles())
			{
				if (file.Name.Contains(DB_NAME))
				{
					var temppath = Path.Combine(destDirName, file.Name);
					// With overwrite set to false, CopyTo throws IOException if the destination
					// file already exists.
					file.CopyTo(temppath, false);
				}
			}

			foreach (var subdir in dirs)
			{

				if (subdir.Name.Contains(DB_NAME))
				{
					var temppath = Path.Combine(destDirName, subdir.Name);
					CopyDirectory(subdir.FullName, temppath);
				}

			}
		}

		/// <summary>
		/// Deletes the files and subfolders directly inside sourceDirName whose names contain
		/// DB_NAME, and leaves other entries alone.
		/// </summary>
		private static void DeleteOldData(string sourceDirName)
		{
			var dir = new DirectoryInfo(sourceDirName);

			var dirs = dir.GetDirectories();
			if (!dir.Exists)
			{
				return;
			}

			foreach (var file in dir.GetFiles())
			{
				if (file.Name.Contains(DB_NAME))
				{
					file.Delete();
				}
			}

			foreach (var subdir in dirs)
			{
				if (subdir.Name.Contains(DB_NAME))
					subdir.Delete();

			}
		}

		/// <summary>
		/// Registers a map that emits the document id as the key and the whole document as the
		/// value. A document with an _id whose Type string equals dataType is included in the view,
		/// and a document with any other Type is skipped, so each view lists a single type.
		/// </summary>
		private static void InitializeViews(string viewName, string dataType, string viewVersion)
		{
			//Couchbase Lite Views are dumb and controlled by version as to not be overcalculating
			//if you want to add or change a property, you must increment the version number

			//Use "GetView()" to instantiate the view in a var.
			var view = _database.GetView(viewName);

			//Use SetMap to set the view's delegate.  1st Parameter to the delegate is IDictionary<string, object> the stored Document, 2nd parameter is an event handler delegate.
			view.SetMap((doc, emit) =>
			{
				//The following returns the Type of object saved to Couchbase
				doc.TryGetValue("Type", out var type);

				//the document id is used as the key of the view
				doc.TryGetValue("_id", out var keyValue);

				//emit.Invoke is used to tell the view what you want to begin returning and aggregating.
				if (keyValue != null
					&& type.ToString().Equals(dataType))
				{
					// GetDocumentsByView reads row.Document rather than this emitted value.
					emit.Invoke(keyValue, doc);
				}
			}, viewVersion);
		}

		/// <summary>
		/// Runs a fresh query on every call and returns the documents in the view's key order,
		/// which here is document id. Every typed getter below scans this whole list, so each
		/// lookup costs one full view query.
		/// </summary>
		public static IList<CCL.Document> GetDocumentsByView(string viewName)
		{
			IList<CCL.Document> refinedDocuments = new List<CCL.Document>();

			var view = _database.GetView(viewName);
			var query = view.CreateQuery();
			var queryResult = query.Run();
			// A stale result is run exactly once more, and a second stale result is returned as it
			// is.
			if (queryResult.Stale)
			{
				queryResult = query.Run();
			}
			foreach (CCL.QueryRow row in queryResult)
			{
				refinedDocuments.Add(row.Document);
			}

			return refinedDocuments;
		}

		/// <summary>
		/// Passes the open _database to the migration helper, so Init must have run first. Geo
		/// memories, their locations and autostream memories are migrated in that order.
		/// </summary>
		public static void MigrateFromSqlDatabase()
		{
			Logger.Debug("Migrating SQLite data to Couchbase");

			Logger.Debug("**Migrating Geo Memories");
			CouchbaseMigrationUtil.MigrateGeoMemories(_database);
			Logger.Debug("**Migrating GeoMemoryLocation");
			CouchbaseMigrationUtil.MigrateGeoMemoryLocations(_database);
			Logger.Debug("**Migrating Autostream Memories");
			CouchbaseMigrationUtil.MigrateAutostreamMemories(_database);
		}

        /// <summary>
        /// The database is deleted only after all four SQL migrations have run.
        /// </summary>
        public static void MigrateToSqlDatabase()
        {
			SQLMigrationUtil.MigrateGeoMemory();
			SQLMigrationUtil.MigrateGeoMemoryLocation();
			SQLMigrationUtil.MigrateAutostream();
			SQLMigrationUtil.MigrateSoundPoint();
			_database.Delete();
        }

		/// <summary>
		/// Creates one continuous push replication to REMOTE_URL on the first call and reuses it
		/// afterwards; every call starts it.
		/// </summary>
		public static void PushDatabase()
		{
			if (_push == null)
			{
				var url_str = REMOTE_URL;
				var uri = new Uri(url_str);
				_push = _database.CreatePushReplication(uri);
				_push.Continuous = true;
			}

			_push.Start();
		}

		/// <summary>
		/// Mirrors PushDatabase, but with a single reused continuous pull replication.
		/// </summary>
		public static void PullDatabase()
		{
			if (_pull == null)
			{
				var url_str = REMOTE_URL;
				var uri = new Uri(url_str);
				_pull = _database.CreatePullReplication(uri);
				_pull.Continuous = true;
			}

			_pull.Start();
		}

		/// <summary>
		/// Deletes whatever document has this id, whatever its type.
		/// </summary>
		public static void DeleteItem<T>(string id)
			where T : DataObjectBase, new()
		{
			_database.GetDocument(id).Delete();
		}

		#region SoundPoint

		public static IEnumerable<SoundPointTable> GetAllSoundpoints()
		{
			IList<SoundPointTable> soundpointReturn = new List<SoundPointTable>();

			var docs = GetDocumentsByView(CouchbaseConstants.SoundPointView);
			foreach (var doc in docs)
			{
				soundpointReturn.Add(new SoundPointTable(doc.Properties));
			}

			return soundpointReturn;
		}

		/// <summary>
		/// The loop does not break, so when several documents share the MD5, the last one in view
		/// order is returned. Returns null when none match.
		/// </summary>
		public static SoundPointTable GetSoundPointTable(string hash)
		{
			SoundPointTable returnTable = null;

			var docs = GetDocumentsByView(CouchbaseConstants.SoundPointView);
			foreach (var doc in docs)
			{
				if (doc.GetProperty("MD5").ToString().Equals(hash))
				{
					returnTable = new SoundPointTable(doc.Properties);
				}
			}

			return returnTable;
		}

		/// <summary>
		/// An empty or null DocumentId creates a new document with a generated id; otherwise the
		/// stored document with that id is overwritten.
		/// </summary>
		public static void SaveSoundPointTable(SoundPointTable table)
		{
			if (string.IsNullOrEmpty(table.DocumentId))
			{
				_database.CreateDocument().PutProperties(table.ToCouchbaseProperties());
			}
			else
			{
				_database.GetDocument(table.DocumentId).PutProperties(table.ToCouchbaseProperties());
			}
		}

		public static void DeleteAllSoundPointTable()
		{
			var docs = GetDocumentsByView(CouchbaseConstants.SoundPointView);
			foreach (var doc in docs)
			{
				doc.Delete();
			}
		}

		#endregion

		#region GeoMemory

		/// <summary>
		/// A memory's identity is the pair (HASerialNumber, MemoryIndex). The stored id and
		/// revision are copied onto the incoming memory before writing, so PutProperties updates
		/// that revision. SingleOrDefault throws if two stored memories share both values.
		/// </summary>
		public static void SaveGeoMemory(GeoMemory memory)
		{
			if (MemoryAlreadyExists(memory))
			{
				var mem = GetMemory(memory.HASerialNumber).ToList().SingleOrDefault(m => m.MemoryIndex == memory.MemoryIndex);
				if (mem != null)
				{
					memory.DocumentId = mem.DocumentId;
					memory.DocumentRev = mem.DocumentRev;
					_database.GetDocument(memory.DocumentId).PutProperties(memory.ToCouchbaseProperties());
				}
			}
			else
			{
				_database.CreateDocument().PutProperties(memory.ToCouchbaseProperties());
			}
		}

		/// <summary>
		/// Runs its own view query, so SaveGeoMemory queries the view twice when the memory already
		/// exists.
		/// </summary>
		private static bool MemoryAlreadyExists(GeoMemory memory)
		{
			return GetMemory(memory.HASerialNumber).ToList().Any(m => m.MemoryIndex == memory.MemoryIndex);
		}

		/// <summary>
		/// Returns memories for one aid whose IsUserCreated is false. Every GeoMemory document must
		/// carry a boolean IsUserCreated, because the unboxing cast throws otherwise.
		/// </summary>
		public static IEnumerable<GeoMemory> GetProfessionalMemories(string aid)
		{
			IList<GeoMemory> returnSet = new List<GeoMemory>();

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
			foreach (var doc in docs)
			{
				var usr = (bool)doc.GetProperty("IsUserCreated");
				if (!usr && doc.GetProperty("HASerialNumber").ToString().Equals(aid))
				{
					returnSet.Add(new GeoMemory(doc.Properties));
				}
			}

			return returnSet;
		}

		/// <summary>
		/// Same scan as GetProfessionalMemories, but keeps only user-created memories.
		/// </summary>
		public static IEnumerable<GeoMemory> GetUserMemories(string aid)
		{
			IList<GeoMemory> returnSet = new List<GeoMemory>();

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
			foreach (var doc in docs)
			{
				var usr = (bool)doc.GetProperty("IsUserCreated");
				if (usr && doc.GetProperty("HASerialNumber").ToString().Equals(aid))
				{
					returnSet.Add(new GeoMemory(doc.Properties));
				}
			}

			return returnSet;
		}

		/// <summary>
		/// Returns both professional and user-created memories for one serial number.
		/// </summary>
		public static IEnumerable<GeoMemory> GetMemory(string aid)
		{
			IList<GeoMemory> returnSet = new List<GeoMemory>();

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
			foreach (var doc in docs)
			{
				if (doc.GetProperty("HASerialNumber").ToString().Equals(aid))
				{
					returnSet.Add(new GeoMemory(doc.Properties));
				}
			}

			return returnSet;
		}

		public static IEnumerable<GeoMemory> GetAllMemories()
		{
			IList<GeoMemory> returnSet = new List<GeoMemory>();

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
			foreach (var doc in docs)
			{
				var memory = new GeoMemory(doc.Properties);
				returnSet.Add(memory);
			}

			return returnSet;
		}

		/// <summary>
		/// Always writes a new document and, unlike SaveGeoMemory, does not check for an existing
		/// index.
		/// </summary>
		public static void CreateMemory(GeoMemory memory)
		{
			_database.CreateDocument().PutProperties(memory.ToCouchbaseProperties());
		}

		/// <summary>
		/// Requires DocumentId to be set, since the document is looked up by that id.
		/// </summary>
		public static void UpdateMemory(GeoMemory memory)
		{
			_database.GetDocument(memory.DocumentId).PutProperties(memory.ToCouchbaseProperties());
		}

		public static void DeleteMemory(GeoMemory memory)
		{
			_database.GetDocument(memory.DocumentId).Delete();
		}

		/// <summary>
		/// Removes location documents first, then beacon regions, then the memories themselves,
		/// across every hearing aid.
		/// </summary>
		public static void DeleteAllMemoriesForAllHearingAids()
		{
			var locationDocs = GetDocumentsByView(CouchbaseConstants.GeoMemoryLocationView);
			foreach (var doc in locationDocs)
			{
				doc.Delete();
			}

			var regionDocs = GetDocumentsByView(CouchbaseConstants.BeaconRegionView);
			foreach (var doc in regionDocs)
			{
				doc.Delete();
			}

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
			foreach (var doc in docs)
			{
				doc.Delete();
			}
		}

		/// <summary>
		/// Rewrites only user-created memories still flagged as on the aid, so documents already
		/// false get no new revision.
		/// </summary>
		public static void SetAllCustomsToNotOnHearingAid()
		{
			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
			foreach (var doc in docs)
			{
				if ((bool)doc.GetProperty("IsUserCreated")
					&& (bool)doc.GetProperty("IsOnHearingAid"))
				{
					var props = doc.Properties;
					props["IsOnHearingAid"] = false;
					doc.PutProperties(props);
				}
			}
		}

		/// <summary>
		/// Skips the two mock aid serials. A serial is listed when at least one of its memories has
		/// a Location, has a BeaconRegion, or is user-created. For example, an aid whose memories
		/// are all professional and have no location or region is left out.
		/// </summary>
		public static IList<string> GetAllDistinctHearingAidIDWithUserChanges()
		{
			return GetAllMemories().Where(mem => mem.HASerialNumber != Constants.MockLeftAid && mem.HASerialNumber != Constants.MockRightAid && (mem.Location != null || mem.BeaconRegion != null || mem.IsUserCreated)).Select(m => m.HASerialNumber).Distinct().ToList();
		}

		public static IList<string> GetAllDistinctHearingAidIDs()
		{
			return GetAllMemories().Where(mem => mem.HASerialNumber != Constants.MockLeftAid && mem.HASerialNumber != Constants.MockRightAid).Select(m => m.HASerialNumber).Distinct().ToList();
		}

		/// <summary>
		/// Copies every stored memory from every aid, with no filter on the source serial, into new
		/// documents under serialNumber. DocumentId is not copied, so each copy gets a new id.
		/// IsCarMemory, IsDefaultMemory and BeaconRegion are not among the copied fields.
		/// </summary>
		public static void DuplicateExistingMemoriesForANewHearingAid(string serialNumber)
		{
			GetAllMemories().ToList().ForEach(mem =>
			{
				var memory = new GeoMemory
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
					SoundPointYCoordinate = mem.SoundPointYCoordinate,
					TinnitusSpeed = mem.TinnitusSpeed
				};

				memory.Location = mem.Location;

				_database.CreateDocument().PutProperties(memory.ToCouchbaseProperties());
			});

		}

		/// <summary>
		/// GetAllMemories returns an already built list, so the writes inside the loop do not
		/// change the sequence being enumerated.
		/// </summary>
		public static void UpdateMemoriesWithNewAidID(string oldAidID, string newAidID)
		{
			var memories = GetAllMemories().Where(mem => mem.HASerialNumber == oldAidID);
			foreach (var memory in memories)
			{
				memory.HASerialNumber = newAidID;
				_database.GetDocument(memory.DocumentId).PutProperties(memory.ToCouchbaseProperties());
			}
		}

		public static IEnumerable<GeoMemoryLocation> GetAllGeoMemoryLocations()
		{
			IList<GeoMemoryLocation> returnSet = new List<GeoMemoryLocation>();

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryLocationView);
			foreach (var doc in docs)
			{
				returnSet.Add(new GeoMemoryLocation(doc.Properties));
			}

			return returnSet;
		}

		/// <summary>
		/// Matches MemoryId against MemoryIndex only, not the serial number, and returns the first
		/// match in view order or null. Convert.ToInt32 accepts whatever numeric type the stored
		/// value was read back as.
		/// </summary>
		public static GeoMemoryLocation GetLocation(GeoMemory memory)
		{
			GeoMemoryLocation retLoc = null;

			var docs = GetDocumentsByView(CouchbaseConstants.GeoMemoryLocationView);
			foreach (var doc in docs)
			{
				var id = Convert.ToInt32(doc.GetProperty("MemoryId"));
				if (id == memory.MemoryIndex)
				{
					retLoc = new GeoMemoryLocation(doc.Properties);
					break;
				}
			}

			return retLoc;
		}

		public static void AddLocation(GeoMemoryLocation location)
		{
			_database.CreateDocument().PutProperties(location.ToCouchbaseProperties());
		}

		public static void DeleteLocation(GeoMemoryLocation location)
		{
			_database.GetDocument(location.DocumentId).Delete();
		}

		public static void UpdateLocation(GeoMemoryLocation location)
		{
			_database.GetDocument(location.DocumentId).PutProperties(location.ToCouchbaseProperties());
		}

		public static IEnumerable<BeaconRegion> GetAllBeaconRegions()
		{
			IList<BeaconRegion> returnSet = new List<BeaconRegion>();

			var docs = GetDocumentsByView(CouchbaseConstants.BeaconRegionView);
			foreach (var doc in docs)
			{
				returnSet.Add(new BeaconRegion(doc.Properties));
			}

			return returnSet;
		}

		/// <summary>
		/// Same lookup as GetLocation, but over beacon region documents.
		/// </summary>
		public static BeaconRegion GetBeaconRegion(GeoMemory memory)
		{
			BeaconRegion retLoc = null;

			var docs = GetDocumentsByView(CouchbaseConstants.BeaconRegionView);
			foreach (var doc in docs)
			{
				var id = Convert.ToInt32(doc.GetProperty("MemoryId"));
				if (id == memory.MemoryIndex)
				{
					retLoc = new BeaconRegion(doc.Properties);
					break;
				}
			}

			return retLoc;
		}

		public static void AddBeaconRegion(BeaconRegion region)
		{
			_database.CreateDocument().PutProperties(region.ToCouchbaseProperties());
		}

		public static void DeleteBeaconRegion(BeaconRegion region)
		{
			_database.GetDocument(region.DocumentId).Delete();
		}

		public static void UpdateBeacon(BeaconRegion region)
		{
			_database.GetDocument(region.DocumentId).PutProperties(region.ToCouchbaseProperties());
		}

		#endregion

		#region HearingAidLocation

		public static IEnumerable<HearingAidLocation> GetAllHearingAidLocations()
		{
			IList<HearingAidLocation> locations = new List<HearingAidLocation>();

			var docs = GetDocumentsByView(CouchbaseConstants.HearingAidLocationView);

			foreach (var doc in docs)
			{
				locations.Add(new HearingAidLocation(doc.Properties));
			}

			return locations;

		}

		/// <summary>
		/// Takes a non-generic sequence and skips items that are not HearingAidLocation. Each
		/// location is keyed by (AidSide, KeyLocation). One stored match is updated in place,
		/// several matches trigger a reset of that side, and no match creates a new document.
		/// </summary>
		public static void AddHALocations(System.Collections.IEnumerable locations)
		{
			foreach (var location in locations)
			{
				if (!(location is HearingAidLocation haLocation)) continue;

				if (HALocationAlreadyExists(haLocation))
				{
					var locs = GetAllHALocation(haLocation.AidSide).ToList();
					// For example, if two right-side documents share this KeyLocation, every
					// right-side location is deleted, including ones with other KeyLocations, and
					// only the incoming one is written back.
					if (locs.Count(loc => loc.KeyLocation == haLocation.KeyLocation) > 1)
					{
						//duplicates bug, delete all locations for this side
						DeleteHALocation(haLocation.AidSide);
	
						_database.CreateDocument().PutProperties(haLocation.ToCouchbaseProperties());
					}
					else
					{
						//update existing one
						var loc = locs.SingleOrDefault(h => h.KeyLocation == haLocation.KeyLocation) as HearingAidLocation;
						// The count here is exactly one, so SingleOrDefault returns that stored
						// location, and its id and revision are reused for the overwrite.
						if (loc != null)
						{
							haLocation.DocumentId = loc.DocumentId;
							haLocation.DocumentRev = loc.DocumentRev;
							_database.GetDocument(haLocation.DocumentId).PutProperties(haLocation.ToCouchbaseProperties());
						}
					}
				}
				else
				{
					_database.CreateDocument().PutProperties(haLocation.ToCouchbaseProperties());
				}
			}
		}

		/// <summary>
		/// Sees only documents that have both coordinates, because it relies on GetAllHALocation.
		/// </summary>
		private static bool HALocationAlreadyExists(HearingAidLocation location)
		{
			return (GetAllHALocation(location.AidSide)).ToList().Any(loc => loc.KeyLocation == location.KeyLocation);
		}

		/// <summary>
		/// AidSide must be stored as an integral value for Enum.ToObject. Documents missing
		/// Longitude or Latitude are left out of the result.
		/// </summary>
		public static ILocation[] GetAllHALocation(Side side)
		{
			IList<HearingAidLocation> locations = new List<HearingAidLocation>();

			var docs = GetDocumentsByView(CouchbaseConstants.HearingAidLocationView);

			foreach (var doc in docs)
			{
				var aidSide = (Side)Enum.ToObject(typeof(Side), doc.GetProperty("AidSide"));
				if (aidSide == side && doc.GetProperty("Longitude") != null && doc.GetProperty("Latitude") != null)
				{
					locations.Add(new HearingAidLocation(doc.Properties));
				}
			}

			return locations.ToArray();
		}

		/// <summary>
		/// Returns only the first document in view order for that side that has both coordinates,
		/// or null.
		/// </summary>
		public static ILocation GetHALocation(Side side)
		{
			HearingAidLocation retLoc = null;

			var docs = GetDocumentsByView(CouchbaseConstants.HearingAidLocationView);

			foreach (var doc in docs)
			{
				var aidSide = (Side)Enum.ToObject(typeof(Side), doc.GetProperty("AidSide"));
				if (aidSide == side && doc.GetProperty("Longitude") != null && doc.GetProperty("Latitude") != null)
				{
					retLoc = new HearingAidLocation(doc.Properties);
					break;
				}
			}

			return retLoc;
		}

		/// <summary>
		/// Deletes only the documents GetAllHALocation returns, so a location saved without
		/// coordinates stays in the database.
		/// </summary>
		public static void DeleteHALocation(Side side)
		{
			var locations = GetAllHALocation(side);
			if (locations.Length > 0)
			{
				foreach (var location in locations)
				{
					if (location is HearingAidLocation loc)
						_database.GetDocument(loc.DocumentId).Delete();
				}
			}
		}

		#endregion

		#region AutostreamMemory

		public static IEnumerable<AutostreamMemory> GetAllAutostreamMemories()
		{
			IList<AutostreamMemory> returnSet = new List<AutostreamMemory>();

			var docs = GetDocumentsByView(CouchbaseConstants.AutostreamMemoryView);

			foreach (var doc in docs)
			{
				returnSet.Add(new AutostreamMemory(doc.Properties));
			}

			return returnSet;

		}

		public static void AddAutostreamMemory(IAutostreamMemoryData memory)
		{
			_database.CreateDocument().PutProperties(memory.ToCouchbaseProperties());
		}

		/// <summary>
		/// Returns the first memory of the given type in view order, or null.
		/// </summary>
		public static IAutostreamMemoryData GetAutostreamMemory(AutomaticMemoryType type)
		{
			return GetAllAutostreamMemories().Where(t => t.StreamingMemoryType == type).ToList().FirstOrDefault();
		}

		/// <summary>
		/// Writes PreviousMemoryIndex onto only the first autostream memory in view order, and does
		/// nothing when there are none.
		/// </summary>
		public static void SaveCurrentMemory(int memoryIndex)
		{
			var memories = GetAllAutostreamMemories().FirstOrDefault();
			if (memories != null)
			{
				memories.PreviousMemoryIndex = memoryIndex;

				_database.GetDocument(memories.DocumentId).PutProperties(memories.ToCouchbaseProperties());
			}
		}

		/// <summary>
		/// Only AutostreamMemory instances carry a DocumentId here; any other implementation is
		/// ignored without a write.
		/// </summary>
		public static void UpdateMemory(IAutostreamMemoryData memory)
		{
			if (memory is AutostreamMemory mem)
			{
				_database.GetDocument(mem.DocumentId).PutProperties(memory.ToCouchbaseProperties());
			}
		}

		/// <summary>
		/// Runs the view query twice, once for Any and again for First; First cannot throw here
		/// because Any already found a match.
		/// </summary>
		public static void DeleteAutostreamMemory(int memoryIndex)
		{
			if (GetAllAutostreamMemories().Any(t => t.MemoryIndex == memoryIndex))
			{
				var memories = GetAllAutostreamMemories().ToList().Where(t => t.MemoryIndex == memoryIndex).First();
				if (memories != null)
				{
					_database.GetDocument(memories.DocumentId).Delete();
				}
			}
		}

		public static void DeleteAllAutostreamMemory()
		{
			var docs = GetDocumentsByView(CouchbaseConstants.AutostreamMemoryView);
			foreach (var doc in docs)
			{
				doc.Delete();
			}
		}

		/// <summary>
		/// Deletes every autostream memory of the given type, not just the first one.
		/// </summary>
		public static void DeleteAllMemoryWithType(AutomaticMemoryType type)
		{
			GetAllAutostreamMemories().Where(t => t.StreamingMemoryType == type).ToList().ForEach(m =>
			{
				_database.GetDocument(m.DocumentId).Delete();
			});
		}

		public static int GetAllAutostreamMemoryCount()
		{
			return GetAllAutostreamMemories().Count();
		}

		#endregion

		#region Car/Default Memory

		/// <summary>
		/// Searches across all aids and returns the first flagged memory in view order.
		/// </summary>
		public static IGeoMemory GetCarMemory()
		{
			return GetAllMemories().FirstOrDefault(m => m.IsCarMemory);
		}

		/// <summary>
		/// Clears the flag for every memory of the serial and then flags the one matching
		/// MemoryIndex, copying its name. If no index matches, the serial is left with no car
		/// memory at all.
		/// </summary>
		public static void SetCarMemory(IGeoMemory memory, string serialNumber)
		{
			ClearCarMemory(serialNumber);
			var mem = GetMemory(serialNumber)
				.FirstOrDefault(m => m.MemoryIndex == memory.MemoryIndex);
			if (mem != null)
			{
				mem.IsCarMemory = true;
				mem.Name = memory.Name;
				UpdateMemory(mem);
			}
		}

		/// <summary>
		/// Writes every memory of the serial, including ones already false, so each call adds one
		/// revision per memory.
		/// </summary>
		public static void ClearCarMemory(string serialNumber)
		{
			GetMemory(serialNumber).ToList().ForEach(t =>
			{
				t.IsCarMemory = false;
				UpdateMemory(t);
			});
		}

		public static IGeoMemory GetDefaultMemory()
		{
			return GetAllMemories().FirstOrDefault(m => m.IsDefaultMemory);
		}

		/// <summary>
		/// Follows the same clear-then-set order as SetCarMemory, but for the default-memory flag.
		/// </summary>
		public static void SetDefaultMemory(IGeoMemory memory, string serialNumber)
		{
			ClearDefaultMemory(serialNumber);

			var mem = GetMemory(serialNumber)
				.FirstOrDefault(m => m.MemoryIndex == memory.MemoryIndex);
			if (mem != null)
			{
				mem.IsDefaultMemory = true;
				mem.Name = memory.Name;
				UpdateMemory(mem);
			}
		}

		public static void ClearDefaultMemory(string serialNumber)
		{
			GetMemory(serialNumber).ToList().ForEach(t =>
			{
				t.IsDefaultMemory = false;
				UpdateMemory(t);
			});
		}

        #endregion

        /// <summary>
        /// Closes the manager and clears the database reference and the flag, so the next Init
        /// opens everything again. Calling it when the class is not initialized does nothing.
        /// </summary>
        public static void ReleaseDatabase()
        {
			if (_isInitialized)
			{
				Logger.Debug("Cleaning up Couchbase database");

				_isInitialized = false;
				if (_manager != null)
				{
					_manager.Close();
					_manager = null;
				}
				_database = null;
			}
        }
    }
}
