using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Zenrovio.Framework.Data.Sql;
using EngineeringFactory = Zenrovio.Dormerex.Engineering.Data.SQLite.SQLiteDatabaseFactory;

namespace Zenrovio.Dormerex.Audiology.Data.SQLite
{
    /// <summary>
    /// The SQLite database factory of the audiology data classes. Besides the product catalog
    /// given at Initialize, the parameter data classes open a second database by file name (the
    /// parameter set export); a database that ships as a schema script is built from that script
    /// the first time a connection to it is asked for.
    /// </summary>
    public class SQLiteAudiologyDatabaseFactory : IDatabaseFactory
    {
        private static readonly HashSet<string> s_builtDataSources = new HashSet<string>(StringComparer.Ordinal);

        private readonly EngineeringFactory _factory = new EngineeringFactory();

        public string ConnectionString
        {
            get { return _factory.ConnectionString; }
        }

        public string DatabasePath
        {
            get { return _factory.DatabasePath; }
        }

        public void Initialize(string connectionData)
        {
            _factory.Initialize(connectionData);
        }

        public IDbConnection GetConnection(string connectionString)
        {
            if (connectionString != _factory.ConnectionString)
            {
                string dataSource = new SQLiteConnectionStringBuilder(connectionString).DataSource;
                lock (s_builtDataSources)
                {
                    if (s_builtDataSources.Add(dataSource))
                    {
                        // The engineering factory builds a scripted database on Initialize.
                        new EngineeringFactory().Initialize(connectionString.Replace("{", "{{").Replace("}", "}}"));
                    }
                }
            }

            return _factory.GetConnection(connectionString);
        }

        public IDbCommand GetCommand(string query, IDbConnection connection)
        {
            return _factory.GetCommand(query, connection);
        }

        public IDbCommand GetCommand()
        {
            return _factory.GetCommand();
        }

        public IDbDataAdapter GetDataAdapter(IDbCommand command)
        {
            return _factory.GetDataAdapter(command);
        }
    }
}
