/*
 * Maps adjustment names to four-step tapers and their display labels for the Topaz12 instrument,
 * on top of the Tatra lookup. GetAdjustmentTaper builds a new Taper for each name it recognises
 * and passes every other name to the base lookup. FillPerformanceStringList labels the steps of a
 * taper with quartile strings for a set of gain-reduction and expansion names, and also passes the
 * rest to the base. The label array takes its length from the taper passed in, so callers fetch
 * the taper first and then hand it to the label method.
 */
#region Namespaces

using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

#endregion

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    public class Topaz12TaperLookup : TatraTaperLookup
    {
        #region Public Constructors

        #region Public Methods

        /// <summary>
        ///     This overriden adjustment method will attempt to look up the correct performance string List
        ///     for various adjustment size 4 list.
        /// </summary>
        /// <param name="adjustmentName"> Name of adjustment to fill string List for. </param>
        /// <param name="taperForThisAdjustment"> The taper under consideration. </param>
        /// <returns> A string list or a size 4 tapers. </returns>
        public override string[] FillPerformanceStringList(string adjustmentName, Taper taperForThisAdjustment)
        {
            // Sizing the array from the taper keeps one label per taper step. The named cases
            // below write indices 0 to 3, so the taper must hold at least four entries or an index
            // exception is thrown, and any entries past the fourth stay null.
            var performanceStringList = new string[taperForThisAdjustment.Count];

            switch (adjustmentName)
            {
                case "QuietGainReduction":
                case "QuietGainReduction_ProAkustik":
                case "MachineNoiseGainReduction":
                case "WindNoiseGainReduction_ProAkustik":
                case "WindNoiseGainReduction":
                case "OtherSpeechGainReduction":
                case "NoiseOnlyGainReduction":
                case "Expansion":
                    // For example, Expansion's taper {1.0, 0.77, 0.77, 0.55} has Count 4 and gets
                    // the First through Fourth quartile labels in that order.
                    performanceStringList[0] = AudiologyTranslator.GetString(AudiologyStringKeys.FirstQuartile);
                    performanceStringList[1] = AudiologyTranslator.GetString(AudiologyStringKeys.SecondQuartile);
                    performanceStringList[2] = AudiologyTranslator.GetString(AudiologyStringKeys.ThirdQuartile);
                    performanceStringList[3] = AudiologyTranslator.GetString(AudiologyStringKeys.FourthQuartile);
                    return performanceStringList;

                default:
                    return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
            }
        }

        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            switch (adjustmentName)
            {
                case "FastOCL_FAST":
                    // Unlike the four-step tapers below, the two FastOCL entries hold only two
                    // values.
                    return new Taper(new [] { 0.20, 0.05 });

                case "FastOCL_SLOW":
                    return new Taper(new [] { 0.75, 0.05 });

                case "Expansion":
                case "ExpansionRIC":
                case "ExpansionOTE":
                case "QuietGainReductionCUSTOM_ProAkustik":
                case "QuietGainReductionCUSTOM":
                    return new Taper(new double[] { 1.0, 0.77, 0.77, 0.55 });

                case "QuietGainReductionRIC_ProAkustik":
                case "QuietGainReductionRIC":
                    return new Taper(new double[] { 1.0, 0.70, 0.70, 0.55 });

                case "MachineNoiseGainReduction":
                case "WindNoiseGainReduction_ProAkustik":
                case "WindNoiseGainReduction":
                    // The second step is exactly half the third (0.083335 × 2 = 0.16667), and the
                    // taper starts at 0.0, so the first setting applies no reduction.
                    return new Taper(new double[] { 0.0, 0.083335, 0.16667, 0.2224 });

                case "OtherSpeechGainReduction":
                case "NoiseOnlyGainReduction":
                    return new Taper(new double[] { -1.0, -5.0, -10.0, -15.0 });

                default:
                    return base.GetAdjustmentTaper(adjustmentName);
            }
        }

        #endregion

        #endregion
    }
}
