using System;
using System.Collections.Generic;
using SQLite;
using evlaLio.Common;

namespace evlaLio.Data
{
	/// <summary>
	/// Geo memory location.
	/// </summary>
	[Table("GeoMemoryLocation")]
	public class GeoMemoryLocation : DataObjectBase, IGeoMemoryLocation
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GeoMemoryLocation()
		{
		}

		#region Properties

		/// <summary>
		/// Sets the GPS lat
		/// </summary>
		/// <value>The latitude.</value>
		public double Latitude { get; set; }

		/// <summary>
		/// Gets or sets the memory identifier.
		/// </summary>
		/// <value>The memory identifier.</value>
		public int MemoryId { get; set; }

		/// <summary>
		/// Gets or sets the radius.
		/// </summary>
		/// <value>The radius.</value>
		public int Radius { get; set; }

		/// <summary>
		/// Sets the longitude.
		/// </summary>
		///
		/// <value>The longitude.</value>
		public double Longitude { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		///<see cref="IGeoMemoryLocation"/>
		///
		/// </summary>
		/// <param name="other">Other.</param>
		///
		/// <returns><c>true</c>, if equal to was ised, <c>false</c> otherwise.</returns>
		public bool IsEqualTo(IGeoMemoryLocation other)
		{
			if (other == null)
			{
				return false;
			}

			// Only position is compared; two fences with different radius or memory id count as
			// equal.
			return Latitude == other.Latitude && Longitude == other.Longitude;
		}

		/// <summary>
		/// Converts to couchbase properties.
		/// </summary>
		/// <returns>The couchbase properties.</returns>
		public Dictionary<string, object> ToCouchbaseProperties()
		{
			// The fence is found again through MemoryId, so it must equal the owning memory's
			// MemoryIndex.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Type", CouchbaseConstants.GeoMemoryLocationType);
			properties.Add("MemoryId", MemoryId);
			properties.Add("Latitude", Latitude);
			properties.Add("Longitude", Longitude);
			properties.Add("Radius", Radius);
			properties.Add("_rev", DocumentRev);
			return properties;
		}

		#endregion Methods

		public GeoMemoryLocation(IDictionary<string, object> sourceValues)
		{
			// Coordinates are cast directly, so they must come back as double.
			this.Longitude = (double)sourceValues["Longitude"];
			this.Latitude = (double)sourceValues["Latitude"];
			// MemoryId and Radius use Convert because integers may come back as long.
			this.MemoryId = System.Convert.ToInt32(sourceValues["MemoryId"]);
			this.Radius = System.Convert.ToInt32(sourceValues["Radius"]);
			this.DocumentId = (string)sourceValues["_id"];
			this.DocumentRev = (string)sourceValues["_rev"];
		}
	}
}
