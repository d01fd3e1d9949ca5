/*
 * Builds the adjustment objects for one instrument family on top of Topaz16NXInstrumentBuilder by
 * overriding the factory methods the base builder calls for each adjustment. Each override returns
 * null, always returns a new object, or tests a feature of the definition (or a key already in
 * ai.Adjustments) to choose. FillInstrumentSpecificInstrumentsWithAdjustmentsObjects runs the base
 * fill first. Then, only for ear-to-ear instruments, it adds the common wireless list and further
 * E2E, beep tone and phone adjustments, partly through the same virtual Create methods, so a
 * subclass overriding those changes what is added here. GetTaperLookup hands out a new
 * Opal16TaperLookup on each call.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Opal16InstrumentBuilder : Topaz16NXInstrumentBuilder
    {
        /// <summary>
        /// Returns null for every instrument, so this builder produces no comfort/clarity
        /// adjustment object.
        /// </summary>
        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Unconditional: a new mixed push-button adjustment is created for every instrument,
        /// whatever ai holds.
        /// </summary>
        protected override HIAPushButtonMixed CreatePushButtonMixedAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPushButtonMixed();
        }

        /// <summary>
        /// This factory and the push-and-hold switch-memories factory below both return null for
        /// every instrument.
        /// </summary>
        protected override HIAMediumPushAndHoldEnabled CreateMediumPushAndHoldEnabled()
        {
            return null;
        }

        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Unlike the null-returning factories around it, this always creates the ear-to-ear
        /// override and passes the instrument to its constructor.
        /// </summary>
        protected override HIAOverrideEarToEarAdjustment CreateEarToEarOverrideAdjustment(IAudiologyInstrument ai)
        {
            return new HIAOverrideEarToEarAdjustment(ai);
        }
        
        /// <summary>
        /// Created only when the definition supports neither streaming-override feature. For
        /// example, a definition with only AudioDeviceStreamingOverrideCommonCircuit makes the
        /// second test false and yields null.
        /// </summary>
        protected override HIAAudioStreamingOverrideEnabled CreateAudioStreamingOverrideEnabled(IAudiologyInstrument ai)
        {
            if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioDeviceStreamingOverrideCpedCircuit)
                && !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioDeviceStreamingOverrideCommonCircuit))
            {
                return new HIAAudioStreamingOverrideEnabled();
            }

            return null;
        }

        /// <summary>
        /// Uses the same two-feature test as CreateAudioStreamingOverrideEnabled, so for a given
        /// definition the per-memory microphone setting and the override flag are produced together
        /// or not at all.
        /// </summary>
        protected override HIAAudioStreamingMicrophoneEnabledPerMemory CreateAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai)
        {
            if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioDeviceStreamingOverrideCpedCircuit)
                && !ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioDeviceStreamingOverrideCommonCircuit))
            {
                return new HIAAudioStreamingMicrophoneEnabledPerMemory();
            }

            return null;
        }

        /// <summary>
        /// All five reminder factories here (enabled, level, frequency, alert and date interval)
        /// return null unconditionally.
        /// </summary>
        protected override HIAReminderBeepToneEnabled CreateReminderBeepToneEnabledAdjustment()
        {
            return null;
        }

        protected override HIAReminderBeepToneLevel CreateReminderBeepToneLevelAdjustment()
        {
            return null;
        }

        protected override HIAReminderBeepToneFrequency CreateReminderBeepToneFrequencyAdjustment()
        {
            return null;
        }

        protected override HIAReminderBeepToneAlert CreateReminderBeepToneAlert()
        {
            return null;
        }

        protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Created only when the definition supports the Tinnitus feature; otherwise null.
        /// </summary>
        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Tinnitus))
            {
                return new HIASelfLearningEnable();
            }
            return null;
        }

        /// <summary>
        /// Takes the definition directly instead of the instrument; the adjustment exists only when
        /// DynamicDirectionality is supported.
        /// </summary>
        protected override HIADirectionalityPlusAdjustment CreateDirectionalityPlusAdjustment(AudiologyInstrumentDefinition definition)
        {
            if (definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDirectionality))
            {
                return new HIADirectionalityPlusAdjustment();
            }
            return null;
        }

        /// <summary>
        /// Uses the same DynamicDirectionality test as CreateDirectionalityPlusAdjustment, so for
        /// one definition both appear or neither does.
        /// </summary>
        protected override HIAAADAvailable CreateHIAAADAvailableAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDirectionality))
            {
                return new HIAAADAvailable();
            }
            return null;
        }

        /// <summary>
        /// Both E2E phone streaming factories test Ear2EarPhoneStreaming, so mode and mic gain are
        /// created as a pair.
        /// </summary>
        protected override HIAEarToEarPhoneStreamingMode CreateE2EPhoneStreamingModeAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ear2EarPhoneStreaming))
            {
                return new HIAEarToEarPhoneStreamingMode();
            }
            return null;
        }

        protected override HIAEarToEarPhoneStreamingMicGain CreateE2EPhoneStreamingMicGainAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ear2EarPhoneStreaming))
            {
                return new HIAEarToEarPhoneStreamingMicGain();
            }
            return null;
        }

        /// <summary>
        /// HIAVolumeControlStepSizeAdjustment is returned through the DRVC return type, so it is a
        /// subtype of it. The result depends on whether ai.Adjustments already holds a
        /// "DigitalVolumeControl" key when this runs, so the order in which adjustments are added
        /// decides it: with the key the DRVC type is created, without it the plain type.
        /// </summary>
        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }
            
            return new HIAVolumeControlStepSizeAdjustment();
        }
        
        /// <summary>
        /// Same key test and subtype relationship as CreateVolumeControlStepSizeAdjustment, so both
        /// pick matching variants when called with the same contents of ai.Adjustments.
        /// </summary>
        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAReserveGainForDRVCAdjustment();
            }
            
            return new HIAReserveGainAdjustment();
        }
        
        /// <summary>
        /// Returns the Opal-specific subclass in place of the base CPED enabled adjustment; the
        /// fill method below adds it only under its firmware, audience and streaming-override
        /// conditions.
        /// </summary>
        protected override HIACellPhoneEntertainmentDeviceEnabledAdjustment CreateCpedEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new OpalCellPhoneEntertainmentDeviceEnabledAdjustment();
        }

        /// <summary>
        /// The three phone alert tone factories and the three special feature beep tone factories
        /// below return new objects unconditionally; in the fill method below they reach the
        /// instrument only through its nested gates.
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
        /// Created for every instrument, with no feature test.
        /// </summary>
        protected override HIAGMRActiveE2E CreateGMRActiveE2E(IAudiologyInstrument ai)
        {
            return new HIAGMRActiveE2E();
        }

        protected override void FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument audInst)
        {
            // Base adjustments are added first; this method only adds to that set afterwards.
            base.FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(audiologyInstrumentConfig, audInst);

            // Everything below requires the ear-to-ear circuit; without it the instrument keeps
            // only what the base fill added.
            if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.EarToEarCircuit))
            {
                // GetWirelessCommonAdjustments is virtual, so a subclass can substitute its own
                // list here; each entry is added one by one.
                foreach (HIAInstrumentAdjustmentBase adjustment in GetWirelessCommonAdjustments(audInst))
                {
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(adjustment, audInst);
                }

                // E2E Dynamic Directionality (Common Circuit)
                // Added on if it is OpalTwo
                if (audInst.Definition.SupportsCircuitFeature(CircuitFeatures.CommonCircuit))
                {
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2EDynamicDirectionalityEnabledAdjustment(audInst), audInst);
                }

                // Machine noise and wind noise E2E adjustments are added for every ear-to-ear
                // instrument, with no further feature test.
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2EMachineNoiseEnabledAdjustment(), audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2EWindNoiseManagementEnabledAdjustment(), audInst);
                if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.E2ECircuitSelfCheck))
                {
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2ESelfCheckInitializationEnabledAdjustment(), audInst);
                }

                // Requires Evanston firmware or later and no CPED-circuit streaming override. When
                // that override feature is present, CreateAudioStreamingOverrideEnabled also
                // returns null, and these tones are skipped as well.
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(audInst) &&
                    !audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioDeviceStreamingOverrideCpedCircuit))
                {
                    // Add special feature beep tone enabled, frequency, and unlock beep tone level adjustments here.
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureBeepToneEnabledAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureBeepToneFrequencyAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureUnlockBeepToneLevelAdjustment(audInst), audInst);

                    // Nested inside the Evanston test, so CPED and phone alert adjustments are
                    // never added without the three special feature beep tones. Trace: Evanston
                    // firmware with CPED support, no streaming-override features and a Korea
                    // target audience adds the beep tones but skips this block.
                    if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigherAndSupportsCPED(audInst) &&
                        !Translation.TranslationManager.IsTargetAudienceKorea() &&
                        !audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioDeviceStreamingOverrideCommonCircuit))
                    {
                        //Add CPED enabled and phone alert indicator tone enabled, frequency, and level adjustments.
                        HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateCpedEnabledAdjustment(audInst), audInst);
                        HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneEnabledAdjustment(audInst), audInst);
                        HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneFrequencyAdjustment(audInst), audInst);
                        HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneLevelAdjustment(audInst), audInst);
                    }
                }
            }
        }

        /// <summary>
        /// Default list from GetOpalCommonAdjustments; an overriding builder can return a different
        /// set, which the fill method adds unchanged.
        /// </summary>
        protected virtual IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            return OpalCommonAdjustments.GetOpalCommonAdjustments(ai);
        }
        
        /// <summary>
        /// A new lookup object is built on every call.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            return new Opal16TaperLookup();
        }
    }

    /// <summary>
    /// Adds nothing to Topaz16NXTaperLookup: the constructor only calls the base constructor, so
    /// all lookup behaviour is inherited.
    /// </summary>
    public class Opal16TaperLookup : Topaz16NXTaperLookup
    {
        #region Constructors

        public Opal16TaperLookup()
            : base()
        {
        }

        #endregion
    }
}
