/*
 * Builds a sixteen-channel instrument by overriding the factory hooks of the Tatra builder.
 * Channel edges and bands come from fixed tables keyed by index, and the two tables must agree for
 * each index. Each adjustment hook returns a concrete adjustment, defers to the base hook, or
 * returns null to leave that adjustment out. GetTaperLookup chooses the name-to-taper table used
 * for this model. The NX subclass overrides the same hooks again, swapping beep-tone,
 * self-diagnostic, shutdown-tone and voice-language adjustments and the taper lookup, and neither
 * class holds any fields.
 */
using System;
using System.Globalization;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Every hook here is virtual and is called by the base builder, so the NX subclass below
    /// inherits this class's channel table, band table and feature checks unchanged and replaces
    /// only the hooks it overrides.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Topaz16InstrumentBuilder : TatraInstrumentBuilder
    {
        #region Overrides of HiaInstrumentBuilderBase

        /// <summary>
        /// Sets the edges of each of the sixteen channels, indexed 0 to 15, in Hz. Each channel's
        /// high edge is the next channel's low edge, so the channels are contiguous from 100 to
        /// 7750. From channel 1 on, each is 500 Hz wide; channel 0 is only 150 Hz wide.
        /// </summary>
        protected override void GetChannelFrequencies(int channelIndex, out int lowFrequency, out int highFrequency)
        {
            // Every case assigns both out parameters before breaking, as C# requires of out
            // parameters on each returning path. For example, index 5 yields low 2250 and high
            // 2750, a width of 500.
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
                    highFrequency = 2250;
                    break;

                case 5:
                    lowFrequency = 2250;
                    highFrequency = 2750;
                    break;

                case 6:
                    lowFrequency = 2750;
                    highFrequency = 3250;
                    break;

                case 7:
                    lowFrequency = 3250;
                    highFrequency = 3750;
                    break;

                case 8:
                    lowFrequency = 3750;
                    highFrequency = 4250;
                    break;

                case 9:
                    lowFrequency = 4250;
                    highFrequency = 4750;
                    break;

                case 10:
                    lowFrequency = 4750;
                    highFrequency = 5250;
                    break;

                case 11:
                    lowFrequency = 5250;
                    highFrequency = 5750;
                    break;

                case 12:
                    lowFrequency = 5750;
                    highFrequency = 6250;
                    break;

                case 13:
                    lowFrequency = 6250;
                    highFrequency = 6750;
                    break;

                case 14:
                    lowFrequency = 6750;
                    highFrequency = 7250;
                    break;

                case 15:
                    lowFrequency = 7250;
                    highFrequency = 7750;
                    break;

                default:
                    // Any index outside 0 to 15 throws, so callers must keep to sixteen channels.
                    throw new AudiologyException(String.Format(CultureInfo.CurrentCulture, @"ChannelIndex {0} is not supported for a Topaz16.", channelIndex));
          
            }
        }

        /// <summary>
        /// Band arguments come in the order high, low, centre, the reverse of
        /// GetChannelFrequencies. The edges must match that method's channel of the same index.
        /// From band 1 on, the centre lies midway between the edges, for example (750+1250)/2 =
        /// 1000.
        /// </summary>
        protected override Band CreateBand(int index, HIABandAdjustment innerBandAdjustment, IMemory parentMemory)
        {
            // Only the three frequencies change from case to case; index, innerBandAdjustment and
            // parentMemory pass through to Band unchanged. For example, index 15 gives high 7750,
            // low 7250 and centre (7250+7750)/2 = 7500, matching channel 15 above.
            switch (index)
            {
                //band 1 low freq = 100 hightFreq = 250
                case 0:
                    // This centre of 200 is not the midpoint of 100 and 250, which would be 175.
                    return new Band(index, 250, 100, 200, innerBandAdjustment, parentMemory);

                // Centre 500 is the midpoint of 250 and 750, the same edges channel 1 reports.
                case 1:
                    return new Band(index, 750, 250, 500, innerBandAdjustment, parentMemory);

                case 2:
                    return new Band(index, 1250, 750, 1000, innerBandAdjustment, parentMemory);

                case 3:
                    return new Band(index, 1750, 1250, 1500, innerBandAdjustment, parentMemory);

                case 4:
                    return new Band(index, 2250, 1750, 2000, innerBandAdjustment, parentMemory);

                case 5:
                    return new Band(index, 2750, 2250, 2500, innerBandAdjustment, parentMemory);

                case 6:
                    return new Band(index, 3250, 2750, 3000, innerBandAdjustment, parentMemory);

                case 7:
                    return new Band(index, 3750, 3250, 3500, innerBandAdjustment, parentMemory);

                case 8:
                    return new Band(index, 4250, 3750, 4000, innerBandAdjustment, parentMemory);
       
                case 9:
                    return new Band(index, 4750, 4250, 4500, innerBandAdjustment, parentMemory);

                case 10:
                    return new Band(index, 5250, 4750, 5000, innerBandAdjustment, parentMemory);
               
                case 11:
                    return new Band(index, 5750, 5250, 5500, innerBandAdjustment, parentMemory);
                
                case 12:
                    return new Band(index, 6250, 5750, 6000, innerBandAdjustment, parentMemory);

                case 13:
                    return new Band(index, 6750, 6250, 6500, innerBandAdjustment, parentMemory);

                case 14:
                    return new Band(index, 7250, 6750, 7000, innerBandAdjustment, parentMemory);

                case 15:
                    return new Band(index, 7750, 7250, 7500, innerBandAdjustment, parentMemory);

                default:
                    // The accepted range is the same 0 to 15 as for channels, so a band is never
                    // built for an index that has no channel edges.
                    throw new AudiologyException(String.Format(CultureInfo.CurrentCulture, @"BandIndex {0} is not supported for a Topaz16.", index));   
               
            }
        }

        /// <inheritdoc />
        protected override HIAExpansionAdjustment CreateExpansionAdjustment()
        {
            // Returning null leaves this model without the expansion adjustment.
            return null;
        }

        /// <inheritdoc />
        protected override HIAOwnSpeechGainReductionAdjustment CreateHIAOwnSpeechGainReductionAdjustment()
        {
            // This family offers no own-speech gain-reduction adjustment.
            return null;
        }

        /// <summary>
        /// The shared HIA comfort/clarity class is used as is. The NX subclass overrides this hook
        /// to return null.
        /// </summary>
        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            // A new adjustment is created on each call, so separate builds do not share one
            // object.
            return new HIAComfortClarityAdjustment();
        }

        /// <summary>
        /// Quiet gain reduction is built as an expansion-type adjustment, using the model's own
        /// class.
        /// </summary>
        protected override HIAExpansionAdjustment CreateQuietGainReduction()
        {

            // The model's own class is returned through the expansion base type.
            // CreateExpansionAdjustment returns null, so this is the only expansion-type
            // adjustment this builder creates.
            return new Topaz16QuietGainReductionAdjustment();

        }

     
        /// <summary>
        /// Adjustments on this model read their tapers and labels from Topaz16TaperLookup. The NX
        /// subclass replaces it with Topaz16NXTaperLookup.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            // A fresh lookup is created on each call and holds no state set by the builder.
            return new Topaz16TaperLookup();
        }

        /// <summary>
        /// The feature is read through ai.Definition. A null ai or a null Definition throws
        /// NullReferenceException before any adjustment is built.
        /// </summary>
        protected override HIAOtherSpeechAttackReleaseAdjustment CreateHIAOtherSpeechAttackReleaseAdjustment(IAudiologyInstrument ai)
        {
            // Other-speech attack and release are offered only where the definition supports the
            // VcPccReminderBeeper feature. The gain-reduction factory below tests the same
            // feature, so both appear together or not at all.
            if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.VcPccReminderBeeper))
            {
                // Null tells the base builder that this adjustment is absent for this definition.
                return null;
            }

            // When the feature is present, the Tatra builder's own adjustment is used unchanged.
            return base.CreateHIAOtherSpeechAttackReleaseAdjustment(ai);
        }

        /// <summary>
        /// This performs the same check as the attack/release hook, but takes the definition
        /// directly rather than through an instrument.
        /// </summary>
        protected override HIAOtherSpeechGainReductionAdjustment CreateOtherSpeechGainReduction(AudiologyInstrumentDefinition definition)
        {
            if (!definition.SupportsAudiologyFeature(AudiologyFeature.VcPccReminderBeeper))
            {
                return null;
            }

            // Reached only when the feature is supported; creation is handed back to the base
            // builder.
            return base.CreateOtherSpeechGainReduction(definition);
        }
        #endregion
    }

    /// <summary>
    /// NX variant. It drops comfort/clarity, swaps in the NX beep-tone and self-diagnostic
    /// adjustments, and uses the NX taper lookup.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Topaz16NXInstrumentBuilder : Topaz16InstrumentBuilder
    {
        #region Overrides of Topaz16InstrumentBuilder

        /// <inheritdoc />
        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            // Overrides the parent so the NX models do not offer comfort/clarity.
            return null;
        }

        /// <inheritdoc />
        protected override HIAVolumeControlBeepTonesEnabledAdjustment CreateVCBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            // For general VC beep tones, all three parts (enabled, frequency and level) use the
            // TopazTwo classes. For the max, min, decrease and increase tones below, only level
            // and enabled do.
            return new TopazTwoVolumeControlBeepTonesEnabledAdjustment();
        }

        /// <inheritdoc />
        protected override HIAVolumeControlBeepTonesFrequencyAdjustment CreateVCBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // Like the enabled adjustment, this frequency adjustment is the TopazTwo class; the ai
            // argument is not used.
            return new TopazTwoVolumeControlBeepTonesFrequencyAdjustment();
        }

        /// <inheritdoc />
        protected override HIAVolumeControlBeepTonesLevelAdjustment CreateVCBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            // Same as the two above: the TopazTwo level class is returned without reading ai.
            return new TopazTwoVolumeControlBeepTonesLevelAdjustment();
        }

        protected override HIAVCMaxBeepTonesFrequencyAdjustment CreateVCMaxBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // The frequency adjustments for VC max, min, increase and decrease use the Tatra
            // classes. Their level and enabled adjustments use the TopazTwo classes.
            return new TatraVCMaxBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Max-tone level uses the TopazTwo class, while its frequency above uses the Tatra class.
        /// </summary>
        protected override HIAVCMaxBeepTonesLevelAdjustment CreateVCMaxBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Max-tone enabled completes the max-tone trio with the TopazTwo class.
        /// </summary>
        protected override HIAVCMaxBeepTonesEnabledAdjustment CreateVCMaxBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Min tones follow the max-tone split: the Tatra class for frequency, TopazTwo for level
        /// and enabled.
        /// </summary>
        protected override HIAVCMinBeepTonesFrequencyAdjustment CreateVCMinBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCMinBeepTonesFrequencyAdjustment();
        }

        protected override HIAVCMinBeepTonesLevelAdjustment CreateVCMinBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMinBeepTonesLevelAdjustment();
        }

        protected override HIAVCMinBeepTonesEnabledAdjustment CreateVCMinBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMinBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Decrease tones follow the same split as max and min tones.
        /// </summary>
        protected override HIAVCDecreaseBeepTonesFrequencyAdjustment CreateVCDecreaseBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCDecreaseBeepTonesFrequencyAdjustment();
        }

        protected override HIAVCDecreaseBeepTonesLevelAdjustment CreateVCDecreaseBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCDecreaseBeepTonesLevelAdjustment();
        }

        protected override HIAVCDecreaseBeepTonesEnabledAdjustment CreateVCDecreaseBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCDecreaseBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Increase tones follow the same split; changing one of these four families does not
        /// change the others.
        /// </summary>
        protected override HIAVCIncreaseBeepTonesFrequencyAdjustment CreateVCIncreaseBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCIncreaseBeepTonesFrequencyAdjustment();
        }

        protected override HIAVCIncreaseBeepTonesLevelAdjustment CreateVCIncreaseBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCIncreaseBeepTonesLevelAdjustment();
        }

        protected override HIAVCIncreaseBeepTonesEnabledAdjustment CreateVCIncreaseBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCIncreaseBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Power-on beep tones use the plain HIA classes for frequency, level and enabled, with no
        /// model-specific class.
        /// </summary>
        protected override HIAPowerOnBeepTonesFrequencyAdjustment CreatePowerOnBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesFrequencyAdjustment();
        }

        protected override HIAPowerOnBeepTonesLevelAdjustment CreatePowerOnBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesLevelAdjustment();
        }

        protected override HIAPowerOnBeepTonesEnabledAdjustment CreatePowerOnBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// The reminder tone gets its own TopazTwo frequency class, separate from the
        /// self-diagnostic fail frequency created further down.
        /// </summary>
        protected override HIAReminderBeepToneFrequency CreateReminderBeepToneFrequencyAdjustment()
        {
            return new TopazTwoReminderBeepToneFrequency();
        }

        /// <summary>
        /// Self-diagnostic enabling uses the TopazTwo class. The separate pass and fail enabled
        /// flags below use the HIA classes.
        /// </summary>
        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return new TopazTwoSelfDiagEnable();
        }

        #endregion

        #region Overrides of TatraInstrumentBuilder

        /// <inheritdoc />
        protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
        {
            // This combined adjustment is dropped; separate fail-tone frequency, enabled and alert
            // adjustments are supplied instead.
            return null;
        }

        /// <inheritdoc />
        protected override HIASelfDiagFailBeepToneFrequency CreateSelfDiagFailBeepToneFrequencyAdjustment()
        {
            // This stand-alone fail frequency takes the place of the combined fail-and-reminder
            // adjustment, which is set to null just above.
            return new TopazTwoSelfDiagFailBeepToneFrequency();
        }

        /// <inheritdoc />
        protected override HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled()
        {
            // Fail and pass each have their own enabled adjustment, so one can be switched on
            // without the other.
            return new HIASelfDiagFailBeepToneEnabled();
        }

        /// <inheritdoc />
        protected override HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled()
        {
            return new HIASelfDiagPassBeepToneEnabled();
        }

        /// <summary>
        /// DTMF unlock tones use the plain HIA classes for frequency, level and enabled; ai is not
        /// read.
        /// </summary>
        protected override HIADTMFUnlockBeepToneFrequency CreateDTMFUnlockBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneFrequency();
        }

       
        /// <inheritdoc />
        protected override HIADTMFUnlockBeepToneLevel CreateDTMFUnlockBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneLevel();
        }

        /// <inheritdoc />
        protected override HIADTMFUnlockBeepToneEnabled CreateDTMFUnlockBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneEnabled();
        }

        #region Beep Tone Alert

        /// <inheritdoc />
        protected override HIASelfDiagPassBeepToneAlert CreateSelfDiagPassBeepToneAlert()
        {
            // Each alert hook in this region returns the matching HIA base class without
            // model-specific behaviour.
            return new HIASelfDiagPassBeepToneAlert(); 
        }

        /// <inheritdoc />
        protected override HIASelfDiagFailBeepToneAlert CreateSelfDiagFailBeepToneAlert()
        {
            // Fail alert, paired with the pass alert above.
            return new HIASelfDiagFailBeepToneAlert();
        }

        /// <inheritdoc />
        protected override HIAReminderBeepToneAlert CreateReminderBeepToneAlert()
        {
            // The reminder alert is separate from the reminder frequency adjustment created
            // earlier.
            return new HIAReminderBeepToneAlert();
        }

        /// <inheritdoc />
        protected override HIALowBatteryBeepTonesAlert CreateLowBatteryBeepToneAlert(IAudiologyInstrument ai)
        {
            // The low-battery alert ignores ai and does not check any feature, unlike the
            // other-speech hooks in the parent class.
            return new HIALowBatteryBeepTonesAlert();
        }

        /// <inheritdoc />
        protected override HIAStandbyBeepTonesLevelAdjustment CreateHIAStandbyBeepTonesLevelAdjustment(IAudiologyInstrument ai)
        {
            // Standby beep level is built unconditionally for NX models.
            return new HIAStandbyBeepTonesLevelAdjustment();
        }

        /// <inheritdoc />
        protected override HIAMemoryChangeBeepTonesAlert CreateMemoryChangeBeepToneAlert(IAudiologyInstrument ai)
        {
            // The memory-change alert is built unconditionally, ignoring ai.
            return new HIAMemoryChangeBeepTonesAlert();
        }

        /// <inheritdoc />
        protected override HIAPowerOnBeepTonesAlert CreatePowerOnBeepToneAlert(IAudiologyInstrument ai)
        {
            // The power-on alert completes the power-on set alongside frequency, level and
            // enabled.
            return new HIAPowerOnBeepTonesAlert();
        }

        #endregion

        /// <inheritdoc />
        protected override HIAShutdownToneFrequency CreateShutdownToneFrequency(HIAInstrument instrument)
        {
            // The NX models have no shutdown tone. Frequency, level and enabled all return null
            // together.
            return null;
        }

        /// <inheritdoc />
        protected override HIAShutdownToneLevel CreateShutdownToneLevel()
        {
            // Null, matching the frequency hook, so no shutdown-tone level is created.
            return null;
        }

        /// <inheritdoc />
        protected override HIAShutdownToneEnabled CreateShutdownToneEnabled()
        {
            // Null, matching frequency and level, so no part of the shutdown tone is created.
            return null;
        }

        protected override HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment()
        {
            // NX models use their own voice-language adjustment class rather than the inherited
            // one.
            return new NXVoiceLanguageAdjustment();
        }

        /// <summary>
        /// Must return the NX lookup so that the five-step SMNR tapers and five labels are used.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            // A new NX lookup is created on each call. Names it does not match fall back through
            // Topaz16TaperLookup.
            return new Topaz16NXTaperLookup();
        }
        #endregion

    }
}
