/*
 * Gives SqlEngineeringParametersData an SQLite database: each GetDatabaseFactory call builds a new
 * SQLite factory configured from the connection data.
 */
using Zenrovio.Dormerex.Engineering.Data.Sql;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Engineering.Data.SQLite
{
    /// <summary>
    /// SqlEngineeringParametersData on an SQLite database.
    /// </summary>
    public class SQLiteEngineeringParametersData : SqlEngineeringParametersData
    {
        public override IDatabaseFactory GetDatabaseFactory(string connectionData)
        {
            IDatabaseFactory factory = new SQLiteDatabaseFactory();
            // The factory is initialized before it is returned, and none is cached between calls.
            factory.Initialize(connectionData);
            return factory;
        }
    }
}
