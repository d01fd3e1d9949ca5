using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Engineering.Data.SQLite
{
    /// <summary>
    /// Hands out SQLite connections, commands and data adapters for the engineering data classes.
    /// </summary>
    /// <remarks>
    /// The connection data is an SQLite connection string in which {0} stands for DatabasePath,
    /// the folder the application's data files are copied to. A database that ships as a schema
    /// script (an embedded "name.sql" for "name.db") is built from that script before the first
    /// connection, and built again whenever the shipped script changes.
    /// </remarks>
    public class SQLiteDatabaseFactory : IDatabaseFactory
    {
        private static readonly object s_buildLock = new object();

        public SQLiteDatabaseFactory()
        {
            this.DatabasePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar;
        }

        public string ConnectionString { get; private set; }

        public string DatabasePath { get; private set; }

        public void Initialize(string connectionData)
        {
            this.ConnectionString = string.Format(CultureInfo.InvariantCulture, connectionData, this.DatabasePath);

            BuildFromSchemaScript(new SQLiteConnectionStringBuilder(this.ConnectionString).DataSource);
        }

        public IDbConnection GetConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        public IDbCommand GetCommand(string query, IDbConnection connection)
        {
            return new SQLiteCommand(query, (SQLiteConnection)connection);
        }

        public IDbCommand GetCommand()
        {
            return new SQLiteCommand();
        }

        public IDbDataAdapter GetDataAdapter(IDbCommand command)
        {
            return new SQLiteDataAdapter((SQLiteCommand)command);
        }

        /// <summary>
        /// Builds the database file from the schema script shipped for it, unless the file was
        /// already built from the same script (a copy of which is kept beside it as "name.db.sql").
        /// A database with no shipped script is left as it is.
        /// </summary>
        private static void BuildFromSchemaScript(string databaseFile)
        {
            string script;
            using (Stream stream = typeof(SQLiteDatabaseFactory).Assembly.GetManifestResourceStream(Path.GetFileNameWithoutExtension(databaseFile) + ".sql"))
            {
                if (stream == null)
                {
                    return;
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    script = reader.ReadToEnd();
                }
            }

            string builtScript = databaseFile + ".sql";

            lock (s_buildLock)
            {
                if (File.Exists(databaseFile) && File.Exists(builtScript) && File.ReadAllText(builtScript) == script)
                {
                    return;
                }

                string newDatabase = databaseFile + ".new";
                File.Delete(newDatabase);

                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
                builder.DataSource = newDatabase;
                using (SQLiteConnection connection = new SQLiteConnection(builder.ConnectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(script, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                File.Move(newDatabase, databaseFile, true);
                File.WriteAllText(builtScript, script);
            }
        }
    }
}
