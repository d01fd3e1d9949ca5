/*
 * Copies the stored data from the SQL database into Couchbase Lite documents, one new document per
 * row. CheckAndMigrateSQLDatabase runs the migration at most once, guarded by a persistent boolean
 * setting. The Migrate* methods each read all rows of one SQL table through MemoryDatabase and
 * write their properties into the given Couchbase database.
 */
using Couchbase.Lite;
using System.Linq;
using System.IO;
using evlaLio.Common;

namespace evlaLio.Data
{
    public class CouchbaseMigrationUtil
    {
        public static void CheckAndMigrateSQLDatabase()
        {
            // Once the flag is true this whole block is skipped, so the migration does not repeat
            // on later calls.
            if (!PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
            {
				if (File.Exists(MemoryDatabaseUtils.DatabaseFile))
				{
					CouchbaseDatabase.MigrateFromSqlDatabase();
					// Runs only after CouchbaseDatabase.MigrateFromSqlDatabase has returned, so
					// the SQL data is removed and its file deleted only after the migration call.
					MemoryDatabase.RemoveDatabase();
					File.Delete(MemoryDatabaseUtils.DatabaseFile);
				}
                // Set even when no SQL file existed, so a fresh install is marked as already
                // migrated.
                PersistentApplicationDefaults.SetBoolForKey(true, Constants.UseCouchbaseOptions);
            }
        }

        public static void MigrateGeoMemories(Database database)
        {
            foreach (GeoMemory geoMemory in MemoryDatabase.GetAllMemories())
            {
                // Memories go through MigrateToCouchbasePropertiesFromSql instead of
                // ToCouchbaseProperties, which the other tables use.
                database.CreateDocument().PutProperties(geoMemory.MigrateToCouchbasePropertiesFromSql());
            }
        }

        public static void MigrateGeoMemoryLocations(Database database)
        {
            foreach (GeoMemoryLocation geoMemoryLocation in MemoryDatabase.GetAllGeoMemoryLocations())
            {
                Document document = database.CreateDocument();
                // Replaces the location's MemoryId, which holds the SQL row Id, with that memory's
                // MemoryIndex. If no memory has that Id, the old value is written unchanged.
                GeoMemory relatedMemory = MemoryDatabase.GetAllMemories().FirstOrDefault(m => m.Id == geoMemoryLocation.MemoryId);
                if (relatedMemory != null)
                {
                    geoMemoryLocation.MemoryId = relatedMemory.MemoryIndex;
                }
                document.PutProperties(geoMemoryLocation.ToCouchbaseProperties());
            }
        }

        public static void MigrateHearingAidLocations(Database database)
        {
            foreach (var hearingAidLocation in MemoryDatabase.GetAllHearingAidLocations())
            {
                var document = database.CreateDocument();
                document.PutProperties(hearingAidLocation.ToCouchbaseProperties());
            }
        }

		public static void MigrateSoundPointTable(Database database)
		{
			foreach (var soundPoint in MemoryDatabase.GetAllSoundpoints())
			{
				var document = database.CreateDocument();
				document.PutProperties(soundPoint.ToCouchbaseProperties());
			}
		}

		public static void MigrateAutostreamMemories(Database database)
		{
			foreach (var autostreamMemory in MemoryDatabase.GetAllAutostreamMemories())
			{
				var document = database.CreateDocument();
				document.PutProperties(autostreamMemory.ToCouchbaseProperties());
			}
		}

		public static void MigrateBeaconRegions(Database database)
		{
			foreach (var beaconRegion in MemoryDatabase.GetAllBeaconRegions())
			{
				var document = database.CreateDocument();
				document.PutProperties(beaconRegion.ToCouchbaseProperties());
			}
		}

	}
}
