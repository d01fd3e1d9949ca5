using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Builds per-frequency gain-versus-input curves from the sinusoid REIG targets, then resamples
    /// them at speech input levels and requested frequencies. Every curve is built once in the
    /// constructor, so a new instance is needed whenever the sinusoid targets change.
    /// </summary>
    public class PhonakSinusoidToSpeechTargetConverter :
      CompetitiveFirstFitSinusoidToSpeechTargetConverterBase
    {
        /// <summary>
        /// Keyed by frequency in Hz; values are the speech band levels in dB that go with a 50 dB
        /// sinusoid input.
        /// </summary>
        private SortedList<int, double> _fiftyDbPhonakSpeechSpectrum;

        /// <summary>
        /// Takes log10(frequency) as input, so points between table entries are interpolated on a
        /// logarithmic frequency axis.
        /// </summary>
        private LinearInterpolatorExtrapolator _fiftyDbPhonakSpeechSpectrumLogFrequencyInterpolator;


        public PhonakSinusoidToSpeechTargetConverter(
         SortedList<int, SortedList<int, double>> phonakSinusoidReigTargets)
        {
            // Must be assigned before the curves are constructed, because ConstructInputGainCurves
            // reads it.
            base._sinusoidReigTargets = phonakSinusoidReigTargets;
            this.InitializeFiftyDbPhonakSpeechSpectrumAndInterpolator();
            this.ConstructInputGainCurves();
        }
        private void InitializeFiftyDbPhonakSpeechSpectrumAndInterpolator()
        {
            // We stored the nonuniform distribution of frequencies in a list since they don't play nice with enums (ie, we can't use decimals for keys in an enum)
            int[] frequencies = new int[] { 160, 320, 480, 640, 800, 960, 1100, 1300, 1500, 1800, 2200, 2500, 2900, 3400, 3900, 4600, 5500, 6600, 7800 };
            // Paired by index with the frequencies array above; both arrays must keep the same
            // length and order or the Add loop goes out of step.
            double[] speechLevels = { 42.18274443, 44.26959689, 44.13427658, 41.86249132, 37.73725478, 34.02263436, 31.14372589, 31.8229911, 29.6606388, 29.00059113, 27.61300495, 25.22658256, 25.2356819, 24.77529159, 23.48004038, 23.57497548, 23.26939488, 23.17740294, 22.46987569 };
            this._fiftyDbPhonakSpeechSpectrum = new SortedList<int, double>(frequencies.Length);

            for (int i = 0; i < frequencies.Length; i++)
            {
                this._fiftyDbPhonakSpeechSpectrum.Add(frequencies[i], speechLevels[i]);
            }

            // Keys come out of a SortedList in ascending order, so the log frequencies handed to
            // the interpolator are ascending as well.
            IEnumerable<double> logSpeechLevelFrequencies = this._fiftyDbPhonakSpeechSpectrum.Keys.Select(f => Math.Log10(f));
            this._fiftyDbPhonakSpeechSpectrumLogFrequencyInterpolator = new LinearInterpolatorExtrapolator(logSpeechLevelFrequencies, this._fiftyDbPhonakSpeechSpectrum.Values);
        }
        private void ConstructInputGainCurves()
        {
            this._inputGainCurves = new SortedList<int, SortedList<double, double>>(base._sinusoidReigTargets.Count);
            // The frequency set is taken from the first input level only. Every other input level
            // must contain the same frequencies, or the lookup in PopulateOneInputGainCurve
            // throws.
            KeyValuePair<int, SortedList<int, double>> freqVsInputLevel = this._sinusoidReigTargets.ElementAt(0);
            int[] frequenciesToPopulate = freqVsInputLevel.Value.Keys.ToArray();

            foreach (int frequency in frequenciesToPopulate)
            {
                // The capacity of 5 allows for the three target levels, the threshold kneepoint
                // and the speech kneepoint.
                SortedList<double, double> inputGainCurve = new SortedList<double, double>(5);
                this._inputGainCurves.Add(frequency, inputGainCurve);
            }

            // Every curve is registered in _inputGainCurves before any curve is filled.
            foreach (int frequency in frequenciesToPopulate)
            {
                this.PopulateOneInputGainCurve(frequency);
            }
        }
        private void PopulateOneInputGainCurve(int frequency)
        {
            // Populate the input gain curve with the sinusoid REIG gain values at the target levels
            SortedList<double, double> inputGainCurve = this._inputGainCurves[frequency];

            foreach (int targetInputLevel in this._sinusoidReigTargets.Keys)
            {
                double reigValue = this._sinusoidReigTargets[targetInputLevel][frequency];
                inputGainCurve.Add(targetInputLevel, reigValue);
            }

            // This is the lowest target input level (40 with the standard levels). It is captured
            // before the kneepoints are added, so it is never one of them.
            double kneepointInputMin = inputGainCurve.Min(kvp => kvp.Key);

            // Add the threshold kneepoint to the list of points on there
            double thresholdKneepointInputLevel;
            double thresholdKneepointGain;
            // The kneepoint gain is read off the curve that so far holds only the target points.
            // If the kneepoint lies below the lowest target level, the gain is extrapolated.
            this.CalculateThresholdKneepoint(frequency, inputGainCurve, out thresholdKneepointInputLevel, out thresholdKneepointGain);

            // Add the threshold kneepoint only if this gain vs input curve doesn't already have a point at that input level
            if (!inputGainCurve.ContainsKey(thresholdKneepointInputLevel))
            {
                // When the kneepoint lands exactly on an existing level, the existing gain is kept
                // and the computed gain is not written in.
                inputGainCurve.Add(thresholdKneepointInputLevel, thresholdKneepointGain);
            }

            // The gain below the threshold kneepoint should be the threshold kneepoint gain
            if (thresholdKneepointInputLevel >= kneepointInputMin)
            {
                // The gain at the lowest target level is flattened to the kneepoint gain whenever
                // the kneepoint is at or above it. For example, a kneepoint at 46 dB with targets
                // at 40, 60 and 80 sets the gain at 40 equal to the gain at 46.
                inputGainCurve[kneepointInputMin] = thresholdKneepointGain;
            }


            double logFrequency = Math.Log10(frequency);

            // Add the point at the 50 dB sinusoid speech spectrum level for this frequency
            // The Phonak 50dB Sinusoid Speech Spectrum stores the speech level spectrum (non-log) of a 50 dB Sinusoid input stimuli
            double inputKneepointInputLevel = this._fiftyDbPhonakSpeechSpectrumLogFrequencyInterpolator.InterpolateAndExtrapolate(logFrequency);
            double inputKneepointGain;
            // A speech kneepoint that falls below the threshold kneepoint takes the threshold gain
            // instead of being extrapolated.
            if (inputKneepointInputLevel >= thresholdKneepointInputLevel)
            {
                // Interpolate or extrapolate the gain at the 50 dB Sinusoid Speech Spectrum value for this frequency
                LinearInterpolatorExtrapolator gainVsInputInterpolator = new LinearInterpolatorExtrapolator(inputGainCurve.Keys, inputGainCurve.Values);
                inputKneepointGain = gainVsInputInterpolator.InterpolateAndExtrapolate(inputKneepointInputLevel);
            }
            else
            {
                inputKneepointGain = thresholdKneepointGain;
            }

            // Speech levels are non-integer doubles, so a collision with an existing key is
            // unlikely. If one does happen, the existing point wins.
            if (!inputGainCurve.ContainsKey(inputKneepointInputLevel))
            {
                inputGainCurve.Add(inputKneepointInputLevel, inputKneepointGain);
            }
        }
        /// <summary>
        /// Calculates the thresholdKneepointInputLevel AND thresholdKneepointGain
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="inputGainCurve">the SortedList of InputLevel vs Gain points for one channel</param>
        /// <param name="thresholdKneepointInputLevel">out variable to return the Threshold Kneepoint Input level</param>
        /// <param name="thresholdKneepointGain">out variable to return the Threshold Kneepoint Gain</param>
        private void CalculateThresholdKneepoint(int frequency, SortedList<double, double> inputGainCurve, out double thresholdKneepointInputLevel, out double thresholdKneepointGain)
        {
            // The kneepoint is an integer dB level taken from the per-channel table.
            thresholdKneepointInputLevel = this.LookupThresholdKneepoint(frequency);

            List<double> inputLevelsList = inputGainCurve.Keys.ToList();
            List<double> gainsList = inputGainCurve.Values.ToList();
            LinearInterpolatorExtrapolator gainVsInputInterpolator = new LinearInterpolatorExtrapolator(inputLevelsList, gainsList);

            thresholdKneepointGain = gainVsInputInterpolator.InterpolateAndExtrapolate(thresholdKneepointInputLevel);
        }
        /// <summary>
        /// This is the main method of the entire Phonak REIG Translation process where all of the speech target 
        /// curves are calculated from the 3 sinusoid targets
        /// </summary>
        /// <param name="requestedInputLevels"></param>
        /// <param name="requestedFrequencies"></param>
        /// <returns></returns>
        public SortedList<int, SortedList<int, double>> GetReigSpeechCurves(int[] requestedInputLevels, int[] requestedFrequencies)
        {
            SortedList<int, SortedList<int, double>> targetCurves = new SortedList<int, SortedList<int, double>>(requestedInputLevels.Length);

            // The steps run in a fixed order. Gain versus input is built per frequency, then
            // sampled at the speech-corrected levels to give gain versus log frequency per input
            // level, which is then sampled at the requested frequencies.
            SortedList<int, LinearInterpolatorExtrapolator> gainVsInputInterpolators = this.GetGainVsInputInterpolators();

            SortedList<int, LinearInterpolatorExtrapolator> gainVsLogFrequencyInterpolators = this.GetGainVsLogFrequencyInterpolators(gainVsInputInterpolators, requestedInputLevels);

            targetCurves = this.CalculateReigSpeechCurves(gainVsLogFrequencyInterpolators, requestedFrequencies);

            return targetCurves;
        }

        private SortedList<int, LinearInterpolatorExtrapolator> GetGainVsInputInterpolators()
        {
            // The Keys of the input gain curves are the frequencies
            int[] inputLevels = this._inputGainCurves.Keys.ToArray();

            // Need an input level vs gain interpolator for each frequency in the curves
            SortedList<int, LinearInterpolatorExtrapolator> inputLevelVsGainInterpolators = new SortedList<int, LinearInterpolatorExtrapolator>(inputLevels.Length);

            // First calculate the gain vs input level curves by interpolating between the calculated points and extrapolating ends
            foreach (int inputLevel in inputLevels)
            {
                SortedList<double, double> gainVsInputCurve = this._inputGainCurves[inputLevel];

                LinearInterpolatorExtrapolator gainVsInputInterpolator = new LinearInterpolatorExtrapolator(gainVsInputCurve.Keys, gainVsInputCurve.Values);

                inputLevelVsGainInterpolators.Add(inputLevel, gainVsInputInterpolator);
            }

            return inputLevelVsGainInterpolators;
        }

        /// <summary>
        /// Gets the Gain vs log-Frequency interpolators for all of the requestedInputLevels
        /// Uses the gainVsInputInterpolators that were created from the input gain curves per frequency
        /// </summary>
        /// <param name="gainVsInputInterpolators">List of InputLevel vs Gain interpolators for all frequencies. This is created by calling the method GetGainVsInputInterpolators</param>
        /// <param name="requestedInputLevels">The input levels we're trying to interpolate and/or extrapolate at</param>
        /// <returns></returns>
        private SortedList<int, LinearInterpolatorExtrapolator> GetGainVsLogFrequencyInterpolators(SortedList<int, LinearInterpolatorExtrapolator> gainVsInputInterpolators, int[] requestedInputLevels)
        {
            // These are the native curve frequencies, not the caller's requested frequencies. The
            // requested frequencies are applied later, in CalculateReigSpeechCurves.
            int[] requestedFrequencies = this._inputGainCurves.Keys.Select(f => Convert.ToInt32(f)).ToArray();

            SortedList<int, LinearInterpolatorExtrapolator> returnGainVsLogFrequencyInterpolators = new SortedList<int, LinearInterpolatorExtrapolator>(requestedInputLevels.Length);

            // This only records each frequency's correction the first time it is seen. It is never
            // read back.
            SortedList<int, double> requestedIndexedChannelToSinusoidToSpeechLevelCorrection = new SortedList<int, double>(requestedFrequencies.Length);
            foreach (int requestedInputLevel in requestedInputLevels)
            {
                SortedList<int, double> reigGainsAtInputLevel = new SortedList<int, double>(requestedFrequencies.Length);

                // Interpolate and extrapolate the gain vs input level curves we constructed earlier at the requestedInputLevels
                foreach (int requestedFrequency in requestedFrequencies)
                {
                    // We need to apply the Sinusoid To Speech level correction
                    double sinusoidToSpeechLevelCorrection = this.GetSinusoidToSpeechLevelCorrection(requestedFrequency);
                    if (!requestedIndexedChannelToSinusoidToSpeechLevelCorrection.ContainsKey(requestedFrequency))
                    {
                        requestedIndexedChannelToSinusoidToSpeechLevelCorrection.Add(requestedFrequency, sinusoidToSpeechLevelCorrection);
                    }

                    // A negative correction means the speech band level sits below 50 dB. The
                    // sinusoid level is then shifted down by that amount. For example, a
                    // correction of -20 turns a request at 60 into a lookup at 40.
                    double speechInputLevel = requestedInputLevel + sinusoidToSpeechLevelCorrection;

                    double gainAtSpeechInputLevel = gainVsInputInterpolators[requestedFrequency].InterpolateAndExtrapolate(speechInputLevel);
                    reigGainsAtInputLevel[requestedFrequency] = gainAtSpeechInputLevel;
                }

                LinearInterpolatorExtrapolator gainVsLogFrequencyInterpolator
                    = new LinearInterpolatorExtrapolator(
                        (reigGainsAtInputLevel.Keys.Select(f => Math.Log10(f))),
                        reigGainsAtInputLevel.Values);

                returnGainVsLogFrequencyInterpolators.Add(requestedInputLevel, gainVsLogFrequencyInterpolator);
            }

            return returnGainVsLogFrequencyInterpolators;
        }

        /// <summary>
        /// This is the final calculation of the REIG curve points in speech decibels.
        /// We're going to use the gainVsLogFrequencyInterpolators to extrapolate and interpolate the speech target points
        /// for the requested frequencies. These are the arrays of Frequencies that the GUI may want to receive instead
        /// of 250-500-1000-2000-4000-8000. The gainVsLogFrequencyInterpolators each have 10 known points that were calculated
        /// by the PhonakTargetGenerator :
        ///   {250,500,750,1100,1500,2000,3000,4000,6000,8000}
        /// </summary>
        /// <param name="gainVsLogFrequencyInterpolators"></param>
        /// <param name="requestedFrequencies"></param>
        /// <returns></returns>
        private SortedList<int, SortedList<int, double>> CalculateReigSpeechCurves(SortedList<int, LinearInterpolatorExtrapolator> gainVsLogFrequencyInterpolators, int[] requestedFrequencies)
        {
            SortedList<int, SortedList<int, double>> returnTargetCurves;

            // The input levels are read from the interpolators, so duplicates in the caller's
            // requested levels were already rejected by Add in GetGainVsLogFrequencyInterpolators.
            int[] requestedInputLevels = gainVsLogFrequencyInterpolators.Keys.ToArray();

            returnTargetCurves = new SortedList<int, SortedList<int, double>>(requestedInputLevels.Length);

            // Now calculate the points between the curves by interpolating and the points outside the curve by extrapolating
            foreach (int requestedInputLevel in requestedInputLevels)
            {
                LinearInterpolatorExtrapolator gainVsLogFrequencyInterpolator = gainVsLogFrequencyInterpolators[requestedInputLevel];

                SortedList<int, double> targetValuesAtAllRequestedFrequencies = new SortedList<int, double>(requestedFrequencies.Length);
                foreach (int requestedFrequency in requestedFrequencies)
                {
                    // Requested frequencies must be positive. Zero gives -Infinity from Log10, and
                    // a negative value gives NaN.
                    double logFrequency = Math.Log10(requestedFrequency);

                    double interpolatedGain = gainVsLogFrequencyInterpolator.InterpolateAndExtrapolate(logFrequency);
                    targetValuesAtAllRequestedFrequencies[requestedFrequency] = interpolatedGain;
                }

                returnTargetCurves[requestedInputLevel] = targetValuesAtAllRequestedFrequencies;
            }

            return returnTargetCurves;
        }
        /// <summary>
        /// Gets the 0-based index of the Phonak Frequency channel that any inputFrequency falls upon
        /// </summary>
        /// <param name="inputFrequency">Any frequency in the range below 10200 and above 0</param>
        /// <returns>The 0-based index of a Phonak Frequency Channel</returns>
        private int GetPhonakChannelIndexForFrequency(int inputFrequency)
        {
            // These are the crossover frequencies [only the set of threshold points, not any derived curves]
            int[] phonakChannels = 
            {
               230  ,
               390  ,
               550  ,
               710  ,
               870  ,
               1030 ,
               1170 ,
               1450 ,
               1650 ,
               1950 ,
               2350 ,
               2650 ,
               3050 ,
               3550 ,
               4050 ,
               4750 ,
               5650 ,
               6750 ,
               7950 ,
               10200
            };

            // This picks the first crossover strictly above the input frequency. For example, 230
            // maps to the 390 channel, index 1. A frequency of 10200 or more leaves the sequence
            // empty, and Min then throws.
            int minimumChannelFrequency = phonakChannels.Where(xf => xf > inputFrequency).Min();
            // The binary search is valid because the table is ascending and the value searched for
            // is taken from the table, so it always hits an exact index.
            int phonakChannelIndex = Array.BinarySearch(phonakChannels, minimumChannelFrequency);

            return phonakChannelIndex;
        }
        private int LookupThresholdKneepoint(int frequency)
        {
            // Indexed in parallel with the crossover table in GetPhonakChannelIndexForFrequency.
            // Both tables must keep 20 entries each.
            int[] phonakChannelKneepoints =
            {
                46 ,
                37 ,
                33 ,
                30 ,
                29 ,
                28 ,
                29 ,
                28 ,
                27 ,
                27 ,
                28 ,
                28 ,
                29 ,
                29 ,
                29 ,
                29 ,
                30 ,
                31 ,
                32 ,
                33
            };

            int channelIndex = this.GetPhonakChannelIndexForFrequency(frequency);
            int returnThresholdKneepoint = phonakChannelKneepoints[channelIndex];

            return returnThresholdKneepoint;
        }
        private double GetSinusoidToSpeechLevelCorrection(int frequency)
        {
            double logFrequency = Math.Log10(frequency);
            // This is the speech level minus 50 dB. For example, a speech level of 30 dB gives -20
            // dB.
            double retVal = this._fiftyDbPhonakSpeechSpectrumLogFrequencyInterpolator.InterpolateAndExtrapolate(logFrequency) - 50;

            return retVal;
        }
    }
}
