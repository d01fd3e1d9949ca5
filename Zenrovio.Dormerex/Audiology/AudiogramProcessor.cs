/*
 * Fills gaps in an audiogram with estimated thresholds and can strip them out again. For each side
 * the side iterator yields, DoAudiogramProcessing leaves a curve alone if the audiogram is valid
 * for the fitting formula. Otherwise it fills missing frequencies in one curve: the
 * bone-conduction curve if the formula uses bone points, or the ATL curve if not.
 * UnprocessAudiogram removes points marked Estimated from both curves of each side. Both methods
 * do nothing for a null audiogram or when a configuration switch turns processing off. The
 * similarity and combination methods only forward to Audiogram's static methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology
{
	public static partial class AudiogramProcessor
	{
		private const string AUDIOGRAM_SETTING_FOR_SUITE = "FillInInvalidAudiograms";

		public static void DoAudiogramProcessing(Audiogram audiogram, Side side,
			FittingFormula fittingFormula)
		{
			if (audiogram == null) return;
			if (!AllowedToDoAudiogramProcessing) return;

			foreach (Side processingSide in side.GetSingleSideIterator())
			{
				// Fill in missing audiogram points
				if (!audiogram.Valid(processingSide, fittingFormula))
				{
					// Only one curve per side is filled, and the formula decides which one.
					if (fittingFormula.UsesBoneConductionAudiogramPoints())
					{
						AudiogramCurve modifiedAudiogramCurve =
						FillInMissingAudiometricThresholds(audiogram.GetBoneThresholdCurve(processingSide), fittingFormula);
						audiogram.SetBoneThresholdCurve(processingSide, modifiedAudiogramCurve);
					}
					else
					{
						AudiogramCurve modifiedAudiogramCurve =
						FillInMissingAudiometricThresholds(audiogram.GetATLCurve(processingSide), fittingFormula);
						audiogram.SetATLCurve(processingSide, modifiedAudiogramCurve);
					}
				}					
			}

		}

		public static bool AreAudiogramsSimilar(AudiogramCurve leftAudiogram,
			AudiogramCurve rightAudiogram, FittingFormula leftFittingFormula, FittingFormula rightFittingFormula)
		{
			return Audiogram.AreAudiogramsSimilar(leftAudiogram, rightAudiogram, leftFittingFormula, rightFittingFormula);
		}

		public static Audiogram CombinedAudiogram(Audiogram audiogramToPopulate, AudiogramCurve leftAudiogram,
			AudiogramCurve rightAudiogram, FittingFormula fittingFormula)
		{
			return Audiogram.CombinedAudiogram(audiogramToPopulate, leftAudiogram, rightAudiogram, fittingFormula);
		}

		/// <summary>
		/// Starts from a new, empty Audiogram instead of filling one the caller supplies.
		/// </summary>
		public static Audiogram CombinedAudiogram(AudiogramCurve leftAudiogram, AudiogramCurve rightAudiogram,
			FittingFormula fittingFormula)
		{
			return Audiogram.CombinedAudiogram(new Audiogram(), leftAudiogram, rightAudiogram, fittingFormula);
		}

		/// <summary>
		/// Removes every point typed Estimated, which includes those DoAudiogramProcessing adds,
		/// then stores both curves back for the side.
		/// </summary>
		public static void UnprocessAudiogram(Audiogram audiogram, Side side)
		{
			if (audiogram == null) return;
			if (!AllowedToDoAudiogramProcessing) return;

			foreach (Side processingSide in side.GetSingleSideIterator())
			{
				AudiogramCurve atls = audiogram.GetATLCurve(processingSide);
				AudiogramCurve bcs = audiogram.GetBoneThresholdCurve(processingSide);
				RemoveEstimatedPoints(atls);
				RemoveEstimatedPoints(bcs);
				audiogram.SetATLCurve(processingSide, atls);
				audiogram.SetBoneThresholdCurve(processingSide, bcs);
			}
		}

		private static void RemoveEstimatedPoints(AudiogramCurve audiogramCurve)
		{
			// The keys are copied first so entries can be removed inside the loop without changing
			// the collection being enumerated.
			foreach (int frequency in audiogramCurve.Keys.ToList())
			{
				if (audiogramCurve[frequency].AudiogramPointType == AudiogramPointType.Estimated)
				{
					audiogramCurve.Remove(frequency);
				}
			}
		}

		/// <summary>
		/// Mutates and returns the curve it is given, adding an Estimated point at each frequency
		/// GetMissingThresholdsForCurve reports.
		/// </summary>
		private static AudiogramCurve FillInMissingAudiometricThresholds(AudiogramCurve audiogramCurve, FittingFormula fittingFormula)
		{
			IEnumerable<int> frequenices = GetMissingThresholdsForCurve(audiogramCurve, fittingFormula);
			Curve audiogramCurveToFill = new Curve(audiogramCurve.Keys.ToArray(), audiogramCurve.Values.Select(p => p.Value).ToArray());
			// Checked before placeholders are added, so it reflects only the real points.
			bool curveIsEmpty = audiogramCurveToFill.Count == 0;

			foreach (int frequency in frequenices)
			{
				// Each missing frequency is first added as a placeholder holding
				// Constants.INVALID_FREQUENCY_DOUBLE.
				audiogramCurveToFill.Add(frequency, Constants.INVALID_FREQUENCY_DOUBLE);
			}

			foreach (int frequency in frequenices)
			{
				double value;
				// With no real points there is nothing to interpolate from, so every missing
				// frequency gets a flat default: 10 for Pelvitix and 40 for any other formula.
				if (curveIsEmpty)
				{
					// If there are no available points, fill curve with default value 
					value = fittingFormula == FittingFormula.Pelvitix ? 10 : 40;
				}
				else
				{
					audiogramCurveToFill.InterpolateMissingUsingLog10();
					value = audiogramCurveToFill.InterpolateToFrequency(frequency);
					// Rounds to the nearest 5 dB: 37.4 becomes 35. Math.Round rounds halves to
					// even, so 32.5 (6.5 steps) becomes 30 and 37.5 (7.5 steps) becomes 40.
					value = Math.Round(value / 5.0) * 5.0;
				}
				audiogramCurve.Add(frequency, new AudiogramPoint(value, AudiogramPointType.Estimated));
			}

			return audiogramCurve;
		}

		/// <summary>
		/// Processing is on when the setting is absent; otherwise the text goes through bool.Parse,
		/// which throws on anything but true or false.
		/// </summary>
		private static bool AllowedToDoAudiogramProcessing
		{
			get 
			{ 
				return ConfigurationManagerProxy.GetConfigurationValue(AUDIOGRAM_SETTING_FOR_SUITE) == null ||
						bool.Parse(ConfigurationManagerProxy.GetConfigurationValue(AUDIOGRAM_SETTING_FOR_SUITE));
			}
		}
	}
}
