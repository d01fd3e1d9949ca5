/*
 * Supplies two-point tapers and Off/On labels by overriding TatraTaperLookup, passing any unlisted
 * name to the base class. Labels are written only for the expansion, quiet and wind noise gain
 * reduction, and noise-only names. Tapers cover similar names plus the two FastOCL settings.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    public class Topaz8TaperLookup : Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.TatraTaperLookup
    {
        /// <summary>
        /// Fills the list of performance strings.
        /// </summary>
        /// <param name="adjustmentName">Name of the adjustment.</param>
        /// <param name="taperForThisAdjustment">The taper for this adjustment.</param>
        /// <returns>Array of strings representing performance options.</returns>
        public override string[] FillPerformanceStringList(
            string adjustmentName, 
            Taper taperForThisAdjustment)
        {
	        // Only slots 0 and 1 are written, so a taper for the listed names needs at least two
	        // entries, and any entries beyond two leave null labels.
	        var retStringList = new string[taperForThisAdjustment.Count];

            // These parameters are the ON/OFF options
            if (adjustmentName == "Expansion" ||
                adjustmentName == Zenrovio.Dormerex.Audiology.Definition.AudiologyAdjustment.QuietGainReduction_ProAkustik ||
                adjustmentName == Zenrovio.Dormerex.Audiology.Definition.AudiologyAdjustment.QuietGainReduction ||
                adjustmentName == Zenrovio.Dormerex.Audiology.Definition.AudiologyAdjustment.WindNoiseGainReduction_ProAkustik ||
                adjustmentName == Zenrovio.Dormerex.Audiology.Definition.AudiologyAdjustment.WindNoiseGainReduction ||
                adjustmentName == Zenrovio.Dormerex.Audiology.Definition.AudiologyAdjustment.NoiseOnlyGainReduction)
            {
                // Off goes in slot 0 and On in slot 1, matching the first and second taper values;
                // for example, those are 1.0 and 0.77 for Expansion.
                retStringList[0] = Zenrovio.Dormerex.Audiology.AudiologyTranslator.GetString(
                    Zenrovio.Dormerex.Audiology.AudiologyStringKeys.Off);

                retStringList[1] = Zenrovio.Dormerex.Audiology.AudiologyTranslator.GetString(
                    Zenrovio.Dormerex.Audiology.AudiologyStringKeys.On);
                return retStringList;
            }

            return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
        }

        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            // Cases here are string literals, unlike the AudiologyAdjustment constants compared in
            // FillPerformanceStringList.
            switch (adjustmentName)
            {
                case "FastOCL_FAST":
                    return new Taper(new double[] {.2, .05});
                case "FastOCL_SLOW":
                    return new Taper(new double[] {.75, .05});
                case "Expansion":
                case "ExpansionRIC":
                case "ExpansionOTE":
                case "QuietGainReductionCUSTOM_ProAkustik":
                case "QuietGainReductionCUSTOM":
                    return new Taper(new[] { 1.0, 0.77 });    // min, max                
                case "QuietGainReductionRIC_ProAkustik":
                case "QuietGainReductionRIC":
                    return new Taper(new[] { 1.0, 0.70 });    // min, max     
                case "WindNoiseGainReduction_ProAkustik":
                case "WindNoiseGainReduction":
                    return new Taper(new[] { 0.0, 0.16667});
                case "NoiseOnlyGainReduction":
                    // new[] { -1, -10.0 } infers double[] because -10.0 is a double, so -1 becomes
                    // -1.0.
                    return new Taper(new[] { -1, -10.0 });
                default:
                    // Any other name is resolved by TatraTaperLookup.
                    return base.GetAdjustmentTaper(adjustmentName);
            }
        }
    }
}
