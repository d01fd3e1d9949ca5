using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Collects the curves of the model calculations made between StartCache and StopCache, so
    /// a caller can show how a result was reached. StartCache forgets the curves of an earlier run.
    /// </summary>
    public class ModelCurveCache
    {
        private readonly List<CurveInformation> m_curves = new List<CurveInformation>();

        public bool IsCaching { get; private set; }

        public IEnumerable<CurveInformation> Curves
        {
            get { return m_curves; }
        }

        public void StartCache()
        {
            m_curves.Clear();
            IsCaching = true;
        }

        public void StopCache()
        {
            IsCaching = false;
        }

        /// <summary>
        /// Keeps the curve while the cache runs; otherwise does nothing.
        /// </summary>
        public void Add(CurveInformation curveInformation)
        {
            if (IsCaching)
            {
                m_curves.Add(curveInformation);
            }
        }
    }
}
