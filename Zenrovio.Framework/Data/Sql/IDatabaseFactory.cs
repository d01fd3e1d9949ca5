/*
 * Supplies connections, commands and data adapters as System.Data interfaces, set up through
 * Initialize, with read-only ConnectionString and DatabasePath properties.
 */
using System.Data;

namespace Zenrovio.Framework.Data.Sql
{
    public interface IDatabaseFactory
    {
        IDbConnection GetConnection(string connectionString);
        IDbCommand GetCommand(string query, IDbConnection connection);
        IDbCommand GetCommand();
        IDbDataAdapter GetDataAdapter(IDbCommand command);
        string ConnectionString { get; }
        string DatabasePath { get; }
        void Initialize(string connectionData);
    }
}
