/*
 * Specialises the shared TatraInstrumentBuilder for a four-channel Topaz instrument by overriding
 * its factory hooks. Two lookup tables fix the channel and band edges. Many hooks return null
 * instead of an adjustment object, and the rest pick a Topaz-specific or inherited adjustment
 * depending on the connected instrument. Those choices rest on three kinds of input: the
 * IsTatraFirmwareVersionOnInstrumentHigherThan1_1 check, feature flags from the instrument
 * definition, and configuration tests such as IsHawk. GetTaperLookup pairs the builder with
 * Topaz4TaperLookup, so the adjustment names used here and the names handled there must stay in
 * step.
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
    /// Topaz 4 channel instrument builder
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Topaz4InstrumentBuilder : TatraInstrumentBuilder
    {
        #region Protected methods

        /// <summary>
        /// Maps a channel index to its frequency range. The four ranges are contiguous, each upper
        /// edge being the next range's lower edge, so together they span 100 to 7750. For example,
        /// index 2 yields 1750 to 3750. Any index outside 0 to 3, including a negative one, throws
        /// AudiologyException, so callers must not ask for more than four channels.
        /// </summary>
        protected override void GetChannelFrequencies(int channelIndex, out int lowFrequency, out int highFrequency)
        {
            switch (channelIndex)
            {
                case 0: lowFrequency = 100; highFrequency = 750; break;
                case 1: lowFrequency = 750; highFrequency = 1750; break;
                case 2: lowFrequency = 1750; highFrequency = 3750; break;
                case 3: lowFrequency = 3750; highFrequency = 7750; break;
                default:
                    throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "ChannelIndex {0} is not supported for a Topaz400.", channelIndex));
            }
        }


        /// <summary>
        /// Builds the band for an index, passing the upper edge before the lower edge. These pairs
        /// match GetChannelFrequencies for the same index: band 1 gets 1750 and 750, and channel 1
        /// spans 750 to 1750. An edit to one table therefore needs the same edit in the other.
        /// Indexes outside 0 to 3 throw AudiologyException.
        /// </summary>
        protected override Band CreateBand(int index, HIABandAdjustment innerBandAdjustment, IMemory parentMemory)
        {
            switch (index)
            {
                case 0: return new Band(index, 750, 100, 500, innerBandAdjustment, parentMemory);
                case 1: return new Band(index, 1750, 750, 1000, innerBandAdjustment, parentMemory);
                case 2: return new Band(index, 3750, 1750, 2000, innerBandAdjustment, parentMemory);
                case 3: return new Band(index, 7750, 3750, 4000, innerBandAdjustment, parentMemory);
                default:
                    throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "BandIndex {0} is not supported for a Topaz4.", index));
            }
        }

        /// <summary>
        /// Returns null, so this hook supplies no expansion adjustment, even though
        /// CreateQuietGainReduction returns an object of the same HIAExpansionAdjustment type.
        /// </summary>
        protected override HIAExpansionAdjustment CreateExpansionAdjustment()
        {
            return null;
        }

        protected override HIAWindNoiseAttackReleaseAdjustment CreateHIAWindNoiseAttackReleaseAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }
        /// <summary>
        /// Creates the Topaz 4 wind noise gain reduction only when the firmware check passes, and
        /// returns null on other firmware. The six-channel builder differs: it always returns an
        /// object and passes the check result as a constructor flag.
        /// </summary>
        protected override HIAWindNoiseGainReductionAdjustment CreateHIAWindNoiseGainReductionAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return new Topaz4WindNoiseGainReductionAdjustment();
            }
            return null;
        }

        protected override HIAMachineNoiseAttackRelease CreateHIAMachineNoiseAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAMachineNoiseGainReductionAdjustment CreateHIAMachineNoiseGainReductionAdjustment(IAudiologyInstrument ai)
        {
            // Uses Topaz8NXMachineNoiseGainReductionAdjustment when the definition reports the
            // NumberOfSingleMicNoiseReductionProfiles feature; without that feature the result is
            // null.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NumberOfSingleMicNoiseReductionProfiles))
            {
                return new Topaz8NXMachineNoiseGainReductionAdjustment();
            }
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
        /// Returns the shared TatraDynDirSwitchingThresholds only when all three tests fail.
        /// Besides the firmware and Hawk checks, a definition that supports
        /// DynamicDirectionalSwitchingUsingCIC also gets null.
        /// </summary>
        protected override HIADynDirSwitchingThresholds CreateDynDirSwitchingThresholdsAdjustment(IAudiologyInstrument ai)
        {
            // All Topaz 400 instruments should have the DD switching adjustment, aside from those with Florence firmware 
            // and Hawk instruments.
            if (!IsFlorenceFirmwareVersion(ai) &&
                !ai.Definition.AudiologyInstrumentConfig.IsHawk() &&
                !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDirectionalSwitchingUsingCIC))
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
        /// The feature test is inverted: the Topaz 4 noise-only gain reduction is created only when
        /// SingleMicNoiseReduction is not supported, so a definition with that feature gets null.
        /// </summary>
        protected override HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(AudiologyInstrumentDefinition definition)
        {
            if (!definition.SupportsAudiologyFeature(AudiologyFeature.SingleMicNoiseReduction))
            {
                return new Topaz4NoiseGainReductionAdjustment();
            }

            return null;
        }

        protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Unconditional: every instrument built here gets a new
        /// Topaz4QuietGainReductionAdjustment, with no firmware or feature check.
        /// </summary>
        protected override HIAExpansionAdjustment CreateQuietGainReduction()
        {
            return new Topaz4QuietGainReductionAdjustment();
        }

        /// <summary>
        /// Returns null, and the self-diagnostic and reminder beep tone hooks that follow do the
        /// same without looking at any input.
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
        /// Delegates to the TatraInstrumentBuilder version only when
        /// IsTatraFirmwareVersionOnInstrumentHigherThan1_1 is true, and otherwise returns null. The
        /// standby, telephone, automatic level change, memory rotation, push-and-hold memory and
        /// long press hooks below use the same gate.
        /// </summary>
        protected override HIAStandbyBeepTonesFrequencyAdjustment CreateHIAStandbyBeepTonesFrequencyAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIAStandbyBeepTonesFrequencyAdjustment(ai);
            }
            return null;
        }

        protected override HIAStandbyBeepTonesEnabledAdjustment CreateHIAStandbyBeepTonesEnabledAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIAStandbyBeepTonesEnabledAdjustment(ai);
            }
            return null;
        }

        protected override HIAStandbyBeepTonesLevelAdjustment CreateHIAStandbyBeepTonesLevelAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIAStandbyBeepTonesLevelAdjustment(ai);
            }
            return null;
        }

        /// <summary>
        /// The return type here is the general HIAInstrumentAdjustmentBase, so callers of this hook
        /// get no telephone-specific type. The same firmware gate as for the standby tones applies.
        /// </summary>
        protected override HIAInstrumentAdjustmentBase CreateHIATelephoneBeepTonesEnabledAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIATelephoneBeepTonesEnabledAdjustment(ai);
            }
            return null;
        }

        protected override HIATelephoneBeepTonesFrequencyAdjustment CreateHIATelephoneBeepTonesFrequencyAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIATelephoneBeepTonesFrequencyAdjustment(ai);
            }
            return null;
        }

        protected override HIATelephoneBeepTonesLevelAdjustment CreateHIATelephoneBeepTonesLevelAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIATelephoneBeepTonesLevelAdjustment(ai);
            }
            return null;
        }

        protected override HIAAutomaticBeepTonesLevelChangeEnabledAdjustment CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(ai);
            }
            return null;
        }

        protected override HIAIncludeLastMemoryInRotation CreateIncludeLastMemoryInRotationAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateIncludeLastMemoryInRotationAdjustment(ai);
            }
            return null;
        }

        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreatePushAndHoldSwitchMemoriesEnabledAdjustment(ai);
            }
            return null;
        }

        protected override HIAPushAndHoldSwitchPowerOnOffEnabled CreatePushAndHoldSwitchPowerOnOffEnabledAdjustment(IAudiologyInstrument ai)
        {
            // This is not supported for Topaz
            return null;
        }

        /// <summary>
        /// Uses the same firmware gate as the other delegating hooks. Unlike push-and-hold power
        /// on/off above, long press is available through the base on firmware that passes the
        /// check.
        /// </summary>
        protected override HIAGestureLongPress CreateLongPressAdjustment(IAudiologyInstrument ai)
        {
            if (IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
            {
                return base.CreateLongPressAdjustment(ai);
            }
            return null;
        }

        /// <summary>
        /// Gets the taper lookup.
        /// </summary>
        /// <returns></returns>
        public override HIATaperLookup GetTaperLookup()
        {
            // Returns a new Topaz4TaperLookup on each call; it handles the Topaz 4 names and falls
            // back to TatraTaperLookup for every other name.
            return new Topaz4TaperLookup();
        }
        #endregion

    }
}
