/*
 * A static facade over the NALNL1 routines that forwards hearing and fitting parameters and turns
 * returned per-frequency arrays into SortedList maps keyed by frequency. InitializeNL1 calls
 * NL1DLL.Init, and the Set methods pass individual measurement arrays to NALNL1. The Get methods
 * then read values back. Most lookups pair element i of a result with element i of
 * NALNL1.GetAllFrequncies. Several calls fill the trailing two arguments with a fresh 19-element
 * int array and 0.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Nl1Wrapper
{
    public class NalNonLinear
    {
        #region "Initialization Functions"
        /**
         * Functions to Initialize and set the remaining static variables
        */
        public static void InitializeNL1()
        {
            NL1DLL.Init();
        }

        public static void SetRECD(double[] recd)
        {
            NALNL1.SetRECDindiv(recd);

        }

        public static void SetREUG(double[] REUG, int defValues, int dateOfBirth, int direction, int mic)
        {
            NALNL1.SetREURindiv(REUG, defValues, dateOfBirth, direction, mic);
        }

        public static void SetREDD(double[] redd)
        {
           NALNL1.SetREDDindiv(redd, 1);
        }

        public static SortedList<int,double> CompressionRatios(int channels, double[] compressionThresholds, int[] crossOver, int[] centreFreq, int[] AC, int[] BC, int direction, int mic, int limiting)
        {
            double[] h;
            // NALNL1 receives a new zeroed 19-element array for its second-to-last argument, so
            // nothing the callee writes there comes back to the caller.
            h = NALNL1.CompressionRatio(channels, compressionThresholds, crossOver, centreFreq, AC, BC, direction, mic, limiting,  new int[19], 0);

            SortedList<int, double> outCr = new SortedList<int, double>(19);

            // Slot 0 is skipped, so crossOver and h need at least channels + 1 entries. For
            // channels = 3, the keys are crossOver[1..3] and the values are h[1..3].
            // SortedList.Add throws on a repeated key, so those crossover values must be distinct.
            for (int i = 1; i <= channels; i++)
            {
                outCr.Add(Convert.ToInt32(crossOver[i]), h[i]);
            }

            return outCr;

        }

        public static void SetCrossOverFrequencies(ref double[] channelFrequencies, int channels, ref int[] airThresholds, ref int[] boneThresholds, ref int[] frequencyPerChannel)
        {

            NALNL1.CrossOverFrequencies(ref channelFrequencies, channels, ref airThresholds, ref boneThresholds, ref frequencyPerChannel);
        }

        #endregion

        #region "Public Methods Returning Collections"

        public static int[] GetAllFrequencies
        {
            get
            {
                // A new array of 19 frequencies in hertz is built on each read, so a caller may
                // change the result without affecting later reads.
                return new int[] { 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500,
                    3150, 4000, 5000 , 6300, 8000 };
            }
        }
        public static SortedList<int, double> GetRECD(int age, int nalStyle, int tubing, int vent)
        {
            
            double[] retVal = NALNL1.GetRECDindiv(age, nalStyle,tubing,vent);
         
            SortedList<int, double> retRet = new SortedList<int, double>(NALNL1.GetAllFrequncies.Length);
            // The loop runs over the result's length, so a result longer than
            // NALNL1.GetAllFrequncies would index past that array.
            for (int i = 0; i < retVal.Length; i++)
            {
                retRet.Add(NALNL1.GetAllFrequncies[i], retVal[i]);
            }
            
            return retRet;
        }

        public static SortedList<int,double> GetMLE(int nalStyle, int direction, int mic)
        {

            double[] retVal = NALNL1.GetMLE(nalStyle, direction, mic);

            SortedList<int, double> retRet = new SortedList<int, double>(NALNL1.GetAllFrequncies.Length);
            for (int i = 0; i < retVal.Length; i++)
            {
                retRet.Add(NALNL1.GetAllFrequncies[i], retVal[i]);
            }

            return retRet;
        }


        public static SortedList<int, double> GetREUG(int NL1SuppliedREUG, int dateOfBirth, int direction, int mic)
        {
            // This array is passed by ref. If NALNL1 replaces it, the loop below reads the
            // replacement.
            double[] retVal = new double[19];
            
            NALNL1.GetREURindiv(ref retVal, NL1SuppliedREUG, dateOfBirth, direction, mic);
            
            SortedList<int, double> retRet = new SortedList<int, double>(NALNL1.GetAllFrequncies.Length);
            for (int i = 0; i < retVal.Length; i++)
            {
                retRet.Add(NALNL1.GetAllFrequncies[i], retVal[i]);
            }

            return retRet;
        }

        #endregion

        #region "Cross Over Methods"

        public static double[] GetCrossOverFrequencies(int channelCount, int[] airThresholds, int[] boneThreasholds, int[] FreqPerChannel)
        {
            int i = 0;
            double[] nalCrossOver = new double[NALNL1.GetAllFrequncies.Length];

            // The lambda ignores its element and writes through the captured counter, so every
            // slot holds -32767 before NALNL1 sees the array.
            Array.ForEach(nalCrossOver, e => nalCrossOver[i++]= -32767);

            // Because of ref, the returned array is whatever NALNL1 leaves in nalCrossOver,
            // including any array it substitutes.
            NALNL1.CrossOverFrequencies( ref nalCrossOver, channelCount,  ref airThresholds,  ref boneThreasholds,  ref FreqPerChannel);

            return nalCrossOver;
        }

        public static void BuildCFInChannel(int[] freqInChannel, double[] crossovers, int channelCount)
        {
            NALNL1.BuildCFInChannel(freqInChannel, crossovers, channelCount);
        }

        public static void SetBandWidthCorrections(int channelCount, double[] crossovers, int WBCT)
        {
            NALNL1.setBWC(channelCount, crossovers, WBCT);
        }

        #endregion

        #region "Compression Ratio Methods"

        public static double[] GetCompressionThresholds(int bandWidth, int selectionType, int WBCT, int nalStyle, int direction, int mic)
        {   
            return NALNL1.CompressionThreshold(bandWidth, selectionType, WBCT, nalStyle, direction,mic);
        }

        #endregion

        #region "Speech o Gram"

        public static double[] GetSpeech_O_Gram(int[] airConduction, int[] boneConduction, double level, int direction, int mic)
        {
            // LowPass, ULL and ECL are filled by the call like retVal, but only retVal is
            // returned.
            double[] retVal = new double[19];

            double[] LowPass = new double[19];
            double[] ULL = new double[19];
            double[] ECL = new double[19];

            NALNL1.Speech_o_Gram(retVal, LowPass, ULL, ECL, airConduction,
                boneConduction, level, direction, mic, new int[19], 0);

            return retVal;
        }

        #endregion

        #region "Real Ear Insertion Gain Methods"

        public static int RealEarInsertionGain(double[] REIR, int[] AC, int[] BC, int L, int limiting, int channels, int direction, int mic,  int[] ACother, int noOfAids)
        {
           // The array arguments are this method's own parameters, so element writes reach the
           // caller's arrays, but a reassignment by NALNL1 does not.
           return NALNL1.RealEarInsertionGain(ref REIR, ref AC, ref BC, L, limiting, channels, direction, mic,ref ACother, noOfAids);
        }

        #endregion

        public static void GainAt(ref double[] Gain, int level, int channels, int bandWidth, int selection, int[] centerFrequencies, int[] airConduction,int[] boneConduction, int direction, int mic, int limiting,
                int target, int nalStyle, int tubing, int vent, int RECDmeasType)
        {
            // Gain is forwarded by ref, so a replaced array reaches the caller. Between nalStyle
            // and tubing, a new 19-element int array and 0 are inserted.
            NALNL1.GainAt(ref Gain, level, channels, bandWidth, selection, centerFrequencies, airConduction, boneConduction
                , direction, mic, limiting, target, nalStyle, new int[19],0,tubing, vent, RECDmeasType);
        }
    }
}
