/*
 * Computes Fig6 gain targets at soft, medium and loud inputs of 40, 65 and 95 from an interpolated
 * copy of the audiogram, using piecewise formulas on each threshold. Each curve is converted to
 * 2cc coupler SPL, rounded to whole dB and converted back to insertion gain before style
 * corrections are applied. Targets are written only when 500 Hz, 1 kHz, 2 kHz and 4 kHz are valid
 * after interpolation; the native mode and the TargetData flags are set either way.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using System;
using System.Collections.Generic;


namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
	/// <summary>
	/// This rule is implemented to work precisely like how the NL1
	/// performs fig 6.TargetInputs/Outputs have been tweaked to match
	/// the NL1 output.This may contain things that are not exposed at 
	/// the higher levels of Audiology
	/// </summary>
	internal class Fig6Rule : NonLinearFittingRule
	{
		private const int FIG6_SOFT_INPUT = 40;
		private const int FIG6_MEDIUM_INPUT = 65;
		private const int FIG6_LOUD_INPUT = 95;

		public Fig6Rule()
		{
			this.FittingFormula = FittingFormula.Fig6;
		}

		internal override void CalculateFormula()
		{
			if (TargetInputs == null)
			{
				throw new AudiologyException("Target inputs should not be null");
			}
			if (TargetData == null)
			{
				throw new AudiologyException("Target data should not be null");
			}
			// A clone is interpolated so the caller's audiogram keeps its gaps.
			Curve audiogram = TargetInputs.Audiogram.Clone() as Curve;
			audiogram.InteroplateMissing();

			if (audiogram[500] != Constants.INVALID_DATAPOINT && audiogram[1000] != Constants.INVALID_DATAPOINT && audiogram[2000] != Constants.INVALID_DATAPOINT && audiogram[4000] != Constants.INVALID_DATAPOINT)
			{
				// Target index 0 holds the soft input, 1 the medium input and 2 the loud input.
				int[] inputLevels = { FIG6_SOFT_INPUT, FIG6_MEDIUM_INPUT, FIG6_LOUD_INPUT };
				int index = 0;
				foreach (var inputLevel in inputLevels)
				{
					Curve curve = new Curve(Constants.DEFAULT_FREQUENCIES);
					foreach (int key in Constants.DEFAULT_FREQUENCIES)
					{
						curve[key] = CalculateFig6Point(inputLevel, audiogram[key]);
					}
					curve.Inputs.SetAllTo(inputLevel);
					PutCurveInTargetData(curve, index, inputLevel);
					index++;
				}
			}

			TargetInputs.NativeInputStimulus = InputStimulus.Speech;
			TargetInputs.NativeTargetMode = TargetMode.Gain;
			TargetData.CanInterpolate = true;
			TargetData.EnforceUpperLimits = false;
			TargetData.IsLinear = false;
		}

		internal override FittingRule Clone()
		{
			return new Fig6Rule();
		}


		/// <summary>
		/// put the curve into the targetdata
		/// </summary>
		/// <param name="curve">the curve to use</param>
		/// <param name="index">the target index</param>
		/// <param name="inputLevel">the input level</param>
		private void PutCurveInTargetData(Curve curve, int index, int inputLevel)
		{
			TransformationBase roxoTransformations = _fittingRuleGenerator.Transformations;
			Curve curveInputs = new Curve(curve.Keys);
			curveInputs.SetAllTo(inputLevel);

			Curve output2CC = null;
			// The rounding happens in the coupler domain, so the stored insertion gain carries
			// whole-dB coupler values. For example, a coupler value of 23.4 is sent back as 23.
			output2CC = roxoTransformations.Convert_Real_Ear_Insertion_Gain_To_2cc_Coupler_SPL(curve, curveInputs, GetRECDCurve(), GetREUGCurve(), GetMLECurve());
			RoundDataSet(output2CC);
			Curve output = roxoTransformations.Convert_2cc_Coupler_SPL_To_Real_Ear_Insertion_Gain(output2CC, curveInputs, GetRECDCurve(), GetREUGCurve(), GetMLECurve());
			output.ConstantInput = inputLevel;
			ApplyStyleCorrections(output, TargetInputs.Style);
			TargetData.SetTargetCurve(index, output);
		}
		private static void RoundDataSet(System.Collections.Generic.IDictionary<int, double> curve)
		{
			foreach (int frequency in Constants.DEFAULT_FREQUENCIES)
			{
				curve[frequency] = FloatRound((float)curve[frequency]);
			}
		}

		/// <summary>
		/// Rounds half away from zero by offsetting and then truncating: 2.5 gives 3, -2.5 gives
		/// -3, and -2.4 gives -(int)2.9, which is -2.
		/// </summary>
		private static float FloatRound(float nValue)
		{
			int value = Constants.INVALID_DATAPOINT;
			if (nValue >= 0)
			{
				value = (int)(nValue + 0.5f);
			}
			else
			{
				value = -(int)Math.Abs(nValue - 0.5f);
			}
			return value;
		}
		/// <summary>
		/// Worked values for a 50 dB threshold: soft gives 30, medium gives 0.59*30 = 17.7, and
		/// loud gives 0.1*10^1.4 ≈ 2.5. A 70 dB threshold gives 45 for soft and 32.3 for medium.
		/// Any input level other than the three constants returns invalid.
		/// </summary>
		private static double CalculateFig6Point(int inputLevel, double threshold)
		{
			double value = 0;

			if (threshold == Constants.INVALID_DATAPOINT)
			{
				return Constants.INVALID_DATAPOINT;
			}

			switch (inputLevel)
			{
				case FIG6_SOFT_INPUT:
					if (threshold < 20)
					{
						value = 0;
					}
					else if (threshold <= 60)
					{
						value = threshold - 20;
					}
					else
					{
						value = threshold - 20 - 0.5 * (threshold - 60);
					}
					break;
				case FIG6_MEDIUM_INPUT:
					if (threshold < 20)
					{
						value = 0;
					}
					else if (threshold <= 60)
					{
						value = 0.59f * (threshold - 20);
					}
					else
					{
						value = 0.79f * threshold - 23;
					}
					break;
				case FIG6_LOUD_INPUT:
					if (threshold < 40)
					{
						value = 0;
					}
					else
					{
						value = 0.1f * Math.Pow(threshold - 40, 1.4);
					}
					break;
				default:
					value = Constants.INVALID_DATAPOINT;
					break;
			}

			return value;
		}

	}
}
