/*
 * Builds the Opal 12 instrument by extending the Topaz12NX builder. It supplies the adjustment
 * objects that the base builder asks for through its factory hooks and, for definitions with
 * Bluetooth, adds a further wireless set. The fill step lets the base class populate the
 * instrument first. It then adds the common wireless list, end-to-end, self-check, beep tone and
 * phone alert adjustments, each gated by definition features, firmware checks or the translation
 * target audience. Most hooks return fresh default objects, some return null to supply nothing,
 * and several pick a class from the instrument's features or existing adjustments.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    using System.Collections.Generic;
    using System.Reflection;

    using Definition;
    using InstrumentBase.Hia;
    using InstrumentBase.Hia.Adjustments;
    using InstrumentBase.Tatra100.Adjustments;
    using Topaz;
    using Translation;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Opal12InstrumentBuilder : Topaz12NXInstrumentBuilder
    {
        /// <summary>
        /// Runs the base fill first and then appends Opal adjustments to audInst, so everything
        /// below extends what the base produced.
        /// </summary>
        protected override void FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument audInst)
        {
            base.FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(audiologyInstrumentConfig, audInst);

            // Early exit: a definition without Bluetooth ends with only what the base fill added,
            // and gets none of the wireless, end-to-end, self-check, beep tone or phone alert
            // adjustments below.
            if (!audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
            {
                return;
            }

            // The common wireless list comes from a virtual hook, so a subclass can change it
            // without touching this sequence.
            foreach (HIAInstrumentAdjustmentBase ad in this.GetWirelessCommonAdjustments(audInst))
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(ad, audInst);
            }

            // Dynamic directionality needs the E2EWireless circuit feature, while machine noise
            // and wind noise below are added for every Bluetooth definition. For example, a
            // Bluetooth instrument without E2EWireless gets those two but not this one.
            if (audInst.Definition.SupportsCircuitFeature(CircuitFeatures.E2EWireless))
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(
                    this.CreateOpalE2EDynamicDirectionalityEnabledAdjustment(audInst), audInst);
            }

            HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(
                this.CreateE2EMachineNoiseEnabledAdjustment(audInst), audInst);

            HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(
                this.CreateE2EWindNoiseManagementEnabledAdjustment(audInst), audInst);

            // Self-Check Initialization
            if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfCheckInit))
            {
                // Created directly rather than through a factory hook, so a subclass cannot swap
                // this class by overriding a method.
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(
                    new Adjustments.OpalE2ESelfCheckInitializationEnabledAdjustment(), audInst);
            }

            // Beep tone adjustments need firmware at the Evanston level or higher and a definition
            // without NearFieldCommunication. An NFC definition therefore gets neither these nor
            // the phone alert ones, whatever its firmware.
            if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(audInst) && !audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.NearFieldCommunication))
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreateSpecialFeatureBeepToneEnabledAdjustment(audInst), audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreateSpecialFeatureBeepToneFrequencyAdjustment(audInst), audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreateSpecialFeatureUnlockBeepToneLevelAdjustment(audInst), audInst);

                // Phone alert adjustments nest inside the beep tone condition. They further need
                // the firmware-with-CPED check, a target audience other than the one tested here,
                // and no SuppressPhoneAlert feature. All four are added together or none.
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigherAndSupportsCPED(audInst) &&
                    !TranslationManager.IsTargetAudienceKorea() &&
                    !audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.SuppressPhoneAlert))
                {
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreateCpedEnabledAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreatePhoneAlertIndicatorToneEnabledAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreatePhoneAlertIndicatorToneFrequencyAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(this.CreatePhoneAlertIndicatorToneLevelAdjustment(audInst), audInst);
                }
            }
        }

        /// <summary>
        /// Returns a default object whatever the instrument; the parameter lets an override choose
        /// per instrument.
        /// </summary>
        protected virtual Adjustments.OpalE2EMachineNoiseEnabledAdjustment CreateE2EMachineNoiseEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new Adjustments.OpalE2EMachineNoiseEnabledAdjustment();
        }

        protected virtual Adjustments.OpalE2EWindNoiseManagementEnabledAdjustment CreateE2EWindNoiseManagementEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new Adjustments.OpalE2EWindNoiseManagementEnabledAdjustment();
        }

        protected virtual Adjustments.OpalE2EDynamicDirectionalityEnabledAdjustment CreateOpalE2EDynamicDirectionalityEnabledAdjustment(IAudiologyInstrument ai)
        {
            // Expects ai to be an HIAInstrument, as the fill step passes; any other
            // IAudiologyInstrument makes the cast throw InvalidCastException.
            return new Adjustments.OpalE2EDynamicDirectionalityEnabledAdjustment((HIAInstrument)ai);
        }

        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            // Opal reuses the Topaz two self-diagnostic enable class.
            return new TopazTwoSelfDiagEnable();
        }

        protected override HIAPushButtonMixed CreatePushButtonMixedAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPushButtonMixed();
        }

        protected override HIAMediumPushAndHoldEnabled CreateMediumPushAndHoldEnabled()
        {
            // Returning null supplies no medium push-and-hold object; the push-and-hold memory
            // switch hook below does the same.
            return null;
        }

        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAOverrideEarToEarAdjustment CreateEarToEarOverrideAdjustment(IAudiologyInstrument ai)
        {
            return new HIAOverrideEarToEarAdjustment(ai);
        }

        protected override HIAAudioStreamingOverrideEnabled CreateAudioStreamingOverrideEnabled(IAudiologyInstrument ai)
        {
            // Streaming override is offered only when the definition has neither
            // SuppressPhoneAlert nor NearFieldCommunication. The per-memory microphone hook below
            // applies the same test.
            return
                (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SuppressPhoneAlert) &&
                 !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NearFieldCommunication))
                    ? new HIAAudioStreamingOverrideEnabled()
                    : null;
        }

        protected override HIAAudioStreamingMicrophoneEnabledPerMemory CreateAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai)
        {
            return
                (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SuppressPhoneAlert) &&
                 !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NearFieldCommunication))
                    ? new HIAAudioStreamingMicrophoneEnabledPerMemory()
                    : null;
        }

        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            return ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning)
                ? new HIASelfLearningEnable()
                : null;
        }

        protected override HIADirectionalityPlusAdjustment CreateDirectionalityPlusAdjustment(AudiologyInstrumentDefinition definition)
        {
            // Both this hook and the AAD availability hook below are keyed on DirectionalityOne,
            // so a definition with that feature gets both objects and one without it gets neither.
            return definition.SupportsAudiologyFeature(AudiologyFeature.DirectionalityOne)
                ? new HIADirectionalityPlusAdjustment()
                : null;
        }

        protected override HIAAADAvailable CreateHIAAADAvailableAdjustment(IAudiologyInstrument ai)
        {
            return ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DirectionalityOne)
                ? new HIAAADAvailable()
                : null;
        }

        protected override HIACellPhoneEntertainmentDeviceEnabledAdjustment CreateCpedEnabledAdjustment(IAudiologyInstrument ai)
        {
            // Returns the Opal subclass of the CPED adjustment. The phone alert and beep tone
            // hooks after it return plain HIA defaults and are reached only through the fill
            // step's nested conditions.
            return new Adjustments.OpalCellPhoneEntertainmentDeviceEnabledAdjustment();
        }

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

        protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
        {
            // Null supplies no combined fail-and-reminder frequency. Separate fail and pass
            // frequencies come from the Topaz two and Tatra classes below.
            return null;
        }

        protected override HIASelfDiagFailBeepToneFrequency CreateSelfDiagFailBeepToneFrequencyAdjustment()
        {
            return new TopazTwoSelfDiagFailBeepToneFrequency();
        }

        protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
        {
            return new TatraSelfDiagPassBeepToneFrequency();
        }

        protected override HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled()
        {
            return new HIASelfDiagFailBeepToneEnabled();
        }

        protected override HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled()
        {
            return new HIASelfDiagPassBeepToneEnabled();
        }

        protected override HIASelfDiagPassBeepToneAlert CreateSelfDiagPassBeepToneAlert()
        {
            return new HIASelfDiagPassBeepToneAlert();
        }

        protected override HIASelfDiagFailBeepToneAlert CreateSelfDiagFailBeepToneAlert()
        {
            return new HIASelfDiagFailBeepToneAlert();
        }

        protected override HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel()
        {
            return new HIASelfDiagFailBeepToneLevel();
        }

        protected override HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel()
        {
            return new HIASelfDiagPassBeepToneLevel();
        }

        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            // Picks the DRVC variant when the instrument already holds an adjustment keyed
            // DigitalVolumeControl, else the plain class. The result therefore depends on that key
            // being added before this hook runs. The reserve gain hook below uses the same test.
            return ai.Adjustments.ContainsKey("DigitalVolumeControl")
                    ? new HIAVolumeControlStepSizeForDRVCAdjustment()
                    : new HIAVolumeControlStepSizeAdjustment();
        }

        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            return ai.Adjustments.ContainsKey("DigitalVolumeControl")
                    ? new HIAReserveGainForDRVCAdjustment()
                    : new HIAReserveGainAdjustment();
        }

        protected override HIAGMRActiveE2E CreateGMRActiveE2E(IAudiologyInstrument ai)
        {
            return new HIAGMRActiveE2E();
        }

        /// <summary>
        /// Common adjustments for all wireless instruments
        /// </summary>
        /// <param name="ai">Instrument</param>
        /// <returns>List of adjustments</returns>
        protected virtual IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            // Delegates to the shared Opal common list and passes ai unchanged.
            return Adjustments.OpalCommonAdjustments.GetOpalCommonAdjustments(ai);
        }

        public override HIATaperLookup GetTaperLookup()
        {
            // Returns a new lookup on each call. Opal12TaperLookup adds nothing, so it behaves as
            // Topaz12NXTaperLookup.
            return new Opal12TaperLookup();
        }
    }
}
