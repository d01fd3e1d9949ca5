using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// A curve on a frequency set chosen when it is built; other frequency sets are taken from it
    /// with GetSubset.
    /// </summary>
    public class FixedFrequencySetCurve : Curve
    {
        public FixedFrequencySetCurve(SortedList<int, double> curve)
            : base(curve)
        {
        }

        public FixedFrequencySetCurve(int[] frequencies)
            : base(frequencies)
        {
        }

        /// <summary>
        /// The curve's values on the given frequencies, interpolated in log frequency where the
        /// curve has no point.
        /// </summary>
        public FixedFrequencySetCurve(Curve curve, int[] frequencies)
            : base(Curve.SpectralConvert(curve, frequencies))
        {
        }

        /// <summary>
        /// This curve on the given frequencies: the values it holds there, the others interpolated
        /// in log frequency.
        /// </summary>
        public FixedFrequencySetCurve GetSubset(int[] frequencies)
        {
            if (frequencies.All(ContainsKey))
            {
                return new FixedFrequencySetCurve(new Curve(frequencies, frequencies.Select(f => this[f]).ToArray()));
            }
            return new FixedFrequencySetCurve(this, frequencies);
        }
    }
}
