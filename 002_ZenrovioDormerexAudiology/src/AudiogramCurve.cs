using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The audiogram points of one curve of one side, sorted by frequency (Hz).
    /// </summary>
    public class AudiogramCurve : SortedList<int, AudiogramPoint>, ICloneable
    {
        public AudiogramCurve()
        {
        }

        public AudiogramCurve(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// A curve with a Normal point of 0 dB at each of the frequencies, for the caller to set.
        /// </summary>
        public AudiogramCurve(IEnumerable<int> frequencies)
        {
            foreach (int frequency in frequencies)
            {
                this.Add(frequency, new AudiogramPoint(0));
            }
        }

        /// <summary>
        /// A copy with copies of the points, so changing a point of the copy leaves this curve as
        /// it is.
        /// </summary>
        public object Clone()
        {
            AudiogramCurve copy = new AudiogramCurve(this.Count);
            foreach (KeyValuePair<int, AudiogramPoint> point in this)
            {
                copy.Add(point.Key, new AudiogramPoint(point.Value.Value, point.Value.AudiogramPointType));
            }
            return copy;
        }

        /// <summary>
        /// The pure-tone average (the mean threshold) of each set of frequencies, in the order of the
        /// sets. Frequencies the curve has no point at are left out of their set's average; a set
        /// with none of its frequencies gives NaN.
        /// </summary>
        public List<double> CalculatePureToneAverageOfAllFrequencySets(IEnumerable<int[]> frequencySets)
        {
            List<double> averages = new List<double>();
            foreach (int[] frequencies in frequencySets)
            {
                double[] thresholds = frequencies.Where(this.ContainsKey).Select(frequency => this[frequency].Value).ToArray();
                averages.Add(thresholds.Length == 0 ? double.NaN : thresholds.Average());
            }
            return averages;
        }
    }
}
