using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology
{
    public static partial class AudiogramProcessor
    {
        /// <summary>
        /// The thresholds every formula can be calculated from (see Audiogram.HasPointsAt500_1k_2k_4k).
        /// Filling these also gives the two points the DSL v5 rule asks for.
        /// </summary>
        private static readonly int[] RequiredThresholdFrequencies = new[] { 500, 1000, 2000, 4000 };

        /// <summary>
        /// The required threshold frequencies the curve has no point at.
        /// </summary>
        private static IEnumerable<int> GetMissingThresholdsForCurve(AudiogramCurve audiogramCurve, FittingFormula fittingFormula)
        {
            return RequiredThresholdFrequencies.Where(frequency => !audiogramCurve.ContainsKey(frequency)).ToArray();
        }
    }
}
