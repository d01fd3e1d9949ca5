/*
 * Internal helper pairing a reader-to-DataSet conversion with its reverse; as written, both return
 * null for any arguments.
 */
using System;
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
	class DataConversions
	{
		public DataSet DataReaderToDataSet(IDataReader Reader, String DataSetName, String TableName)
		{
			return null;
		}
		public IDataReader DataSetToDataReader(String TableName, DataSet Set)
		{
			return null;
		}
	}
}
