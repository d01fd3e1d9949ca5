using System;
using System.Collections.Generic;
using SQLite;
using evlaLio.Common;

namespace evlaLio.Data
{
	/// <summary>
	/// Hearing aid location.
	/// </summary>
	[Table("HearingAidLocation")]
	public class HearingAidLocation : DataObjectBase, ILocation
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public HearingAidLocation()
		{
		}

		#region Properties

		/// <summary>
		/// Gets or sets the aid side.
		/// </summary>
		/// <value>The aid side.</value>
		public Side AidSide { get; set; }

		/// <summary>
		/// Gets or sets the key location.
		/// </summary>
		/// <value>The key location.</value>
		public LocationKey KeyLocation { get; set; }

		/// <summary>
		/// Sets the longitude.
		/// </summary>
		///
		/// <value>The longitude.</value>
		public string Longitude { get; set; }

		/// <summary>
		/// Sets the latitude.
		/// </summary>
		///
		/// <value>The latitude.</value>
		public string Latitude { get; set; }

		/// <summary>
		/// Sets the disconnect date time.
		/// </summary>
		///
		/// <value>The disconnect date time.</value>
		public DateTime DisconnectDateTime { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Converts to couchbase properties.
		/// </summary>
		/// <returns>The couchbase properties.</returns>
		public Dictionary<string, object> ToCouchbaseProperties()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Type", CouchbaseConstants.HearingAidLocationType);
			// The enums are stored as objects and read back with Enum.ToObject, which takes their
			// numeric value.
			properties.Add("AidSide", AidSide);
			properties.Add("KeyLocation", KeyLocation);
			// Latitude and longitude are kept as strings, unlike the double fields of a geo fence.
			properties.Add("Latitude", Latitude);
			properties.Add("Longitude", Longitude);
			// The date is stored as an object and parsed back from its text, so the stored text
			// form must be one DateTime.Parse accepts.
			properties.Add("DisconnectDateTime", DisconnectDateTime);
			properties.Add("_rev", DocumentRev);
			return properties;
		}

		#endregion Methods

		public HearingAidLocation(IDictionary<string, object> sourceValues)
		{
			// Direct string casts; a non-string value throws.
			this.Latitude = (string)sourceValues["Latitude"];
			this.Longitude = (string)sourceValues["Longitude"];
			this.AidSide = (Side)Enum.ToObject(typeof(Side), sourceValues["AidSide"]);
			this.KeyLocation = (LocationKey)Enum.ToObject(typeof(LocationKey), sourceValues["KeyLocation"]);
			// Parsing uses the current culture, so the text must be readable in that culture.
			this.DisconnectDateTime = DateTime.Parse(sourceValues["DisconnectDateTime"].ToString());
			this.DocumentId = (string)sourceValues["_id"];
			this.DocumentRev = (string)sourceValues["_rev"];
		}
	}
}
