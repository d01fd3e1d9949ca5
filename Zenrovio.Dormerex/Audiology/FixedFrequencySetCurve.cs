using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// A curve on a frequency set chosen when it is made. A new curve on a set of frequencies
    /// starts at 0 dB, so adding it changes nothing; a curve given on other frequencies is taken
    /// onto the set by log-frequency interpolation.
    /// </summary>
    public class FixedFrequencySetCurve : Curve
    {
        public FixedFrequencySetCurve(int[] frequencies)
            : base(frequencies, new double[frequencies.Length])
        {
        }

        public FixedFrequencySetCurve(int[] frequencies, double[] values)
            : base(frequencies, values)
        {
        }

        public FixedFrequencySetCurve(IDictionary<int, double> curve)
            : base(curve)
        {
        }

        public FixedFrequencySetCurve(IDictionary<int, double> curve, int[] frequencies)
            : base(frequencies, new Curve(curve).GetValuesForFrequencySetInterpolated(frequencies))
        {
        }

        /// <summary>
        /// The curve on the given frequencies: the values this curve holds at them, interpolated
        /// where it holds none.
        /// </summary>
        public FixedFrequencySetCurve GetSubset(int[] frequencies)
        {
            if (frequencies.All(this.ContainsKey))
            {
                return new FixedFrequencySetCurve(frequencies, frequencies.Select(frequency => this[frequency]).ToArray());
            }
            return new FixedFrequencySetCurve(this, frequencies);
        }
    }
}
