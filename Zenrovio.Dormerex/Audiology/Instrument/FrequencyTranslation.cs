using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Definition;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.Instrument
{

    /// <remarks>This class is Obfuscated</remarks>
    public class FrequencyTranslation : IFrequencyTranslation
    {

        /// <summary>
        /// Stores the RangeParamSet's for the UniversalFittingAlgorithm and PredefinedRanges from v6.0.4
        /// </summary>
        static private Dictionary<int, RangeParamSet> _rangeParamSets = new Dictionary<int, RangeParamSet>();

        // Helper members to ensure that the static member _rangeParamSets is instantiated only once.
        static private readonly Object m_setRangeParamSets_Lock = new Object();

        // -1 Indicates that a memory doesn't exist (either by not being set on the part or set on the UI yet)
        readonly private int _memoryIndex = -1;
        /// <summary>
        /// Never null after construction; the constructor throws on a null instrument.
        /// </summary>
        readonly IAudiologyInstrument _audiologyInstrument;

        // S-Spectrum converted from input frequency domain to output frequency domain. 
        Curve _sSpectra;

        // Helper dictionary to store the output-frequency domain S-Spectra (K modeled S-Spectra)
        // of (Range-Preset, Gain) combination.
        readonly Dictionary<ModeledSSpectraKey, Curve> _modeledSSpectras = new Dictionary<ModeledSSpectraKey, Curve>();

        // Helper members to ensure that the member _modeledSSpectras is instantiated only once.
        static readonly private Object m_ModeledSSpectras_Lock = new Object();

        // Default frequencies
        readonly int[] _frequencies10kHz = { 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000 };
        readonly int[] _frequencies8kHz = { 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

        // Helper members to ensure that the member _sSpectra is instantiated only once.
        static readonly private Object m_setSSpectra_Lock = new Object();

        // Indicates whether the FrequencyTranslationChanged event is suppressed or not.
        bool _suppressFrequencyTranslationChangedEvent;

        /// <summary>
        /// Contains the range parameters -- Knee Frequency, Warping Ratio, Splitting Frequency and Target 4k Frequency.
        /// </summary>
        public class RangeParamSet : ICloneable
        {
            /// <summary>
            /// No range checks are made here; GetTargetRegion divides by WarpingRatio, so a zero
            /// ratio would give infinite targets.
            /// </summary>
            public RangeParamSet(Int32 kneeFrequency, Double warpingRatio, Int32 splittingFrequency, Int32 target4KFrequency)
            {
                KneeFrequency = kneeFrequency;
                WarpingRatio = warpingRatio;
                SplittingFrequency = splittingFrequency;
                Target4kFrequency = target4KFrequency;
            }

            internal RangeParamSet(RangeParamSet rps)
                : this(rps.KneeFrequency, rps.WarpingRatio, rps.SplittingFrequency, rps.Target4kFrequency)
            {
            }

            public Int32 KneeFrequency { get; private set; }
            public Double WarpingRatio { get; private set; }

            // for the FittingAlgorithm
            // It will be over-ridden to be 3000 later
            public Int32 SplittingFrequency { get; internal set; }

            public Int32 Target4kFrequency { get; private set; }

            public object Clone()
            {
                return new RangeParamSet(this);
            }

            public RangeParamSet CloneRangeParamSet()
            {
                return (RangeParamSet)Clone();
            }

            /// <summary>
            /// Combines all four fields, matching Equals, so equal sets always hash alike; the seed
            /// is 17 and each step is hash*31 plus the field hash.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0x11;
                List<object> largest = new List<object>();
                largest.Add(KneeFrequency);
                largest.Add(SplittingFrequency);
                largest.Add(Target4kFrequency);
                largest.Add(WarpingRatio);
                // Overflow is fine, just wrap
                foreach (var o in largest)
                {
                    hash = unchecked((hash * 31) + o.GetHashCode());
                }
                return hash;
            }

            /// <summary>
            /// Exact double comparison on WarpingRatio: 5.7 and a computed 5.70000001 are different
            /// sets.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is RangeParamSet)
                {
                    RangeParamSet rps = obj as RangeParamSet;
                    return (rps != null && KneeFrequency == rps.KneeFrequency && SplittingFrequency == rps.SplittingFrequency
                        && Target4kFrequency == rps.Target4kFrequency && WarpingRatio == rps.WarpingRatio);
                }
                return false;
            }
        }

        /// <summary>
        /// Used as a key value of _modeledSSpecras
        /// </summary>
        public class ModeledSSpectraKey : IEquatable<ModeledSSpectraKey>
        {
            public ModeledSSpectraKey(RangeParamSet rangeParamSet, int gain)
            {
                RangeParamSet = rangeParamSet;
                Gain = gain;
            }

            public RangeParamSet RangeParamSet {get; private set;}

            public int Gain {get; private set;}

            /// <summary>
            /// Target4kFrequency is left out of both the hash and the equality, so CSV keys built
            /// with 0 there still match table entries. Example: knee 100, split 2500, ratio 5.7,
            /// gain 3 gives 1000000+250000+5700+3 = 1255703.
            /// </summary>
            public override int GetHashCode()
            {
                return RangeParamSet.KneeFrequency * 10000 + RangeParamSet.SplittingFrequency * 100 + (int) (RangeParamSet.WarpingRatio  * 1000) + Gain;
            }

            /// <summary>
            /// A null other, or a null RangeParamSet on either key, throws here instead of
            /// returning false.
            /// </summary>
            public bool Equals(ModeledSSpectraKey other)
            {
                if (RangeParamSet.KneeFrequency != other.RangeParamSet.KneeFrequency) return false;
                if (RangeParamSet.SplittingFrequency != other.RangeParamSet.SplittingFrequency) return false;
                if (RangeParamSet.WarpingRatio != other.RangeParamSet.WarpingRatio) return false;
                if (Gain != other.Gain) return false;
                return true;
            }
        }


        /// <summary>
        /// memoryIndex is not validated; Memory looks it up on every access, so a missing memory
        /// surfaces later as a null dereference.
        /// </summary>
        public FrequencyTranslation(IAudiologyInstrument ai, int memoryIndex)
        {
            if (ai == null)
            {
                throw new ArgumentException("Trying to initialize frequency without specifying the associated instrument.");
            }

            _memoryIndex = memoryIndex;

            _audiologyInstrument = ai;
        }

        /// <summary>
        /// Return whether the input audiogram is a candidate of the Frequency Translation
        /// </summary>
        /// <param name="audiogram">The audiogram to be checked</param>
        /// <param name="pediatricGroup">the pediatric group of the subject</param>
        /// <returns>true if and only if the input audiogram is a candidate of the Frequency Translation.</returns>
        static public bool IsFrequencyTranslationCandidate(Curve audiogram, PediatricGroup pediatricGroup)
        {
            // The general check uses the lower borderline limit, so every normal candidate also
            // passes this one.
            return IsBorderlineFrequencyTranslationCandidate(audiogram, pediatricGroup);
        }

        /// <summary>
        /// Return whether the input audiogram is a normal candidate of the Frequency Translation
        /// </summary>
        /// <param name="audiogram">The audiogram to be checked</param>
        /// <param name="pediatricGroup">the pediatric group of the subject</param>
        /// <returns>true if and only if the input audiogram is a normal candidate of the Frequency Translation.</returns>
        static public bool IsNormalFrequencyTranslationCandidate(Curve audiogram, PediatricGroup pediatricGroup)
        {
            return IsFTCandidateInternal(audiogram, pediatricGroup, 69);
        }

        /// <summary>
        /// Return whether the input audiogram is a borderline candidate of the Frequency Translation
        /// </summary>
        /// <param name="audiogram">The audiogram to be checked</param>
        /// <param name="pediatricGroup">the pediatric group of the subject</param>
        /// <returns>true if and only if the input audiogram is a borderline candidate of the Frequency Translation.</returns>
        static public bool IsBorderlineFrequencyTranslationCandidate(Curve audiogram, PediatricGroup pediatricGroup)
        {
            return IsFTCandidateInternal(audiogram, pediatricGroup, 54);
        }

        /// <summary>
        /// Return whether the input audiogram is a candidate of the FrequencyTranslation(FT)
        /// with the threshold checking condition of thresholds in FT Frequency Range.
        /// </summary>
        /// <param name="audiogram">The audiogram to be checked</param>
        /// <param name="pediatricGroup">the pediatric group of the subject</param>
        /// <param name="thresholdLimit">the value to be checked whether the thresholds in the FT Frequency Range
        /// are greater than</param>
        /// <returns>true if and only if the input audiogram is a candidate of the FT</returns>
        private static bool IsFTCandidateInternal(Curve audiogram, PediatricGroup pediatricGroup, int thresholdLimit)
        {
            // An empty or null audiogram is never a candidate.
            if (audiogram == null || audiogram.CountOfValid == 0) return false;

            // Only valid for Unaided
            if (pediatricGroup != PediatricGroup.Unaided) return false;

            int[] frequencies = Audiogram.FREQUENCIES;
            Curve audiogramConvertedToKHz = new Curve(frequencies);
            // -32767 marks a missing threshold, so frequencies absent from the input stay invalid.
            audiogramConvertedToKHz.SetAllTo(Constants.INVALID_FREQUENCY_DOUBLE);
            foreach (int frequency in frequencies)
            {
                // Copy the valid thresholds of the input audiogram.
                if (audiogram.ContainsKey(frequency) && audiogram[frequency] != Constants.INVALID_FREQUENCY_DOUBLE)
                {
                    audiogramConvertedToKHz[frequency] = audiogram[frequency];
                }
            }

            if (audiogramConvertedToKHz.CountOfValid <= 0) return false;

            // Resamples the copy so that the octave lookups below, at frequency and frequency*2,
            // have values on the shared grid.
            Zenrovio.Framework.SpectralConverter.ConvertFrequencySet(audiogramConvertedToKHz, default(ExtensionMethod), default(ExtensionMethod));

            // Check "at least 25dB drop between any two consecutive thresholds between 500 - 4000 Hz (inclusive)"
            bool bConditionMet = false;
            // The loop stops after the first frequency above 4000, so the last pair checked is the
            // one ending at 8000 when 4000 is on the grid.
            for (int i = 0; i < frequencies.Length; i++)
            {
                if (frequencies[i] > 4000) 
                    break;  // break because the above condition is not met.

                // if difference between the consecutive thresholds, that is, a threshold value at "frequency x 2" minus
                // a threshold value at "frequency", is greater than or equal to 25dB, then set bConditionMet to True, then break.
                if (audiogramConvertedToKHz[frequencies[i] * 2] - audiogramConvertedToKHz[frequencies[i]] >= 25)
                {
                    bConditionMet = true;
                    break;
                }
            }

            if (!bConditionMet)
            {
                return false;  // At least 25dB drop between any two consecutive thresholds between 500 - 4000 Hz is not satisfied.
            }

            // All known thresholds below 1000 Hz must not exceed 55 dB
            if (audiogram.GetMaxValue(0, 999) > 55)
            {
                return false;
            }

            // The largest threshold below 4000 Hz and the smallest threshold between 4000 and 12000 Hz
            // must both exceed thresholdLimit
            double maxThresholdValueBelowOrEqualTo3000 = audiogramConvertedToKHz.GetMaxValue(0, 3999);
            double maxThresholdValueOver3999 = audiogramConvertedToKHz.GetMinValue(4000, 12000);
            // Both limits are strict: a threshold equal to the limit, e.g. 54 for borderline,
            // fails.
            if (maxThresholdValueBelowOrEqualTo3000 <= thresholdLimit || maxThresholdValueOver3999 <= thresholdLimit)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a best fit candidate range position of a single instrument e.g. Normal
        /// </summary>
        public static int BestFitNormalCandidateRangePosition
        {
            get
            {
                return 4;			}
        }

        /// <summary>
        /// Returns a best fit candidate range position of a single instrument e.g. Borderline
        /// </summary>
        public static int BestFitBorderlineCandidateRangePosition
        {
            get
            {
                return 2;			}
        }

        public static int BestFitGainPosition
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Set slave to have the same FT settings as the master
        /// </summary>
        /// <param name="master">Master</param>
        /// <param name="slave">Slave</param>
        public static void ResolveDifferences(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            if (master == null || slave == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Instruments must be valid.  Master is {0}, Slave is {1}",
                    master, slave));
            }

            if (master.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranslation) && 
                slave.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranslation))
            {
                string[] names = { 
                    "FrequencyTranslationEnabled", 
                    "FrequencyTranslationRange",
                    "FrequencyTranslationGain" 
                };

                foreach (var memory in master.GetAllMemories())
                {
                    foreach (var freqTranAdjustmentName in names)
                    {
                        if (DoesEnabledMemoryExistInEachDevice(master, slave, memory.MemoryIndex))
                        {
                            slave.GetMemory(memory.MemoryIndex).Adjustments[freqTranAdjustmentName].Position = memory.Adjustments[freqTranAdjustmentName].Position;
                        }
                    }
                }
            }
        }

        private static bool DoesEnabledMemoryExistInEachDevice(IAudiologyInstrument masterInstrument, 
            IAudiologyInstrument slaveInstrument, int memoryIndex)
        {
            // Must have the same memory be enabled in each device
            return (masterInstrument.GetMemory(memoryIndex)?.Enabled ?? false) && 
                (slaveInstrument.GetMemory(memoryIndex)?.Enabled ?? false);
        }

        /// <summary>
        /// Checks if indicated audiogram is a Best Fit candidate
        /// </summary>
        /// <param name="audiogram">this instrument's audiogram</param>
        /// <param name="pediatricGroup">audiogram pediatric group</param>
        /// <param name="otherSideACAudiogramCurve">audiogram of the other instruement</param>
        /// <param name="thisSideFittingFormula">fitting formula for this instrument</param>
        /// <param name="otherSideFittingFormula">fitting formula for other instrument</param>
        public static bool IsBestFitCandidate(Curve audiogram, PediatricGroup pediatricGroup,
            AudiogramCurve otherSideACAudiogramCurve, FittingFormula thisSideFittingFormula, FittingFormula otherSideFittingFormula)
        {
            return IsBestFitCandidateInternal(audiogram, pediatricGroup, otherSideACAudiogramCurve, IsBorderlineFrequencyTranslationCandidate,
                thisSideFittingFormula, otherSideFittingFormula);
        }

        /// <summary>
        /// Checks if indicated audiogram is a normal Best Fit candidate
        /// </summary>
        /// <param name="audiogram">this instrument's audiogram</param>
        /// <param name="pediatricGroup">audiogram pediatric group</param>
        /// <param name="otherSideACAudiogramCurve">audiogram of the other instruement</param>
        /// <param name="thisSideFittingFormula">fitting formula for this instrument</param>
        /// <param name="otherSideFittingFormula">fitting formula for other instrument</param>
        public static bool IsNormalBestFitCandidate(Curve audiogram, PediatricGroup pediatricGroup,
            AudiogramCurve otherSideACAudiogramCurve, FittingFormula thisSideFittingFormula, FittingFormula otherSideFittingFormula)
        {
            return IsBestFitCandidateInternal(audiogram, pediatricGroup, otherSideACAudiogramCurve, IsNormalFrequencyTranslationCandidate,
                thisSideFittingFormula, otherSideFittingFormula);
        }

        /// <summary>
        /// Checks if indicated audiogram is a borderline Best Fit candidate
        /// </summary>
        /// <param name="audiogram">this instrument's audiogram</param>
        /// <param name="pediatricGroup">audiogram pediatric group</param>
        /// <param name="otherSideACAudiogramCurve">audiogram of the other instruement</param>
        /// <param name="thisSideFittingFormula">fitting formula for this instrument</param>
        /// <param name="otherSideFittingFormula">fitting formula for other instrument</param>
        public static bool IsBorderlineBestFitCandidate(Curve audiogram, PediatricGroup pediatricGroup,
            AudiogramCurve otherSideACAudiogramCurve, FittingFormula thisSideFittingFormula, FittingFormula otherSideFittingFormula)
        {
            return IsBestFitCandidateInternal(audiogram, pediatricGroup, otherSideACAudiogramCurve, IsBorderlineFrequencyTranslationCandidate,
                thisSideFittingFormula, otherSideFittingFormula);
        }

        /// <summary>
        /// Checks if indicated audiogram is a Best Fit candidate
        /// </summary>
        /// <param name="audiogram">this instrument's audiogram</param>
        /// <param name="pediatricGroup">audiogram pediatric group</param>
        /// <param name="otherSideACAudiogramCurve">the audiogram of the other instruement</param>
        /// <param name="isFreqTranslationCandidate">Delegate to IsNormalFrequencyTranslationCandidate or IsBorderlineFrequencyTranslationCandidate</param>
        /// <param name="thisSideFittingFormula">fitting formula for this instrument</param>
        /// <param name="otherSideFittingFormula">fitting formula for other instrument</param>
        private static bool IsBestFitCandidateInternal(Curve audiogram, PediatricGroup pediatricGroup,
            AudiogramCurve otherSideACAudiogramCurve, Func<Curve, PediatricGroup, bool> isFreqTranslationCandidate,
            FittingFormula thisSideFittingFormula, FittingFormula otherSideFittingFormula)
        {
            // DomeRite on either side rules out Best Fit before the audiogram is looked at.
            if (thisSideFittingFormula == FittingFormula.DomeRite || otherSideFittingFormula == FittingFormula.DomeRite) return false;

            if (audiogram == null || audiogram.CountOfValid == 0) return false;

            // If the audiograms are similar, both sides use the combined audiogram.
            AudiogramCurve ac1 = Audiogram.TranslateATLCurve(audiogram.ValidDataPointCurve());

            if (AudiogramProcessor.AreAudiogramsSimilar(ac1, otherSideACAudiogramCurve, thisSideFittingFormula, otherSideFittingFormula))
            {
                // Both sides are replaced by the combined audiogram, so the candidate checks and
                // the 10 dB comparison below all see the same curve.
                otherSideACAudiogramCurve = AudiogramProcessor.CombinedAudiogram(ac1, otherSideACAudiogramCurve, thisSideFittingFormula).GetATLCurve(Side.Both);
                audiogram = Audiogram.TranslateATLCurve(otherSideACAudiogramCurve);
            }

            // The instrument is a FT candidate if its audiogram qualifies for FT.
            // Test is in dB
            bool thisInstrumentIsCandidate = isFreqTranslationCandidate(audiogram, pediatricGroup);

            // The other instrument is a FT candidate if its audiogram qualifies for FT.
            // Test is in dB
            bool otherInstrIsCandidate = false;
            // With no other-side audiogram, the other side counts as a candidate, so the result
            // rests on this side alone.
            if (otherSideACAudiogramCurve == null || otherSideACAudiogramCurve.Count == 0)
            {
                otherInstrIsCandidate = true;
            }
            else
            {
                Curve audiogramFor4Average = Audiogram.TranslateATLCurve(otherSideACAudiogramCurve);
                Curve audiogramForFTCheck = new Curve(otherSideACAudiogramCurve.Keys);
                foreach (var key in otherSideACAudiogramCurve.Keys)
                {
		            audiogramForFTCheck[key] = audiogramFor4Average[key];
                }
                otherInstrIsCandidate = isFreqTranslationCandidate(audiogramForFTCheck, pediatricGroup);
            }

            // The instruments are checked to determine whether the FT thresholds of both sides are within 10dB of each other
            var aTLCurveDataOfThisInstrument = new AudiogramCurve(audiogram.Keys);

            foreach (var key in audiogram.Keys)
            {
                aTLCurveDataOfThisInstrument[key].Value = audiogram[key];
            }

            bool FTthresholdsAreWithin10dB = Audiogram.AreAudiogramCurvesWithin10dB(aTLCurveDataOfThisInstrument, otherSideACAudiogramCurve,
                500, 4000);

            // Rule: both sides qualify, or one side qualifies and the two are within 10 dB between
            // 500 and 4000 Hz.
            return (thisInstrumentIsCandidate && otherInstrIsCandidate) || (thisInstrumentIsCandidate && FTthresholdsAreWithin10dB)
                || (otherInstrIsCandidate && FTthresholdsAreWithin10dB);
        }

        public Curve GetSSpectra()
        {
            // Built lazily, and rebuilt if it is ever left empty.
            if (_sSpectra == null || _sSpectra.Count == 0)
            {
                SetSSpectra();
            }

            return _sSpectra;
        }

        double IFrequencyTranslation.SplittingFrequency
        {
            get { return FrequencyTranslationRangeAdjustment.SplittingFrequency; }
        }

        public double[] TargetRegion
        {
            get { return GetTargetRegion(FrequencyTranslationRangeAdjustment.RangeParamSet); }
        }

        public CurveCalculation ModeledSSpectra
        {
            get 
            { 
                Curve sSpectra;
                // Position 0 uses the plain S-Spectrum; any other position uses the modeled one. A
                // key missing from the CSV throws KeyNotFoundException.
                if (FrequencyTranslationEnabledAdjustment.Position == 0)
                {
                    sSpectra = GetSSpectra();
                }
                else
                {
                    var key = new ModeledSSpectraKey(FrequencyTranslationRangeAdjustment.RangeParamSet, FrequencyTranslationGainAdjustment.Position);
                    sSpectra = GetModeledSSpectras()[key];
                }

                // The same direction, 65, serves both as the calculation direction and as the key
                // read back from the results.
                const int INSTRUMENT_DIRECTION = 65;
                int[] instrumentDirections = new int[] { INSTRUMENT_DIRECTION };
                var results = new ModelCalculation(_audiologyInstrument.Model, AudiologyModelCalculationType.InputStimulusControlled, 
                    ModelConsumerType.FrequencyTranslation, sSpectra, INSTRUMENT_DIRECTION, Memory.MemoryIndex, false, 
                    instrumentDirections){InputStimulus = InputStimulus.SpeechAtConversationLevel}.Calculate();
                results[instrumentDirections[0]].StaticDescription = "Frequency Translation S-Output";
                return results[instrumentDirections[0]];
            }
        }

        public void OnFrequencyTranslationChanged()
        {
            // The event is raised only when it has subscribers and is not suppressed; suppressed
            // changes are dropped, not queued.
            if (FrequencyTranslationChanged != null && !SuppressFrequencyTranslationChangedEvent)
            {
                FrequencyTranslationChanged(this, new EventArgs());
            }
        }

        public event EventHandler FrequencyTranslationChanged;

        public bool SuppressFrequencyTranslationChangedEvent
        {
            get { return _suppressFrequencyTranslationChangedEvent; }
            set { _suppressFrequencyTranslationChangedEvent = value; }
        }

        private IMemory Memory
        {
            get { return _audiologyInstrument.GetMemory(_memoryIndex); }
        }


        /// <summary>
        /// Returns the FrequencyTranslationEnabledAdjustment object
        /// </summary>
        IAdjustment FrequencyTranslationEnabledAdjustment
        {
            get { return Memory.Adjustments["FrequencyTranslationEnabled"]; }
        }

        /// <summary>
        /// Returns the FrequencyTranslationRangeAdjustment object
        /// </summary>
        IFrequencyTranslationRangeAdjustment FrequencyTranslationRangeAdjustment
        {
            get { return (IFrequencyTranslationRangeAdjustment) Memory.Adjustments["FrequencyTranslationRange"]; }
        }

        /// <summary>
        /// Returns the FrequencyTranslationGainAdjustment object
        /// </summary>
        IAdjustment FrequencyTranslationGainAdjustment
        {
            get { return Memory.Adjustments["FrequencyTranslationGain"]; }
        }

        private static double[] GetTargetRegion(RangeParamSet rangeParamSet)
        {
            if (rangeParamSet == null)
                return null;

            double splittingFrequency = rangeParamSet.SplittingFrequency;
            // The upper edge of the translated band is capped at 7900 Hz. Example: knee 100, split
            // 2500, ratio 5.7 gives 100+2400*5.7 = 13780, capped to 7900.
            double flty = Math.Min(7900,
                rangeParamSet.KneeFrequency + (rangeParamSet.SplittingFrequency - rangeParamSet.KneeFrequency) * rangeParamSet.WarpingRatio);

            // Maps the splitting frequency and the upper edge back to the input axis. Example:
            // knee 100, split 2500, ratio 5.7 gives 100+2400/5.7 ≈ 521 and 100+7800/5.7 ≈ 1468.
            double targetFltx = rangeParamSet.KneeFrequency + (splittingFrequency - rangeParamSet.KneeFrequency) / rangeParamSet.WarpingRatio;
            double targetFlty = rangeParamSet.KneeFrequency + (flty - rangeParamSet.KneeFrequency) / rangeParamSet.WarpingRatio;

            return new double[] { targetFltx, targetFlty };
        }

        /// <summary>
        /// Sets the best possible range parameters based on the audiogram from the universal fitting algorithm used in version 6.3
        /// Some predefined ranges from version 6.0.4 are removed from the lookup list because they do not cover a valid range.
        /// </summary>
        /// <param name="audiogram">The audiogram to fit</param>
        /// <returns>An ordered list of valid frequency translation settings</returns>
        public static RangeParamSet[] UniversalFittingAlgorithm(Curve audiogram)
        {
            int firstFit = -1;
            int ftCornerFreq = EstimateFTCornerFreq(audiogram);
            int maxThresholdFreq = Estimate70dBPoint(audiogram);

            var rangeParamSets = GetRangeParams();

            // Estimates below 50 Hz, or a corner above the 70 dB point, fall back to the upper end
            // of the table; with 30 entries that is index 24.
            if (ftCornerFreq < 50 || maxThresholdFreq < 50 || ftCornerFreq > maxThresholdFreq)
            {
                firstFit = rangeParamSets.Count - 6;
            }
            else
            {
                // Weighted two thirds toward the lower of the two estimates. Example: corner 1000
                // and 70 dB point 4000 gives 2000.
                double t1 = 2.0 / 3.0 * Math.Min(ftCornerFreq, maxThresholdFreq) + 1.0 / 3.0 * Math.Max(ftCornerFreq, maxThresholdFreq);
                // The first pass reads key Count, the last entry, and the scan stops at key 1; no
                // key 0 is read.
                for (int i = rangeParamSets.Count; i >= 1; i--)
                {
                    if (rangeParamSets[i].Target4kFrequency < t1)
                    {
                        firstFit = i;
                        break;
                    }
                }
            }
            // Keep the first fit far enough from both ends of the list so that
            // PickFittingSettings can step up and down from it.
            firstFit = Math.Max(firstFit, 5);
            // Clamped to 5..Count-6, i.e. 5..24, which keeps low-4 at least 1 and high+6 at most
            // 30 in PickFittingSettings.
            firstFit = Math.Min(firstFit, rangeParamSets.Count - 6);

            return PickFittingSettings(firstFit);
        }

        /// <summary>
        /// Estimates the frequency of the 70dB threshold in the audiogram. The audiogram is interpolated in 50Hz steps
        /// and the first frequency with a threshold of at least 70dB is returned; otherwise 4000 Hz is returned.
        /// </summary>
        private static int Estimate70dBPoint(Curve audiogram)
        {
            if (audiogram == null || audiogram.CountOfValid == 0)
            {
                return 4000;
            }

            int[] freqSet = Audiogram.FREQUENCIES;
            int startFreq = freqSet[0];
            int endFreq = freqSet[freqSet.Length - 1];
            List<int> freq = new List<int>();
            for (int i = startFreq; i <= endFreq; i += 50)
                freq.Add(i);

            int[] f_2KHz = freq.ToArray();
            Curve aud_2KHz = new Curve(freq.ToArray());

            // fill the 50Hz step values by interpolating the audiogram data
            aud_2KHz.TransferValuesIn(f_2KHz, Zenrovio.Framework.SpectralConverter.ConvertFrequencySet(audiogram.Keys.ToArray(), audiogram.Values.ToArray(), f_2KHz));

            // find the first frequency with a threshold >= 70 dB
            int result = 4000;
            foreach (var f in aud_2KHz.Keys)
            {
                if (aud_2KHz[f] >= 70) { result = f; break; }
            }

            return result;
        }

        /// <summary>
        /// Returns the first audiogram frequency at which the threshold rise to the next frequency, scaled by the
        /// ratio of the frequency to the frequency step, reaches 25.  If no condition is met, 8kHz is returned
        /// </summary>
        private static int EstimateFTCornerFreq(Curve audiogram)
        {
            if (audiogram != null && audiogram.Count > 0)
            {
                int[] freqs = audiogram.Keys.ToArray();

                for (int i = 0; i < freqs.Length - 1; i++)
                {
                    int diffFrequencies = freqs[i + 1] - freqs[i];
                    // Integer division truncates the frequency ratio; with steps that double in
                    // frequency the ratio is 1, so the test becomes a threshold rise of at least
                    // 25 dB.
                    if (freqs[i] / diffFrequencies * (audiogram[freqs[i + 1]] - audiogram[freqs[i]]) >= 25)
                    {
                        return freqs[i];
                    }
                }
            }
            // If there is no audiogram or no rise is steep enough, 8000 is returned, which exceeds
            // the 4000 default of Estimate70dBPoint and takes the fallback branch.
            return 8000;
        }

        /// <summary>
        /// Returns an ordered list of frequency translation settings to be used for FT Fitting.
        /// </summary>
        /// <param name="firstFitIndex">Index of the first fit in the range parameter sets</param>
        /// <returns>The ordered frequency translation settings</returns>
        private static RangeParamSet[] PickFittingSettings(int firstFitIndex)
        {
            var results = new List<RangeParamSet>();
            var rangeParams = GetRangeParams();

            var result = rangeParams[firstFitIndex].CloneRangeParamSet();
            results.Add(result);

            var low = firstFitIndex;
            // Below ratio 5.7, low moves one entry up; otherwise the first fit is copied again
            // with its split set to 3000.
            if (result.WarpingRatio < 5.7)
            {
                ++low;
                result = rangeParams[low].CloneRangeParamSet();
            }
            else
            {
                result = result.CloneRangeParamSet();
            }
            result.SplittingFrequency = 3000;
            // Final order: up3, up2, up1, the 3000 Hz variant, the first fit, down1, down2.
            results.Insert(0, result);

            // Counting up and down by 2 gives an order mixed between the mild and aggressive end of spectrum
            var high = low + 2;
            // Target1 - up1: Soft
            result = rangeParams[high].CloneRangeParamSet();
            result.SplittingFrequency = 3000;
            results.Insert(0, result);	//down the results list

            high = high + 2;
            // Target1 - up2: Aggressive
            result = rangeParams[high].CloneRangeParamSet();
            result.SplittingFrequency = 3000;
            results.Insert(0, result);

            high = high + 2;
            // Target1 - up3: Aggressive
            result = rangeParams[high].CloneRangeParamSet();
            result.SplittingFrequency = 3000;
            results.Insert(0, result);

            low = low - 2;
            // Target1 - down1: Soft
            result = rangeParams[low].CloneRangeParamSet();
            results.Add(result);

            low = low - 2;
            // Target1 - down2: Soft
            result = rangeParams[low].CloneRangeParamSet();
            results.Add(result);
            return results.ToArray();
        }


        public static Dictionary<int, RangeParamSet> GetRangeParams()
        {
            lock (m_setRangeParamSets_Lock)
            {
                // Filled only once, under the lock; the returned dictionary is shared and not
                // copied, so callers must not change it.
                if (_rangeParamSets.Count <= 0)
                {
                    SetRangeParamSets();
                }
            }

            return _rangeParamSets;
        }

        /// <summary>
        /// Keys run from 1 to 30 with no gaps; UniversalFittingAlgorithm and PickFittingSettings
        /// index these keys directly.
        /// </summary>
        private static void SetRangeParamSets()
        {
            _rangeParamSets.Add(1, new RangeParamSet(0, 6.5, 2500, 615));
            _rangeParamSets.Add(2, new RangeParamSet(0, 5.7, 2500, 702));
            _rangeParamSets.Add(3, new RangeParamSet(0, 4.4, 2500, 909));
            _rangeParamSets.Add(4, new RangeParamSet(100, 5.7, 2500, 784));
            _rangeParamSets.Add(5, new RangeParamSet(100, 4.4, 2500, 986));
            _rangeParamSets.Add(6, new RangeParamSet(200, 5.7, 2500, 867));
            _rangeParamSets.Add(7, new RangeParamSet(200, 4.5, 2500, 1044));
            _rangeParamSets.Add(8, new RangeParamSet(300, 5.8, 2500, 938));
            _rangeParamSets.Add(9, new RangeParamSet(300, 4.5, 2500, 1122));
            _rangeParamSets.Add(10, new RangeParamSet(400, 5.8, 2500, 1021));
            _rangeParamSets.Add(11, new RangeParamSet(400, 4.5, 2500, 1200));
            _rangeParamSets.Add(12, new RangeParamSet(500, 5.8, 2500, 1103));
            _rangeParamSets.Add(13, new RangeParamSet(500, 4.5, 2500, 1278));
            _rangeParamSets.Add(14, new RangeParamSet(600, 5.8, 2500, 1186));
            _rangeParamSets.Add(15, new RangeParamSet(600, 4.6, 2500, 1339));
            _rangeParamSets.Add(16, new RangeParamSet(700, 5.9, 2500, 1259));
            _rangeParamSets.Add(17, new RangeParamSet(700, 4.6, 2500, 1417));
            _rangeParamSets.Add(18, new RangeParamSet(800, 5.8, 2500, 1352));
            _rangeParamSets.Add(19, new RangeParamSet(800, 4.5, 2500, 1511));
            _rangeParamSets.Add(20, new RangeParamSet(900, 5.5, 2500, 1464));
            _rangeParamSets.Add(21, new RangeParamSet(1000, 6.3, 2500, 1476));
            _rangeParamSets.Add(22, new RangeParamSet(1000, 5.0, 2500, 1600));
            _rangeParamSets.Add(23, new RangeParamSet(1100, 5.7, 2500, 1609));
            _rangeParamSets.Add(24, new RangeParamSet(1200, 6.0, 2500, 1667));
            _rangeParamSets.Add(25, new RangeParamSet(1300, 6.0, 2500, 1750));
            _rangeParamSets.Add(26, new RangeParamSet(1400, 5.7, 3000, 1856));
            _rangeParamSets.Add(27, new RangeParamSet(1500, 6.1, 3000, 1910));
            _rangeParamSets.Add(28, new RangeParamSet(1600, 6.4, 3000, 1975));
            _rangeParamSets.Add(29, new RangeParamSet(1600, 5.9, 3000, 2007));
            _rangeParamSets.Add(30, new RangeParamSet(1800, 5.7, 3000, 2186));
        }

        private IDictionary<ModeledSSpectraKey, Curve> GetModeledSSpectras()
        {
            // The lock is static but the cache is per instance, so all instances take turns when
            // they fill their own caches.
            lock (m_ModeledSSpectras_Lock)
            {
                if (_modeledSSpectras.Count <= 0)
                {
                    SetModeledSSpectras();
                }

                return _modeledSSpectras;
            }
        }

        private void SetModeledSSpectras()
        {
            bool bIs8Hz = Is8KHzFrequencySet;
            int[] frequencies = bIs8Hz ? _frequencies8kHz : _frequencies10kHz;
            string filename = bIs8Hz ? "FTModeledSSpectra.csv" : "FT10kModeledSSpectra.csv";
            // Encoding.Default depends on the platform. Reading stops at the first empty line or
            // the first line with an empty first field.
            using (var sr = new StreamReader(Path.Combine(SDKAppSettings.ConfigPath, filename), Encoding.Default))
            {
                while (true)
                {
                    string csvLine = sr.ReadLine();
                    if (string.IsNullOrEmpty(csvLine)) break;

                    var strValues = csvLine.Split(',');
                    if (strValues.Length == 0) break;
                    if (string.IsNullOrEmpty(strValues[0])) break;

                    // Columns are knee, warping ratio, split and gain; Target4k is set to 0
                    // because the key ignores it. Any remaining columns are the spectrum values.
                    var key = new ModeledSSpectraKey(
                        new RangeParamSet(Convert.ToInt32(strValues[0], CultureInfo.InvariantCulture), 
                        Convert.ToDouble(strValues[1], CultureInfo.InvariantCulture), 
                        Convert.ToInt32(strValues[2], CultureInfo.InvariantCulture), 0), 
                        Convert.ToInt32(strValues[3], CultureInfo.InvariantCulture));

                    List<double> doubles = new List<double>();
                    for (int i = 4; i < strValues.Length; i++)
                    {
                        doubles.Add(Convert.ToDouble(strValues[i], CultureInfo.InvariantCulture));
                    }

                    var sSpectra = new Curve(frequencies, doubles.ToArray());
                    // Add throws on a duplicate key, which leaves the cache only partly filled.
                    _modeledSSpectras.Add(key, sSpectra);
                }
            }
        }

        private bool Is8KHzFrequencySet
        {
            // A bandwidth of 8000 Hz or less selects the 23-point 8 kHz grid; anything more
            // selects the 24-point 10 kHz grid.
            get { return _audiologyInstrument.Model.FrequencySetProvider.FirmwareBandwidth < 8001; }
        }

        // Sets the S-Spectrum for the current output frequency range (50Hz - 7.9kHz or 50Hz - 10kHz).
        private void SetSSpectra()
        {
            lock (m_setSSpectra_Lock)
            {
                // K modeled S-Spectra value for output frequency range 8kHz (also for input frequency range 8kHz).
                if (Is8KHzFrequencySet)
                {
                    var frequencies = _frequencies8kHz;
                    var values = new double[] { 12.1, 13.3, 13.7, 14.8, 16.3, 17.0, 18.3, 19.2, 19.9, 21.1, 22.2, 23.1, 24.2, 25.0,
                        26.3, 27.2, 28.1, 29.1, 30.3, 42.3, 62.6, 61.3, 33.8};
                    _sSpectra = new Curve(frequencies, values);
                }
                else
                {
                    // K modeled S-Spectrum value for output frequency range 10kHz that generates the same 1/3 Octave S-Spectrum as
                    // the Earscale S-Spectrum.
                    var frequencies = _frequencies10kHz;
                    var values = new double[] { 11.82446577, 12.88875102, 15.14304203, 16.07180997, 17.37489481, 17.74520741,
                        19.23596729, 20.03622784, 20.85829128, 22.13506402, 23.03005436, 23.99476639, 25.40501314, 26.02157759,
                        27.3356404, 28.17972083, 29.05431906, 30.01591464, 33.74592357, 50.89231515, 61.99641489, 61.30169279,
                        49.78760465, 24.22720749 };

                    _sSpectra = new Curve(frequencies, values);
                }
            }
        }
    }
}
