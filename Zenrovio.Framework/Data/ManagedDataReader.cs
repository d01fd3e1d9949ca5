using System;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

namespace Zenrovio.Framework.Data
{
	/// <summary>
	/// Helps track and manage <see cref="IDataReader"/> and <see cref="IDbConnection">IDB Connection</see> objects during
	/// their lifetimes.  Primary function is to release unreleased connections upon reader clean up.  Releasing the object 
	/// before it is collected is a problem for using connection pools.
	/// </summary>
	public class ManagedDataReader : IDataReader, IDisposable
	{

		/// <summary>
		/// Every data member below forwards to this reader unchanged; this class adds only the
		/// close and release bookkeeping.
		/// </summary>
		IDataReader m_reader;
		IDbConnection m_connection;
		/// <summary>
		/// Makes sure ConnectionReleased fires at most once, however many times Close or Dispose
		/// run.
		/// </summary>
		bool m_connectionReleased;
		StackTrace m_callStack;

		/// <summary>
		/// Instantiate with the reader and connection created by a database factory to ensure proper management and release of
		/// database constructs.
		/// </summary>
		public ManagedDataReader(IDataReader reader, IDbConnection connection)
		{
			// The connection is only handed to ConnectionReleased subscribers; nothing in this
			// class closes or disposes it itself.
			m_connection = connection;
			m_reader = reader;
			//track stack since we will not specify a debug or trace name
			m_callStack = new StackTrace(true);

		}

		/// <summary>
		/// Disposes of the reader and releases the connection object
		/// </summary>
		private void MyDispose()
		{
			// Order matters: the reader is closed and the release event raised first, so
			// subscribers get the connection while the reader is closed but not yet disposed.
			CleanUpPrivateObjects();
			DisposeOfPrivateObjects();
		}

		/// <summary>
		/// Releases the connection referenc and notifies to connection release
		/// </summary>
		private void CleanUpPrivateObjects()
		{
			// Skips Close when the reader already reports closed, so Close followed by Dispose
			// does not close it twice.
			if (!m_reader.IsClosed)
			{
				m_reader.Close();
			}
			// The flag is set before the event is raised, so a handler that calls Close or Dispose
			// on this reader again does not raise it a second time.
			if (!m_connectionReleased)
			{
				m_connectionReleased = true;
				var args = new ConnectionReleasedEventArgs(m_connection);
				OnConnectionReleased(args);
			}
		}

		/// <summary>
		/// Disposes the reader internal components.  
		/// </summary>
		private void DisposeOfPrivateObjects()
		{
			// Unlike the guarded steps above, this runs on every Dispose, so the wrapped reader
			// must accept repeated Dispose calls.
			m_reader.Dispose();
		}

		/// <summary>
		/// Builds a debug message of the stack trace that lead to this instance
		/// </summary>
		private string BuildDebugMessage()
		{
			StringBuilder message = new StringBuilder();
			message.Append("Reader was not properly closed.  Reader was constructed by:");
			message.Append("\n");
			for (int i = 0; i < m_callStack.FrameCount; i++)
			{
				StackFrame frame = m_callStack.GetFrame(i);
				// Get the Method information            
				MethodBase method = frame.GetMethod();

				string declaringClass;
				// Display method name
				
				if (method.DeclaringType != null)
				{
					declaringClass = method.DeclaringType.Name;
				}
				else
				{
					// Dynamic and global methods have no declaring type.
					declaringClass = "<null>";
				}
				// Invariant culture keeps the message the same on every device locale.
				message.AppendFormat(CultureInfo.InvariantCulture, "{0}.{1} in file: {2}, line {3}{4}",
										declaringClass, method.Name,
										frame.GetFileName(),
										frame.GetFileLineNumber(),
										"\n");
			}
			return message.ToString();
		}

		/// <summary>
		/// Number of rows changed, inserted or deleted by the executed statement.
		/// </summary>
		public int RecordsAffected
		{
			get { return m_reader.RecordsAffected; }
		}

		/// <summary>
		/// Indicates that the <see cref="IDataReader"/> object has been closed.
		/// </summary>
		public bool IsClosed
		{
			get { return m_reader.IsClosed; }
		}

		/// <summary>
		/// Advances the reader to the next result set.
		/// </summary>
		public bool NextResult()
		{
			return m_reader.NextResult();
		}

		/// <summary>
		/// Releases the reference to the connection, forcing its release from the connection 
		/// pool.
		/// </summary>
		public void Close()
		{
			// Close and Dispose share the release logic; Close leaves the wrapped reader
			// undisposed.
			CleanUpPrivateObjects();
		}

		/// <summary>
		/// Reads the next record from the table, if there is one available.  Returns true if 
		/// another record is available, and false otherwise.
		/// </summary>
		public bool Read()
		{
			return m_reader.Read();
		}

		/// <summary>
		/// Depth of readers.  A nested table is in readers deeper than the main table.
		/// </summary>
		public int Depth
		{
			get { return m_reader.Depth; }
		}

		/// <summary>
		/// Table schema.
		/// </summary>
		public DataTable GetSchemaTable()
		{
			return m_reader.GetSchemaTable();
		}

		/// <summary>
		/// Disposes the reader releasing all references to unmanaged code.  If the reader has not been closed, it closes the 
		/// reader and connection appropriately.
		/// </summary>
		public void Dispose()
		{
			MyDispose();
			// Dispose has already done the cleanup, so finalization is skipped for this instance.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the int in the specific column index
		/// </summary>
		public int GetInt32(int i)
		{
			return m_reader.GetInt32(i);
		}

		/// <summary>
		/// Returns the specified column object.
		/// </summary>
		public object this[string name]
		{
			get { return m_reader[name]; }
		}

		/// <summary>
		/// Explicit implementation: the int indexer is reachable only through an IDataRecord or
		/// IDataReader reference, while the string indexer is public.
		/// </summary>
		object IDataRecord.this[int i]
		{
			get { return m_reader[i]; }
		}

		public object GetValue(int i)
		{
			return m_reader.GetValue(i);
		}

		public bool IsDBNull(int i)
		{
			return m_reader.IsDBNull(i);
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			return m_reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);

		}

		public byte GetByte(int i)
		{
			return m_reader.GetByte(i);
		}

		public Type GetFieldType(int i)
		{
			return m_reader.GetFieldType(i);
		}

		public decimal GetDecimal(int i)
		{
			return m_reader.GetDecimal(i);
		}

		public int GetValues(object[] values)
		{
			return m_reader.GetValues(values);
		}

		public string GetName(int i)
		{
			return m_reader.GetName(i);
		}

		public int FieldCount
		{
			get { return m_reader.FieldCount; }
		}

		public long GetInt64(int i)
		{
			return m_reader.GetInt64(i);
		}

		public double GetDouble(int i)
		{
			return m_reader.GetDouble(i);
		}

		public bool GetBoolean(int i)
		{
			return m_reader.GetBoolean(i);
		}

		public Guid GetGuid(int i)
		{
			return m_reader.GetGuid(i);
		}

		public DateTime GetDateTime(int i)
		{
			return m_reader.GetDateTime(i);
		}

		public int GetOrdinal(string name)
		{
			return m_reader.GetOrdinal(name);
		}

		public string GetDataTypeName(int i)
		{
			return m_reader.GetDataTypeName(i);
		}

		public float GetFloat(int i)
		{
			return m_reader.GetFloat(i);
		}

		public IDataReader GetData(int i)
		{
			return m_reader.GetData(i);
		}

		public long GetChars(int i, long fieldoffset,char[] buffer, int bufferoffset, int length)
		{
			return m_reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
		}

		public string GetString(int i)
		{
			return m_reader.GetString(i);
		}

		public char GetChar(int i)
		{
			return m_reader.GetChar(i);
		}

		public short GetInt16(int i)
		{
			return m_reader.GetInt16(i);
		}

		/// <summary>
		/// Handles releasing a db connection when the reader is disposed.
		/// </summary>
		public delegate void ConnectionReleasedEventHandler(object sender, ConnectionReleasedEventArgs e);
		/// <summary>
		/// Fired when the underlying connection owned by this reader is released from the connection pool and available for re-use
		/// </summary>
		public event ConnectionReleasedEventHandler ConnectionReleased;
		/// <summary>
		/// Fires the <see cref="ConnectionReleased"/> event
		/// </summary>
		void OnConnectionReleased(ConnectionReleasedEventArgs e)
		{
			// With no subscriber nothing closes the connection here; releasing it is left entirely
			// to the handler.
			if (ConnectionReleased != null)
			{
				ConnectionReleased(this, e);
			}
		}


		/// <summary>
		/// Carries the released connection in a custom event args object. 
		/// </summary>
		public class ConnectionReleasedEventArgs : EventArgs
		{
			IDbConnection m_connection;
			/// <summary>
			/// Instantiates the class with the released connection.
			/// </summary>
			/// <param name="connection">Released <see cref="IDbConnection"/></param>
			public ConnectionReleasedEventArgs(IDbConnection connection)
			{
				m_connection = connection;
			}
			/// <summary>
			/// Released <see cref="IDbConnection"/>
			/// </summary>
			public IDbConnection Connection
			{
				get { return m_connection; }
			}
		}
	}




}
