/*
 * Static helpers convert between ADO.NET shapes. A reader is copied into a new DataTable, a named
 * DataSet table is wrapped in an AccessDataReader, and a DataException reports a closed database.
 */
using System;
using System.Data;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    internal class Tools
	{
		#region Fields
		private const string DATA_BASE_CLOSED_MESSAGE	= "Database is closed";
		#endregion


		#region Constructor
        public Tools()
		{
		}
		#endregion


		#region Internals Methods

		/// <summary>
		/// Columns take the reader's field names and types. One object array is reused for every
		/// row because Rows.Add copies its values. The reader is closed here, so the caller cannot
		/// read from it afterwards.
		/// </summary>
		internal static DataTable DataReaderToDataTable (IDataReader oReader)
		{
			int i;
			object[] o = null;
            DataTable val = new DataTable();
            val.Locale = CultureInfo.CurrentCulture;
			val.BeginLoadData();
			for(i=0; i < oReader.FieldCount; i ++)
				val.Columns.Add(oReader.GetName(i), oReader.GetFieldType(i));
			o = new object[oReader.FieldCount];
			while (oReader.Read()) {
				oReader.GetValues(o); 
				val.Rows.Add(o);
			}
			oReader.Close();
			val.EndLoadData();

			return val;
		}


		internal static IDataReader DataSetToDataReader (DataSet Set, string TableName)
		{
			// Returns null instead of throwing when no table has that name.
			if (Set.Tables.IndexOf(TableName) >= 0)
				return new AccessDataReader(Set.Tables[TableName]);

			return null;
		}

		internal static void DataBaseClosedError ()
		{
			throw new DataException(DATA_BASE_CLOSED_MESSAGE);
		}
		#endregion
	}
}
