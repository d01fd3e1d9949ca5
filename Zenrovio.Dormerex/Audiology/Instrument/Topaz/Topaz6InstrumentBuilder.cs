/*
 * Specialises TatraInstrumentBuilder for a six-channel Topaz instrument. Two tables fix the
 * channel and band edges, most hooks return null, and a few build Topaz 6 adjustments from
 * firmware and definition checks. Compared with the four-channel builder, it creates the wind
 * noise adjustment on every firmware and never creates machine noise gain reduction. It also
 * leaves the beep tone, memory rotation, push-and-hold and long press hooks to the
 * TatraInstrumentBuilder implementations. GetTaperLookup pairs it with Topaz6TaperLookup.
 */
using System.Globalization;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Topaz 6 channel instrument builder
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Topaz6InstrumentBuilder : TatraInstrumentBuilder
    {
        #region Protected methods
        /// <summary>
        /// Six contiguous ranges run from 100 to 7750, each upper edge being the next range's lower
        /// edge. For example, index 3 yields 1750 to 2750. The last range, 3750 to 7750, is the
        /// same as the top Topaz 4 channel. Indexes outside 0 to 5 throw AudiologyException.
        /// </summary>
        protected override void GetChannelFrequencies(int channelIndex, out int lowFrequency, out int highFrequency)
        {
            switch (channelIndex)
            {
                case 0: lowFrequency = 100; highFrequency = 250; break;
                case 1: lowFrequency = 250; highFrequency = 750; break;
                case 2: lowFrequency = 750; highFrequency = 1750; break;
                case 3: lowFrequency = 1750; highFrequency = 2750; break;
                case 4: lowFrequency = 2750; highFrequency = 3750; break;
                case 5: lowFrequency = 3750; highFrequency = 7750; break;
                default:
                    throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "ChannelIndex {0} is not supported for a Topaz6.", channelIndex));
            }
        }

        /// <summary>
        /// Band edges are passed upper first, then lower, and must match GetChannelFrequencies for
        /// the same index. For example, band 4 gets 3750 and 2750, matching channel 4, which spans
        /// 2750 to 3750. Indexes outside 0 to 5 throw AudiologyException.
        /// </summary>
        protected override Band CreateBand(int index, HIABandAdjustment innerBandAdjustment, IMemory parentMemory)
        {
            switch (index)
            {
                case 0: return new Band(index, 250, 100, 200, innerBandAdjustment, parentMemory);
                case 1: return new Band(index, 750, 250, 500, innerBandAdjustment, parentMemory);
                case 2: return new Band(index, 1750, 750, 1000, innerBandAdjustment, parentMemory);
                case 3: return new Band(index, 2750, 1750, 2000, innerBandAdjustment, parentMemory);
                case 4: return new Band(index, 3750, 2750, 3000, innerBandAdjustment, parentMemory);
                case 5: return new Band(index, 7750, 3750, 4000, innerBandAdjustment, parentMemory);
                default:
                    throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "BandIndex {0} is not supported for a Topaz6.", index));
            }
        }

        protected override HIAExpansionAdjustment CreateExpansionAdjustment()
        {
            return null;
        }

        /// <summary>
        /// The attack and release hooks for wind noise, machine noise, compression, expansion,
        /// dynamic directional transition, noise-only and other speech all return null here,
        /// whatever instrument is passed.
        /// </summary>
        protected override HIAWindNoiseAttackReleaseAdjustment CreateHIAWindNoiseAttackReleaseAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAMachineNoiseAttackRelease CreateHIAMachineNoiseAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Returns null whatever the definition reports, unlike the four-channel builder, which
        /// checks NumberOfSingleMicNoiseReductionProfiles.
        /// </summary>
        protected override HIAMachineNoiseGainReductionAdjustment CreateHIAMachineNoiseGainReductionAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIACompressionAttackRelease CreateHIACompressionAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIADynDirTransitionStep CreateHIADynDirTransitionStep(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Applies only two checks, so the DynamicDirectionalSwitchingUsingCIC feature, which the
        /// four-channel builder also tests, does not affect the result here.
        /// </summary>
        protected override HIADynDirSwitchingThresholds CreateDynDirSwitchingThresholdsAdjustment(IAudiologyInstrument ai)
        {
            // Topaz 600 instruments with Florence firmware and Hawk instruments do not have the DD switching adjustment.
            if (!IsFlorenceFirmwareVersion(ai) &&
                !ai.Definition.AudiologyInstrumentConfig.IsHawk())
            {
                return new TatraDynDirSwitchingThresholds();
            }
            return null;
        }

        protected override HIAOwnSpeechGainReductionAdjustment CreateHIAOwnSpeechGainReductionAdjustment()
        {
            return null;
        }

        protected override HIANoiseOnlyAttackRelease CreateHIANoiseOnlyAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAOtherSpeechAttackReleaseAdjustment CreateHIAOtherSpeechAttackReleaseAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAOtherSpeechGainReductionAdjustment CreateOtherSpeechGainReduction(AudiologyInstrumentDefinition definition)
        {
            return null;
        }

        /// <summary>
        /// The Topaz 6 noise-only gain reduction is created only when the definition lacks
        /// SingleMicNoiseReduction; with that feature the result is null.
        /// </summary>
        protected override HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(AudiologyInstrumentDefinition definition)
        {
            if (!definition.SupportsAudiologyFeature(AudiologyFeature.SingleMicNoiseReduction))
            {
                return new Topaz6NoiseGainReductionAdjustment();
            }

            return null;
        }

        /// <summary>
        /// Always returns an adjustment. The firmware check only sets the constructor flag: true
        /// when IsTatraFirmwareVersionOnInstrumentHigherThan1_1 passes, and false otherwise.
        /// </summary>
        protected override HIAWindNoiseGainReductionAdjustment CreateHIAWindNoiseGainReductionAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return new Topaz6WindNoiseGainReductionAdjustment(true);
            }
            return new Topaz6WindNoiseGainReductionAdjustment(false);
        }

        protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Every instrument gets a new Topaz6QuietGainReductionAdjustment, while
        /// CreateExpansionAdjustment, which returns the same type, yields null.
        /// </summary>
        protected override HIAExpansionAdjustment CreateQuietGainReduction()
        {
            return new Topaz6QuietGainReductionAdjustment();
        }

        /// <summary>
        /// This hook and the self-diagnostic and reminder beep tone hooks that follow return null
        /// without looking at any input.
        /// </summary>
        protected override HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel()
        {
            return null;
        }

        protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
        {
            return null;
        }

        protected override HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel()
        {
            return null;
        }

        protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
        {
            return null;
        }

        protected override HIAReminderBeepToneEnabled CreateReminderBeepToneEnabledAdjustment()
        {
            return null;
        }

        protected override HIAReminderBeepToneLevel CreateReminderBeepToneLevelAdjustment()
        {
            return null;
        }

        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Gets the taper lookup.
        /// </summary>
        /// <returns></returns>
        public override HIATaperLookup GetTaperLookup()
        {
            // Returns a new Topaz6TaperLookup on each call.
            return new Topaz6TaperLookup();
        } 
        #endregion
    }
}
