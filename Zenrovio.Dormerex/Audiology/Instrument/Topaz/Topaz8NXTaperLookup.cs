/*
 * Changes the Topaz8 taper lookup for the NX builder: MachineNoiseGainReduction joins the
 * signal-reduction performance strings, and the wind-noise and machine-noise tapers become {0.0,
 * 0.078}. The SMNR, AHL, SNR-offset and gain-table tapers are answered here directly, and any
 * other name is passed to Topaz8TaperLookup.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
	/// <summary>
	/// The Topaz8NX taper lookup.
	/// </summary>
	public class Topaz8NXTaperLookup : Topaz8TaperLookup
	{
		/// <summary>
		/// Fills the performance string list.
		/// </summary>
		/// <returns>The strings for the performance table.</returns>
		/// <param name="adjustmentName">Adjustment name.</param>
		/// <param name="taperForThisAdjustment">Taper for this adjustment.</param>
		public override string[] FillPerformanceStringList(string adjustmentName, Taper taperForThisAdjustment)
		{
			// The matched cases write indices 0 and 1, so the taper needs a Count of at least 2.
			string[] returnValueArray = new string[taperForThisAdjustment.Count];
			// "Expansion" and "NoiseOnlyGainReduction" are not listed here, unlike in the Topaz6
			// lookup, so their strings come from Topaz8TaperLookup.
			switch (adjustmentName)
			{
				case "QuietGainReduction":
				case "QuietGainReduction_ProAkustik":
				case "MachineNoiseGainReduction":
				case "WindNoiseGainReduction":
				case "WindNoiseGainReduction_ProAkustik":
				case "SingleMicNoiseReduction":
				case "SingleMicNoiseReduction_ProAkustik":
					returnValueArray[0] = AudiologyTranslator.GetString(AudiologyStringKeys.SignalReductions);
					returnValueArray[1] = AudiologyTranslator.GetString(AudiologyStringKeys.SignalReductionsDescription);
					return returnValueArray;
			}

			return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
		}

		/// <summary>
		/// Gets the adjustment taper.
		/// </summary>
		/// <returns>The adjustment taper.</returns>
		/// <param name="adjustmentName">Adjustment name.</param>
		public override Taper GetAdjustmentTaper(string adjustmentName)
		{
			// These cases return their values here, so they do not depend on what
			// Topaz8TaperLookup gives for the same names. For example, "AHLPerLevelMandarin"
			// always yields {0.0, -0.1875}.
			switch (adjustmentName)
			{
				case "SMNRMaximumAttenuation":
				case "SMNRMaximumAttenuationIIC":
				case "SMNRMaximumAttenuationIIC_ProAkustik":
					return new Taper(new double[] { -1.0, -6.0 });

				case "SMNRMaximumAttenuationMandarin":
					return new Taper(new double[] { -1.0, -6.631 });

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

				// Machine noise and both wind-noise names share one taper, {0.0, 0.078}.
				case "WindNoiseGainReduction":
				case "WindNoiseGainReduction_ProAkustik":
				case "MachineNoiseGainReduction":
					return new Taper(new double[] { 0.0, 0.078 });

				// Any name not matched above, such as "QuietGainReduction", gets whatever
				// Topaz8TaperLookup returns.
				default:
					return base.GetAdjustmentTaper(adjustmentName);
			}
		}
	}
}
