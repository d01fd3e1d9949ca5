/*
 * Extends IGenericData with calls to obtain and release connections and to build commands and data
 * readers from query text.
 */
using System.Data;

namespace Zenrovio.Framework.Data.Sql
{
    public interface ISqlGenericData : IGenericData
    {
        IDbConnection EstablishConnection();
        void ReleaseConnection(IDbConnection connection);
        IDbCommand CreateCommand(string query, IDbConnection connection);
        IDataReader CreateDataReader(string query, CommandBehavior commandBehavior);
        IDataReader CreateDataReader(string query);
        /// <summary>
        /// Has the (sender, args) event-handler signature, so it can be attached as a handler for
        /// events carrying ManagedDataReader.ConnectionReleasedEventArgs.
        /// </summary>
        void ConnectionReleasedEventHandler(object sender, ManagedDataReader.ConnectionReleasedEventArgs e);
    }
}
