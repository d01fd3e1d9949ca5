/*
 * Computes summary values over int and double arrays: sums, extreme values and their positions,
 * the largest or smallest difference between two index-aligned double arrays, and filters that
 * select elements by comparison. Every method is static, reads only its arguments and returns a
 * new value or array, so no state is shared and no call order matters. The plain Find helpers
 * return matching element values, while the MatLab-prefixed ones return the zero-based positions
 * of matches, always in ascending order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.TargetMatch
{
    public class TargetMatchingOperations
    {
        internal static int SumArray(int[] arr)
        {
            // An empty array yields 0.
            int sum = 0;
            foreach (int item in arr)
                sum += item;

            return sum;
        }
        internal static int GetMaxValue(int[] arr)
        {
            // Starting from int.MinValue means an empty array returns int.MinValue rather than
            // throwing.
            int intMaxVal = int.MinValue;

            for (int iIndex = arr.Length - 1; iIndex >= 0; iIndex--)
                if (intMaxVal < arr[iIndex])
                    intMaxVal = arr[iIndex];

            return intMaxVal;
        }
        internal static double GetMaxValue(double[] arr)
        {
            // double.MinValue is the most negative finite double, so an empty array returns it; a
            // NaN element never replaces the running maximum because comparisons with NaN are
            // false.
            double dblMaxVal = double.MinValue;

            for (int iIndex = arr.Length - 1; iIndex >= 0; iIndex--)
            {
                if (dblMaxVal < arr[iIndex])
                    dblMaxVal = arr[iIndex];
            }
            return dblMaxVal;
        }
        /// <summary>
        /// Returns the index of the largest value; scanning backward with a strict comparison keeps
        /// the highest index among ties, so {3, 5, 5} gives 2.
        /// </summary>
        internal static int GetMaxElement(int[] arr)
        {
            // For an int[] the lower bound is 0, which is also the result when the array is empty
            // or every element equals int.MinValue.
            int Val_low = arr.GetLowerBound(0);
            int tmpVal = int.MinValue;

            for (int iIndex = arr.Length - 1; iIndex >= 0; iIndex--)
            {
                if (tmpVal < arr[iIndex])
                {
                    Val_low = iIndex;
                    tmpVal = arr[iIndex];
                }
            }
            return Val_low;
        }
        internal static int GetMinValue(int[] arr)
        {
            int intMinVal = int.MaxValue;

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
            {
                if (intMinVal > arr[iIndex])
                    intMinVal = arr[iIndex];
            }
            return intMinVal;
        }
        /// <summary>
        /// Returns the index of the smallest value; the forward scan with a strict comparison keeps
        /// the lowest index among ties, so {5, 2, 2} gives 1.
        /// </summary>
        internal static int GetMinElement(int[] arr)
        {
            int Val_low = arr.GetLowerBound(0);
            // An empty array, or one holding only int.MaxValue, leaves the result at index 0.
            int tmpVal = int.MaxValue;

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
            {
                if (tmpVal > arr[iIndex])
                {
                    Val_low = iIndex;
                    tmpVal = arr[iIndex];
                }
            }
            return Val_low;
        }
        /// <summary>
        /// Each entry of range selects one position in both arrays, e.g. arr1 {5, 3}, arr2 {1, 4},
        /// range {0, 1} gives differences 4 and -1 and returns 4. An empty range returns
        /// double.MinValue, and a position outside either array throws.
        /// </summary>
        internal static double MaxDiffValueRange(double[] arr1, double[] arr2, int[] range)
        {
            ArrayList arrSub = new ArrayList();
            double maxVal = double.MinValue;

            for (int iIndex = 0; iIndex <= range.GetUpperBound(0); iIndex++)
                arrSub.Add(arr1[range[iIndex]] - arr2[range[iIndex]]);

            foreach (double dblVal in arrSub)
                if (maxVal < dblVal)
                    maxVal = dblVal;

            return maxVal;
        }
        /// <summary>
        /// Same as the range form but over the inclusive span min..max; if min exceeds max the loop
        /// never runs and double.MinValue is returned.
        /// </summary>
        internal static double MaxDiffValueMinMax(double[] arr1, double[] arr2, int min, int max)
        {
            List<double> arrSub = new List<double>();
            double maxVal = double.MinValue;

            for (int iIndex = min; iIndex <= max; iIndex++)
                arrSub.Add(arr1[iIndex] - arr2[iIndex]);

            foreach (double dblVal in arrSub)
            {
                if (maxVal < dblVal)
                    maxVal = dblVal;
            }
            return maxVal;
        }
        /// <summary>
        /// Mirror of the maximum form: with the earlier example it returns -1, and an empty range
        /// returns double.MaxValue.
        /// </summary>
        internal static double MinDiffValueRange(double[] arr1, double[] arr2, int[] range)
        {
            List<double> arrSub = new List<double>();
            double minVal = double.MaxValue;

            for (int iIndex = 0; iIndex <= range.GetUpperBound(0); iIndex++)
                arrSub.Add(arr1[range[iIndex]] - arr2[range[iIndex]]);

            foreach (double item in arrSub)
                if (minVal > item)
                    minVal = item;

            return minVal;
        }
        /// <summary>
        /// Inclusive span min..max; min greater than max returns double.MaxValue.
        /// </summary>
        internal static double MinDiffValueMinMax(double[] arr1, double[] arr2, int min, int max)
        {
            List<double> arrSub = new List<double>();
            double minVal = double.MaxValue;

            for (int iIndex = min; iIndex <= max; iIndex++)
                arrSub.Add(arr1[iIndex] - arr2[iIndex]);

            foreach (double dblVal in arrSub)
            {
                if (minVal > dblVal)
                    minVal = dblVal;
            }
            return minVal;
        }
        /// <summary>
        /// Selects values in the half-open interval (argLow, argHigh], keeping their original
        /// order; {4, 7, 9} with 4 and 9 gives {7, 9}.
        /// </summary>
        internal static int[] FindBetween(int[] arr, int argLow, int argHigh)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] > argLow && arr[iIndex] <= argHigh)
                    list.Add(arr[iIndex]);

            return list.ToArray();
        }
        /// <summary>
        /// The result repeats arg once per match, so its length is the match count.
        /// </summary>
        internal static int[] FindEQ(int[] arr, int arg)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] == arg)
                    list.Add(arr[iIndex]);

            return list.ToArray();
        }
        internal static int[] FindLTE(int[] arr, int arg)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] <= arg)
                    list.Add(arr[iIndex]);

            return list.ToArray();
        }
        /// <summary>
        /// Returns positions, not values: {2, 5, 2} with 2 gives {0, 2}.
        /// </summary>
        internal static int[] MatLabFindEQ(int[] arr, int arg)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] == arg)
                    list.Add(iIndex);

            return list.ToArray();
        }
        /// <summary>
        /// Same half-open test as the value filter but returns positions: {4, 7, 9} with 4 and 9
        /// gives {1, 2}.
        /// </summary>
        internal static int[] MatLabFindGreaterThanLessThanOrEqual(int[] arr, int argLow, int argHigh)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] > argLow && arr[iIndex] <= argHigh)
                    list.Add(iIndex);

            return list.ToArray();
        }
        /// <summary>
        /// Closed interval, so both bounds match: {4, 7, 9} with 4 and 9 gives {0, 1, 2}.
        /// </summary>
        internal static int[] MatLabFindBetweenEQ(int[] arr, int argLow, int argHigh)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] >= argLow && arr[iIndex] <= argHigh)
                    list.Add(iIndex);

            return list.ToArray();
        }
        internal static int[] MatLabFindGreaterThan(int[] arr, int arg)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] > arg)
                    list.Add(iIndex);

            return list.ToArray();
        }
        internal static int[] MatLabFindLessThan(int[] arr, int arg)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] < arg)
                    list.Add(iIndex);

            return list.ToArray();
        }
        /// <summary>
        /// An empty array or no match yields an empty array rather than null, as with every filter
        /// here.
        /// </summary>
        internal static int[] MatLabFindLessThanEQ(int[] arr, int arg)
        {
            List<int> list = new List<int>();

            for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                if (arr[iIndex] <= arg)
                    list.Add(iIndex);

            return list.ToArray();
        }
    }
}
