/*
 * Serves the SQL product family brand conversion from SQLite by overriding only the database
 * factory.
 */
using Zenrovio.Dormerex.Audiology.Data.Sql;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.SQLite
{
    /// <summary>
    /// SqlAudiologyProductFamilyBrandConversion on the SQLite product catalog database.
    /// </summary>
    public class SQLiteAudiologyProductFamilyBrandConversion : SqlAudiologyProductFamilyBrandConversion
    {
        /// <summary>
        /// A new factory is made each call and initialized with connectionData, which sets the
        /// connection string it compares against.
        /// </summary>
        public override IDatabaseFactory GetDatabaseFactory(string connectionData)
        {
            IDatabaseFactory factory = new SQLiteAudiologyDatabaseFactory();
            factory.Initialize(connectionData);
            return factory;
        }
    }
}
