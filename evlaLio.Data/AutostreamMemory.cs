/*
 * Maps one autostream memory record between a SQLite table row object and a Couchbase-style
 * property dictionary. ToCouchbaseProperties builds the dictionary to store, and the dictionary
 * constructor rebuilds an object from a loaded one, so both must agree on the keys.
 */
using System;
using System.Collections.Generic;
using SQLite;
using evlaLio.Common;

namespace evlaLio.Data
{
	[SQLite.Table("AutostreamMemory")]
	public class AutostreamMemory : DataObjectBase, IAutostreamMemoryData
	{
		// Constructors
		public AutostreamMemory ()
		{	
		}

		// Properties
		public int MemoryIndex { get; set; }
		public string MemoryName { get; set; }
		public int PreviousMemoryIndex { get; set; } 
		public AutomaticMemoryType StreamingMemoryType { get; set; }
		public bool IsCustomMemory { get; set; }
		public AutoStreamMicVolumeChangeType VolumeChangeType { get; set; }

		// Methods
		public Dictionary<string, object> ToCouchbaseProperties()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// The Type entry tags the document with the shared autostream kind name; only _rev is
			// written here, while the reading constructor also expects an _id key.
			properties.Add("Type", CouchbaseConstants.AutostreamMemoryType);
			properties.Add("MemoryIndex", MemoryIndex);
			properties.Add("MemoryName", MemoryName);
			properties.Add("IsCustomMemory", IsCustomMemory);
			properties.Add("PreviousMemoryIndex", PreviousMemoryIndex);
			properties.Add("StreamingMemoryType", StreamingMemoryType);
			properties.Add("VolumeChangeType", VolumeChangeType);
			properties.Add("_rev", this.DocumentRev);
			return properties;
		}

		// Creators	
		public AutostreamMemory(IDictionary<string, object> sourceValues)
		{
			// Convert is used rather than an unboxing cast so a stored number that comes back as
			// another numeric type, such as long, still reads; a missing key throws
			// KeyNotFoundException.
			MemoryIndex = Convert.ToInt32(sourceValues["MemoryIndex"]);
			MemoryName = (string)sourceValues["MemoryName"];
			PreviousMemoryIndex = Convert.ToInt32(sourceValues["PreviousMemoryIndex"]);
			StreamingMemoryType = (AutomaticMemoryType)Enum.ToObject(typeof(AutomaticMemoryType), sourceValues["StreamingMemoryType"]);
			IsCustomMemory = (bool) sourceValues["IsCustomMemory"];
			VolumeChangeType = (AutoStreamMicVolumeChangeType)Enum.ToObject(typeof(AutoStreamMicVolumeChangeType), sourceValues["VolumeChangeType"]);
			DocumentId = (string)sourceValues["_id"];
			DocumentRev = (string)sourceValues["_rev"];
		}
	}
}
