using SQLite;
using System.Collections.Generic;

namespace evlaLio.Data
{
	/// <summary>
	/// Sound point table.
	/// </summary>
	[Table("SoundPointTable")]
	public class SoundPointTable : DataObjectBase
	{
		#region Constructors

		public SoundPointTable()
		{
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets or sets the md5.
		/// </summary>
		/// <value>The md5.</value>
		public string MD5 { get; set; }

		/// <summary>
		/// Gets or sets the transition rows.
		/// </summary>
		/// <value>The transition rows.</value>
		public int TRows { get; set; }

		/// <summary>
		/// Gets or sets the transition cols.
		/// </summary>
		/// <value>The transition cols.</value>
		public int TCols { get; set; }

		/// <summary>
		/// Gets or sets the transition data.
		/// </summary>
		/// <value>The transition data.</value>
		public byte[] TData { get; set; }

		/// <summary>
		/// The three matrices are flattened into row, column and data columns so SQLite can store
		/// them; these wrappers are ignored by SQLite.
		/// </summary>
		[Ignore]
		/// <summary>
		/// Gets or sets the t matrix data.
		/// </summary>
		/// <value>The t matrix data.</value>
		public MatrixData TMatrixData
		{
			// Each get returns a new MatrixData sharing the same byte array, so changing its Data
			// bytes changes this table too.
			get { return new MatrixData() { Rows = TRows, Columns = TCols, Data = TData }; }
			// Setting copies the three fields; a null value throws.
			set { TRows = value.Rows; TCols = value.Columns; TData = value.Data; }
		}

		/// <summary>
		/// Gets or sets the W rows.
		/// </summary>
		/// <value>The W rows.</value>
		public int WRows { get; set; }

		/// <summary>
		/// Gets or sets the W cols.
		/// </summary>
		/// <value>The W cols.</value>
		public int WCols { get; set; }

		/// <summary>
		/// Gets or sets the W data.
		/// </summary>
		/// <value>The W data.</value>
		public byte[] WData { get; set; }

		[Ignore]
		/// <summary>
		/// Gets or sets the W matrix data.
		/// </summary>
		/// <value>The W matrix data.</value>
		public MatrixData WMatrixData
		{
			get { return new MatrixData() { Rows = WRows, Columns = WCols, Data = WData }; }
			set { WRows = value.Rows; WCols = value.Columns; WData = value.Data; }
		}

		/// <summary>
		/// Gets or sets the b rows.
		/// </summary>
		/// <value>The b rows.</value>
		public int bRows { get; set; }

		/// <summary>
		/// Gets or sets the b cols.
		/// </summary>
		/// <value>The b cols.</value>
		public int bCols { get; set; }

		/// <summary>
		/// Gets or sets the b data.
		/// </summary>
		/// <value>The b data.</value>
		public byte[] bData { get; set; }

		[Ignore]
		/// <summary>
		/// Gets or sets the B matrix data.
		/// </summary>
		/// <value>The B matrix data.</value>
		public MatrixData bMatrixData
		{
			get { return new MatrixData() { Rows = bRows, Columns = bCols, Data = bData }; }
			set { bRows = value.Rows; bCols = value.Columns; bData = value.Data; }
		}

		#endregion Properties

		#region MethodsClass

		/// <summary>
		/// Converts to couchbase properties.
		/// </summary>
		/// <returns>The couchbase properties.</returns>
		public Dictionary<string, object> ToCouchbaseProperties()
		{
			// Keys here must match the names read back by the dictionary constructor, including
			// the lower-case b prefix.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Type", CouchbaseConstants.SoundPointType);
			// MD5 is read back by the dictionary constructor when the key is present.
			properties.Add("MD5", MD5);
			properties.Add("TRows", TRows);
			properties.Add("TCols", TCols);
			properties.Add("TData", TData);
			properties.Add("bRows", bRows);
			properties.Add("bCols", bCols);
			properties.Add("bData", bData);
			properties.Add("WRows", WRows);
			properties.Add("WCols", WCols);
			properties.Add("WData", WData);
			properties.Add("_rev", DocumentRev);
			return properties;
		}

		#endregion MethodsClass

		public SoundPointTable(IDictionary<string, object> sourceValues)
		{
			this.MD5 = sourceValues.ContainsKey("MD5") ? sourceValues["MD5"] as string : null;
			this.TRows = System.Convert.ToInt32(sourceValues["TRows"]);
			this.TCols = System.Convert.ToInt32(sourceValues["TCols"]);
			// Each data field is decoded from base64; a missing key or null value throws.
			this.TData = System.Convert.FromBase64String(sourceValues["TData"].ToString());

			this.bRows = System.Convert.ToInt32(sourceValues["bRows"]);
			this.bCols = System.Convert.ToInt32(sourceValues["bCols"]);
			this.bData = System.Convert.FromBase64String(sourceValues["bData"].ToString());

			this.WRows = System.Convert.ToInt32(sourceValues["WRows"]);
			this.WCols = System.Convert.ToInt32(sourceValues["WCols"]);
			this.WData = System.Convert.FromBase64String(sourceValues["WData"].ToString());

			// The document id only exists once the document has been saved, so this constructor
			// cannot take a dictionary from ToCouchbaseProperties.
			this.DocumentId = (string)sourceValues["_id"];
			this.DocumentRev = (string)sourceValues["_rev"];
		}
	}
}
