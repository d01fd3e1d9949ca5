/*
 * Bundles row and column counts with a flat double array. All three are set only by the
 * constructor.
 */
namespace Zenrovio.Dormerex.Audiology
{
    public class MatrixConstructionData
    {
        public MatrixConstructionData(int rows, int columns, double[] data)
        {
            Rows = rows;
            Columns = columns;
            Data = data;
        }

        public int Rows { get; private set; }
        public int Columns { get; private set; }
        public double[] Data { get; private set; }
    }
}
