/*
 * Builds the adjustment set for one instrument family by reusing the TopazThree6InstrumentBuilder
 * pipeline and overriding its factory methods, each of which returns a new HIA adjustment or null.
 * The fill step runs the base fill, then stops if the definition lacks AudioStreaming. Otherwise
 * it adds the common wireless list, an optional self-check, and a dynamic directionality
 * adjustment for one catalog number. It then adds beep tone and phone alert adjustments through
 * the factories, gated on firmware, feature flags and target audience. Unlike the four-series
 * builder, this one leaves the DTMF unlock factories inherited. GetTaperLookup supplies
 * Opal6TaperLookup.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.InstrumentBase;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
    public class Opal6InstrumentBuilder : TopazThree6InstrumentBuilder
    {
        /// <summary>
        /// The catalog number the definition must match, compared as an int, before the dynamic
        /// directionality adjustment is added. The fill step combines it with a circuit feature
        /// check.
        /// </summary>
        private const int DynamicDirectionalityCatalog = 712;

        /// <summary>
        /// Returns the generic HIAPushButtonMixed on every call, whatever the instrument.
        /// </summary>
        protected override HIAPushButtonMixed CreatePushButtonMixedAdjustment(IAudiologyInstrument ai)
        {
            // because the HIA code doesn't have a Opal specific one, we can use the Dahlia option and be ok
            return new HIAPushButtonMixed();
        }

        protected override HIAMediumPushAndHoldEnabled CreateMediumPushAndHoldEnabled()
        {
            // do not include the Medium Push & Hold Enabled adjustment, since the process is handled by CPED
            return null;
        }

        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            // do not include the Push And Hold Switch Memories Enabled adjustment, since the process is handled by CPED
            return null;
        }

        /// <summary>
        /// The four power-on beep tone factories return a new adjustment unconditionally.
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

        protected override HIAPowerOnBeepTonesAlert CreatePowerOnBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesAlert();
        }

        protected override HIAAudioStreamingOverrideEnabled CreateAudioStreamingOverrideEnabled(IAudiologyInstrument ai)
        {
            // Creates the adjustment only when AudioStreaming is supported and neither
            // HasProcessOutWirelessVolume nor SupportsAudioStreamMicrophoneEnabled is. For
            // example, a definition with streaming and HasProcessOutWirelessVolume gets null.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioStreaming) && !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HasProcessOutWirelessVolume) && !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsAudioStreamMicrophoneEnabled))
            {
                return new HIAAudioStreamingOverrideEnabled();
            }
            return null;
        }

        protected override HIAAudioStreamingMicrophoneEnabledPerMemory CreateAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai)
        {
            // Uses the same test as CreateAudioStreamingOverrideEnabled, so for one definition the
            // two results match; change them together.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioStreaming) && !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HasProcessOutWirelessVolume) && !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsAudioStreamMicrophoneEnabled))
            {
                return new HIAAudioStreamingMicrophoneEnabledPerMemory();
            }
            return null;
        }

        /// <summary>
        /// The fill step below calls this directly inside its CPED branch.
        /// </summary>
        protected override HIACellPhoneEntertainmentDeviceEnabledAdjustment CreateCpedEnabledAdjustment(IAudiologyInstrument ai)
        {
            // we need a different adjustment for Opals because the API contract calls for two valid values, while we can only have one.
            return new OpalCellPhoneEntertainmentDeviceEnabledAdjustment();
        }

        /// <summary>
        /// The phone alert tone factories have no checks; the fill step only reaches them when the
        /// CPED branch conditions all hold.
        /// </summary>
        protected override HIAPhoneAlertIndicatorToneEnabled CreatePhoneAlertIndicatorToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPhoneAlertIndicatorToneEnabled();
        }

        protected override HIAPhoneAlertIndicatorToneFrequency CreatePhoneAlertIndicatorToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPhoneAlertIndicatorToneFrequency();
        }

        protected override HIAPhoneAlertIndicatorToneLevel CreatePhoneAlertIndicatorToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPhoneAlertIndicatorToneLevel();
        }

        /// <summary>
        /// The special feature beep tone factories are called from the fill step when the firmware
        /// is at least the Evanston version and the definition lacks
        /// SupportsAudioStreamMicrophoneEnabled.
        /// </summary>
        protected override HIASpecialFeatureBeepToneEnabled CreateSpecialFeatureBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIASpecialFeatureBeepToneEnabled();
        }

        protected override HIASpecialFeatureBeepToneFrequency CreateSpecialFeatureBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIASpecialFeatureBeepToneFrequency();
        }

        protected override HIASpecialFeatureUnlockBeepToneLevel CreateSpecialFeatureUnlockBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIASpecialFeatureUnlockBeepToneLevel();
        }

        /// <summary>
        /// Returns a new HIAGMRActiveE2E for every instrument.
        /// </summary>
        protected override HIAGMRActiveE2E CreateGMRActiveE2E(IAudiologyInstrument ai)
        {
            return new HIAGMRActiveE2E();
        }

        protected override void FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument audInst)
        {
            // Runs first, and runs even for non-streaming definitions that take the early return
            // below.
            base.FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(audiologyInstrumentConfig, audInst);

            // Everything after this, including the catalog check, is reached only by definitions
            // that support AudioStreaming.
            if (!audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioStreaming))
            {
                return;
            }

            // Adds each common wireless adjustment in enumeration order; overriding
            // GetWirelessCommonAdjustments replaces the whole list.
            foreach (var adjustment in GetWirelessCommonAdjustments(audInst))
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(adjustment,
                    audInst);

            // commands for tinnitus selfcheck rely on a callback from the E2E activity specific to this instrument.   Registering a channel object
            // that switches on Catalog will ensure the call back is included and is only included in this case
            if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.TinnitusGenerator))
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2ESelfCheckInitializationEnabledAdjustment(),
                    audInst);
            }

            // Both the catalog match and DynamicDirectionalityOnClassic are required. For example,
            // a definition with that circuit feature but any other catalog gets no adjustment.
            if ((int)audInst.Definition.Catalog == DynamicDirectionalityCatalog && audInst.Definition.SupportsCircuitFeature(CircuitFeatures.DynamicDirectionalityOnClassic))
            {
                // Unlike the self-check adjustment, this one receives the instrument in its
                // constructor.
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2EDynamicDirectionalityEnabledAdjustment(audInst),
                    audInst);
            }

            // Beep Tone base adjustments are necessary, because Opal is the only Instrument to not have the NeedsTo... flag set to "Yes"
            if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(audInst) == true && audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsAudioStreamMicrophoneEnabled) == false)
            {
                // Built through the virtual factories, so subclass overrides of those methods
                // decide what is added here.
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureBeepToneEnabledAdjustment(audInst),
                    audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureBeepToneFrequencyAdjustment(audInst),
                    audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureUnlockBeepToneLevelAdjustment(audInst),
                    audInst);

                // All three must hold: firmware that supports CPED, a target audience other than
                // Korea, and no HasProcessOutWirelessVolume. If any fails, only the three beep
                // tone adjustments above are added from this block.
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigherAndSupportsCPED(audInst) == true && TranslationManager.IsTargetAudienceKorea() == false && audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.HasProcessOutWirelessVolume) == false)
                {
                    // cellphone alert setting
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateCpedEnabledAdjustment(audInst),
                        audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneEnabledAdjustment(audInst),
                        audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneFrequencyAdjustment(audInst),
                        audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneLevelAdjustment(audInst),
                        audInst);
                }
            }
        }

        /// <summary>
        /// Protected virtual hook for a subclass to supply a different wireless list; the default
        /// delegates to OpalCommonAdjustments.
        /// </summary>
        protected virtual IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            return OpalCommonAdjustments.GetOpalCommonAdjustments(ai);
        }

        public override HIATaperLookup GetTaperLookup()
        {
            // Creates a new lookup object on each call.
            return new Opal6TaperLookup();
        }
    }
}
