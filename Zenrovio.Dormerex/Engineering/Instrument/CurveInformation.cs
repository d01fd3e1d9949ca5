using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// An intermediate curve of a model calculation, kept while the model curve cache runs.
    /// </summary>
    public class CurveInformation
    {
        public CurveInformation(string name, SortedList<int, double> curve, string units, AnalysisBandwidth analysisBandwidth)
        {
            Name = name;
            Curve = curve;
            Units = units;
            AnalysisBandwidth = analysisBandwidth;
        }

        public string Name { get; private set; }

        public SortedList<int, double> Curve { get; private set; }

        public string Units { get; private set; }

        public AnalysisBandwidth AnalysisBandwidth { get; private set; }
    }
}
