/*
 * Presents an in-memory DataTable as a forward-only IDataReader for subclasses, which pass the
 * table to the protected constructor. Read walks the table and copies each row into one shared
 * buffer, and every value getter reads from that buffer. MakeSureReadDone rejects getters before
 * the first Read, while column metadata comes straight from the table. Close and Dispose both mark
 * the reader closed and drop the table, after which Read throws.
 */
using System;
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
	public class DataReaderBase : IDataReader
	{
		protected DataTable m_oDataTable;
		protected object[] row;
		protected bool m_bClosed = true;
		protected int m_iIndex = -1;

		protected DataReaderBase(DataTable oTable)
		{
			m_oDataTable = oTable;
			// A null table leaves the reader closed, so the first Read throws.
			if (m_oDataTable != null)
				m_bClosed = false;
		}

		#region IDataReader Members

		public int RecordsAffected
		{
			get { return -1; }
		}

		public bool IsClosed
		{
			get { return m_bClosed; }
		}

		public bool NextResult()
		{
			return false;
		}

		public void Close()
		{
			m_bClosed = true;
			m_oDataTable = null;
		}

		public bool Read()
		{
			if (m_bClosed)
				throw new DataException("Reader is closed.");

			// The first Read sizes the buffer to the column count and starts at row 0. With 3
			// rows, Read returns true for indexes 0, 1 and 2 and false at 3. With no rows, the
			// buffer still exists and getters return null.
			if (m_iIndex < 0)
			{
				row = new object[m_oDataTable.Columns.Count];
				m_iIndex = 0;
			}
			else
				m_iIndex++;

			if (m_iIndex >= m_oDataTable.Rows.Count)
				return false;


			DataRow his_row = m_oDataTable.Rows[m_iIndex];
			
			for (int i = 0; i < m_oDataTable.Columns.Count; i++)
				row[i] = his_row[i];
			
			return true;
		}

		public int Depth
		{
			get { return 0; }
		}

		/// <summary>
		/// Returns an empty table with one String column per source column, keeping names and
		/// locale but not types; GetFieldType gives the real types.
		/// </summary>
		public DataTable GetSchemaTable()
		{
			DataTable oTable = new DataTable();
			oTable.Locale = m_oDataTable.Locale;
            foreach (DataColumn oColumn in m_oDataTable.Columns)
                oTable.Columns.Add(oColumn.ColumnName, typeof(String));

			return oTable;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Unlike Close, this also clears the table passed to the constructor, which empties it for
		/// anyone else holding that same table.
		/// </summary>
		public void Dispose()
		{
			m_bClosed = true;
			if (m_oDataTable != null)
			{
				m_oDataTable.Clear();
				m_oDataTable = null;
			}
		}

		#endregion

		#region IDataRecord Members

		public int FieldCount
		{
			get { return m_oDataTable.Columns.Count; }
		}

		public object this[string name]
		{
			// IndexOf gives -1 for an unknown name, so the lookup fails with an index error
			// instead of returning null.
			get { return this[m_oDataTable.Columns.IndexOf(name)]; }
		}

		public object this[int i]
		{
			get { this.MakeSureReadDone(); return row[i]; }
		}

		public string GetDataTypeName(int i)
		{
			return m_oDataTable.Columns[i].DataType.FullName;
		}

		public string GetName(int i)
		{
			return m_oDataTable.Columns[i].ColumnName;
		}

		public int GetOrdinal(string name)
		{
			return m_oDataTable.Columns.IndexOf(name);
		}

		public bool GetBoolean(int i)
		{
			MakeSureReadDone();
			// Each typed getter unboxes with an exact cast, so a DBNull or a value of another type
			// throws InvalidCastException; check IsDBNull first.
			return (Boolean)row[i];
		}

		public byte GetByte(int i)
		{
			MakeSureReadDone();
			return (Byte)row[i];
		}

		public long GetBytes(int i, long fieldoffset, byte[] buffer, int length, int bufferoffset)
		{
			this.NotSupported();
			return 0;
		}

		public char GetChar(int i)
		{
			MakeSureReadDone();
			return (Char)row[i];
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int length, int bufferoffset)
		{
			NotSupported();
			return 0;
		}

		public IDataReader GetData(int i)
		{
			NotSupported();
			return null;
		}

		public DateTime GetDateTime(int i)
		{
			MakeSureReadDone();
			return (DateTime)row[i];
		}

		public decimal GetDecimal(int i)
		{
			MakeSureReadDone();
			return (Decimal)row[i];
		}

		public double GetDouble(int i)
		{
			MakeSureReadDone();
			return (Double)row[i];
		}

		public Type GetFieldType(int i)
		{
			return m_oDataTable.Columns[i].DataType;
		}

		public float GetFloat(int i)
		{
			MakeSureReadDone();
			return (Single)row[i];
		}

		public Guid GetGuid(int i)
		{
			MakeSureReadDone();
			return (Guid)row[i];
		}

		public short GetInt16(int i)
		{
			MakeSureReadDone();
			return (Int16)row[i];
		}

		public int GetInt32(int i)
		{
			MakeSureReadDone();
			return (Int32)row[i];
		}

		public long GetInt64(int i)
		{
			MakeSureReadDone();
			return (Int64)row[i];
		}

		public string GetString(int i)
		{
			MakeSureReadDone();
			return (String)row[i];
		}

		public object GetValue(int i)
		{
			MakeSureReadDone();
			return row[i];
		}

		public bool IsDBNull(int i)
		{
			MakeSureReadDone();
			return Convert.IsDBNull(row[i]);
		}

		public int GetValues(object[] values)
		{
			MakeSureReadDone();
			int iHighest;
			// Copies as many values as both arrays hold: for 5 columns and a 3-slot array it fills
			// 3 and returns 3.
			if (row.Length > values.Length)
				iHighest = values.Length;
			else
				iHighest = row.Length;

			for (int i = 0; i < iHighest; i++)
				values[i] = row[i];

			return iHighest;
		}
		/// <summary>
		/// Returns the reader's own buffer, not a copy, so the next Read overwrites what the caller
		/// holds.
		/// </summary>
		public object[] GetValues()
		{
			MakeSureReadDone();
			return row;
		}
		#endregion
		#region Private helpers
		protected void NotSupported()
		{
			throw new NotSupportedException();
		}
		protected void MakeSureReadDone()
		{
			// Only checks that Read has run; once Read returns false, the buffer still holds the
			// last row read.
			if (m_iIndex < 0)
				throw new DataException("Read must be performed first.");
		}

		#endregion
	}

}
