using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology
{
    [Serializable]
    public class Curve : SortedList<int, double>, IEnumerable<int>, IEnumerable, ICloneable
    {
        #region Constants and Fields

        public const double INVALIDVALUE = -1.0;

        private Curve m_inputLevels;

        private const int m_position = -1;
        private double m_constantInputLevel = Constants.UNUSED_DATA;
        
        #endregion Constants and Fields

        #region Constructors

        public Curve()
            : base(83)
        {
        }

        public Curve(ICollection<int> keys) : base(keys.Count)
        {
            foreach (int key in keys)
            {
                base.Add(key, Constants.UNUSED_DATA);
            }
        }

        public Curve(int[] keys) : base(keys.Length)
        {
            int count = keys.Length;
            for (int i = 0; i < count; i++)
            {
                base.Add(keys[i], Constants.UNUSED_DATA);
            }
        }

        public Curve(int[] keys, double[] values) : base(keys.Length)
        {
            int count = keys.Length;
            for (int i = 0; i < count; i++)
            {
                base.Add(keys[i], values[i]);
            }
        }

        public Curve(int capacity)
            : base(capacity)
        {
        }

        public Curve(IDictionary<int, double> dict) : base(dict)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Frequency 0 is pulled out before the spectral conversion and put back afterwards, so it
        /// never takes part in the log-frequency interpolation. The result is copied back by
        /// position, which relies on the copy keeping the same keys in the same sorted order.
        /// </summary>
        public void InterpolateMissingUsingLog10()
        {
            if (ContainsKey(0))
            {
                Curve curveCopy = CloneCurve();
                var alphaData = curveCopy[0];
                curveCopy.Remove(0);
                SpectralConverter.ConvertFrequencySet(curveCopy, default(ExtensionMethod), default(ExtensionMethod));
                curveCopy.Add(0, alphaData);
                // Keys come from this curve and values from the copy. Both are sorted, so the copy
                // must end up with exactly the same key set for the pairing to line up.
                TransferValuesIn(Keys.ToArray(), curveCopy.Values.ToArray());
            }
            else
            {
                SpectralConverter.ConvertFrequencySet(this, default(ExtensionMethod), default(ExtensionMethod));
            }
        }

        public void InteroplateMissingUseingLog10()
        {
            InterpolateMissingUsingLog10();
        }

        /// <summary>
        /// Fills every entry equal to interpolateOutValue by linear interpolation between the
        /// nearest valid neighbours. Leading gaps copy the first valid value and trailing gaps copy
        /// the last one. A curve with no valid entry is left untouched.
        /// </summary>
        private void InterpolateMissing(double interpolateOutValue)
        {
            var firstValid = 0;
            var lastValidIndex = 0;
            int indexCount = Count;

            // find the first valid index.
            for (; firstValid < indexCount && GetByIndex(firstValid) ==  interpolateOutValue; firstValid++)
            {
            }

            if (firstValid < indexCount)
            {
                // fill any earlier indices with the same value.
                for (int index = 0; index < firstValid; index++)
                {
                    // Leading gaps take the first valid level, so the curve is flat below its
                    // lowest measured point.
                    SetByIndex(index, GetByIndex(firstValid));
                }
                
                // loop through the valid data and interoperate the other values
                while (firstValid < indexCount)
                {
                    // lastValidIndex always trails firstValid, so the fill loop after the while
                    // covers only the gap after the final valid point.
                    lastValidIndex = firstValid;
                    firstValid++;
                    for (; firstValid < indexCount && GetByIndex(firstValid) ==  interpolateOutValue; firstValid++)
                    {
                    } 

                    if (firstValid < indexCount)
                    {
                        // now lastValidIndex is the frequency of the first valid curve at or above the indexCount.
                        // So lastvalid index references the actual level at lastValidIndex.
                        for (int index = lastValidIndex + 1; index < firstValid; index++)
                        {
                            // Interpolation uses the key values, not the index positions, so
                            // uneven frequency spacing is respected.
                            SetByIndex(index, InteroperateLevelByFreq(GetByIndex(lastValidIndex), GetByIndex(firstValid),
                                        GetKey(lastValidIndex),  GetKey(firstValid),  GetKey(index)));
                        }
                    }
                }

                // any remaining, set the same level as the last specified.
                for (int index = lastValidIndex + 1; index < firstValid; index++)
                {
                    // Trailing gaps hold the last valid level flat.
                    SetByIndex(index, GetByIndex(lastValidIndex));
                }
            }
        }
        /// <summary>
        ///   creates linear interoperated values of the level data based on specified frequencies.
        /// </summary>
        public void InteroplateMissing()
        {
            InterpolateMissing(Constants.UNUSED_DATA);
        }

        public void InteroplateMissing(double interpolatedValue)
        {
            InterpolateMissing(interpolatedValue);
        }

        // will place a value at the given index if that index has no data curently
        public void InterpolateAt(int frequency)
        {
            // The frequency must already be a key, because the indexer throws otherwise.
            if (Count > 0)
            {
                if (this[frequency] == Constants.UNUSED_DATA)
                {
                    // We need to find the first non-negative value index from the frequency
                    int freqIndex = IndexOfKey(frequency);
                    // At the first key the index is clamped to 0. The same clamping applies at
                    // the last key for the search upward.
                    int prevFreq = GetKey(Math.Max(freqIndex-1, 0));
                    // Walks down until a valid level is found or index 0 is reached. If none is
                    // valid, prevFreq may still point at missing data, and InteroperateLevelByFreq
                    // then uses whichever side is valid.
                    while (this[prevFreq] == Constants.UNUSED_DATA && freqIndex>0)
                    {
                        --freqIndex;
                        prevFreq = GetKey(freqIndex);
                    }
                    
                    // We need to find the next non-negative value index from the frequency
                    freqIndex = IndexOfKey(frequency);
                    int nextFreq = GetKey(Math.Min(freqIndex+1, Count-1));
                    while (this[nextFreq] == Constants.UNUSED_DATA && freqIndex<Count-1)
                    {
                        ++freqIndex;
                        nextFreq = GetKey(freqIndex);
                    }
                    
                    // Set the value
                    int freq = frequency;
                    double prevLevel = this[prevFreq];
                    double nextLevel = this[nextFreq];
                    this[frequency] = InteroperateLevelByFreq(prevLevel, nextLevel, prevFreq, nextFreq, freq);
                }
            }
        }

        /// <summary>
        /// Returns the exact level on a key match. Between keys it interpolates linearly, and
        /// outside the key range it uses the clamped end pair, which yields that end's level.
        /// </summary>
        public double InterpolateToFrequency(int frequency)
        {
            int lefIndex;
            int rightIndex;
            double level = Constants.UNUSED_DATA;

            if (GetSourroundingIndices(frequency, out lefIndex, out rightIndex))
            {
                level = GetByIndex(lefIndex);
            }
            else
            {
                double leftIndexValue = GetByIndex(lefIndex);
                double rightIndexValue = GetByIndex(rightIndex);
                double leftIndexKey = GetKey(lefIndex);
                double rightIndexKey = GetKey(rightIndex);
                level = InteroperateLevelByFreq(leftIndexValue, rightIndexValue,
                                leftIndexKey, rightIndexKey, frequency);
            }

            return level;
        }

        // Should always be rounded down
        public int IndexFromFrequency(double FreqIndex)
        {
            // UNUSED_DATA doubles as the "no exact key" result, so callers compare the returned
            // index with it.
            int curve_index = Constants.UNUSED_DATA;
            int lowerIndex = 0;
            int upperIndex = 0;
            // Only an exact key match yields an index, so a frequency between keys is reported as
            // UNUSED_DATA despite the "rounded down" note.
            if (GetSourroundingIndices(FreqIndex, out lowerIndex, out upperIndex))
            {
                curve_index = lowerIndex;
            }

            return curve_index;
        }

        public Curve ValidDataPointCurve()
        {
            Curve newCurve = new Curve();
            foreach (int k in this)
            {
                if (this[k]!=Constants.UNUSED_DATA)
                    newCurve.Add(k,this[k]);
            }
            return newCurve;
        }

        #region Convenience Methods

        #region Formating and Debugging
        public int CountOfValid
        {
            get
            {
                // Counts entries that are not the missing-data marker.
                return Values.Count(x => x != Constants.UNUSED_DATA);
            }
        }

        public override string ToString()
        {
            return InternalToString(true);
        }

        public string ToString(int decimalDigits)
        {
            return InternalToString(true, decimalDigits);
        }

        public string CondensedToString()
        {
            return InternalToString(false);
        }

        /// <summary>
        /// Returns a formatted representation of the curve.
        /// </summary>
        /// <param name="outputNoDataValues">Specifies if no data values (-32,767) should be included.</param>
        /// <param name="decimalDigits">
        /// Specifies the number for number of decimal places to output.
        /// Note that a value of -1 outputs the value without conversion.
        /// </param>
        /// <returns>The formatted string.</returns>
        private string InternalToString(bool outputNoDataValues, int decimalDigits = -1)
        {
            StringBuilder valuesStr = new StringBuilder();

            foreach (int frequency in Keys)
            {
                // only output non-empty entries.
                if (!outputNoDataValues && Constants.UNUSED_DATA == this[frequency])
                {
                    continue;
                }

                string curvePoint = string.Empty;

                if (decimalDigits == -1)
                {
                    curvePoint = string.Format(
                        CultureInfo.InvariantCulture, 
                        "Key: [{0}] Value: {1}{2}", 
                        frequency,
                        this[frequency],
                        Environment.NewLine);
                }
                else
                {
                    string formatString = string.Format(CultureInfo.InvariantCulture, "F{0}", decimalDigits);
                    string formattedValue = this[frequency].ToString(formatString, CultureInfo.InvariantCulture);

                    curvePoint = string.Format(
                        CultureInfo.InvariantCulture,
                        "Key: [{0}] Value: {1}{2}",
                        frequency,
                        formattedValue,
                        Environment.NewLine);
                }

                valuesStr.Append(curvePoint);
            }

            return valuesStr.ToString();
        }

        /// <summary>
        /// An empty curve gives double.MinValue, while a curve holding only missing data gives
        /// UNUSED_DATA. Callers can tell the two apart.
        /// </summary>
        public double GetMaxValue()
        {
            if (!Values.Any())
            {
                return double.MinValue;
            }

            var values = Values
                .Where(x => x != Constants.UNUSED_DATA)
                .ToList();

            if (!values.Any())
            {
                return Constants.UNUSED_DATA;
            }

            return values.Max();
        }

        /// <summary>
        /// Gets the maxiumum value within a frequency range
        /// </summary>
        /// <param name="lowFrequency"></param>
        /// <param name="highFrequency"></param>
        /// <returns></returns>
        public double GetMaxValue(int lowFrequency, int highFrequency)
        {
            // Unlike GetMaxValue(), missing-data entries are not skipped here, so the marker can
            // win if it is the largest value. An empty curve throws at GetKey(Count-1).
            double value=double.MinValue;
            
            // if the end of the range is greater than the largest frequency then normalize it to the largest frequency
            if (highFrequency>GetKey(Count-1))
                highFrequency=GetKey(Count-1);
            
            // normalize the end of the range to the current keys in the curve
            int lowIndex = GetKeyByIndexGreaterThanOrEqualTo(lowFrequency);
            int highIndex = GetKeyByIndexLessThanOrEqualTo(highFrequency);

            // if there are no current keys in this range then return 0
            if (lowIndex<0)
                return 0;
            if (highIndex<0 || lowIndex>highIndex)
                return 0;

            // The indexes are inclusive at both ends and are already resolved to existing keys.
            for (int index=highIndex;index>=lowIndex;--index)
            {
                if (value<Values[index])
                    value=Values[index];
            }


            return value;
        }

        /// <summary>
        /// Returns double.MaxValue both for an empty curve and for one that is all missing data.
        /// </summary>
        public double GetMinValue()
        {
            if (!Values.Any())
            {
                return double.MaxValue;
            }

            var values = Values
                .Where(x => x != Constants.UNUSED_DATA)
                .ToList();

            if (!values.Any())
            {
                return double.MaxValue;
            }

            return values.Min();
        }

        public double GetMinValue(int lowFrequency, int highFrequency)
        {
            double value=double.MaxValue;
            
            // if the end of the range is greater than the largest frequency then normalize it to the largest frequency
            if (highFrequency>GetKey(Count-1))
                highFrequency=GetKey(Count-1);
            
            // normalize the end of the range to the current keys in the curve
            int lowIndex = GetKeyByIndexGreaterThanOrEqualTo(lowFrequency);
            int highIndex = GetKeyByIndexLessThanOrEqualTo(highFrequency);

            // if there are no current keys in this range then return 0
            if (lowIndex<0)
                return 0;
            if (highIndex<0 || lowIndex>highIndex)
                return 0;

            for (int index=highIndex;index>=lowIndex;--index)
            {
                // Missing entries are skipped. If every entry in the range is missing,
                // double.MaxValue is returned.
                if (Values[index] != Constants.UNUSED_DATA && value>Values[index])
                value=Values[index];
            }

            return value;
        }
        #endregion


        /// <summary>
        /// Equality that compare Keys and Values
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool IsEqual(Curve source)
        {
            // Keys must match position by position, and then levels must match after rounding to
            // two decimals with midpoints rounded away from zero. For example, 60.004 and 60.001
            // count as equal.
            if (source == null || source.Count != Count)
                return false;
            if (source.Keys.Where((t, x) => t != Keys[x]).Any())
            {
                return false;
            }
            // we only care about the impact to the user; round to 2 decimal.
            foreach (int k in source)
            {
                if (Math.Round(source[k], 2, MidpointRounding.AwayFromZero) != Math.Round(this[k], 2, MidpointRounding.AwayFromZero))
                    return false;
            }

            return true;
        }

        /// <summary>
        ///   Returns true if the curve has the same number of index, keys and values, works intilligently with double values
        /// </summary>
        /// <param name = "source">Source Curve that will be compared</param>
        /// <param name = "precision">Threshold at which two values will be considered unequal</param>
        /// <returns></returns>
        public bool IsEqualByPrecision(Curve source, double precision)
        {
            if (source == null || source.Count != Count)
                return false;
            if (source.Keys.Where((t, x) => t != Keys[x]).Any())
            {
                return false;
            }
            foreach (int k in source)
            {
                // The exact-equality test lets matching infinities or identical values pass, where
                // the difference would be NaN.
                if (source[k] != this[k] && Math.Abs(source[k] - this[k]) > precision)
                    return false;
            }

            return true;            
        }

        /// <summary>
        /// Returns the index of key, or of the next higher key, or -1 if no key is greater than or
        /// equal to it. An empty curve throws inside GetKey.
        /// </summary>
        public int GetKeyByIndexGreaterThanOrEqualTo(int key)
        {
            int index = IndexOfKey (key);
            if (index != -1)
            {
                return index;
            }
            else
            {
                int [] nearfrequencies = GetKeysInFrequencyRange (key, GetKey (Count - 1));
                if (nearfrequencies.Length > 0)
                {
                    return IndexOfKey (nearfrequencies [0]);
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of key, or of the next lower key, or -1 if no key is less than or
        /// equal to it.
        /// </summary>
        public int GetKeyByIndexLessThanOrEqualTo(int key)
        {
            int index = IndexOfKey (key);
            if (index != -1)
            {
                return index;
            }
            else
            {
                int [] nearfrequencies = GetKeysInFrequencyRange (GetKey (0), key);
                if (nearfrequencies.Length > 0)
                {
                    return IndexOfKey (nearfrequencies [nearfrequencies.Length - 1]);
                }
            }
            return -1;
        }

        /// <summary>
        /// There will never be a frequency with negative values.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetKey(int index)
        {
            return Keys[index];
        }

        #region Curve Math
        /// <summary>
        /// Works in place and returns this. Points already missing stay missing. Any point with no
        /// valid counterpart in curveToAdd becomes missing, and keys only in curveToAdd are
        /// ignored.
        /// </summary>
        public Curve AddCurve(Curve curveToAdd)
        {
            for (int index = 0; index < Count; ++index)
            {
                double curveValue = Values[index];
                if (curveValue != Constants.UNUSED_DATA)
                {
                    int frequency = Keys[index];
                    double addCurveValue;
                    if (curveToAdd.TryGetValue(frequency, out addCurveValue) && addCurveValue != Constants.UNUSED_DATA)
                        this[frequency] = curveValue + addCurveValue;
                    else
                        this[frequency] = Constants.UNUSED_DATA;
                }
            }

            return this;
        }

        /// <summary>
        /// A value equal to the marker marks every point as missing.
        /// </summary>
        public Curve AddCurve(double value)
        {
            foreach (int key in this)
            {
                double curveValue = this[key];
                if (curveValue != Constants.UNUSED_DATA && value != Constants.UNUSED_DATA)
                {
                    this[key] = curveValue + value;
                }
                else
                {
                    this[key] = Constants.UNUSED_DATA;
                }
            }
            return this;
        }

        public Curve AddCurve(int value)
        {
            foreach (int key in this)
            {
                double curveValue = this[key];
                // The marker is compared after a cast to int, so this relies on UNUSED_DATA being
                // a whole number.
                if (curveValue != Constants.UNUSED_DATA && value != (int)Constants.UNUSED_DATA)
                {
                    this[key] = curveValue + value;
                }
                else
                {
                    this[key] = Constants.UNUSED_DATA;
                }
            }
            return this;
        }

        /// <summary>
        /// Works in place, with the same missing-data rules as AddCurve(Curve).
        /// </summary>
        public Curve SubtractCurve(Curve curveToSubtract)
        {
            foreach (int key in this)
            {
                double curveValue = this[key];
                if (curveValue != Constants.UNUSED_DATA)
                {
                    double subCurveValue;
                    if (curveToSubtract.TryGetValue(key, out subCurveValue) && subCurveValue != Constants.UNUSED_DATA)
                    {
                        this[key] = curveValue - subCurveValue;
                    }
                    else
                    {
                        this[key] = Constants.UNUSED_DATA;
                    }
                }
            }
            return this;
        }

        public Curve SubtractCurve(double value)
        {
            foreach (int key in this)
            {
                double curveValue = this[key];
                if (curveValue != Constants.UNUSED_DATA && value != Constants.UNUSED_DATA)
                {
                    this[key] = curveValue - value;
                }
                else
                {
                    this[key] = Constants.UNUSED_DATA;
                }
            }
            return this;
        }

        public Curve SubtractCurve(int value)
        {
            foreach (int key in this)
            {
                double curveValue = this[key];
                if (curveValue != Constants.UNUSED_DATA && value != Constants.UNUSED_DATA)
                {
                    this[key] = curveValue - value;
                }
                else
                {
                    this[key] = Constants.UNUSED_DATA;
                }
            }
            return this;
        }
        #endregion

        /// <summary>
        /// does a compleate transfer of all keys in the array, ignores all keys not in the array;
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="val"></param>
        public void TransferValuesIn(int[] keys, double[] val)
        {
            // The values are written through the indexer, so keys not already present are added
            // rather than ignored.
            if (keys.Length != val.Length)
                throw new Exception( "Keys must have the same length as the values you want to copy in");
            for (int index = 0; index < keys.Length; index++ )
            {
                this[keys[index]] = val[index];
            }
        }

        /// <summary>
        /// does a compleate transfer of all keys to the arrays provided. Will not initilalize arrays, you must do sizing before calling this function
        /// </summary>
        /// <param name="keys"></param>
        public void TransferValuesOut(int[] keys, double[] Val)
        {

            // Both arrays must be at least Count long, otherwise CopyTo throws.
            Values.CopyTo(Val, 0);
            Keys.CopyTo(keys, 0);
        }

        /// <summary>
        /// returns the value at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public double GetByIndex(int index)
        {
            return Values[index];
        }

        /// <summary>
        /// settes the value at the specified index, make sure you don't loop the length
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public void SetByIndex(int index, double value)
        {
            // An index past the end is silently ignored, while a negative index makes Keys[index]
            // throw.
            if (index < Count)
                this[Keys[index]] = value;
        }

        /// <summary>
        /// Sets all existing keys to the specified value
        /// </summary>
        /// <param name="value"></param>
        public void SetAllTo(double value)
        {
            foreach (int key in this)
                this[key]=value;
        }

        /// <summary>
        /// Returns a new array holding all keys of the curve.
        /// </summary>
        public int[] TransferKeysOut()
        {
            int[] keys=new int[Count];
            Keys.CopyTo(keys, 0);
            return keys;
        }

        /// <summary>
        /// Only frequencies present in both curves are copied. Missing source values never
        /// overwrite existing data.
        /// </summary>
        public void CopyValuesFrom(Curve curve)
        {
            foreach(int freq in this)
            {
                double value;
                if (curve.TryGetValue(freq, out value) && value != Constants.UNUSED_DATA)
                    this[freq]=value;
            }
        }
        
        /// <summary>
        /// Only frequencies this curve already has are copied, so the key set never grows. An
        /// unknown interpolation type falls to the default case and is treated as no interpolation.
        /// </summary>
        public void Copy(Curve source, InterpolationType interpolationType = InterpolationType.UseNoInterpolation)
        {
            foreach(int frequency in source.Keys)
            {
                if (ContainsKey(frequency))
                this[frequency]=source[frequency];
            }
            switch (interpolationType)
            {
                    default:
                    case(InterpolationType.UseNoInterpolation):
                        break;
                    case(InterpolationType.UseLinearInterpolation):
                        InterpolateMissing(Constants.UNUSED_DATA);
                        break;
                    case(InterpolationType.UseLog10Interpolation):
                        InterpolateMissingUsingLog10();
                        break;
            }

        }

        /// <summary>
        /// After this the key set equals source's keys exactly. Matching keys are written first,
        /// then extra keys are removed from the end backwards, so indexes stay valid while
        /// removing.
        /// </summary>
        public void Replace(Curve source, InterpolationType interpolationType)
        {
            foreach (int frequency in source.Keys)
            {
                    this[frequency] = source[frequency];
            }
            for (int i = Keys.Count - 1; i >= 0; i--)
            {
                if (!source.ContainsKey(Keys[i]))
                {
                    RemoveAt(i);
                }
            }
            switch (interpolationType)
            {
                    default:
                    case(InterpolationType.UseNoInterpolation):
                        break;
                    case(InterpolationType.UseLinearInterpolation):
                        InterpolateMissing(Constants.UNUSED_DATA);
                        break;
                    case(InterpolationType.UseLog10Interpolation):
                        InterpolateMissingUsingLog10();
                        break;
            }
        }

        public void TransferInDSLIOArray(short[] values)
        {
            // Maps each curve index to an index into values. -32767 entries mark positions with no
            // counterpart, and those are set to -32767.
            int[] DSLIOMetadataFrequencies = new int[]
                                                 {
                                                     -32767, -32767, -32767, -32767, 0, -32767, -32767, 1,
                                                     -32767, 2, -32767, 3, -32767, 4, -32767, 5,
                                                     -32767, 6, -32767, 7, -32767, 8, -32767, -32767
                                                 };

            // Indexes past the table length are left unchanged.
            for(int x = 0; x < Count; x++)
            {
                if (x >= DSLIOMetadataFrequencies.Length)
                {
                    break;
                }
                int dslmetadatafreq = DSLIOMetadataFrequencies[x];
                if (dslmetadatafreq == Constants.UNUSED_DATA)
                {
                    SetByIndex(x, Constants.UNUSED_DATA);
                    continue;
                }
                double level = values[dslmetadatafreq];
                // A value of -999 is skipped and the existing level is kept. Other values are
                // stored divided by 10.
                if(level != -999d)
                {
                    SetByIndex(x, level / 10);
                }
            }
        }

        public void CopyNalCurve(Curve source)
        {
            foreach (int frequency in this)
            {
                this[frequency] = source.InterpolateToFrequency(frequency);
            }
        }

        /// <summary>
        /// Copies a source value only where the source has the exact frequency. Everything else
        /// becomes UNUSED_DATA.
        /// </summary>
        public void CopyNalThirdOctaveByIndex (Curve source)
        {
            foreach (int frequency in this)
            {
                int index = source.IndexFromFrequency(frequency);
                this[frequency] = index == Constants.UNUSED_DATA ? Constants.UNUSED_DATA : source.GetByIndex (index);
            }
        }
        
        /// <summary>
        /// The source frequencies are borrowed temporarily, so log interpolation can fill this
        /// curve's own points. They are removed again afterwards, leaving the original key set.
        /// </summary>
        public void CopyThirdOctaveToAudiometric(Curve source)
        {
            List<int> addedFrequencies = new List<int>();

            foreach (int frequency in source)
            {
                // If the source contains a key not in the destination, add the source frequency and add it to the list of frequency to remove.
                if (!ContainsKey(frequency))
                {
                    Add(frequency, source[frequency]);
                    addedFrequencies.Add(frequency);
                }
                else
                {
                    this[frequency] = source[frequency];
                }
            }

            // Interpolate the missing using LOG 10 interoplation.
            InterpolateMissingUsingLog10();

            // Remove the values we added.
            foreach (int frequency in addedFrequencies)
            {
                Remove(frequency);
            }
        }

        public void Replace(double findValue, double replaceValue)
        {
            foreach (int frequency in this)
            {
                if(this[frequency]==findValue)
                    this[frequency]=replaceValue;
            }
        }

        /// <summary>
        /// Compare this curve against another and set this curve to the minimum value (based on matching frequencies)
        /// </summary>
        /// <param name="limit"></param>
        public void LimitBy(Curve limit)
        {
            // Missing limit values leave the level unchanged. A level that is itself UNUSED_DATA
            // takes part in Math.Min like any other number.
            foreach (int frequency in this)
            {
                double limitValue;
                if (limit.TryGetValue(frequency, out limitValue) && limitValue != Constants.UNUSED_DATA)
                    this[frequency] = Math.Min(this[frequency], limitValue);
            }
        }

        public Curve GetScaledCurve(double scale)
        {
            Curve scaledCurve = new Curve(this.Keys);
            foreach(int frequency in this)
            {
                // Missing-data entries are scaled too, so a scaled curve no longer carries the
                // marker at those points.
                scaledCurve[frequency] = this[frequency] * scale;
            }
	        return scaledCurve;
        }
        #region Care And Feeding
        /// <summary>
        /// The stop at the first key above highFrequency relies on the keys being sorted. Both ends
        /// are inclusive.
        /// </summary>
        public int[] GetKeysInFrequencyRange(int lowFrequency, int highFrequency)
        {
            List<int> frequencies = new List<int>();
            for (int i = 0; i < Keys.Count; i++)
            {
                if (Keys[i] > highFrequency)
                    break;
                if (lowFrequency <= Keys[i] && highFrequency >= Keys[i])
                {
                    frequencies.Add(Keys[i]);
                }
            }
            return frequencies.ToArray();
        }

        #region GetValuesFor...
        public double[] GetValuesForFrequencySetInterpolated(int[] frequencies)
        {
            // Frequencies absent from this curve are marked missing and then filled by log
            // interpolation. The output follows the sorted order of frequencies, not the order of
            // the array.
            Curve tempCurve = new Curve(frequencies);
            foreach (int freq in frequencies)
            {
                double value;
                if (TryGetValue(freq, out value))
                {
                    tempCurve[freq] = value;
                }
                else
                {
                    tempCurve[freq] = Constants.UNUSED_DATA;
                }
            }
            tempCurve.InterpolateMissingUsingLog10();
            return tempCurve.Values.ToArray();
        }

        public double[] GetValuesInFrequencySet(int[] frequencies)
        {
            // Unlike the interpolated variant, absent frequencies stay UNUSED_DATA.
            Curve tempCurve = new Curve(frequencies);
            foreach (int freq in frequencies)
            {
                double value;
                if (TryGetValue(freq, out value))
                {
                    tempCurve[freq] = value;
                }
            }
            return tempCurve.Values.ToArray();
        }
        
        public double[] GetValuesInFrequencyRange(int lowFrequency, int highFrequency)
        {
            List<double> values = new List<double>();
            for (int i = 0; i < Keys.Count; i++)
            {
                if (Keys[i] > highFrequency)
                    break;
                if (lowFrequency <= Keys[i] && highFrequency >= Keys[i])
                {
                    values.Add(this[Keys[i]]);
                }
            }
            return values.ToArray();
        }
        #endregion
        #endregion

        /// <summary>
        /// This method will get the closest frequency in the curve set to a given frequency.
        /// </summary>
        /// <param name="inputFrequency">The frequency to search for.</param>
        /// <returns>The closest frequency.</returns>
        public int GetClosestFrequency(int inputFrequency)
        {
            // Returns -1 only when neither neighbour exists. On a tie the lower frequency wins,
            // because of the >= below.
            int closestFrequency = -1;

            // The +/- offsets of the closest frequency.
            int closestFrequencyForwardOffset = Int32.MaxValue;
            int closestFrequencyReverseOffset = Int32.MaxValue;

            int rightIndex = GetKeyByIndexGreaterThanOrEqualTo(inputFrequency);
            int leftIndex = GetKeyByIndexLessThanOrEqualTo(inputFrequency);

            // Get the precise frequency offset.
            if (rightIndex != -1)
            {
                closestFrequencyForwardOffset = GetKey(rightIndex) - inputFrequency;
            }

            if (leftIndex != -1)
            {
                closestFrequencyReverseOffset = inputFrequency - GetKey(leftIndex);
            }

            // If the delta for the forward frequency is less than or equal to the delta of the
            // reverse index. Compute the closest frequency by finding the result
            // frequency relative to the indexes frequency.
            if (closestFrequencyForwardOffset >= closestFrequencyReverseOffset && leftIndex != -1)
            {
                closestFrequency = GetKey(leftIndex);
            }
            else if (closestFrequencyForwardOffset < closestFrequencyReverseOffset && rightIndex != -1)
            {
                closestFrequency = GetKey(rightIndex);
            }

            return closestFrequency;
        }
        #endregion
        #endregion

        #region Private Methods

        // this handles a condition where the conditions are set that we have to go higher in frequency than the normal log scale.
        // if we don't have both start and end then we do the simple copy here rather than checking multiple places.
        // Note: unused data is clipped if the freqDesired is outside of the range of highFreq and lowFreq
        /// <summary>
        /// 
        /// </summary>
        /// <param name="lowFreqLevel">level associated to the lower frequency</param>
        /// <param name="highFreqLevel">level associated to the higher frequency</param>
        /// <param name="lowFreq">the lower of the two interoperation points</param>
        /// <param name="highFreq">the higher of the two interoperation points</param>
        /// <param name="freqDesired">the frequency at which the value should be returned</param>
        /// <returns></returns>
        private static double InteroperateLevelByFreq(double lowFreqLevel, double highFreqLevel, double lowFreq, double highFreq, double freqDesired)
        {
            // With both levels missing the result stays UNUSED_DATA. With one missing, the other
            // is copied whatever freqDesired is.
            double returnValue = Constants.UNUSED_DATA;
            if (lowFreqLevel != Constants.UNUSED_DATA && highFreqLevel != Constants.UNUSED_DATA)
            {
                // Outside [lowFreq, highFreq] the nearer end level is held, so no extrapolation
                // happens.
                if(freqDesired <= lowFreq)
                {
                    //copy it the value and exit
                    returnValue = lowFreqLevel;
                }
                else if (freqDesired >= highFreq)
                {
                    returnValue = highFreqLevel;
                }
                else
                {
                    // Linear in frequency. For 60 at 1000 and 80 at 2000, 1500 gives factor 0.5
                    // and level 70. This also keeps equal low and high frequencies from reaching
                    // the division, because such a freqDesired is caught above.
                    double rangeFrequency = highFreq - lowFreq;
                    double interpolationFactor = (freqDesired - lowFreq) / rangeFrequency;
                    returnValue = (highFreqLevel - lowFreqLevel) * interpolationFactor + lowFreqLevel;
                }
            }
            else
            {
                // copy lower value as far up as there is a high value.
                if (lowFreqLevel != Constants.UNUSED_DATA)
                {
                    returnValue = lowFreqLevel;
                }
                else if (highFreqLevel != Constants.UNUSED_DATA)
                {
                    returnValue = highFreqLevel;
                }
            }
            return returnValue;
        }

        // This will return true if it has found an exact match, in which cast, below and above will act as the matching index
        // Otherwise, it will return false.
        // Since freq is a double, it can be a value that is not in the list, In which case we want to return a boolean indicating that.
        // Below will return the index for the closest freq to the specified freq that is below it, while above will return the index for the closest freq
        // above the specified freq, whether they are an exact match or not
        private bool GetSourroundingIndices(double freq, out int below, out int above)
        {
            // Bisects over sorted keys. An exact match returns true with below == above. Otherwise
            // below and above bracket freq, and a freq outside the key range is clamped to the
            // first or last pair. For keys {250,500,1000} and freq 700 it gives below=1, above=2
            // and returns false. An empty curve gives hi=-1 and outputs 0 and -1.
            int hi = Count - 1;

            // check for exact match on freq
            if (freq % 1 == 0 && Keys.Contains((int)freq))
            {
                // Keys.IndexOf on a SortedList key list is a binary search.
                above = below = Keys.IndexOf((int)freq);
                return true;
            }

            int lo = 0;
            while (hi - lo > 1)
            {
                int mid = lo + (hi - lo) / 2;

                if (GetKey(mid) > freq)
                    hi = mid;
                else if (GetKey(mid) < freq)
                    lo = mid;
                else
                {
                    lo = mid;
                    hi = mid;
                }
            }

            below = lo;
            above = hi;

            // After the loop below equals above only when the loop body set both to mid, so false
            // is returned for every bracketed or clamped result.
            return (below == above);
        }
        #endregion

        #region Properties

        public double ConstantInput
        {
            get { return m_constantInputLevel; }
            set { m_constantInputLevel = value; }
        }

        /// <summary>
        ///   Input Levels for the curve
        /// </summary>
        /// <remarks>Here for legacy Gain window compatibilty</remarks>
        public Curve Inputs
        {
            get
            {
                // Created lazily on DEFAULT_FREQUENCIES, so the getter never returns null.
                if (m_inputLevels == null)
                    m_inputLevels = new Curve(Constants.DEFAULT_FREQUENCIES);
                return m_inputLevels;
            }
            set
            {
                // A null assignment is ignored and the current input curve is kept.
                if (value != null)
                {
                    if (m_inputLevels == null)
                        m_inputLevels = new Curve(Constants.DEFAULT_FREQUENCIES);
                    m_inputLevels = value;
                }
            }
        }

        /// <summary>
        /// Gets the current frequency in the curve collection.
        /// </summary>
        public int Current
        {
            // m_position is the constant -1, so reading Current always throws.
            get { return Keys[m_position]; }
        }

        #endregion
        #region Statics
        public static Curve ConvertFromSortedList(SortedList<int, double> valueDataList)
        {
            if (valueDataList != null)
            {
                return new Curve(valueDataList);
            }
            // Null input throws NullReferenceException rather than ArgumentNullException.
            throw new NullReferenceException("SortedList ValueDataList can not be null for copy into audiology curve");
        }

        public static void ApplyCurveCorrections(IDictionary<int, double> curve, double[] values, IEnumerable<int> freqs)
        {
            var index = 0;
            foreach (var freq in freqs)
            {
                // Each freq must already be a key, because += reads it first. values must have at
                // least as many entries as freqs.
                curve[freq] += values[index++];
            }
        }
        
        /// <summary>
        /// Spectrally Converts a 16 frequency curve to a 32 frequency curve or visa-versa.
        /// </summary>
        /// <param name="destinationFrequencies">Converts the source curve to all frequencies in destinationFrequencies if set, otherwise 16-to-32 or visa versa</param>
        /// <param name="source"></param>
        public static Curve SpectralConvert(Curve source, int[] destinationFrequencies = null, ExtensionMethod extensionMethod = default(ExtensionMethod))
        {
            // A null or empty source, or an empty destination set, gives null rather than an empty
            // curve.
            if (source == null || source.Count == 0 || (destinationFrequencies != null && destinationFrequencies.Length == 0))
            {
                return null;
            }

            if (destinationFrequencies == null)
            {
                // Without destination frequencies the source itself is converted in place and
                // returned. No copy is made.
                SpectralConverter.ConvertFrequencySet(source, extensionMethod, extensionMethod);
                return source;
            }

            Curve destination = new Curve(destinationFrequencies);

            destination.TransferValuesIn(
                destinationFrequencies,
                SpectralConverter.ConvertFrequencySet(
                    source.Keys.ToArray(),
                    source.Values.ToArray(),
                    destinationFrequencies,
                    extensionMethod,
                    extensionMethod));

            return destination;
        }

        #endregion

        #region ICloneable Implementation
        /// <summary>
        /// Copies keys and levels into a new curve. ConstantInput and Inputs are not carried over.
        /// </summary>
        public object Clone()
        {
            return new Curve(this);
        }
        #endregion

        public Curve CloneCurve()
        {
            return (Curve)Clone();
        }
        #region Static Publics
        public static string DumpFormattedCurve(Curve curve)
        {
            if (curve == null)
                return "null";

            if (curve.CountOfValid > 0)
            {
                return curve.CondensedToString();
            }
            else
            {
                return "NO_DATA";
            }
        }

        public static string DumpFormattedCurve(string curve1Name, Curve curve1, string curve2Name, Curve curve2)
        {
            if (curve1 == null)
            {
                if (curve2 != null)
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "If first curve is null second must also be null{0}{1}", Environment.NewLine, curve2.ToString()));

                return string.Format(CultureInfo.InvariantCulture, "{1}{0}null {0}{2}{0}null", Environment.NewLine, curve1Name, curve2Name);
            }

            string curve1Formated = DumpFormattedCurve(curve1);
            string curve2Formated = DumpFormattedCurve(curve2);

            // The comparison uses the condensed form, so curves that differ only in missing-data
            // points print as the same.
            if (curve1Formated.Equals(curve2Formated))
                return string.Format(CultureInfo.InvariantCulture, "{1}{0}{2}{0}{3} same as {1}", Environment.NewLine, curve1Name, curve1Formated, curve2Name);

            return string.Format(CultureInfo.InvariantCulture, "{1}{0}{2}{0}{3}{0}{4}", Environment.NewLine, curve1Name, curve1Formated, curve2Name, curve2Formated);
        }
        #endregion

        /// <summary>
        /// Enumerates keys, not key/value pairs. Writing a value through the indexer during foreach
        /// is used throughout and does not change the key list, while Add or Remove would.
        /// </summary>
        public IEnumerator<int> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Keys[i];
            }
        }

    }
}
