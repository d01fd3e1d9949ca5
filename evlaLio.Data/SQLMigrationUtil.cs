/*
 * Copies data from Couchbase Lite back into the SQL database, the reverse of
 * CouchbaseMigrationUtil. Each method handles one kind of record on its own: it fetches the
 * documents of one Couchbase view, builds the matching model from each document's property
 * dictionary, and saves it through MemoryDatabase.SaveItem. The methods share no state and can be
 * called in any order.
 */
namespace evlaLio.Data
{
    public class SQLMigrationUtil
    {
        public static void MigrateGeoMemory()
        {
            // The view constant decides which documents come back, so each method depends on its
            // view returning only documents whose properties fit the model built below.
            var geomemories = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.GeoMemoryView);
            foreach (var geomem in geomemories)
            {
                 // The model's constructor maps the Couchbase property dictionary onto its fields.
                 // Each document gives one SaveItem call.
                 var model = new GeoMemory(geomem.Properties);
                 MemoryDatabase.SaveItem(model);
            }
        }

        public static void MigrateGeoMemoryLocation()
        {
            var geomemLocations = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.GeoMemoryLocationView);
            foreach (var geomemLocation in geomemLocations)
            {
                var model = new GeoMemoryLocation(geomemLocation.Properties);
                MemoryDatabase.SaveItem(model);
            }
        }

        public static void MigrateHearingAidLocation()
        {
            var hearingAidLocations = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.HearingAidLocationView);
            foreach (var hearingAidLocation in hearingAidLocations)
            {
                var model = new HearingAidLocation(hearingAidLocation.Properties);
                MemoryDatabase.SaveItem(model);
            }
        }

		public static void MigrateAutostream()
		{
			var autostreamMemories = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.AutostreamMemoryView);
			foreach (var autostreamMemory in autostreamMemories)
			{
				var model = new AutostreamMemory(autostreamMemory.Properties);
				MemoryDatabase.SaveItem(model);
			}
		}

		public static void MigrateBeaconRegion()
		{
			var beaconRegions = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.BeaconRegionView);
			foreach (var beaconRegion in beaconRegions)
			{
				var model = new BeaconRegion(beaconRegion.Properties);
				MemoryDatabase.SaveItem(model);
			}
		}

		public static void MigrateSoundPoint()
		{
			var soundPoints = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.SoundPointView);
			foreach (var soundPoint in soundPoints)
			{
				var model = new SoundPointTable(soundPoint.Properties);
				MemoryDatabase.SaveItem(model);
			}
		}

		/// <summary>
		/// Matrix data follows the same view-to-model-to-SaveItem pattern as the other record
		/// kinds.
		/// </summary>
		public static void MigrateMatrixData()
		{
			var matrices = CouchbaseDatabase.GetDocumentsByView(CouchbaseConstants.MatrixDataView);
			foreach (var matrix in matrices)
			{
				var model = new MatrixData(matrix.Properties);
				MemoryDatabase.SaveItem(model);
			}
		}
    }
}
