/*
 * Supplies five-step tapers and labels for the Topaz16NX on top of the Topaz16 lookup, so only the
 * names handled here change and all others fall through to it. GetAdjustmentTaper builds a new
 * Taper on each call. It keeps separate entries for the IIC, Mandarin and ProAkustik variants of
 * the single-mic noise reduction, gain-table and offset settings. FillPerformanceStringList gives
 * five quartile labels to SingleMicNoiseReduction. As in the parent lookups, the label array takes
 * its length from the taper the caller passes in.
 */
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz 
{
    public class Topaz16NXTaperLookup : Topaz16TaperLookup
    {
        #region Overrides of TatraTaperLookup

        #region Public Methods

        /// <summary>
        /// This overriden adjustment method will attempt to look up the correct performance string List
        /// for various adjustment size 5 list.
        /// </summary>
        /// <param name="adjustmentName">Name of adjustment to fill string List for.</param>
        /// <param name="taperForThisAdjustment">The taper under consideration.</param>
        /// <returns>A string list or a size 4 tapers.</returns>
        public override string[] FillPerformanceStringList(string adjustmentName, Taper taperForThisAdjustment)
        {
            // SingleMicNoiseReduction writes indices 0 to 4, so its taper needs at least five
            // entries. A shorter taper throws an index exception, and a longer one leaves the
            // extra labels null.
            var performanceStringList = new string[taperForThisAdjustment.Count];

            switch (adjustmentName)
            {
                case "SingleMicNoiseReduction":
                    performanceStringList[0] = AudiologyTranslator.GetString(AudiologyStringKeys.FirstQuartile);
                    performanceStringList[1] = AudiologyTranslator.GetString(AudiologyStringKeys.SecondQuartile);
                    performanceStringList[2] = AudiologyTranslator.GetString(AudiologyStringKeys.ThirdQuartile);
                    performanceStringList[3] = AudiologyTranslator.GetString(AudiologyStringKeys.FourthQuartile);
                    performanceStringList[4] = AudiologyTranslator.GetString(AudiologyStringKeys.FifthQuartile);
                    return performanceStringList;

                default:
                    return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
            }
        }

        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            switch (adjustmentName)
            {
                //SMNR
                case "SMNRMaximumAttenuation":
                    // The int literal -12 mixed with doubles still makes the array double[], since
                    // the best common element type is double.
                    return new Taper(new[] { -1.0, -6.0, -8.0, -10.0, -12 });

                case "SMNRMaximumAttenuationIIC_ProAkustik":
                case "SMNRMaximumAttenuationIIC":
                    return new Taper(new[] { -1.0, -6.0, -8.0, -10.0, -20.0 });

                case "SMNRMaximumAttenuationMandarin":
                    return new Taper(new[] { -1.0, -6.631, -8.795, -11.0, -20.0 });

                case "SMNRMinimumAttenuation":
                    // Every step holds -3.0, so the minimum attenuation does not change with the
                    // setting; only the maximum attenuation tapers.
                    return new Taper(new[] { -3.0, -3.0, -3.0, -3.0, -3.0 });

                //Mandarin gain table has a different min and max attenuation, but the translation point is still at 3
                case "SMNRMinimumAttenuationMandarin":
                    return new Taper(new[] { -5.0, -5.0, -5.0, -5.0, -5.0 });

                case "SMNRExpansionThresholdOffsetSlope":
                    return new Taper(new[] { 0.0, 0.423, 0.0, 0.0, 0.0 });

                case "AHLPerLevel":
                    // The same implicit typing applies here: the leading -1 becomes -1.0 in a
                    // double array.
                    return new Taper(new[] { -1, -0.17, -0.22, -0.28, -0.57 });

                case "AHLPerLevelMandarin":
                    return new Taper(new[] { 0.0, -0.1875, -0.242, -0.3125, -0.625 });

                case "SNROffsetDefault":
                    return new Taper(new[] { 3.763, 3.763, 3.763, 3.763, 3.763 });

                case "SNROffsetDefaultIIC":
                    // This matches SNROffsetDefault in the first four steps and differs only at
                    // the fifth, 6.7261 instead of 3.763. The IIC gain-table slope likewise
                    // changes only its last step, to 2.5.
                    return new Taper(new[] { 3.763, 3.763, 3.763, 3.763, 6.7261 });
                case "SNROffsetDefaultMandarin":
                    return new Taper(new[] { 3.48, 3.48, 3.48, 3.48, 6.443 });

                case "GainTableSlope":
                    return new Taper(new[] { 1.906, 1.906, 1.906, 1.906, 1.906 });

                case "GainTableSlopeIIC":
                    return new Taper(new[] { 1.906, 1.906, 1.906, 1.906, 2.5 });

                case "GainTableSlopeMandarin":
                    return new Taper(new[] { 2.344, 2.344, 2.344, 2.344, 2.883 });

                case "WindNoiseGainReduction_ProAkustik":
                case "WindNoiseGainReduction":
                case "MachineNoiseGainReduction":
                    // These three names are answered here with five steps rising from 0.0 to
                    // 0.3276, so the parent lookup's entry for them is never reached from this
                    // class.
                    return new Taper(new[] { 0.0, 0.078, 0.1716, 0.2184, 0.3276 });

                default:
                    return base.GetAdjustmentTaper(adjustmentName);
            }
        }

        #endregion

        #endregion
    }
}
