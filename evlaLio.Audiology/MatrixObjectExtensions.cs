/*
 * Converts matrices both ways between MatrixConstructionData and MatrixData, copying rows and
 * columns and turning the double values into bytes and back through DataUtil.
 */
using Zenrovio.Dormerex.Audiology;

namespace evlaLio.Audiology
{
	public static class MatrixObjectExtensions
	{
		public static evlaLio.Data.MatrixData ToMD(this Zenrovio.Dormerex.Audiology.MatrixConstructionData mcd)
		{
			return new evlaLio.Data.MatrixData
			{
				Rows = mcd.Rows,
				Columns = mcd.Columns,
				Data = evlaLio.Data.DataUtil.DoubleToBytes(mcd.Data)
			};
		}

		public static Zenrovio.Dormerex.Audiology.MatrixConstructionData ToMCD(this evlaLio.Data.MatrixData md)
		{
			return new Zenrovio.Dormerex.Audiology.MatrixConstructionData(md.Rows, md.Columns, evlaLio.Data.DataUtil.BytesToDouble(md.Data));
		}
	}
}
