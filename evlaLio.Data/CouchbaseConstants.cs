/*
 * Names the strings the Couchbase layer uses for each stored kind: a Type value written into
 * documents, a view name and a view version.
 */
namespace evlaLio.Data
{
	public class CouchbaseConstants
	{
		public CouchbaseConstants ()
		{
		}

		/// <summary>
		/// These are the values the ToCouchbaseProperties methods put under the Type key, so
		/// renaming one changes the tag on newly written documents but not on documents already
		/// stored.
		/// </summary>
		public static string GeoMemoryType = "GeoMemory";
		public static string GeoMemoryLocationType = "GeoMemoryLocation";
		public static string HearingAidLocationType = "HearingAidLocation";
		public static string AutostreamMemoryType = "AutostreamMemory";
		public static string SoundPointType = "SoundPoint";
		public static string BeaconRegionType = "BeaconRegion";
		public static string MatrixDataType = "MatrixData";

		public static string GeoMemoryView = "GeoMemoryView";
		public static string GeoMemoryLocationView = "GeoMemoryLocationView";
		public static string HearingAidLocationView = "HearingAidLocationView";
		public static string AutostreamMemoryView = "AutostreamMemoryView";
		public static string SoundPointView = "SoundPointView";
		public static string BeaconRegionView = "BeaconRegionView";
		public static string MatrixDataView = "MatrixDataView";

		/// <summary>
		/// Each view version is 1.2.
		/// </summary>
		public static string GeoMemoryViewVersion = "1.2";
		public static string GeoMemoryLocationViewVersion = "1.2";
		public static string HearingAidLocationViewVersion = "1.2";
		public static string AutostreamMemoryViewVersion = "1.2";
		public static string SoundpointViewVersion = "1.2";
		public static string MatrixDataViewVersion = "1.2";
		public static string BeaconRegionViewVersion = "1.2";
	}
}
