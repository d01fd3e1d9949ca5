/*
 * Exposes a DataTable as a reader by passing it to the DataReaderBase constructor.
 */
using System.Data;


namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    public class AccessDataReader : DataReaderBase
	{
        internal AccessDataReader(DataTable oTable) : base(oTable)
		{
		}
	}
}
