/*
 * Exposes an in-memory DataTable through the forward-only IDataReader contract, so code written
 * against readers can walk a table one row at a time. Read copies the current DataRow into a
 * reusable object array, and every value getter reads from that array after MakeSureReadDone
 * confirms that a Read has happened. The table reference, the row buffer, the closed flag and the
 * row index are shared state: Read advances it, and Close or Dispose ends it. Subclasses supply
 * the table through the protected constructor.
 */
using System;
using System.Data;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.Data
{
    public class DataReaderBase : IDataReader
    {
        protected DataTable m_oDataTable;
        /// <summary>
        /// Holds the current row's values. It is allocated on the first Read with one slot per
        /// column and is overwritten in place on each later Read.
        /// </summary>
        protected object[] row;
        protected bool m_bClosed = true;
        /// <summary>
        /// A value of -1 means no Read has happened yet. After that it is the index of the current
        /// row, and it can pass the row count once the table is used up.
        /// </summary>
        protected int m_iIndex = -1;

        /// <summary>
        /// A null table leaves the reader closed, so the first Read throws a DataException instead
        /// of touching the table.
        /// </summary>
        protected DataReaderBase(DataTable oTable)
        {
            m_oDataTable = oTable;
            if (m_oDataTable != null)
                m_bClosed = false;
        }

        #region IDataRecord Members

        /// <summary>
        /// Always -1, the IDataReader value for a reader that changes no rows; Depth 0 and
        /// NextResult false likewise mark a single flat result set.
        /// </summary>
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

        /// <summary>
        /// Example with a two-row table: the first call allocates the buffer and loads row 0, and
        /// the second loads row 1. The third moves the index to 2 and returns false without
        /// clearing the buffer, so the getters still return row 1's values.
        /// </summary>
        public bool Read()
        {
            int i = 0;

            if (m_bClosed) throw new DataException("Reader is closed.");

            if (m_iIndex < 0)
            {
                this.row = new object[m_oDataTable.Columns.Count];
                m_iIndex = 0;
            }
            else
            {
                m_iIndex++;
            }

            if (m_iIndex >= m_oDataTable.Rows.Count)
            {
                return false;
            }

            DataRow Row = m_oDataTable.Rows[m_iIndex];
            for (i = 0; i < m_oDataTable.Columns.Count; i++)
            {
                row[i] = Row[i];
            }

            return true;
        }

        public int Depth
        {
            get { return 0; }
        }

        /// <summary>
        /// Builds one string-typed column for each source column name and adds no rows.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            DataTable oTable = new DataTable();
            oTable.Locale = CultureInfo.InvariantCulture;

            foreach (DataColumn name in m_oDataTable.Columns)
            {
                oTable.Columns.Add(name.ColumnName, typeof(String));
            }

            return oTable;
        }

        #endregion

        #region IDataReader Members

        public void Dispose()
        {
            m_bClosed = true;
            m_oDataTable = null;
        }

        public int FieldCount
        {
            get { return m_oDataTable.Columns.Count; }
        }

        /// <summary>
        /// An unknown name makes IndexOf return -1, and once a Read has happened the int indexer
        /// then throws IndexOutOfRangeException on row[-1].
        /// </summary>
        public object this[string name]
        {
            get
            {
                return this[m_oDataTable.Columns.IndexOf(name)];
            }
        }

        public object this[int i]
        {
            get
            {
                MakeSureReadDone();
                return this.row[i];
            }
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

        /// <summary>
        /// Each typed getter unboxes with a direct cast, so the stored value must be exactly that
        /// type. An int column read through GetInt64, or a DBNull value read through any typed
        /// getter, throws InvalidCastException, so check IsDBNull first.
        /// </summary>
        public bool GetBoolean(int i)
        {
            MakeSureReadDone();
            return (bool)(this.row[i]);
        }

        public byte GetByte(int i)
        {
            MakeSureReadDone();
            return (byte)(this.row[i]);
        }

        /// <summary>
        /// Byte access, char access and nested-reader access throw NotSupportedException through
        /// NotSupported; the return statement after that call is never reached.
        /// </summary>
        public long GetBytes(int i, long fieldoffset, byte[] buffer, int length, int bufferoffset)
        {
            NotSupported();
            return 0;
        }

        public char GetChar(int i)
        {
            MakeSureReadDone();
            return (char)(this.row[i]);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int length, int bufferoffset)
        {
            NotSupported();
            return 0;
        }

        public IDataReader GetData(int i)
        {
            NotSupported();
            return (IDataReader)null;
        }

        public DateTime GetDateTime(int i)
        {
            MakeSureReadDone();
            return (DateTime)(this.row[i]);
        }

        public decimal GetDecimal(int i)
        {
            MakeSureReadDone();
            return (decimal)(this.row[i]);
        }

        public double GetDouble(int i)
        {
            MakeSureReadDone();
            return (double)(this.row[i]);
        }

        public Type GetFieldType(int i)
        {
            return m_oDataTable.Columns[i].DataType;
        }

        public float GetFloat(int i)
        {
            MakeSureReadDone();
            return (float)(this.row[i]);
        }

        public Guid GetGuid(int i)
        {
            MakeSureReadDone();
            return (Guid)(this.row[i]);
        }

        public short GetInt16(int i)
        {
            MakeSureReadDone();
            return (short)(this.row[i]);
        }

        public int GetInt32(int i)
        {
            MakeSureReadDone();
            return (int)(this.row[i]);
        }

        public long GetInt64(int i)
        {
            MakeSureReadDone();
            return (long)(this.row[i]);
        }

        public string GetString(int i)
        {
            MakeSureReadDone();
            return (string)(this.row[i]);
        }

        public object GetValue(int i)
        {
            MakeSureReadDone();
            return this.row[i];
        }

        public bool IsDBNull(int i)
        {
            MakeSureReadDone();
            return Convert.IsDBNull(this.row[i]);
        }

        /// <summary>
        /// Copies the smaller of the row width and the array length. With five columns and a
        /// three-slot array, it fills three slots and returns 3.
        /// </summary>
        public int GetValues(object[] values)
        {
            MakeSureReadDone();
            int i;
            int max;
            if (this.row.Length > values.Length)
            {
                max = values.Length;
            }
            else
            {
                max = this.row.Length;
            }
            for (i = 0; i < max; i++)
            {
                values[i] = this.row[i];
            }
            return max;
        }

        /// <summary>
        /// Returns the buffer itself, not a copy, so a caller that keeps it sees its contents
        /// change on the next Read.
        /// </summary>
        public object[] GetValues()
        {
            MakeSureReadDone();
            return this.row;
        }

        #endregion

        #region Helper Methods

        protected void NotSupported()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checks only that Read has run, not that the reader is still open or still on a row.
        /// </summary>
        protected void MakeSureReadDone()
        {
            if (m_iIndex < 0) throw new DataException("Read must be performed first.");
        }

        #endregion

    }
}
