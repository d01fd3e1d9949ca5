/*
 * Resamples values known at integer frequencies onto another set of frequencies. Both array
 * overloads call the core method, which first drops NO_DATA samples. If none remain it returns all
 * NO_DATA, and if one remains it returns that value everywhere. Otherwise it dispatches to
 * piecewise-linear interpolation in log frequency or to a MathNet Akima spline. Linear
 * interpolation finds brackets with a binary search, so source frequencies must be ascending and
 * positive. The SortedList overload reuses all this to refill a curve at its own frequencies.
 */
namespace Zenrovio.Framework
{
    using MathNet.Numerics.Interpolation;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    public static class SpectralConverter
    {
        /// <summary>
        /// Marks a missing sample. It is compared exactly against the doubles and written out when
        /// no usable data remains.
        /// </summary>
        private const int NO_DATA = -32767;

        /// <summary>
        /// Uses piecewise-linear interpolation. Both extension arguments default to the
        /// ExtensionMethod zero value.
        /// </summary>
        public static double[] ConvertFrequencySet(int[] sourceFrequencies, double[] sourceValues, int[] destinationFrequencies, ExtensionMethod lowEndExtension = default(ExtensionMethod), ExtensionMethod highEndExtension = default(ExtensionMethod))
        {
            InterpolationMethod method = InterpolationMethod.PiecewiseLinear;
            return ConvertFrequencySet_CoreMethod(sourceFrequencies, sourceValues, destinationFrequencies, method, lowEndExtension, highEndExtension);
        }
        public static double[] ConvertFrequencySet(int[] sourceFrequencies, double[] sourceValues, int[] destinationFrequencies, InterpolationMethod interpolationMethod, ExtensionMethod lowEndExtension, ExtensionMethod highEndExtension)
        {
            return ConvertFrequencySet_CoreMethod(sourceFrequencies, sourceValues, destinationFrequencies, interpolationMethod, lowEndExtension, highEndExtension);
        }

        private static double[] ConvertFrequencySet_CoreMethod(int[] sourceFrequencies, double[] sourceValues, int[] destinationFrequencies, InterpolationMethod interpolationMethod, ExtensionMethod lowEndExtension, ExtensionMethod highEndExtension)
        {

            // Frequencies and values pair up by index, so lengths that differ throw before any
            // filtering.
            if (sourceFrequencies.Length != sourceValues.Length)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                    "The length of the Source Frequencies array (={0}) must equal The length of the Source Values array (= {1})",
                    sourceFrequencies.Length,
                    sourceValues.Length));
            }

            #region Remove No_Data Holes in Source Set

            // Filtering keeps the pairs in their original order, so sorted input stays sorted for
            // the binary search.
            List<int> sourceFrequenciesFilteredList = new List<int>(sourceFrequencies.Length);
            List<double> sourceValuesFilteredList = new List<double>(sourceValues.Length);

            for (int i = 0; i < sourceValues.Length; i++)
            {
                if (sourceValues[i] != NO_DATA)
                {
                    sourceFrequenciesFilteredList.Add(sourceFrequencies[i]);
                    sourceValuesFilteredList.Add(sourceValues[i]);
                }
            }

            if (sourceValuesFilteredList.Count == 0)
            {
                double[] noDataSet = new double[destinationFrequencies.Length];
                for (int i = 0; i < noDataSet.Length; i++)
                {
                    noDataSet[i] = NO_DATA;
                }
                return noDataSet;
            }
            #endregion

            int[] sourceFrequenciesFiltered = sourceFrequenciesFilteredList.ToArray();
            double[] sourceValuesFiltered = sourceValuesFilteredList.ToArray();

            double[] targetValues = new double[destinationFrequencies.Length];

            // One usable sample gives no interval to interpolate over. Every destination gets that
            // value, whatever method was requested.
            if (sourceFrequenciesFiltered.Length == 1)
            {
                for (int i = 0; i < destinationFrequencies.Length; i++)
                {
                    targetValues[i] = sourceValuesFiltered[0];
                }

                return targetValues;
            }

            switch (interpolationMethod)
            {
                case InterpolationMethod.PiecewiseLinear:
                    LinearlyInterpolateAllValues(destinationFrequencies, lowEndExtension, highEndExtension, sourceFrequenciesFiltered, sourceValuesFiltered, targetValues);
                    break;
                case InterpolationMethod.AkimaSpline:
                    SplineInterpolateAllValues(interpolationMethod, destinationFrequencies, sourceFrequenciesFiltered, sourceValuesFiltered, targetValues);
                    break;
            }

            return targetValues;
        }

        /// <summary>
        /// Converts the frequencies to doubles, fits MathNet's Akima cubic spline and evaluates it
        /// at each destination frequency; any other method fills NaN. The extension settings are
        /// not used, so points outside the source range take whatever value the spline gives.
        /// </summary>
        private static void SplineInterpolateAllValues(InterpolationMethod interpolationMethod, int[] destinationFrequencies, int[] sourceFrequenciesFiltered, double[] sourceValuesFiltered, double[] targetValues)
        {
            double[] XSourceFrequencies = new double[sourceFrequenciesFiltered.Length];
            for (int i = 0; i < XSourceFrequencies.Length; i++)
            {
                XSourceFrequencies[i] = Convert.ToDouble(sourceFrequenciesFiltered[i]);
            }
            if (interpolationMethod == InterpolationMethod.AkimaSpline)
            {
                CubicSpline CubicFit = CubicSpline.InterpolateAkima(XSourceFrequencies, sourceValuesFiltered);
                for (int i = 0; i < targetValues.Length; i++)
                {
                    targetValues[i] = CubicFit.Interpolate(Convert.ToDouble(destinationFrequencies[i]));
                }
            }
            else
            {
                for (int i = 0; i < targetValues.Length; i++)
                {
                    targetValues[i] = double.NaN;
                }
            }
        }

        /// <summary>
        /// For each destination frequency, FindInterval picks a bracketing pair of source points.
        /// It clamps to the first or last pair when the frequency lies outside the source range,
        /// and the log-frequency line through that pair gives the result. Outside the range the
        /// extension method then decides. HorizontalExtension uses the end value,
        /// ExtrapolateEndPointsWithLimits takes the smaller of the end value and the extrapolation,
        /// and any other value keeps the extrapolation.
        /// </summary>
        private static void LinearlyInterpolateAllValues(int[] destinationFrequencies, ExtensionMethod lowEndExtension, ExtensionMethod highEndExtension, int[] sourceFrequenciesFiltered, double[] sourceValuesFiltered, double[] targetValues)
        {
            for (int i = 0; i < destinationFrequencies.Length; i++)
            {
                int lowerIndex = FindInterval(sourceFrequenciesFiltered, destinationFrequencies[i]);
                int upperIndex = lowerIndex + 1;
                double xLower = sourceFrequenciesFiltered[lowerIndex];
                double xUpper = sourceFrequenciesFiltered[upperIndex];
                double yLower = sourceValuesFiltered[lowerIndex];
                double yUpper = sourceValuesFiltered[upperIndex];
                double xInside = destinationFrequencies[i];

                // A repeated source frequency would make the line's slope divide by zero, so it
                // throws and names the two indexes.
                if (sourceFrequenciesFiltered[lowerIndex] == sourceFrequenciesFiltered[upperIndex])
                {
                    throw new ArgumentException(String.Format(
                        CultureInfo.InvariantCulture,
                        "Source Frequency {0} = {1} must not be equal to Source Frequency {2} = {3})",
                        lowerIndex,
                        sourceFrequenciesFiltered[lowerIndex],
                        upperIndex,
                        sourceFrequenciesFiltered[upperIndex]));
                }

                double result = LinearlyInterpolateOneValue(xLower, yLower, xUpper, yUpper, xInside);

                if (xInside < sourceFrequenciesFiltered[0])
                {
                    var sourceValue = sourceValuesFiltered[0];
                    switch (lowEndExtension)
                    {
                        case (ExtensionMethod.HorizontalExtension):
                            result = sourceValue;
                            break;
                        case (ExtensionMethod.ExtrapolateEndPointsWithLimits):
                            // Example: an end value of 10 with an extrapolation of 14 gives 10,
                            // while an extrapolation of 6 stays 6. The curve can fall past the end
                            // value but never rise above it.
                            result = Math.Min(sourceValue, result);
                            break;
                    }
                }
                else if (xInside > (sourceFrequenciesFiltered[sourceFrequenciesFiltered.Length - 1]))
                {
                    var sourceValue = sourceValuesFiltered[sourceFrequenciesFiltered.Length - 1];
                    switch (highEndExtension)
                    {
                        case (ExtensionMethod.HorizontalExtension):
                            result = sourceValue;
                            break;
                        case (ExtensionMethod.ExtrapolateEndPointsWithLimits):
                            result = Math.Min(sourceValue, result);
                            break;
                    }
                }

                targetValues[i] = result;
            }
        }

        /// <summary>
        /// Returns the lower index of the pair that brackets the item. For arrays of two or more it
        /// is always between 0 and Length - 2. Example with {100, 200, 400}: 300 gives 1, 400 gives
        /// 1, 50 gives 0 and 500 gives 1.
        /// </summary>
        private static int FindInterval(Array sortedArray, object itemToLocate)
        {
            int returnIndex;

            int index = Array.BinarySearch(sortedArray, itemToLocate);

            if (index < 0)
            {
                // The best index is in the complement of the index value
                returnIndex = (~index) - 1;
            }
            else
            {
                returnIndex = index;
            }

            // An exact hit on the last element, or an item beyond it, would leave no upper point,
            // so this steps back one pair.
            if (returnIndex + 1 >= sortedArray.Length)
            {
                returnIndex--;
            }

            if (returnIndex < 0)
            {
                returnIndex = 0;
            }

            return returnIndex;
        }

        /// <summary>
        /// Rewrites the curve in place at its own frequencies with piecewise-linear interpolation;
        /// SortedList keys are ascending, as FindInterval requires. Points that have data reproduce
        /// themselves up to rounding, so the visible effect is that NO_DATA holes are filled from
        /// their neighbours. Holes before the first or after the last valid point follow the
        /// extension settings. If every point is NO_DATA, the curve stays all NO_DATA.
        /// </summary>
        public static void ConvertFrequencySet(SortedList<int, double> sourceCurve, ExtensionMethod lowFrequency, ExtensionMethod highFrequency)
        {
            int[] frequencies = sourceCurve.Keys.ToArray();
            double[] values = sourceCurve.Values.ToArray();

            double[] results = ConvertFrequencySet(frequencies, values, frequencies, lowFrequency, highFrequency);

            for (int i = 0; i < sourceCurve.Count; i++)
            {
                // Assigning through an existing key replaces its value and leaves the key order
                // unchanged.
                sourceCurve[frequencies[i]] = results[i];
            }
        }

        /// <summary>
        /// Interpolates linearly against the natural logarithm of frequency. Example: (1000, 10)
        /// and (2000, 20) give about 15 at 1414, because 1414 lies near their log-midpoint. All
        /// three frequencies must be positive.
        /// </summary>
        private static double LinearlyInterpolateOneValue(double xLower,
            double yLower,
            double xUpper,
            double yUpper,
            double xInside)
        {
            // float.Epsilon is the smallest positive float, so this relative-difference test trips
            // only when the bounds are equal or nearly so.
            if (Math.Abs(xLower - xUpper) / (xLower + xUpper) < float.Epsilon)
            {
                throw new ArgumentException(
                    String.Format(
                    CultureInfo.InvariantCulture,
                    "xUpper (={0}) must not be approrimately equal to xLower (={1})",
                    xUpper,
                    xLower));
            }

            if (xLower <= 0)
            {
                throw new ArgumentException(
                    String.Format(
                    CultureInfo.InvariantCulture,
                    " xLower (={0}) must be greater than zero",
                    xLower));
            }

            if (xUpper <= 0)
            {
                throw new ArgumentException(
                    String.Format(
                    CultureInfo.InvariantCulture,
                    " xUpper (={0}) must be greater than zero",
                    xUpper));
            }

            if (xInside <= 0)
            {
                throw new ArgumentException(
                    String.Format(
                    CultureInfo.InvariantCulture,
                    "xInside (={0}) must be greater than zero",
                    xInside));
            }

            xLower = Math.Log(xLower);
            xUpper = Math.Log(xUpper);
            xInside = Math.Log(xInside);

            double yDiff = yUpper - yLower;
            double xDiff = xUpper - xLower;

            return yLower + yDiff / xDiff * (xInside - xLower);
        }

    }
}
