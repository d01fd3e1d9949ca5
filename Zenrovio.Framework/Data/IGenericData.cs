using System.Data;

namespace Zenrovio.Framework.Data
{
    /// <summary>
    /// The summaries below spell out the order callers must follow.
    /// </summary>
    public interface IGenericData
    {
        /// <summary>
        /// Must be called after object constructed for legacy reasons. new code should init in ctor.
        /// </summary>
        /// <param name="AdditionalData"></param>
        void Initialize(string AdditionalData);

        /// <summary>
        /// For legacy reasons, implementation may initialize connection if it attempts to create new connections.
        /// </summary>
        /// <returns></returns>
        IDbConnection GetConnection();

        /// <summary>
        /// Returns a new db connection using the connection string path.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        IDbConnection GetConnection(string connectionString);

        /// <summary>
        /// For legacy reasons. DbCommand objects are no longer intended to be shared, use below method.
        /// It is still exposed in IGenericData interface because it is not known if there are lingering references
        /// to this property in unintended places. IGenericData to be removed entirely in future versions.
        /// </summary>
        IDbCommand DbCommand { get; } 

        /// <summary>
        /// Returns a data adapter for use in generating tabular results.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        IDbDataAdapter GetDataAdapter(IDbCommand command);
    }
}
