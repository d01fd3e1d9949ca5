using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public static class CurveSmoother
    {
        /// <summary>
        /// Methods run in list order and each works on the output of the previous one. An unknown
        /// method throws after earlier ones have already changed the curve.
        /// </summary>
        public static void SmoothCurve(Curve curveToSmooth, List<SmoothingMethod> methods)
        {
            foreach (var method in methods)
            {
                switch (method)
                {
                    //!@problem The curve before the smoothing is written to the instrument.
                    //!@theory We can do the curve smoothing after the curve update is complete. Accordingly, we need to set our contour to the future memories after the smoothing.
                    case SmoothingMethod.ReplaceBandCenters:
                        //!@theory replace the bandcenters with the correct number 
                        ReplaceBandCenters(curveToSmooth);
                        break;
                    case SmoothingMethod.ThirdOctaveMovingAverage:
                        //!@theory smooths curve with moving average of 1/3 octave
                        ThirdOctaveSimpleAverage(curveToSmooth);
                        break;
                    case SmoothingMethod.Speech200HzSlope:
                        //!@theory linear interpolation of Speech 200Hz frequency & 300Hz frequency
                        SmoothSpeech200HzSlope(curveToSmooth);
                        break;
                    case SmoothingMethod.Replace500HzTo1000HzPoints:
                        //!@theory replace the frequency point between 500Hz ~ 1000Hz with linear interpolation.
                        Replace500HzTo1000HzPoints(curveToSmooth);
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        private static void Replace500HzTo1000HzPoints(Curve curveToSmooth)
        {
            // Points strictly between 500 and 1000 Hz are set to the marker value -32767, which
            // InteroplateMissing then fills from the remaining points.
            foreach (int freq in curveToSmooth.GetKeysInFrequencyRange(501, 999))
            {
                curveToSmooth[freq] = Constants.INVALID_FREQUENCY_DOUBLE;
            }
            curveToSmooth.InteroplateMissing();
        }

        /// <summary>
        /// Replaces 200 Hz and 100 Hz with a fixed slope from 300 Hz. Example: 20 dB at 300 Hz
        /// gives 18 dB at 200 Hz and 14 dB at 100 Hz. The curve needs a 300 Hz point.
        /// </summary>
        private static void SmoothSpeech200HzSlope(Curve curveToSmooth)
        {
            const double speech300HzTo200HzDecrease = 2;
            const double speech200HzTo100HzDecrease = 4;

            double gainAt300Hz = curveToSmooth[300];

            curveToSmooth[200] = gainAt300Hz - speech300HzTo200HzDecrease;
            curveToSmooth[100] = curveToSmooth[200] - speech200HzTo100HzDecrease;
        }

        /// <summary>
        /// Each interior point at a multiple of 500 Hz becomes the mean of its neighbors. The loop
        /// moves upward, so a replaced point feeds the next one. Example: neighbors of 10 and 14
        /// give 12.
        /// </summary>
        private static void ReplaceBandCenters(Curve curveToSmooth)
        {
            //Start From Second to Second Last point (As We need to interpolate band center frequency with the even band)
            for (int i = 0; i < curveToSmooth.Count; i++)
            {
                int freq = curveToSmooth.Keys[i];
                // The first and last points lack a neighbor on one side, so they are kept.
                if(i == 0 || i == curveToSmooth.Count - 1)
                {
                    //Skip the first and the last ones
                    continue;
                }
                
                if (freq % 500 == 0)
                {
                    //interpolate between the two values
                    var neighborAverage = 0.5*(curveToSmooth.Values[i - 1] + curveToSmooth.Values[i + 1]);
                    curveToSmooth[freq] = neighborAverage;
                }
            }
        }

        /// <summary>
        /// Replaces each response value from the seventh frequency bin on with the average of the values in its 1/3 octave range.
        /// </summary>
        /// <param name="response">Input - Response curve. Output - Averaged response curve.</param>
        private static void ThirdOctaveSimpleAverage(SortedList<int, double> response)
        {
            // The averages read from this copy of the original values, so points replaced earlier
            // in the loop do not affect later ones.
            int[] responseFreqHz = response.Keys.ToArray();
            double[] responseDb = new double[response.Count];
            Array.Copy(response.Values.ToArray(), responseDb, response.Count);

            //Local variables
            uint freqLowIndex = 0;
            uint freqHighIndex = 0;

            // The first six points are never averaged. With fewer than seven points nothing
            // changes.
            for (uint i = 6; i < responseFreqHz.Length; ++i)
            {
                // The point is reset to zero and then used to hold the running sum.
                response[responseFreqHz[i]] = 0;
                CalculateLowerThirdOctaveBand(i, responseFreqHz, out freqLowIndex, out freqHighIndex);

                //Average all the gains
                for (uint j = freqLowIndex; j <= freqHighIndex; ++j)
                {
                    response[responseFreqHz[i]]+=responseDb[j];
                }

                //Divide by the number of frequency bins
                int nFreqs = (int) (freqHighIndex - freqLowIndex) + 1;
                if (nFreqs > 0)
                {
                    double sum = response[responseFreqHz[i]]/nFreqs;
                    response[responseFreqHz[i]] = sum;
                }
            }
        }

        /// <summary>
        /// Calculates the 1/3 octave passband edges corresponding to an input frequency bin.
        /// </summary>
        /// <param name="index">Input - Index of the target frequency bin.</param>
        /// <param name="freqHz">Input - Frequency array in Hz.</param>
        /// <param name="freqLowIndex">Output - Index of the lower frequency edge of the 1/3 octave passband.</param>
        /// <param name="freqHighIndex">Output - Index of the upper frequency edge of the 1/3 octave passband.</param>
        private static void CalculateLowerThirdOctaveBand(uint index, int[] freqHz, out uint freqLowIndex,
            out uint freqHighIndex)
        {
            //Define the 1/3 octave range
            float oneThirdOctaveLowerLimit = (freqHz[index] - 0.00000001f)*(float)Math.Pow(2.0, -1.0/6.0);
            float oneThirdOctaveUpperLimit = (freqHz[index] + 0.00000001f)*(float)Math.Pow(2.0, 1.0/6.0);

            //Calculate the frequencies of the lower limit and upper limit of the 1/3 octave
            int indexToLimit = freqHz.Length - 1;
            // Steps down from the top to the last point at or below the lower limit; the low index
            // is the point after it.
            for (; indexToLimit >= 0 && freqHz[indexToLimit] > oneThirdOctaveLowerLimit; indexToLimit--) ;
            freqLowIndex = (uint) Math.Max(indexToLimit = indexToLimit + 1, 0);

            freqHighIndex = 0;
            // The high index is the last point below the upper limit. Both indices fall inside the
            // array because the target point is within its own window.
            while (freqHighIndex < freqHz.Length && freqHz[freqHighIndex] < oneThirdOctaveUpperLimit)
                freqHighIndex++;
            freqHighIndex = (uint) Math.Min(freqHighIndex - 1, freqHz.Length - 1);
        }
    }
}
