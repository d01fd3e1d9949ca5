using System;

namespace Zenrovio.Dormerex.Audiology.Nl1Wrapper
{
    /// <summary>
    /// The NAL-NL1 engine state shared by every NALNL1 call: the tables and per-band routines of
    /// one TargetGeneration.NL1DLL instance, reached statically. Init builds a fresh instance, so
    /// the individual ear data set before it is dropped.
    /// </summary>
    internal static class NL1DLL
    {
        private static TargetGeneration.NL1DLL engine = new TargetGeneration.NL1DLL();

        internal static void Init()
        {
            engine = new TargetGeneration.NL1DLL();
        }

        internal static double[] BWC { get { return engine.BWC; } }
        internal static double[] ESCD { get { return engine.ESCD; } }
        internal static double[, ,] MLE { get { return engine.MLE; } }
        internal static double[] RECDindiv { get { return engine.RECDindiv; } }
        internal static double[,] RECDvalues { get { return engine.RECDvalues; } }
        internal static double[] RECDcic { get { return engine.RECDcic; } }
        internal static double[] REDDindiv { get { return engine.REDDindiv; } }
        internal static double[] REDDvalues { get { return engine.REDDvalues; } }
        internal static double[,] REURaa { get { return engine.REURaa; } }
        internal static double[] REURindiv { get { return engine.REURindiv; } }
        internal static double[, ,] REURvalues { get { return engine.REURvalues; } }
        internal static double[] S { get { return engine.S; } }
        internal static double[,] Tubing { get { return engine.Tubing; } }
        internal static double[] uCT { get { return engine.uCT; } }
        internal static double[,] Ventout { get { return engine.Ventout; } }
        internal static double[,] VentIn { get { return engine.VentIn; } }
        internal static int CF { get { return engine.CF; } }
        internal static int[] F { get { return engine.F; } }
        internal static int[] Frequency { get { return engine.Frequency; } }

        /// <summary>
        /// Takes the age in days and finds its band the way the packed-date lookup does: the
        /// birth date is rebuilt from today, and today and the birth date packed as yyyymmdd are
        /// subtracted.
        /// </summary>
        internal static int ageIndex(long ageInDays)
        {
            DateTime today = DateTime.Today;
            DateTime birth = today.AddDays(-ageInDays);
            long packedToday = today.Year * 10000 + today.Month * 100 + today.Day;
            long packedBirth = birth.Year * 10000 + birth.Month * 100 + birth.Day;
            return engine.ageIndex(packedToday - packedBirth);
        }

        internal static int getDirMicOffset(int direction, int mic)
        {
            return engine.getDirMicOffset(direction, mic);
        }

        internal static int meanMaxMin(ref double mean, ref int max, ref int min, ref int[] AC)
        {
            return engine.meanMaxMin(ref mean, ref max, ref min, ref AC);
        }

        internal static void convertAC_BC(ref int[] H, ref int[] AB, ref int[] ACall, ref int[] ACotherAll, ref int[] AC, ref int[] BC, ref int[] ACother)
        {
            engine.convertAC_BC(ref H, ref AB, ref ACall, ref ACotherAll, ref AC, ref BC, ref ACother);
        }

        internal static double reir(int i, int HTL, double TFA, double L, double linL, int AB, int AC, int ACother, int noOfAids)
        {
            return engine.reir(i, HTL, TFA, L, linL, AB, AC, ACother, noOfAids);
        }

        internal static double rear(int i, int HTL, double TFA, double L, double linL, int AB, int direction, int mic, int AC, int ACother, int noOfAids)
        {
            return engine.rear(i, HTL, TFA, L, linL, AB, direction, mic, AC, ACother, noOfAids);
        }

        internal static void resr(ref double[] RESR, ref int[] H, ref int[] AB, int channels, int limiting)
        {
            engine.resr(ref RESR, ref H, ref AB, channels, limiting);
        }

        internal static void sspl(ref double[] SSPL, ref int[] H, ref int[] AB, int channels, int limiting)
        {
            engine.sspl(ref SSPL, ref H, ref AB, channels, limiting);
        }

        /// <summary>
        /// Sets the bandwidth corrections from the crossovers, then the compression threshold per
        /// band as the wideband threshold WBCT less the band's correction.
        /// </summary>
        internal static void setBWC(int channels, double[] FC, int WBCT)
        {
            engine.setBWC(channels, ref FC);
            for (int k = 0; k < engine.uCT.Length; k++)
            {
                engine.uCT[k] = WBCT - engine.BWC[k];
            }
        }
    }
}
