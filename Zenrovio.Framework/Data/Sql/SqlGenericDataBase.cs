using System;
using System.Data;
using System.Globalization;

namespace Zenrovio.Framework.Data.Sql
{
	/// <summary>
	/// Base clase for all SQL based <see cref="IGenericData"/> implementations
	/// </summary>
	[Serializable]
	public abstract class SqlGenericDataBase: ISqlGenericData
    {
        /// <summary>
        /// Implementations must initialize their database factory using this method.
        /// </summary>
        public abstract IDatabaseFactory GetDatabaseFactory(String connectionData);

        /// <summary>
        /// Set only by Initialize. Every member below dereferences it, so Initialize must run first
        /// or they throw NullReferenceException.
        /// </summary>
        IDatabaseFactory _databaseFactory;

        /// <summary>
        /// Creates and opens a new <see cref="IDbConnection"/> and returns it, fully initalized and ready for use.
        /// </summary>
        public IDbConnection EstablishConnection()
        {
            // The caller owns this opened connection and must pass it to ReleaseConnection.
            IDbConnection connection = _databaseFactory.GetConnection(_databaseFactory.ConnectionString);

            connection.Open();

            return connection;
        }

        /// <summary>
        /// Explicitly opens a connection to a different database.  Supplying a password when opening a new connection is optional.
        /// Call <see cref="ReleaseConnection"/> to release this connection.
        /// </summary>
        public IDbConnection EstablishConnection(String databaseFileName, String password = "")
        {
            // The file name is appended to DatabasePath with no separator, so DatabasePath must
            // end with one. E.g. "/data/app/" and "devices.db" give "Data
            // Source=/data/app/devices.db;Version=3".
            String connectionTemplate = "Data Source={0}{1};Version=3";
            var connection = String.Format(CultureInfo.InvariantCulture, connectionTemplate, _databaseFactory.DatabasePath, databaseFileName); 
            if (!String.IsNullOrEmpty(password))
                connection += ";Password=" + password;

            IDbConnection myConnection = _databaseFactory.GetConnection(connection);
            myConnection.Open();

            return myConnection;
        }


        /// <summary>
        /// Releases the connection back to the connection pool when the system is finished with this connection object.  Always call this method when
        /// the <see cref="IDbConnection"/> returned by <see cref="EstablishConnection"/> is no longer used.
        /// </summary>
        /// <param name="connection">The connection that will be released.</param>
        public void ReleaseConnection(IDbConnection connection)
        {
            // The connection must not be used after this call.
            connection.Dispose();
        }

        /// <summary>
        /// Builds an initialized <see cref="IDbCommand"/> object given a <see cref="IDbConnection"/> and a query string.
        /// N.B. need to free connection object using the .NET garbage collection using dispose or context using.
        /// </summary>
        public IDbCommand CreateCommand(String query, IDbConnection connection)
        {
            IDbCommand command = _databaseFactory.GetCommand(query, connection);

            return command;
        }

        /// <summary>
        /// Builds an initialized <see cref="IDataReader"/> for the supplied query given specified <see cref="CommandBehavior"/>
        /// </summary>
        /// <param name="query">THe SQL query which will be executed to produce the data reader object.</param>
        /// <param name="commandBehavior"><see cref="CommandBehavior"/>controls how the command is executed in the database.  Default behavior
        /// is <see cref="CommandBehavior.CloseConnection"/> which means the datareader object will automatically handle closing the connection
        /// once it is disposed or closed.
        /// </param>
        public IDataReader CreateDataReader(string query, CommandBehavior commandBehavior)
        {
            // Declared outside the try so the catch can tell how far setup got.
            IDataReader reader = null;
            IDbConnection connection = null;
            try
            {
                connection = EstablishConnection();
                // CloseConnection is always added to whatever the caller passes, so closing or
                // disposing the returned reader also closes its connection. The caller never holds
                // the connection itself.
                reader = (CreateCommand(query, connection)).ExecuteReader(commandBehavior | CommandBehavior.CloseConnection);
            }
            catch (Exception exception)
            {
                // When a reader exists, disposing it closes the connection through
                // CloseConnection. Otherwise an already assigned connection is released directly.
                if (reader != null) reader.Dispose();
                else if (connection != null) ReleaseConnection(connection);
                // Every failure, including a failed open, surfaces as DataReaderException with the
                // original as the inner exception.
                throw new DataReaderException(exception.Message, exception);
            }
            return reader;
        }

        /// <summary>
        /// Builds an initialized <see cref="IDataReader"/> for the supplied query given specified <see cref="CommandBehavior"/>
        /// </summary>
        /// <param name="query">THe SQL query which will be executed to produce the data reader object.</param>
        /// <param name="password">Optional password used for SQL Lite Database</param>
        /// <param name="databaseFileName">The name of the database file, hwne packaged with the app is located in the assets folder.
        /// e.g. "devices.db"</param>
        /// <param name="commandBehavior"><see cref="CommandBehavior"/>controls how the command is executed in the database.  Default behavior
        /// is <see cref="CommandBehavior.CloseConnection"/> which means the datareader object will automatically handle closing the connection
        /// once it is disposed or closed.
        /// </param>
        public IDataReader CreateDataReader(String databaseFileName, string password, string query, CommandBehavior commandBehavior)
        {
            IDataReader reader = null;
            IDbConnection connection = null;
            try
            {
                connection = EstablishConnection(databaseFileName, password);
                // Same rules as the overload above, applied to a connection to the named file.
                reader = (CreateCommand(query, connection)).ExecuteReader(commandBehavior | CommandBehavior.CloseConnection);
            }
            catch (Exception exception)
            {
                if (reader != null) reader.Dispose();
                else if (connection != null) ReleaseConnection(connection);
                throw new DataReaderException(exception.Message, exception);
            }
            return reader;
        }

        /// <summary>
        /// Builds an initialized <see cref="IDataReader"/> for the supplied query given specified <see cref="CommandBehavior"/>
        /// </summary>
        public IDataReader CreateDataReader(String query)
        {
            // Runs with Default plus the forced CloseConnection.
            return CreateDataReader(query, CommandBehavior.Default);
        }


        /// <summary>
        /// Releases a connection.  
        /// </summary>
        /// <param name="sender">bubbling event</param>
        /// <param name="e">Event containing the connection object to release</param>
        public void ConnectionReleasedEventHandler(Object sender, ManagedDataReader.ConnectionReleasedEventArgs e)
        {
            // The signature matches ManagedDataReader.ConnectionReleased; subscribing this method
            // makes a managed reader's close dispose its connection.
            ReleaseConnection(e.Connection);
        }

        /// <summary>
        /// Initalizes the class with the information for connecting to a SQLite database.
        /// </summary>
        public virtual void Initialize(String connectionData)
        {
            // Replaces any factory from an earlier call; later connections, commands and adapters
            // come from the new one.
            _databaseFactory = GetDatabaseFactory(connectionData);
        }

        /// <summary>
        /// Returns a connection object based on the default connection string.  This connection object is NOT opened, however.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return _databaseFactory.GetConnection(_databaseFactory.ConnectionString);
        }

        /// <summary>
        /// Returns a connection object based on the <paramref name="connectionString"/> supplied.
        /// This connection object is NOT opened, however.
        /// </summary>
        public IDbConnection GetConnection(String connectionString)
        {
            // A null or empty string falls back to the default connection string rather than
            // failing.
            if (!String.IsNullOrEmpty(connectionString))
                return _databaseFactory.GetConnection(connectionString);
            else
                return _databaseFactory.GetConnection(_databaseFactory.ConnectionString);
        }

        /// <summary>
        /// Returns a Command object used to query or command the database.
        /// </summary>
        public IDbCommand DbCommand 
        {
            get
            {
                return _databaseFactory.GetCommand();
            }
        }
        /// <summary>
        /// Returns a DataAdapter from the given command object.
        /// </summary>
        public IDbDataAdapter GetDataAdapter(IDbCommand command)
        {
            return _databaseFactory.GetDataAdapter(command);
        }

        /// <summary>
        /// Executes a scalar query and returns the result.  Connection is released once command is executed.
        /// </summary>
        public Object ExecuteScalarQuery(String query)
        {
            Object scalar = null;

            // Opened outside the try: if opening throws, there is nothing to release.
            IDbConnection connection = EstablishConnection();
            try
            {
                scalar = CreateCommand(query, connection).ExecuteScalar();
            }
            finally
            {
                // Runs even when the query throws, so after a successful open the connection is
                // disposed on every path.
                ReleaseConnection(connection);
            }

            // Under the ADO.NET contract this is null for an empty result, and DBNull.Value when
            // the first column holds NULL.
            return scalar;
        }
    }
}
