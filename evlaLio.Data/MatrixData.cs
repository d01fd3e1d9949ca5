/*
 * Every stored record gets an auto-increment SQLite key from DataObjectBase plus a document id and
 * revision. MatrixData holds a row count, a column count and a raw byte payload, and converts to
 * and from a dictionary of document properties.
 */
using SQLite;

using System.Collections.Generic;

namespace evlaLio.Data
{
	public class DataObjectBase
	{
		/// <summary>
		/// Id is the SQLite key assigned on insert; DocumentId and DocumentRev are marked Ignore,
		/// so they are not columns and are carried only through the dictionary form.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		[Ignore]
		public string DocumentId { get; set; }

		[Ignore]
		public string DocumentRev { get; set; }
	}

	/// <summary>
	/// Matrix data.
	/// </summary>
	[Table("MatrixData")]
	public class MatrixData : DataObjectBase
	{
		#region Constructors

		public MatrixData()
		{
		}

		#endregion Constructors

		#region Properties

		public int Rows { get; set; }

		public int Columns { get; set; }

		public byte[] Data { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Converts to couchbase properties.
		/// </summary>
		/// <returns>The couchbase properties.</returns>
		public Dictionary<string, object> ToCouchbaseProperties()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Type", CouchbaseConstants.MatrixDataType);
			properties.Add("Rows", Rows);
			properties.Add("Columns", Columns);
			properties.Add("Data", Data);
			properties.Add("_rev", DocumentRev);
			return properties;
		}

		#endregion Methods

		public MatrixData(IDictionary<string, object> sourceValues)
		{
			// Convert.ToInt32 accepts any boxed numeric type (a long 3 becomes 3), where a direct
			// cast to int would throw.
			this.Rows = System.Convert.ToInt32(sourceValues["Rows"]);
			this.Columns = System.Convert.ToInt32(sourceValues["Columns"]);
			// Data is read through ToString and Base64 decoding, so the source dictionary must
			// hold it as Base64 text rather than a byte array.
			this.Data = System.Convert.FromBase64String(sourceValues["Data"].ToString());
			// A missing "_id" or "_rev" key throws KeyNotFoundException.
			this.DocumentId = (string)sourceValues["_id"];
			this.DocumentRev = (string)sourceValues["_rev"];
		}
	}
}
