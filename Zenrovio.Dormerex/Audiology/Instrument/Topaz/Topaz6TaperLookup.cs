/*
 * Supplies the taper values and performance-table strings for Topaz6 adjustments, answering a
 * fixed set of adjustment names itself and passing every other name to the TatraTaperLookup base.
 * FillPerformanceStringList gives the listed noise-reduction and expansion adjustments the
 * translated signal-reduction title and description. GetAdjustmentTaper maps each listed name to a
 * new two-value Taper.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
	/// <summary>
	/// The Topaz6 taper lookup.
	/// </summary>
	public class Topaz6TaperLookup : TatraTaperLookup
	{
		/// <summary>
		/// Fills the performance string list.
		/// </summary>
		/// <returns>The strings for the performance table.</returns>
		/// <param name="adjustmentName">Adjustment name.</param>
		/// <param name="taperForThisAdjustment">Taper for this adjustment.</param>
		public override string[] FillPerformanceStringList(string adjustmentName, Taper taperForThisAdjustment)
		{
			// The array is sized from taperForThisAdjustment.Count, and the matched cases write
			// indices 0 and 1, so a taper with fewer than two values throws
			// IndexOutOfRangeException. Any slots past index 1 stay null.
			string[] returnValueArray = new string[taperForThisAdjustment.Count];
			// Names are matched exactly and case-sensitively. "ExpansionOTE" and
			// "QuietGainReductionRIC" have tapers below but are not listed here, so their strings
			// come from the base class.
			switch (adjustmentName)
			{
				case "Expansion":
				case "QuietGainReduction":
				case "QuietGainReduction_ProAkustik":
				case "NoiseOnlyGainReduction":
				case "WindNoiseGainReduction":
				case "WindNoiseGainReduction_ProAkustik":
				case "SingleMicNoiseReduction":
				case "SingleMicNoiseReduction_ProAkustik":
					returnValueArray[0] = AudiologyTranslator.GetString(AudiologyStringKeys.SignalReductions);
					returnValueArray[1] = AudiologyTranslator.GetString(AudiologyStringKeys.SignalReductionsDescription);
					return returnValueArray;
			}

			// This covers every name not listed above, including names that do get a taper
			// override in GetAdjustmentTaper, such as "FastOCL_FAST".
			return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
		}

		/// <summary>
		/// Gets the adjustment taper.
		/// </summary>
		/// <returns>The adjustment taper.</returns>
		/// <param name="adjustmentName">Adjustment name.</param>
		public override Taper GetAdjustmentTaper(string adjustmentName)
		{
			// Each call builds a new Taper, so changing a returned taper does not affect later
			// lookups. For example, "Expansion" returns {1.0, 0.77} and "NoiseOnlyGainReduction"
			// returns {-1.0, -10.0}.
			switch (adjustmentName)
			{
				case "FastOCL_FAST":
					return new Taper(new double[] { .2, .05 });

				case "FastOCL_SLOW":
					return new Taper(new double[] { .75, .05 });

				case "Expansion":
				case "ExpansionOTE":
				case "ExpansionRIC":
				case "QuietGainReduction":
				case "QuietGainReductionCUSTOM_ProAkustik":
				case "QuietGainReductionCUSTOM":
					return new Taper(new double[] { 1.0, 0.77 });

				case "QuietGainReductionRIC":
				case "QuietGainReductionRIC_ProAkustik":
					return new Taper(new double[] { 1.0, 0.7 });

				case "WindNoiseGainReduction":
				case "WindNoiseGainReduction_ProAkustik":
					return new Taper(new double[] { 0.0, 0.16667 });

				// This is a separate name from "WindNoiseGainReduction". It returns 0.078 as its
				// second value, where that name returns 0.16667.
				case "WindNoiseGainReductionForFirmware1_2_AndHigher":
					return new Taper(new double[] { 0.0, 0.078 });

				case "NoiseOnlyGainReduction":
					return new Taper(new double[] { -1.0, -10.0 });

				case "SMNRMaximumAttenuation":
				case "SMNRMaximumAttenuationIIC":
				case "SMNRMaximumAttenuationIIC_ProAkustik":
					return new Taper(new double[] { -1.0, -6.0 });

				case "SMNRMaximumAttenuationMandarin":
					return new Taper(new double[] { -1.0, -6.631 });

				// Both values are the same here, -3.0 and -3.0, as they are in the Mandarin,
				// SNROffset and GainTableSlope entries.
				case "SMNRMinimumAttenuation":
					return new Taper(new double[] { -3.0, -3.0 });

				case "SMNRMinimumAttenuationMandarin":
					return new Taper(new double[] { -5.0, -5.0 });

				case "SMNRExpansionThresholdOffsetSlope":
					return new Taper(new double[] { 0.0, 0.423 });

				case "AHLPerLevel":
					return new Taper(new double[] { -1.0, -0.17 });

				case "AHLPerLevelMandarin":
					return new Taper(new double[] { 0.0, -0.1875 });

				case "SNROffsetDefault":
					return new Taper(new double[] { 3.763, 3.763 });

				// This returns the same values as "SNROffsetDefault", but it still needs its own
				// case because matching is by exact name.
				case "SNROffsetDefaultIIC":
					return new Taper(new double[] { 3.763, 3.763 });

				case "SNROffsetDefaultMandarin":
					return new Taper(new double[] { 3.48, 3.48 });

				case "GainTableSlope":
					return new Taper(new double[] { 1.906, 1.906 });

				case "GainTableSlopeIIC":
					return new Taper(new double[] { 1.906, 1.906 });

				case "GainTableSlopeMandarin":
					return new Taper(new double[] { 2.344, 2.344 });

				// Names with no case here, including unknown ones, get whatever the Tatra base
				// lookup returns.
				default:
					return base.GetAdjustmentTaper(adjustmentName);
			}
		}
	}
}
