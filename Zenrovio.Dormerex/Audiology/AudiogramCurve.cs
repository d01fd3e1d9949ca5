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
        /// The number of points that hold a threshold (not the -32767 marker).
        /// </summary>
        public int CountOfValid
        {
            get { return this.Values.Count(point => point.Value != Constants.UNUSED_DATA); }
        }

        /// <summary>
        /// A copy with copies of the points, so changing the copy leaves this curve as it is.
        /// </summary>
        public object Clone()
        {
            var clone = new AudiogramCurve(this.Count);
            foreach (KeyValuePair<int, AudiogramPoint> point in this)
            {
                clone.Add(point.Key, new AudiogramPoint(point.Value.Value, point.Value.AudiogramPointType));
            }
            return clone;
        }

        /// <summary>
        /// The pure tone average (dB HL) of each set of frequencies, in the order of the sets,
        /// from the thresholds the curve holds at those frequencies; a set without any threshold
        /// gives the -32767 marker.
        /// </summary>
        public List<double> CalculatePureToneAverageOfAllFrequencySets(List<int[]> frequencySets)
        {
            var averages = new List<double>(frequencySets.Count);
            foreach (int[] frequencies in frequencySets)
            {
                double[] thresholds = frequencies
                    .Where(frequency => this.ContainsKey(frequency) && this[frequency].Value != Constants.UNUSED_DATA)
                    .Select(frequency => this[frequency].Value)
                    .ToArray();
                averages.Add(thresholds.Length == 0 ? Constants.UNUSED_DATA : thresholds.Average());
            }
            return averages;
        }
    }
}
