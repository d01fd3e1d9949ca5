/*
 * Reflects an HIA instrument's memory adjustments after its state changes and supplies the
 * overridable factory hooks the builder uses to create adjustments. ReflectAllMemoryAdjustments
 * first adds any missing manufacturing memories when the identity reports version 1.3 or later and
 * a fitting in progress. It then reflects each memory, desynchronizes the shared memory
 * adjustments and syncs every environment from memory 0. After that it refreshes names, updates
 * thresholds, AHL offsets and telephone positions, and finally lets the shared adjustments process
 * the synchronized memories. Each hook returns a fresh adjustment or null, and derived builders
 * override them per product family or firmware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engineering;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;

using CommonAdjustmentFunctions = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.CommonAdjustmentFunctions;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        /// <summary>
        /// Adds memories until the instrument reaches NumberOfMemories(true), placing each in a
        /// free slot and seeding it with product-catalog defaults read from memory 0.
        /// </summary>
        private static void CreateMemoriesForManufacturing(HIAInstrument hiaInstrument)
        {
            // Shortfall between the required memory count and the base memories present; with 4
            // required and 2 present it is 2, and a zero or negative result leaves the instrument
            // untouched.
            var numberNeeded = hiaInstrument.NumberOfMemories(true) - hiaInstrument.BaseMemories.Count();
            if (numberNeeded > 0)
            {
                var builder = hiaInstrument.InstrumentBuilder;
                // Defaults are taken from channel 0 of memory 0, so that memory must already
                // exist; the direct cast leaves a null entry null and throws if the entry is
                // another type.
                var qlTemplate = (HIALowThresholdAdjustment) hiaInstrument.Memories[0].Channels[0].Adjustments["LowThreshold"];

                double[] defaultInputFilterCompressionThresholds = null;

                // some products don't have Quiet Level adjustments based on env specficity
                if (qlTemplate != null)
                {
                    defaultInputFilterCompressionThresholds = qlTemplate.DefaultCompressionThresholdsValuesFromProductCatalog;
                }
                // When LowThreshold gives no catalog thresholds, the memory-level
                // QuietGainReduction adjustment is tried instead; if neither supplies them,
                // compression thresholds are not seeded.
                if (defaultInputFilterCompressionThresholds == null)
                {
                    var qgrAdj = hiaInstrument.Memories[0].Adjustments["QuietGainReduction"];
                    defaultInputFilterCompressionThresholds = qgrAdj != null
                                                                        ? ((HIAQuietGainReductionAdjustment)qgrAdj).
                                                                              DefaultCompressionThresholdsValuesFromProductCatalog
                                                                        : null;
                }

                // MaxOutput and GLoud are dereferenced without a null check, so channel 0 of
                // memory 0 must carry both; only the catalog arrays they return may be null.
                var defaultMpoValues = ((HIAMaxOutputAdjustment)hiaInstrument.Memories[0].Channels[0].Adjustments["MaxOutput"]).DefaultOCLValuesFromProductCatalog;
                var defaultMaxGainAtCompThresholdValues = ((HIAChannelAdjustmentBase)hiaInstrument.Memories[0].Channels[0].Adjustments["GLoud"]).DefaultMaxGainValuesFromProductCatalog;

                while (numberNeeded > 0)
                {
                    numberNeeded--;
                    // Lowest slot from 0 to 9 that GetMemory reports empty; with memories at 0 and
                    // 1 the first pass picks 2, and First throws if all ten slots are occupied.
                    var newMemIndex = Enumerable.Range(0, 10).First(mi => hiaInstrument.GetMemory(mi) == null);
                    var newMem = builder.CreateMemoryAndFill(hiaInstrument.Definition.AudiologyInstrumentConfig, hiaInstrument, newMemIndex, false, false);
                    // The memory joins Memories before the next pass, so the next free-slot search
                    // sees it and the catalog defaults below are applied to it.
                    hiaInstrument.Memories.Add(newMem);
                    // Each set of defaults is applied only when the catalog supplied it, so a
                    // missing array leaves the values CreateMemoryAndFill gave the new memory.
                    if (defaultMpoValues != null)
                        FillAllMaxOutputAdjustmentsWithValues(newMem, defaultMpoValues);
                    if (defaultMaxGainAtCompThresholdValues != null)
                        builder.FillAllMaxGainAdjustmentsWithGainAtCompThresholdValues(newMem,
                                                                                       defaultMaxGainAtCompThresholdValues);
                    if (defaultInputFilterCompressionThresholds != null)
                        FillAllCompressionThresholdAdjustmentsWithValues(newMem,
                                                                         defaultInputFilterCompressionThresholds);                    
                }
            }
        }

        /// <summary>
        /// trusted is passed to each memory's reflection and to the telephone sync; isTestMode is
        /// passed to each memory's reflection and skips the threshold update below.
        /// </summary>
        internal static void ReflectAllMemoryAdjustments(HIAInstrument hiaInstrument, bool trusted, bool isTestMode=false)
        {
            // A null identity stays null through the cast and skips the manufacturing step, as
            // does a version before 1.3 or any aid state other than FittingInProgress.
            var adv = (IAudiologyIdentityMdaV1)hiaInstrument.IdentityMDA;
            if (adv != null && adv.IsMinimumVersion(1, 3) && adv.AidState == AidStateEnum.FittingInProgress)
            {
                CreateMemoriesForManufacturing(hiaInstrument);
            }

            foreach (var mem in hiaInstrument.GetAllMemories())
            {
                // Manufacturing memories were created instrument-wide above, once; each memory
                // then reflects its adjustments and its environment.
                ReflectMemoryAdjustments(mem, trusted, reflectEnvironmentAlso: true, isTestMode: isTestMode);
            }

            // Adjustments whose value spans several memories; every one is desynchronized before
            // the environment sync and processed again only after all thresholds are updated.
            var desynchronizableMemoryAdjs = new List<IMemorySyncronizeAdjustment>();

            // The three switch and rotation adjustments join the list only when there are exactly
            // four base memories; an entry that is null or does not implement the interface is
            // left out.
            if (hiaInstrument.BaseMemories.Count() == 4)
            {
                var memAdjustment = hiaInstrument.Adjustments["PushAndHoldSwitchMemoriesEnabled"] as IMemorySyncronizeAdjustment;
                if (memAdjustment != null)
                    desynchronizableMemoryAdjs.Add(memAdjustment);

                memAdjustment = hiaInstrument.Adjustments["IncludeLastMemoryInRotation"] as IMemorySyncronizeAdjustment;
                if (memAdjustment != null)
                    desynchronizableMemoryAdjs.Add(memAdjustment);
                
                memAdjustment = hiaInstrument.Adjustments["RemoteControlSpecialFeature"] as IMemorySyncronizeAdjustment;
                if (memAdjustment != null)
                    desynchronizableMemoryAdjs.Add(memAdjustment);
            }

            // DynamicVolumeControl is collected whatever the memory count.
            var memAdj = hiaInstrument.Adjustments["DynamicVolumeControl"] as IMemorySyncronizeAdjustment;
            if (memAdj != null)
                desynchronizableMemoryAdjs.Add(memAdj);

            // Collect multi-instance memory adjustments (at both the Memory level and Channel level).
            foreach (IMemory memory in hiaInstrument.GetAllMemories())
            {
                // Each memory adds its own QuietGainReduction and NaturalEarEnabled instances, so
                // the list can hold one entry per memory for each of them.
                memAdj = memory.Adjustments["QuietGainReduction"] as IMemorySyncronizeAdjustment;
                if (memAdj != null)
                    desynchronizableMemoryAdjs.Add(memAdj);

                memAdj = memory.Adjustments["NaturalEarEnabled"] as IMemorySyncronizeAdjustment;
                if (memAdj != null)
                    desynchronizableMemoryAdjs.Add(memAdj);
            }

            // Every channel of every memory adds its MaxOutput, giving one entry per channel.
            foreach (var channel in hiaInstrument.GetAllMemories().SelectMany(mem => mem.Channels))
            {
                memAdj = channel.Adjustments["MaxOutput"] as IMemorySyncronizeAdjustment;
                if (memAdj != null)
                    desynchronizableMemoryAdjs.Add(memAdj);
            }

            // desynchronize the memories in each memory adjustment to the default value in it (unless environment is not active)
            desynchronizableMemoryAdjs.ForEach(adj => adj.DesynchronizeMemories());

            // Now spread all the adjustments to all the memory environments, which will be more or less all to the same thing
            // because the propagate the value if the value is the same throughout the memories/environments that they control            
            ((HIAMemory)hiaInstrument.Memories[0]).SyncAllMemoryEnvironmentsAtOnce();

            // Ensure custom memory names are up to date with memory environments in supported instrument states.
            hiaInstrument.ExternalServices.GetService<IMemoryEnvironmentNamingService>()?.RefreshMemoryNames();

            // Runs after the environment sync so thresholds and offsets are computed from the
            // memory's final environment.
            foreach (var hiaMemory in hiaInstrument.GetAllMemories())
            {
                // Suppress channel constraint enforcement while updating thresholds, otherwise the buttons
                // in the channel min/max grid are not enabled/disabled correctly.
                if (!isTestMode)
                {
                    // The suppression scope is disposed when the block ends, even if
                    // UpdateThresholds throws, so enforcement resumes for later changes.
                    using (hiaMemory.ParentInstrument.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope())
                    {
                        ((HIAMemory) hiaMemory).UpdateThresholds(hiaMemory.MemoryEnvironment);
                    }
                }

                // Because GFR depends on AHL, do the math to keep GFR the same
                CommonAdjustmentFunctions.UpdateAHLThresholdOffsets(hiaMemory);
                // Memories in the Test environment, and memories without a TelephoneEnabled
                // adjustment, skip the telephone position sync.
                if (hiaMemory.MemoryEnvironment != MemoryEnvironment.Test && hiaMemory.Adjustments["TelephoneEnabled"] != null)
                {
                    ((HIAAdjustmentBase)hiaMemory.Adjustments["TelephoneEnabled"]).SyncPositionWithParameters(trusted);
                }
            }

            // Closes the bracket opened by DesynchronizeMemories, visiting the same adjustments in
            // the same order once every memory has been updated.
            desynchronizableMemoryAdjs.ForEach(adj => adj.ProcessMemoriesSynchronized());
        }

        /// <summary>
        /// Callers that need test-mode behaviour, or that must skip reflecting the environment,
        /// have to call the four-argument overload directly.
        /// </summary>
        internal static void ReflectMemoryAdjustments(IMemory memory, bool trusted)
        {
            // The single-memory overload reflects the memory's environment too, outside test mode.
            ReflectMemoryAdjustments(memory, trusted, true, false);
        }

        #region Beeps
        /// <summary>
        /// Base defaults create the reminder and self-diagnostic level and frequency adjustments
        /// and the voice language adjustment, while the enable, alert and separate-frequency hooks
        /// return null until a derived builder overrides them.
        /// </summary>
        protected virtual HIAReminderBeepToneEnabled CreateReminderBeepToneEnabledAdjustment() { return new HIAReminderBeepToneEnabled(); }
        protected virtual HIAReminderBeepToneLevel CreateReminderBeepToneLevelAdjustment() { return new HIAReminderBeepToneLevel(); }
        protected virtual HIAReminderBeepToneFrequency CreateReminderBeepToneFrequencyAdjustment() { return null; }
        protected virtual HIAReminderBeepToneAlert CreateReminderBeepToneAlert() { return null; }
        protected virtual HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled() { return null; }
        protected virtual HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel() { return new HIASelfDiagFailBeepToneLevel(); }
        protected virtual HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency() { return new HIASelfDiagFailAndReminderBeepToneFrequency(); }
        protected virtual HIASelfDiagFailBeepToneFrequency CreateSelfDiagFailBeepToneFrequencyAdjustment() { return null; }
        protected virtual HIASelfDiagFailBeepToneAlert CreateSelfDiagFailBeepToneAlert() { return null; }
        protected virtual HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled() { return null; }
        protected virtual HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel() { return new HIASelfDiagPassBeepToneLevel(); }
        protected virtual HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency() { return new HIASelfDiagPassBeepToneFrequency(); }
        protected virtual HIASelfDiagPassBeepToneAlert CreateSelfDiagPassBeepToneAlert() { return null; }
        protected virtual HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment() { return new HIAReminderDateIntervalAdjustment(); }
        protected virtual HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment() { return new HIAVoiceLanguageAdjustment(); }
        /// <summary>
        /// The config argument is not used here; it lets an override choose a FastOCL variant per
        /// configuration.
        /// </summary>
        protected virtual HIAFastOCL CreateFastOCLAdjustment(AudiologyInstrumentConfig config) { return new HIAFastOCL(); }
        protected virtual HIASelfDiagEnable CreateSelfDiagEnableAdjustment() { return new HIASelfDiagEnable(); }
        #endregion

        #region Gesture Adjustments
        /// <summary>
        /// Every gesture hook returns null in the base builder, so only derived builders that
        /// override them supply gesture adjustments.
        /// </summary>
        protected virtual HIAPushButtonMixed CreatePushButtonMixedAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGestureShortPress CreateShortPressAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGestureShortPressE2E CreateShortPressE2EAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGestureExtendedPress CreateExtendedPressAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGestureExtendedPressE2E CreateExtendedPressE2EAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGestureLongPress CreateLongPressAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGestureLongPressE2E CreateLongPressE2EAdjustment(IAudiologyInstrument ai) { return null; }
        
        //Volume Control
        protected virtual HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai) { return null; }
        /// <summary>
        /// The reserve-gain and attenuation-limit hooks also return null by default, like the
        /// step-size hook above them.
        /// </summary>
        protected virtual HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAVolumeControlAttenuationLimitAdjustment CreateVCAttenuationLimitAdjustment(IAudiologyInstrument audInst) { return null; }
        /// <summary>
        /// The GMR release timeout is created by default, while both GMRActive hooks return null
        /// unless overridden.
        /// </summary>
        protected virtual HIAGMRReleaseTimeout CreateGMRReleaseTimeout() { return new HIAGMRReleaseTimeout(); }
        protected virtual HIAGMRActive CreateGMRActive(IAudiologyInstrument ai) { return null; }
        protected virtual HIAGMRActiveE2E CreateGMRActiveE2E(IAudiologyInstrument ai) { return null; }
        #endregion
        
        #region Quickfit
        /// <summary>
        /// Virtual property backed by a field, so a derived builder can change how both the getter
        /// and the setter work.
        /// </summary>
        protected virtual int UltraLowFeqLastBandIndex { get => _ultraLowFeqLastBandIndex;
            set => _ultraLowFeqLastBandIndex = value;
        }
        /// <summary>
        /// Fixed QuickFit split points: 1750 divides low from high, while 750 and 2750 divide bass,
        /// mid and treble for the music EQ; derived builders override them to move the splits.
        /// </summary>
        protected virtual int QuickFitLowHighSeparationFrequency { get { return 1750; } }
        protected virtual int QuickFitBassMidMusicEqSeparationFrequency { get { return 750; } }
        protected virtual int QuickFitMidTrebleMusicEqSeparationFrequency { get { return 2750; } }
        #endregion
        #region Memory Adjustments
        protected virtual HIAIncludeLastMemoryInRotation CreateIncludeLastMemoryInRotationAdjustment(IAudiologyInstrument ai) { return new HIAIncludeLastMemoryInRotation(); }
        protected virtual HIAIncludeCustomMemoryInRotationAdjustment CreateIncludeCustomMemoryInRotationAdjustment(IAudiologyInstrument ai) { return null; }
        protected virtual HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai) { return new HIAPushAndHoldSwitchMemoriesEnabled(); }
        /// <summary>
        /// Creates the power on/off push-and-hold adjustment only for rotary-switch style circuits
        /// outside the excluded families.
        /// </summary>
        protected virtual HIAPushAndHoldSwitchPowerOnOffEnabled CreatePushAndHoldSwitchPowerOnOffEnabledAdjustment(IAudiologyInstrument ai)
        {
            var productFamily = ai.Definition.AudiologyInstrumentConfig.ProductFamily;
            // A CIC counts only within the Topaz Four or Hawk families; a CIC of any other family
            // is not excluded by this flag.
            var productIsCic = productFamily.IsTopazFourOrHawkProductFamily()
                               && ai.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Cic;
            // The cast requires ai to be an HIAInstrument and throws otherwise. Every listed
            // condition must hold, so a rotary-switch circuit of a Click family, a Jaguar,
            // Tesla-based wireless, Kudu or Newt family, or a Topaz Four or Hawk CIC all get null.
            if (((HIAInstrument)ai).Definition.SupportsCircuitFeature(CircuitFeatures.RotorySwitchStyleOfOperation)
                && productFamily != ProductFamily.TopazClickA && productFamily != ProductFamily.TopazClickB
                && productFamily != ProductFamily.TopazClickBR && productFamily != ProductFamily.TopazClickC
                && productFamily != ProductFamily.TopazClickD && productFamily != ProductFamily.TopazClickE
                && productFamily != ProductFamily.TopazClickEools && productFamily != ProductFamily.TopazClickF
                && productFamily != ProductFamily.TopazClickF_JPN && productFamily != ProductFamily.TopazClickFF
                && productFamily != ProductFamily.TopazClick_TS
                && productFamily != ProductFamily.HawkClickEoolsA && productFamily != ProductFamily.HawkClickEoolsB
                && productFamily != ProductFamily.HawkClickEoolsC && productFamily != ProductFamily.HawkClickEoolsM
                && productFamily != ProductFamily.HawkClickEoolsME
                && productFamily != ProductFamily.TopazClickG && productFamily != ProductFamily.TopazClickH
                && productFamily != ProductFamily.TopazClickI
                && productFamily != ProductFamily.TopazClickR
                && productFamily != ProductFamily.HawkClickA && productFamily != ProductFamily.HawkClickB
                && productFamily != ProductFamily.HawkClickC && productFamily != ProductFamily.HawkClickM
                && productFamily != ProductFamily.HawkClickME
                && productFamily != ProductFamily.HawkClickEoolsCopyA && productFamily != ProductFamily.HawkClickEoolsCopyB
                && productFamily != ProductFamily.HawkClickEoolsCopyC && productFamily != ProductFamily.HawkClickEoolsCopyM
                && productFamily != ProductFamily.HawkClickEoolsCopyME
                && !productFamily.IsJaguarProductFamily()
                && !productFamily.IsTeslaBasedWirelessProductFamily() && !productFamily.IsKuduOrNewtProductFamily()
                && !productIsCic)
            {
                return new HIAPushAndHoldSwitchPowerOnOffEnabled();
            }
            return null;
        }
        /// <summary>
        /// The automatic beep-tone level change adjustment is created by default and ignores ai.
        /// </summary>
        protected virtual HIAAutomaticBeepTonesLevelChangeEnabledAdjustment CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(
            IAudiologyInstrument ai) { return new HIAAutomaticBeepTonesLevelChangeEnabledAdjustment();}

        protected virtual HIAWindNoiseGainReductionAdjustment CreateHIAWindNoiseGainReductionAdjustment(IAudiologyInstrument ai) { return new HIAWindNoiseGainReductionAdjustment(); }
        protected virtual HIAWindNoiseAttackReleaseAdjustment CreateHIAWindNoiseAttackReleaseAdjustment(IAudiologyInstrument ai) { return new HIAWindNoiseAttackReleaseAdjustment(); }
        protected virtual HIAOwnSpeechAttackReleaseAdjustment CreateHIAOwnSpeechAttackReleaseAdjustment() { return new HIAOwnSpeechAttackReleaseAdjustment(); }
        protected virtual HIAOtherSpeechAttackReleaseAdjustment CreateHIAOtherSpeechAttackReleaseAdjustment(IAudiologyInstrument ai) { return new HIAOtherSpeechAttackReleaseAdjustment(); }
        protected virtual HIANoiseOnlyAttackRelease CreateHIANoiseOnlyAttackRelease(IAudiologyInstrument ai) { return new HIANoiseOnlyAttackRelease(); }
        protected virtual HIAMachineNoiseAttackRelease CreateHIAMachineNoiseAttackRelease(IAudiologyInstrument ai) { return new HIAMachineNoiseAttackRelease(); }
        /// <summary>
        /// Compression attack/release exists only below Evanston firmware; from Evanston onward the
        /// hook returns null.
        /// </summary>
        protected virtual HIACompressionAttackRelease CreateHIACompressionAttackRelease(IAudiologyInstrument ai) { return !IsEvanstonFirmwareVersionOrHigher(ai) ? new HIACompressionAttackRelease() : null;}
        /// <summary>
        /// The expansion hook returns a compression-expansion transition adjustment regardless of
        /// firmware.
        /// </summary>
        protected virtual HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai) { return new HIACompressionExpansionTransition(); }
        protected virtual HIAMachineNoiseGainReductionAdjustment CreateHIAMachineNoiseGainReductionAdjustment(IAudiologyInstrument ai) { return new HIAMachineNoiseGainReductionAdjustment(); }
        protected virtual HIAOwnSpeechGainReductionAdjustment CreateHIAOwnSpeechGainReductionAdjustment() { return new HIAOwnSpeechGainReductionAdjustment(); }
        protected virtual HIAPowerOnAdjustment CreatePowerOnAdjustment(IAudiologyInstrument ai) { return new HIAPowerOnAdjustment(); }
        protected virtual HIANoiseManagementAdjustment CreateNoiseMgmtAdjustment() { return new HIANoiseManagementAdjustment(); }        
        protected virtual HIAFeedbackCancellationAdjustment CreateFeedBackAdjustment(IAudiologyInstrument ai) { return new HIAFeedbackCancellationAdjustment(); }
        protected virtual HIAEnableMTAdjustment CreateEnableMTAdjustment() { return new HIAEnableMTAdjustment(); }
        /// <summary>
        /// The telecoil mic attenuation hook is the only telecoil-related hook here that returns
        /// null by default.
        /// </summary>
        protected virtual HIATelecoilMicAttenuationAdjustment CreateTelecoilMicAttenuationAdjustment() { return null; }
        protected virtual HIATelecoilEnabledAdjustment CreateTelecoilEnabledAdjustment() { return new HIATelecoilEnabledAdjustment(); }
        protected virtual HIAAutocoilEnabledAdjustment CreateAutocoilEnabledAdjustment() { return new HIAAutocoilEnabledAdjustment(); }
        protected virtual HIAATREnabledAdjustment CreateATREnabledAdjustment() { return new HIAATREnabledAdjustment(); }
        protected virtual HIAMemoryAdjustmentBase CreateDirectionalAdjustment(AudiologyInstrumentDefinition definition)
        {
            // Two feature flags pick the type: advanced directional parameters without natural
            // directional parameters give the AAD-parameter directionality, and every other
            // combination, including neither flag, gives HIADirectionalityAdjustment.
            return (definition.SupportsAudiologyFeature(AudiologyFeature.AudiologyToolSupportsAdvancedDirectionalParameters) && !definition.SupportsAudiologyFeature(AudiologyFeature.AudiologyToolSupportsNaturalDirectionalParameters))
                       ? (HIAMemoryAdjustmentBase)new HIAOldDirectionalityUsingAADParameters()
                       : new HIADirectionalityAdjustment ();
        }
        /// <summary>
        /// Directional low-frequency roll-off is created only below Geneva firmware.
        /// </summary>
        protected virtual HIADirectionalLowFrequencyRollOffAdjustment CreateDirLowFreqRollOffAdjustment(IAudiologyInstrument ai) { return !IsGenevaFirmwareVersionOrHigher(ai) ? new HIADirectionalLowFrequencyRollOffAdjustment() : null; }
        /// <summary>
        /// Hook for derived builders to add implemenations for this adjustment.
        /// </summary>
        protected virtual HIADirectAudioInputAdjustment CreateDirectAudioInputAdjustment(IAudiologyInstrument ai) { return new HIADirectAudioInputAdjustment(); }
        /// <summary>
        /// Takes the parent memory instead of the instrument, because the adjustment is constructed
        /// for that one memory.
        /// </summary>
        protected virtual HIAOverallMaxOutputMultiAdjustment CreateOverallMaxOutputMultiAdjustment(IMemory parentMemory) { return new HIAOverallMaxOutputMultiAdjustment(parentMemory); }
        protected virtual HIADynDirSwitchingThresholds CreateDynDirSwitchingThresholdsAdjustment(IAudiologyInstrument ai)
        {
            // Florence firmware or higher, or any of the four listed Eools families, switches to
            // the advanced dynamic directional adjustments.
            var useDynDirAdvAdjustments = IsFlorenceFirmwareVersionOrHigher(ai)
                                              || ai.Definition.AudiologyInstrumentConfig.ProductFamily ==
                                                 ProductFamily.TopazClickEools
                                                 || ai.Definition.AudiologyInstrumentConfig.ProductFamily ==
                                                 ProductFamily.TopazClickEoolsCopy
                                                 || ai.Definition.AudiologyInstrumentConfig.ProductFamily ==
                                                 ProductFamily.TopazDeltaEools
                                                 || ai.Definition.AudiologyInstrumentConfig.ProductFamily ==
                                                 ProductFamily.TopazDeltaEoolsCopy;

            // With the advanced adjustments in use this hook returns null; otherwise it creates
            // the plain switching-thresholds adjustment.
            return useDynDirAdvAdjustments ? null : new HIADynDirSwitchingThresholds();
        }
        #endregion
    }
}
