/*
 * Overrides two name-keyed lookups of Topaz12TaperLookup with three-point tapers and matching Off,
 * Quarter and Half labels. FillPerformanceStringList labels the quiet, wind and machine noise and
 * single-mic noise reduction names. GetAdjustmentTaper returns a new Taper for the SMNR, wind
 * noise and quiet gain reduction names. Any other name goes to the base class, and matching is an
 * exact, case-sensitive string switch.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
  public class Topaz12NXTaperLookup : Topaz12TaperLookup
  {
    /// <summary>
    /// Fills the list of performance strings.
    /// </summary>
    /// <param name="adjustmentName">Name of the adjustment.</param>
    /// <param name="taperForThisAdjustment">The taper for this adjustment.</param>
    /// <returns>Array of strings representing OFF/QUARTER/HALF performance settings.</returns>
    public override string[] FillPerformanceStringList(
      string adjustmentName,
      Taper taperForThisAdjustment)
    {
      // The array length comes from the taper, but indexes 0 to 2 are always written for the names
      // below. Their tapers therefore need at least three entries, and any slots beyond the third
      // stay null.
      var retStringList = new string[taperForThisAdjustment.Count];

      // These parameters are the OFF/QUARTER/HALF options
      switch (adjustmentName)
      {

        // "MachineNoiseGainReduction" is matched by its literal text both here and in
        // GetAdjustmentTaper, so both places must use the same spelling.
        case AudiologyAdjustment.QuietGainReduction_ProAkustik:
        case AudiologyAdjustment.QuietGainReduction:
        case "MachineNoiseGainReduction":
        case AudiologyAdjustment.WindNoiseGainReduction_ProAkustik:
        case AudiologyAdjustment.WindNoiseGainReduction:
        case AudiologyAdjustment.SingleMicNoiseReduction_ProAkustik:
        case AudiologyAdjustment.SingleMicNoiseReduction:
          retStringList[0] = AudiologyTranslator.GetString(AudiologyStringKeys.Off);
          retStringList[1] = AudiologyTranslator.GetString(AudiologyStringKeys.QUARTER);
          retStringList[2] = AudiologyTranslator.GetString(AudiologyStringKeys.HALF);
          return retStringList;
      }
      return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
    }

    public override Taper GetAdjustmentTaper(string adjustmentName)
    {
      // Each case returns a fresh three-value Taper whose positions line up with the Off, Quarter
      // and Half labels. For wind noise, Off maps to 0.0, Quarter to .078 and Half to .1716.
      switch (adjustmentName)
      {
        ///////////////////////////// SMNR /////////////////////////////
        case AudiologyAdjustment.SMNRMaximumAttenuation:
        case AudiologyAdjustment.SMNRMaximumAttenuationIIC_ProAkustik:
        case AudiologyAdjustment.SMNRMaximumAttenuationIIC:
          return new Taper(new double[] { -1, -6, -8 });
        case AudiologyAdjustment.SMNRMaximumAttenuationMandarin:
          return new Taper(new double[] { -1, -6.631, -8.795 });
        case AudiologyAdjustment.SMNRMinimumAttenuation:
          // The minimum attenuation, SNR offset and gain table slope tapers hold one value at all
          // three positions, so the chosen setting leaves them unchanged.
          return new Taper(new double[] { -3, -3, -3 });
        case AudiologyAdjustment.SMNRMinimumAttenuationMandarin:
          return new Taper(new double[] { -5, -5, -5 });
        case AudiologyAdjustment.SMNRExpansionThresholdOffsetSlope:
          return new Taper(new double[] { 0.0, .423, 0.0 });
        case AudiologyAdjustment.AHLPerLevel:
          return new Taper(new double[] { -1, -.17, -.22 });
        case AudiologyAdjustment.AHLPerLevelMandarin:
          return new Taper(new double[] { 0, -.1875, -0.242 });
        case AudiologyAdjustment.SNROffsetDefault:
          return new Taper(new double[] { 3.763, 3.763, 3.763 });
        case AudiologyAdjustment.SNROffsetDefaultIIC:
          return new Taper(new double[] { 3.763, 3.763, 3.763 });
        case AudiologyAdjustment.SNROffsetDefaultMandarin:
          return new Taper(new double[] { 3.48, 3.48, 3.48 });
        case AudiologyAdjustment.GainTableSlope:
          return new Taper(new double[] { 1.906, 1.906, 1.906 });
        case AudiologyAdjustment.GainTableSlopeIIC:
          return new Taper(new double[] { 1.906, 1.906, 1.906 });
        case AudiologyAdjustment.GainTableSlopeMandarin:
          return new Taper(new double[] { 2.344, 2.344, 2.344 });
        ///////////////////////////// WNR /////////////////////////////
        case AudiologyAdjustment.WindNoiseGainReduction_ProAkustik:
        case AudiologyAdjustment.WindNoiseGainReduction:
        case "MachineNoiseGainReduction":
          return new Taper(new double[] { 0.0, .078, .1716 });
        ///////////////////////////// QGR /////////////////////////////
        case AudiologyAdjustment.QuietGainReductionCUSTOM_ProAkustik:
        case AudiologyAdjustment.QuietGainReductionCUSTOM:
          // The CUSTOM and RIC quiet gain reduction names are not in the label switch above, so
          // their labels come from the base class.
          return new Taper(new[] { 1.0, 0.77, 0.77 });    // min, max                
        case AudiologyAdjustment.QuietGainReductionRIC_ProAkustik:
        case AudiologyAdjustment.QuietGainReductionRIC:
          return new Taper(new[] { 1.0, 0.70, 0.70 });    // min, max

        default:
          // Names handled by neither case list are resolved by Topaz12TaperLookup.
          return base.GetAdjustmentTaper(adjustmentName);
      }
    }
  }
}
