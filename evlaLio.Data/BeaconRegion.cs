/*
 * Holds one beacon region linked to a memory by MemoryId and converts it to and from a
 * Couchbase-style property dictionary, the same way the autostream memory record does. The
 * dictionary constructor reads every key that ToCouchbaseProperties writes, plus _id, and throws
 * if any is missing.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace evlaLio.Data
{
	[SQLite.Table("BeaconRegion")]
	public class BeaconRegion : DataObjectBase, IBeaconRegion
	{
		// Constructors
		public BeaconRegion()
		{	
		}

		// Properties
		public int MemoryId { get; set; }
		public string ProximityUUID { get; set; }
		public UInt16 Major { get; set; }
		public UInt16 Minor { get; set; }
		public string Identifier { get; set; }
		public int ProximityChoice { get; set; }

		// Methods
		public Dictionary<string, object> ToCouchbaseProperties()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Type", CouchbaseConstants.BeaconRegionType);
			properties.Add("MemoryId", MemoryId);
			properties.Add("ProximityUUID", ProximityUUID);
			properties.Add("Identifier", Identifier);
			properties.Add("Major", Major);
			properties.Add("Minor", Minor);
			properties.Add("ProximityChoice", ProximityChoice);
			properties.Add("_rev", this.DocumentRev);
			return properties;
		}

		public BeaconRegion(IDictionary<string, object> sourceValues)
		{
			MemoryId = Convert.ToInt32(sourceValues["MemoryId"]);
			ProximityUUID = (string)sourceValues["ProximityUUID"];
			// Convert.ToUInt16 throws OverflowException for a stored value outside 0 to 65535.
			Major = Convert.ToUInt16(sourceValues["Major"]);
			Minor = Convert.ToUInt16(sourceValues["Minor"]);
			Identifier = (string)sourceValues["Identifier"];
			ProximityChoice = Convert.ToInt32(sourceValues["ProximityChoice"]);
			DocumentId = (string)sourceValues["_id"];
			DocumentRev = (string)sourceValues["_rev"];
		}

		public override bool Equals (object obj)
		{
			// Same-instance shortcut; anything else goes to the typed overload, where a
			// non-BeaconRegion becomes null and gives false.
			if (this == obj) {
				return true;
			}

			return Equals(obj as BeaconRegion);
		}

		public bool Equals(BeaconRegion region)
		{
			if (region == null) {
				return false;
			}

			// Identity is MemoryId, Major, Minor and UUID only: regions differing just in
			// Identifier or ProximityChoice are equal, and the UUID compare is ordinal, so a case
			// difference makes them unequal.
			if (MemoryId == region.MemoryId
				&& Major == region.Major
				&& Minor == region.Minor
				&& ProximityUUID == region.ProximityUUID)
			{
				return true;
			}

			return false;
		}
	}
}
