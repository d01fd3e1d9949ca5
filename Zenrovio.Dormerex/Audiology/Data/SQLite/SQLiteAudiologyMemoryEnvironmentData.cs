/*
 * Runs the SQL memory environment queries on SQLite; only the database factory is supplied here.
 */
using Zenrovio.Dormerex.Audiology.Data.Sql;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.SQLite
{
    /// <summary>
    /// SqlAudiologyMemoryEnvironmentData on the SQLite product catalog database.
    /// </summary>
    public class SQLiteAudiologyMemoryEnvironmentData : SqlAudiologyMemoryEnvironmentData
    {
        /// <summary>
        /// Asking the returned factory for a connection string other than the catalog's first sets
        /// up that data source, once per process.
        /// </summary>
        public override IDatabaseFactory GetDatabaseFactory(string connectionData)
        {
            IDatabaseFactory factory = new SQLiteAudiologyDatabaseFactory();
            factory.Initialize(connectionData);
            return factory;
        }
    }
}
