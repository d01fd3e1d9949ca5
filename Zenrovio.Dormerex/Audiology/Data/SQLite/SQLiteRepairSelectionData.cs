/*
 * Runs the SQL repair selection queries on SQLite by overriding only the database factory.
 */
using Zenrovio.Dormerex.Audiology.Data.Sql;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.SQLite
{
    /// <summary>
    /// SqlRepairSelectionData on the SQLite product catalog database.
    /// </summary>
    public class SQLiteRepairSelectionData : SqlRepairSelectionData
    {
        /// <summary>
        /// Initialize runs first, so the returned factory already holds the catalog's connection
        /// string.
        /// </summary>
        public override IDatabaseFactory GetDatabaseFactory(string connectionData)
        {
            IDatabaseFactory factory = new SQLiteAudiologyDatabaseFactory();
            factory.Initialize(connectionData);
            return factory;
        }
    }
}
