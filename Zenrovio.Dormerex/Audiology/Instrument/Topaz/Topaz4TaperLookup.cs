/*
 * Supplies tapers and their display strings for Topaz 4 adjustments by name, overriding
 * TatraTaperLookup for a fixed set of names and passing every other name to the base. Name
 * matching is exact and case-sensitive, as with any C# string switch.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Parameter tapers for Topaz 4 channel
    /// </summary>
    public class Topaz4TaperLookup : TatraTaperLookup
    {
        /// <summary>
        /// For the gain-reduction and expansion names listed, builds an array sized to the taper's
        /// Count and fills only the first two slots, with the percent and dp button texts. The
        /// taper must have at least two entries, or the indexing throws; any slots past the second
        /// stay null. Other names get the base result.
        /// </summary>
        public override string[] FillPerformanceStringList(string adjustmentName, Taper taperForThisAdjustment)
        {
            var returnList = new string[taperForThisAdjustment.Count];
            switch (adjustmentName)
            {
                case "QuietGainReduction_ProAkustik":
                case "QuietGainReduction":
                case "WindNoiseGainReduction_ProAkustik":
                case "WindNoiseGainReduction":
                case "NoiseOnlyGainReduction":
                case "SingleMicNoiseReduction":
                case "SingleMicNoiseReduction_ProAkustik":
                case "MachineNoiseGainReduction":
                case "Expansion":
                    returnList[0] = AudiologyTranslator.GetString(AudiologyStringKeys.GainReductionPercentButtonText);
                    returnList[1] = AudiologyTranslator.GetString(AudiologyStringKeys.GainReductionDpButtonText);
                    return returnList;
                default: return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
            }
        }

        /// <summary>
        /// Returns a newly built two-value Taper on every call, so callers do not share an
        /// instance. Some entries are written as arithmetic that the compiler folds to a constant:
        /// 0.25 - 0.05 gives 0.2, 9d - 10d gives -1, 0.15 - 0.15 gives 0, and 5.0 - 6 gives -1.
        /// Unknown names go to the base lookup.
        /// </summary>
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            switch (adjustmentName)
            {
                case "FastOCL_FAST":
                    return new Taper(new double[] { 0.25 - 0.05, 0.05 });
                case "FastOCL_SLOW":
                    return new Taper(new double[] { 0.75, 0.05 });
                case "QuietGainReductionCUSTOM_ProAkustik":
                case "QuietGainReductionCUSTOM":
                case "Expansion":
                case "ExpansionRIC":
                case "ExpansionOTE":
                    return new Taper(new[] { 1.0, 0.77 });
                case "QuietGainReductionRIC_ProAkustik":
                case "QuietGainReductionRIC":
                    return new Taper(new[] { 1.0, 0.70 });
                case "NoiseOnlyGainReduction":
                    return new Taper(new[] { 9d - 10d, -10d });
                case "WindNoiseGainReduction_ProAkustik":
                case "WindNoiseGainReduction":
                case "MachineNoiseGainReduction":
                    return new Taper(new[] { 0.15 - 0.15, 0.078 });
                case "SMNRMaximumAttenuation":
                case "SMNRMaximumAttenuationIIC_ProAkustik":
                case "SMNRMaximumAttenuationIIC":
                    return new Taper(new[] { 5.0 - 6, -6.0 });
                // The Mandarin variant keeps the same first value as SMNRMaximumAttenuation, -1,
                // and differs only in the second value.
                case "SMNRMaximumAttenuationMandarin":
                    return new Taper(new[] { 5.0 - 6, -6.631 });
                case "SMNRMinimumAttenuation":
                    return new Taper(new[] { -3.0, -3.0 });
                case "SMNRMinimumAttenuationMandarin":
                    return new Taper(new[] { -5.0, -5.0 });
                case "SMNRExpansionThresholdOffsetSlope":
                    return new Taper(new[] { 0.0, 0.423 });
                case "AHLPerLevel":
                    return new Taper(new[] { -1.0, -0.17 });
                case "AHLPerLevelMandarin":
                    return new Taper(new[] { 0.0, -0.1875 });
                case "SNROffsetDefault":
                case "SNROffsetDefaultIIC":
                    return new Taper(new[] { 3.763, 3.763 });
                case "SNROffsetDefaultMandarin":
                    return new Taper(new[] { 3.48, 3.48 });
                case "GainTableSlope":
                case "GainTableSlopeIIC":
                    return new Taper(new[] { 1.906, 1.906 });
                case "GainTableSlopeMandarin":
                    return new Taper(new[] { 2.344, 2.344 });
                default:
                    return base.GetAdjustmentTaper(adjustmentName);
            }
        }
    }
}
