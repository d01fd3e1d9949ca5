using System.Globalization;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
	/// <summary>
	/// Topaz8 instrument builder.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class Topaz8InstrumentBuilder : TatraInstrumentBuilder
	{
		/// <summary>
		/// Gets the channel frequencies.
		/// </summary>
		/// <param name="channelIndex">Channel index.</param>
		/// <param name="lowFrequency">Low frequency.</param>
		/// <param name="highFrequency">High frequency.</param>
		protected override void GetChannelFrequencies(int channelIndex, out int lowFrequency, out int highFrequency)
		{
			// The eight channels are contiguous, with each high edge equal to the next low edge,
			// covering 100 to 7750. For example, channel 4 runs from 1750 to 2750.
			switch (channelIndex)
			{
				case 0:
					lowFrequency = 100;
					highFrequency = 250;
					break;
				case 1:
					lowFrequency = 250;
					highFrequency = 750;
					break;
				case 2:
					lowFrequency = 750;
					highFrequency = 1250;
					break;
				case 3:
					lowFrequency = 1250;
					highFrequency = 1750;
					break;
				case 4:
					lowFrequency = 1750;
					highFrequency = 2750;
					break;
				case 5:
					lowFrequency = 2750;
					highFrequency = 3750;
					break;
				case 6:
					lowFrequency = 3750;
					highFrequency = 4750;
					break;
				case 7:
					lowFrequency = 4750;
					highFrequency = 7750;
					break;
				// Both values are out parameters, so any index outside 0–7 must throw, because a
				// value could not be left unassigned.
				default:
					throw new AudiologyException(
						string.Format(CultureInfo.CurrentCulture,
							"ChannelIndex {0} is not supported for a Topaz8.",
							channelIndex));
			}
		}

		/// <summary>
		/// Creates the band.
		/// </summary>
		protected override Band CreateBand(int index, HIABandAdjustment innerBandAdjustment, IMemory parentMemory)
		{
			// The second and third arguments repeat the upper and lower edges of the same channel
			// index in GetChannelFrequencies. The fourth lies inside that range, for example 6000
			// within 4750–7750 for band 7. Edit both tables together.
			switch (index)
			{
				case 0:
					return new Band(index, 250, 100, 200, innerBandAdjustment, parentMemory);
				case 1:
					return new Band(index, 750, 250, 500, innerBandAdjustment, parentMemory);
				case 2:
					return new Band(index, 1250, 750, 1000, innerBandAdjustment, parentMemory);
				case 3:
					return new Band(index, 1750, 1250, 1500, innerBandAdjustment, parentMemory);
				case 4:
					return new Band(index, 2750, 1750, 2000, innerBandAdjustment, parentMemory);
				case 5:
					return new Band(index, 3750, 2750, 3000, innerBandAdjustment, parentMemory);
				case 6:
					return new Band(index, 4750, 3750, 4000, innerBandAdjustment, parentMemory);
				case 7:
					return new Band(index, 7750, 4750, 6000, innerBandAdjustment, parentMemory);
				// Only indexes 0–7 are valid, the same range as the channel table.
				default:
					throw new AudiologyException(
						string.Format(CultureInfo.CurrentCulture,
							"BandIndex {0} is not supported for a Topaz8.",
							index));
			}
		}

		/// <summary>
		/// Creates the expansion adjustment.
		/// </summary>
		protected override HIAExpansionAdjustment CreateExpansionAdjustment()
		{
			// not used on this platform
			return null;
		}

		/// <summary>
		/// Creates the HIA wind noise attack release.
		/// </summary>
		protected override HIAWindNoiseAttackReleaseAdjustment CreateHIAWindNoiseAttackReleaseAdjustment(
			IAudiologyInstrument ai)
		{
			// not supported on this platform
			return null;
		}

		/// <summary>
		/// Creates the HIA machine noise attack release.
		/// </summary>
		protected override HIAMachineNoiseAttackRelease CreateHIAMachineNoiseAttackRelease(
			IAudiologyInstrument ai)
		{
			// not supported on this platform
			return null;
		}

		/// <summary>
		/// Creates the HIA machine noise gain reduction adjustment.
		/// </summary>
		protected override HIAMachineNoiseGainReductionAdjustment CreateHIAMachineNoiseGainReductionAdjustment(
			IAudiologyInstrument ai)
		{
			// not supported on this platform
			return null;
		}

		/// <summary>
		/// Creates the HIA compression attack release.
		/// </summary>
		protected override HIACompressionAttackRelease CreateHIACompressionAttackRelease(
			IAudiologyInstrument ai)
		{
			// Returning null leaves this adjustment out for this builder.
			return null;
		}

		/// <summary>
		/// Creates the HIA expansion attack release.
		/// </summary>
		protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
		{
			// Returning null leaves this adjustment out for this builder.
			return null;
		}

		/// <summary>
		/// Creates the HIADynDirTransitionStep adjustment. Returns null for Tatra100.
		/// </summary>
		protected override HIADynDirTransitionStep CreateHIADynDirTransitionStep(IAudiologyInstrument ai)
		{
			// Returning null leaves this adjustment out for this builder.
			return null;
		}

		/// <summary>
		/// Creates the DynDirSwitchingThresholds adjustment.
		/// </summary>
		protected override HIADynDirSwitchingThresholds CreateDynDirSwitchingThresholdsAdjustment(IAudiologyInstrument ai)
		{
			// Thresholds are created only when the firmware is not a Florence version and the
			// configuration is not Hawk. In every other case the adjustment is left out.
			if (!IsFlorenceFirmwareVersion(ai) && !ai.Definition.AudiologyInstrumentConfig.IsHawk())
			{
				return new TatraDynDirSwitchingThresholds();
			}

			return null;
		}

		/// <summary>
		/// Creates the HIA own speech gain reduction adjustment.
		/// </summary>
		protected override HIAOwnSpeechGainReductionAdjustment CreateHIAOwnSpeechGainReductionAdjustment()
		{
			// not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the HIA noise only attack release.
		/// </summary>
		protected override HIANoiseOnlyAttackRelease CreateHIANoiseOnlyAttackRelease(
			IAudiologyInstrument ai)
		{
			// not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the HIA other speech attack release adjustment.
		/// </summary>
		protected override HIAOtherSpeechAttackReleaseAdjustment CreateHIAOtherSpeechAttackReleaseAdjustment(
			IAudiologyInstrument ai)
		{
			// not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the other speech gain reduction.
		/// </summary>
		/// <returns>The other speech gain reduction.</returns>
		protected override HIAOtherSpeechGainReductionAdjustment CreateOtherSpeechGainReduction(
			AudiologyInstrumentDefinition definition)
		{
			// not supported for Tatra100
			return null;
		}

		/// <summary>
		/// Creates the noise only gain reduction.
		/// </summary>
		/// <returns>The noise only gain reduction.</returns>
		protected override HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(
			AudiologyInstrumentDefinition definition)
		{
			// This adjustment exists only when the definition supports
			// NoiseGainReductionOnDownloads.
			if (definition.SupportsAudiologyFeature(AudiologyFeature.NoiseGainReductionOnDownloads))
			{
				return new Adjustments.Topaz8NoiseGainReductionAdjustment();
			}

			return null;
		}

		/// <summary>
		/// Creates the reminder date interval adjustment.
		/// </summary>
		protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
		{
			// this is not supported on our hearing aids
			return null;
		}

		/// <summary>
		/// Creates the quiet gain reduction.
		/// </summary>
		/// <returns>The quiet gain reduction.</returns>
		protected override HIAExpansionAdjustment CreateQuietGainReduction()
		{
			// Unlike most adjustments here, this one is always created, with no feature or
			// firmware check.
			return new Adjustments.Topaz8QuietGainReductionAdjustment();
		}

		/// <summary>
		/// Creates the self diag fail beep tone level.
		/// </summary>
		/// <returns>The self diag fail beep tone level.</returns>
		protected override HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the self diag fail and reminder beep tone frequency.
		/// </summary>
		/// <returns>The self diag fail and reminder beep tone frequency.</returns>
		protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the self diag pass beep tone level.
		/// </summary>
		/// <returns>The self diag pass beep tone level.</returns>
		protected override HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the self diag pass beep tone frequency.
		/// </summary>
		/// <returns>The self diag pass beep tone frequency.</returns>
		protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the reminder beep tone enabled adjustment.
		/// </summary>
		protected override HIAReminderBeepToneEnabled CreateReminderBeepToneEnabledAdjustment()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the reminder beep tone level adjustment.
		/// </summary>
		protected override HIAReminderBeepToneLevel CreateReminderBeepToneLevelAdjustment()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Creates the self diag enable adjustment.
		/// </summary>
		protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
		{
			// Not supported on Tatra100
			return null;
		}

		/// <summary>
		/// Gets the taper lookup.
		/// </summary>
		/// <returns>The taper lookup.</returns>
		public override HIATaperLookup GetTaperLookup()
		{
			// A new lookup is returned on each call, and Topaz8NXInstrumentBuilder overrides this
			// method to supply its own.
			return new Topaz8TaperLookup();
		}
	}
}
