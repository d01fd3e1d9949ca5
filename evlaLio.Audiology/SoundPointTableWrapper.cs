/*
 * Presents a stored SoundPointTable as IRetrievedMatrices. Instances come only from FromSPT. Each
 * of the T, W and b getters decodes the stored bytes into a new MatrixConstructionData on every
 * access, so repeated reads repeat the conversion.
 */
using Zenrovio.Dormerex.Audiology;

namespace evlaLio.Audiology
{
    public class SoundPointTableWrapper : IRetrievedMatrices
    {
        private evlaLio.Data.SoundPointTable _t;

        private SoundPointTableWrapper(evlaLio.Data.SoundPointTable t)
        {
            _t = t;
        }

        public MatrixConstructionData T
        {
            get { return DataToMatrix(_t.TMatrixData); }
        }

        public MatrixConstructionData W
        {
            get { return DataToMatrix(_t.WMatrixData); }
        }

        public MatrixConstructionData b
        {
            get { return DataToMatrix(_t.bMatrixData); }
        }

        private MatrixConstructionData DataToMatrix(evlaLio.Data.MatrixData d)
        {
            return new MatrixConstructionData(d.Rows, d.Columns, evlaLio.Data.DataUtil.BytesToDouble(d.Data));
        }

        public static IRetrievedMatrices FromSPT(evlaLio.Data.SoundPointTable t)
        {
            return new SoundPointTableWrapper(t);
        }
    }

}
