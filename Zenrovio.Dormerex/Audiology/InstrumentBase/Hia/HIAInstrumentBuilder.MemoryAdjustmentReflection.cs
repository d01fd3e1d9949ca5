using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia {

    /// <summary>
    /// Base Class for all HIA Instrument Builder functions
    /// </summary>
#if (ANDROID || IOS || MACOSX || WINDOWS)
    abstract public partial class HIAInstrumentBuilder : ICachingInstrumentBuilder {
#else
    abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder {
#endif

        private static void ReflectMemoryAdjustments(IMemory memory, bool trusted, bool reflectEnvironmentAlso, bool isTestMode) {
            var fitting = (IFittingMdaV1)memory.ParentInstrument.FittingMDA;
            var memories = (HIAMemory)memory;
            var memoryAdjustments = memory.Adjustments;
            using (memory.ParentInstrument.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope()) {
                AdjustmentSyncWithParameters(AdjustmentTag.MusicMECOEnabled, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.MusicAdaptation, trusted, memoryAdjustments);

                memories.TargetMemoryEnvironment = fitting.GetMemoryEnvironment(memory.MemoryIndex);
                var gainControlConstraintSuppressor = memory.GetGainControlConstraintSuppressor();

                var suppressingAlreadyHappening = false;

                if (!isTestMode) {
                    gainControlConstraintSuppressor.BeginSuppressionScope();
                    suppressingAlreadyHappening = true;

                    UpdateMusicGainLimits(memory);

                    memories.UpdateThresholds(fitting.GetMemoryEnvironment(memory.MemoryIndex));
                }

                if (fitting.GetMemoryEnvironment(memory.MemoryIndex) != MemoryEnvironment.ElectroacousticAnalysis) {
                    var audiologyIdentity = (IAudiologyIdentityMdaV1)memory.ParentInstrument.IdentityMDA;
                    if (audiologyIdentity != null && audiologyIdentity.IsMinimumVersion(1, 3)) {
                        if (audiologyIdentity.AidState != AidStateEnum.Inactive) {
                            memories.SetEnabledProperty(true);
                        }
                    }
                }

                var engineeringInstrument = (memory.ParentInstrument as HIAInstrument)?.EngineeringInstrument;

                #region Feature Adjustments

                // -- SUBTLE CHANGE WARNING --
                // we're going to be copying information from MEMORY level adjustments to CHANNEL and BAND level adjustments. These are the
                // correct high-level adjustments, however ChannelAdjustments have to be synced BEFORE their Gain children (GTarget) are 
                // reflected, because the child can have a limited range that's based on the value of the channel adjustment. 

                AdjustmentSyncWithParameters(AdjustmentTag.FeedbackCancellation, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.FeedbackCancellationSensitivity, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.VirtualVolumeControl, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.DirectAudioInput, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.DirectAudioInputAdvanced, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.DynamicAdvantage, trusted, memoryAdjustments);

                memories.SyncTelecoilAndDirectionalAdjustmentsAndSetInputParameters(trusted);

                AdjustmentSyncWithParameters(AdjustmentTag.TelecoilMicAttenuation, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.DirectionalityPlus, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.DirectionalLowFrequencyRollOff, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.Expansion, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.QuietGainReduction, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.OtherSpeechGainReduction, trusted, memoryAdjustments);

                // Special handling for threshold spectrum type (used to occur in the AdaptiveDriFitFormula as part of the threshold calcs) and in 
                // order to sync LowFreqFlat and HighFreqFlat)
                if (memoryAdjustments[AdjustmentTag.ThresholdSpectrumType] != null) {
                    ((HIAAdjustmentBase)memoryAdjustments[AdjustmentTag.ThresholdSpectrumType]).SyncPositionWithParameters(trusted);

                    var thresholdSpectrumAdjustment = (IPositionAdjustment)memoryAdjustments[AdjustmentTag.ThresholdSpectrumType];
                    if (thresholdSpectrumAdjustment.Position == 3) {
                        AdjustmentSyncWithParameters(AdjustmentTag.ThresholdLowFrequencyFlat, trusted, memoryAdjustments);
                        AdjustmentSyncWithParameters(AdjustmentTag.ThresholdHighFrequencyFlat, trusted, memoryAdjustments);
                    }
                    else {
                        if (memoryAdjustments[AdjustmentTag.ThresholdLowFrequencyFlat] != null) {
                            ((HIAAdjustmentBase)memoryAdjustments[AdjustmentTag.ThresholdLowFrequencyFlat]).SetEnabledInternal(false);
                        }

                        if (memoryAdjustments[AdjustmentTag.ThresholdHighFrequencyFlat] != null) {
                            ((HIAAdjustmentBase)memoryAdjustments[AdjustmentTag.ThresholdHighFrequencyFlat]).SetEnabledInternal(false);
                        }
                    }
                }
                else {
                    AdjustmentSyncWithParameters(AdjustmentTag.ThresholdLowFrequencyFlat, trusted, memoryAdjustments);
                    AdjustmentSyncWithParameters(AdjustmentTag.ThresholdHighFrequencyFlat, trusted, memoryAdjustments);
                }
                AdjustmentSyncWithParameters(AdjustmentTag.TieGSoftAndGAvgTogether, trusted, memoryAdjustments);


                #endregion Feature Adjustments

                #region Channel Base Adjustments (memory gains) and Band Base

                // Turn on suppression if it's not already on. Failing to do so may cause the instrument
                // to arrive in a hard-gain state (GSoft pinned at 100dB).
                if (!suppressingAlreadyHappening) {
                    memory.GetGainControlConstraintSuppressor().BeginSuppressionScope();
                    suppressingAlreadyHappening = true;
                }

                try {
                    // MAGIC: Normally, the channel base adjustments would be placed higher in this method
                    // and the channel gains handled in the derived implementation, but because the gains
                    // are not in their final state until the channel base adjustment is sync'ed with
                    // parameters, we must do it ***down here***.
                    ReflectChannelAdjustments(memory, trusted);

                    ReflectBandAdjustments(memory, trusted);

                    // MAGIC: this *must* be here, not up with the feature adjustments. 
                    // It needs gains synced first, and it needs to update channel base gains -after-
                    // it does its thing, so it can't be down in the channel > gain code.
                    var musicAdaptationAdjustment = (HIAMusicAdaptationAdjustment)memoryAdjustments[AdjustmentTag.MusicAdaptation];
                    if (musicAdaptationAdjustment != null) {
                        // pass off to the music adaptation adjustment to complete the computations
                        foreach (var channel in memory.Channels) {
                            musicAdaptationAdjustment.UpdateGainAdaptation(channel);
                        }
                    }

                    UpdateMusicGainLimits(memory);
                }
                finally {
                    // MAGIC: WE -MUST- ALWAYS DO THIS -BEFORE- THE SUPPRESSION IS RELEASED.
                    // Somewhere way up in the adjustment structure is enforcement of the constraint. If you suppress, you're
                    // responsible for resolving that constraint. Not doing that leads to an instrument snatching control
                    // when the FineTune window has only been loaded.
                    memory.ApplyAdjacentChannelConstraint();

                    // Release the suppression started in this method.
                    if (suppressingAlreadyHappening) {
                        memory.GetGainControlConstraintSuppressor().EndSuppressionScope();
                    }
                }

                #endregion Channel Base Adjustments (memory gains) and Band Base


                #region Noise Management (and Persistent Adjustments)

                AdjustmentSyncWithParameters(AdjustmentTag.NoiseManagement, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.EnvironmentDetectionEnabled, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.OcclusionManagementEnabled, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.NoiseAdaptationGainReduction, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.WindNoiseGainReduction, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.MachineNoiseGainReduction, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.OwnSpeechGainReduction, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.NoiseOnlyGainReduction, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.LowThresholdPresets, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.SingleMicNoiseReduction, trusted, memoryAdjustments);

                #endregion Noise Management (and Persistent Adjustments)

                #region Feature Adjustments Part Deux

                // Frequency Translation is in the AdaptiveDriFitFormula, so it has to be done at the base adjustment level, not with the features. 
                AdjustmentSyncWithParameters(AdjustmentTag.FrequencyTranslationEnabled, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.FrequencyTranslationGain, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.FrequencyTranslationRange, trusted, memoryAdjustments);

                // Spatial Hearing Enabled is in the AdaptiveDriFitFormula, so it has to be done at the base adjustment level, not with the features. 
                AdjustmentSyncWithParameters(AdjustmentTag.SpatialHearingEnabled, trusted, memoryAdjustments);

                AdjustmentSyncWithParameters(AdjustmentTag.NaturalEarEnabled, trusted, memoryAdjustments);

                #endregion Feature Adjustments Part Deux

                #region More Feature Adjustments

                if (memory.ParentInstrument is HIAInstrument && ((HIAInstrument)memory.ParentInstrument).InstrumentBuilder != null) {
                    ((HIAInstrument)memory.ParentInstrument).InstrumentBuilder.ReflectMemoryAdjustmentsForFeatures(
                        memory, trusted, reflectEnvironmentAlso, isTestMode);
                }

                #endregion More Memory Feature Adjustments


                #region Global Features

                if (reflectEnvironmentAlso) {
                    // MAGIC: trusted is true here, because if we're updating the global features, we're doing so from a global
                    // policy change (shared floppy) or service read (don't update floppy).

                    // in the case where memory environments aren't the target memories, the environments might still need to be changed
                    memories.SyncMemoryEnvironment();

                    // for pediatrics, we have to update memory names when reading from the AidPC. This doesn't fix the iPC because
                    // we can't tell if we're in a service session. If reading from the AidPC, update the names, as we only write them
                    // here.
                    (memories.ParentInstrument.ExternalServices.GetService<IMemoryEnvironmentNamingService>())?.RefreshMemoryNames();

                    if (memories.ParentInstrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.None) {
                        var _ = memories.MemoryEnvironment;
                        EnsureMemoryIsSetValid(memories);
                    }

                    // Last memory adjustment, triggered when the very last memory is reflected
                    // this is where toggles applied across all memories are reflected.
                    if (memory.MemoryIndex == 3) {
                        // Required for Smart Memory features that reorganizes the implementation 

                        // PUSH AND HOLD SWITCH
                        var pushAndHoldSwitchMemoriesEnabled = (HIAPushAndHoldSwitchMemoriesEnabled)memory.ParentInstrument.Adjustments[AdjustmentTag.PushAndHoldSwitchMemoriesEnabled];
                        if (pushAndHoldSwitchMemoriesEnabled != null) {
                            pushAndHoldSwitchMemoriesEnabled.ProcessMemoriesSynchronized();
                        }

                        // SMART MEMORIES
                        var includeLastMemoryInRotation = (HIAIncludeLastMemoryInRotation)memory.ParentInstrument.Adjustments[AdjustmentTag.IncludeLastMemoryInRotation];
                        if (includeLastMemoryInRotation != null) {
                            includeLastMemoryInRotation.ProcessMemoriesSynchronized();
                        }

                        // Remote Control Special Feature
                        if (memory.ParentInstrument.Adjustments[AdjustmentTag.RemoteControlSpecialFeature] != null) {
                            ((IMemorySyncronizeAdjustment)memory.ParentInstrument.Adjustments[AdjustmentTag.RemoteControlSpecialFeature]).ProcessMemoriesSynchronized();
                        }

                        var dynamicVolumeControlMemoryAdjustment = memory.ParentInstrument.Adjustments[AdjustmentTag.DynamicVolumeControl] as IMemorySyncronizeAdjustment;
                        if (dynamicVolumeControlMemoryAdjustment != null) {
                            dynamicVolumeControlMemoryAdjustment.ProcessMemoriesSynchronized();
                        }
                    }

                    var quietGainReductionMemoryAdjustment = memory.Adjustments[AdjustmentTag.QuietGainReduction] as IMemorySyncronizeAdjustment;
                    if (quietGainReductionMemoryAdjustment != null) {
                        quietGainReductionMemoryAdjustment.ProcessMemoriesSynchronized();
                    }

                    var naturalEarMemoryAdjustment = memory.Adjustments[AdjustmentTag.NaturalEarEnabled] as IMemorySyncronizeAdjustment;
                    if (naturalEarMemoryAdjustment != null) {
                        naturalEarMemoryAdjustment.ProcessMemoriesSynchronized();
                    }

                    if (memory.MemoryEnvironment != MemoryEnvironment.ElectroacousticAnalysis) {
                        AdjustmentSyncWithParameters(AdjustmentTag.TelephoneEnabled, trusted, memoryAdjustments);
                    }

                    if (memoryAdjustments[AdjustmentTag.Directionality] != null) {
                        if (CommonAdjustmentFunctions.IsAnyTypeOfTelephone(memory.MemoryEnvironment)) {
                            ((HIADirectionalityAdjustment)memoryAdjustments[AdjustmentTag.Directionality]).SetEnabledToCallInternalMethod(false);
                        }
                        else {
                            ((HIADirectionalityAdjustment)memoryAdjustments[AdjustmentTag.Directionality]).SetEnabledToCallInternalMethod(true);
                        }
                    }
                }

                if (memoryAdjustments[AdjustmentTag.Directionality] != null) {
                    var directivityIndexType = 0;
                    //two microphone directionality
                    if (memoryAdjustments[AdjustmentTag.Directionality].Position == 1 || memoryAdjustments[AdjustmentTag.Directionality].Position == 2) {
                        directivityIndexType = 1;
                    }
                    memories.RecalculateDirectivityIndexes(directivityIndexType);
                }

                // telecoil and directionality reflect first because it applies or undoes microphone attenuation. 
                AdjustmentSyncWithParameters(AdjustmentTag.OverrideEarToEar, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.AudioStreamingOverrideEnabled, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.AudioStreamingMicrophoneEnabledPerMemory, trusted, memoryAdjustments);
                AdjustmentSyncWithParameters(AdjustmentTag.CrosBiCrosMode, trusted, memoryAdjustments);

                #endregion Global Features

                #region Instrument Specific Adjustments

                var specificInstrument = memory.ParentInstrument as HIAInstrument;
                specificInstrument.InstrumentBuilder.ReflectMemoryAdjustmentsForSpecificInstrument(
                    specificInstrument, trusted, reflectEnvironmentAlso);

                #endregion Instrument Specific Adjustments

                #region Feature Quietly Adjust After Instrument Speific

                // We put this here to make sure that everything the above instrument specific reflection did, we do not 
                // accidentally cause a change to the instrument. Some adjustments included with features change parameters
                // independent of the instrument.
                // Additionally, some features modify additional params.  As these adjustments should be invisible to the
                // graphics, we call a method that suppresses events while we quietly make these adjustments.
                if (!isTestMode) {
                    CommonAdjustmentFunctions.SetCommonEnvironmentFlags(specificInstrument, memory.MemoryIndex);
                }

                if (memory.MemoryIndex == specificInstrument.BaseMemories.Count() - 1) {
                    // Last Memory we suppress the Disable/Enable and MemoryBlockDataChanged events.
                    var side = memory.ParentInstrument.Side.ToString();
                    engineeringInstrument.DisableLoggingOfParamsChangedDuringRead(side);
                }

                #endregion Feature Quietly Adjust After Instrument Speific

                #region More Global Features

                // MAGIC: since the AudioStreamingEnabled adjustment have the capability to set AudioStreamingAutoMode, we must report
                // it again AFTER doing the instrument specific adjustments.
                if (memory.ParentInstrument.Adjustments[AdjustmentTag.AudioStreamingEnabled] != null) {
                    ((HIAAdjustmentBase)memory.ParentInstrument.Adjustments[AdjustmentTag.AudioStreamingEnabled]).SyncPositionWithParameters(trusted);
                }

                // since the iOSAutoStream mode can alter audio streaming mode we need to check again after editing audio streaming mode
                if (memory.ParentInstrument.Adjustments[AdjustmentTag.AudioStreamingMode] != null) {
                    ((HIAAdjustmentBase)memory.ParentInstrument.Adjustments[AdjustmentTag.AudioStreamingMode]).SyncPositionWithParameters(trusted);
                }

                var gmrE2eAdjustment = memory.ParentInstrument.Adjustments[AdjustmentTag.GMRActiveE2E] as HIAGMRActiveE2E;
                if (gmrE2eAdjustment != null) {
                    gmrE2eAdjustment.UpdateEnabledState();
                }

                specificInstrument.UserControlManager.GestureAdjustments
                    .Where(g => g.E2EAdjustment != null)
                    .ForEach(g => { g.E2EAdjustment.UpdateEnabledState(); });
                #endregion More Global Features


                // Indicators depend on memory enabled states, which can change as a result of User Control config
                // so this part needs to be at the bottom.  Many indicators use the Memory services that are created for specific
                // instruments, so calculate this part after instrument specific reflectening
                if (memory.ParentInstrument.Has(AudiologyFeature.Indicator)) {
                    var indicators = memory.ParentInstrument.IndicatorMgr.Indicators;

                    if (indicators.ContainsKey(IndicatorID.Telephone)) {
                        if (memory.MemoryEnvironment.IsTelephoneIndicatorCompatibleEnvironment()) {
                            ((IndicatorBase)indicators[IndicatorID.Telephone]).CalculateAvailableState(fitting.PediatricGroup);
                        }
                    }

                    var memoryIndicators = new List<IndicatorID>() { IndicatorID.QuietMemory, IndicatorID.WhistleMemory, IndicatorID.VCMemory};
                    // there's no instrument specific indicators that might be overriden
                    // having these below in this method is the best place to reference 
                    // the various indicator class objects
                    
                    memoryIndicators.Where(id => indicators.ContainsKey(id)).ForEach(id => 
                    {
                        ((IndicatorBase)indicators[id]).CalculateAvailableState(fitting.PediatricGroup);
                    });
                }

                // some indicator types are specific to each memory state, so  
                // update those indicators again
                if (memory.ParentInstrument.Has(AudiologyFeature.BinauralMemoryIndicatorAvailability)) {
                    foreach (var indicator in memory.ParentInstrument.IndicatorMgr.Indicators
                        .Where(kvp => kvp.Key.IsMemoryIndicator())
                        .Select(kvp => kvp.Value)) {
                        ((IndicatorBase)indicator).CalculateAvailableState(fitting.PediatricGroup);
                    }
                }

                // allow the instrument adjustments to psuedo load since the adjustment values may change 
                // based on memory environments.
                foreach (var reconcileAdjustment in memoryAdjustments.Values.OfType<IReconcileInitialState>()) {
                    reconcileAdjustment.ReconcileInitialState();
                }
            }
        }

        /// <summary>
        /// The MusicMECOMemory has choices in which memory to be assigned to.  This method will be called by the
        /// memory location syncronizers anytime the memory environment changes.
        /// </summary>
        private static void UpdateMusicGainLimits(IMemory memory) {
            if (!memory.IsMusicMECOMemory()) {
                return;
            }

            bool isNonAcousticTargetMatch = memory.ParentInstrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>() != null;

            if (isNonAcousticTargetMatch) {
                memory.DoGainTargetsNeedUpdate = true;
                memory.UpdateMusicMECOGainTargets();
            }
            else {
                // This method is where the our changes are made.  When the memory has MECO enabled, we're going to make some gain
                // changes based on assumptions that we don't need to know real gains to make.  We can get pretty creative here
                // because the memory will be environment that can have completely different gains once the read happens anyway.
                memory.DoGainTargetsNeedUpdate = true;
                foreach (IChannel channel in memory.Channels) {
                    var gso = channel.Adjustments[AdjustmentTag.GSoft] as IMusicChannelAdjustment;
                    var glo = channel.Adjustments[AdjustmentTag.GLoud] as IMusicChannelAdjustment;

                    if (gso != null) {
                        gso.GainTarget = gso.AverageGain;
                    }

                    if (glo != null) {
                        glo.GainTarget = glo.AverageGain;
                    }
                }
            }
        }

        /// <summary>
        /// A place to make global feature adjustments, called at the very end of the this implementations 
        /// ReflectMemoryAdjustments AFTER everything else has been done.
        /// </summary>
        protected virtual void ReflectMemoryAdjustmentsForFeatures(IMemory memory, bool trusted, bool reflectEnvironmentAlso, bool isTestMode) {
        }

        static internal void ReflectChannelAdjustments(IMemory memAdjustment, bool trusted) {
            foreach (IChannel channel in memAdjustment.Channels) {
                ChannelAdjustments channelAdjustments = channel.Adjustments;

                if (channelAdjustments[AdjustmentTag.LowThreshold] != null) {
                    ((HIAAdjustmentBase)channelAdjustments[AdjustmentTag.LowThreshold]).SyncPositionWithParameters(trusted);
                }

                ReflectChannelGainAdjustments(channel, trusted);

                if (channelAdjustments[AdjustmentTag.MaxOutput] != null) {
                    ((HIAAdjustmentBase)channelAdjustments[AdjustmentTag.MaxOutput]).SyncPositionWithParameters(trusted);
                }
            }
        }

        public static void ReflectChannelGainAdjustments(IChannel channel, bool trusted) {
            var channelAdjustments = channel.Adjustments;
            var gLoudAdjustment = channelAdjustments[AdjustmentTag.GLoud];
            var gSoftAdjustment = channelAdjustments[AdjustmentTag.GSoft];

            if ((gLoudAdjustment != null) && (gSoftAdjustment != null)) {
                // Using specialized logic here that allows the GSoft before GLoud ordering 
                // while ensuring GLoud's constraints are updated as well.
                ((HIAGLoudAdjustment)gLoudAdjustment).OnSyncPositionWithParametersForBothGSoftAndGLoud(trusted);
            }
        }

        public static void ReflectBandAdjustments(IMemory memory, bool trusted) {
            var bands = memory.Bands.Count;
            for (int bandIndex = 0; bandIndex < bands; bandIndex++) {
                if (memory.Adjustments[AdjustmentTag.Band + bandIndex] != null) {
                    ((HIAAdjustmentBase)memory.Adjustments[AdjustmentTag.Band + bandIndex]).SyncPositionWithParameters(trusted);
                }
            }
        }

        protected virtual void CheckParameters(HIAInstrument hiaInstrument) {
            EngineeringInstrument instrument = hiaInstrument.EngineeringInstrument;

            MemoryTypeID memType = hiaInstrument.GetMemoryType(MemoryTypeID.TranslationMixedBase_211);

            if (instrument.GetParamValue(memType, ParamIdentifier.NoiseGeneratorLevel, 0) < hiaInstrument.GetMinValue(memType, ParamIdentifier.NoiseGeneratorLevel, 0)
                || instrument.GetParamValue(memType, ParamIdentifier.NoiseGeneratorLevel, 0) > hiaInstrument.GetMaxValue(memType, ParamIdentifier.NoiseGeneratorLevel, 0)) {
                throw new AudiologyException("This instrument is starting in an invalid state.  Noise Generator Level = " + instrument.GetParamValue(memType, ParamIdentifier.NoiseGeneratorLevel, 0));
            }
            if (instrument.GetParamValue(memType, ParamIdentifier.NUM_MEMORY, 0) < hiaInstrument.GetMinValue(memType, ParamIdentifier.NUM_MEMORY, 0)
                || instrument.GetParamValue(memType, ParamIdentifier.NUM_MEMORY, 0) > hiaInstrument.GetMaxValue(memType, ParamIdentifier.NUM_MEMORY, 0)) {
                throw new AudiologyException("This instrument is starting in an invalid state.  Number of Memories = " + instrument.GetParamValue(memType, ParamIdentifier.NUM_MEMORY, 0));
            }
        }

        private void ReflectInnerInstrument(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument,
            bool loadParameters, bool reflectAdjustments) {
            // dig up every value that we need from the instrument from the HIAInstrument and EngineeringInstrument.

            this.CheckParameters(hiaInstrument);

            // update all variables from the param values at once, don't allow image updates to happen during this period
            var modelAdapter = (HIAModelAdapter)hiaInstrument.Model.ModelAdapter;
            modelAdapter.ModelChangeSequenceStarting();
            try {
                if (loadParameters) {
                    LoadCreationParameters(hiaInstrument.EngineeringInstrument, audiologyInstrumentConfig);

                    // Creates FittingMda Default Values
                    hiaInstrument.EngineeringInstrument.SuspendMemoryBlockDataChangedEvent();

                    if (audiologyInstrumentConfig.ProductFamily.Is2_4GhzWirelessProductFamily() && hiaInstrument.Has(AudiologyFeature.StreamAudio)) {
                        hiaInstrument.SetiOSAutoStreamMemoryName();
                    }

                    this.SetFittingMDADefaultValues(hiaInstrument); // build FittingMda from MemoryParams

                    hiaInstrument.EngineeringInstrument.ResumeMemoryBlockDataChangedEvent();
                }

                hiaInstrument.EngineeringInstrument.ParamValues.AdaptiveParameterTranslator = this.CreateAdaptiveParameterTranslator(hiaInstrument);

                this.FillInstrumentWithAdjustmentsObjects(audiologyInstrumentConfig, hiaInstrument);

                Dictionary<string, double[]> defaultGainAndOCLFromPC = GetDefaultGainAndOCLFromPC(
                    hiaInstrument, loadParameters, audiologyInstrumentConfig, hiaInstrument.EngineeringInstrument);
                double[] compressionThresholdFromPC = GetDefaultCompressionThresholdFromPC(
                    hiaInstrument, loadParameters, audiologyInstrumentConfig, hiaInstrument.EngineeringInstrument);

                if (compressionThresholdFromPC == null) {
                    throw new UnrecognizedCircuitException(string.Format(CultureInfo.InvariantCulture,
                        "No parametersets found for this instrument configuration ({0}).", audiologyInstrumentConfig.ToString()));
                }

                var memType = hiaInstrument.GetMemoryType(MemoryTypeID.TranslationBase_300);
                ParamIdentifier paramID = hiaInstrument.GetParamID(ParamIdentifier.AidedSoundPressureLevelSelect);
                // a MemoryType of ID 99 must have at least enough channels for the AdaptiveOcclusion, MicAttenuation Adjustment
                double[] paramValues2 = CommonAdjustmentFunctions.GetChannelParameterValues(hiaInstrument,
                    loadParameters, audiologyInstrumentConfig, hiaInstrument.EngineeringInstrument, memType, paramID);



                ////Need to do the reflection. Otherwise the frequency change on the memory does not work.
                foreach (var memAdjustment in hiaInstrument.GetAllMemories()) {
                    FillAllMaxOutputAdjustmentsWithValues(memAdjustment, defaultGainAndOCLFromPC["ocl"]);
                    FillAllMaxGainAdjustmentsWithGainAtCompThresholdValues(memAdjustment, defaultGainAndOCLFromPC["gain"]);
                    FillAllCompressionThresholdAdjustmentsWithValues(memAdjustment, compressionThresholdFromPC);
                }

                FillOclPlusAdjustmentWithValues(hiaInstrument, paramValues2);

                if (hiaInstrument.Has(AudiologyFeature.SelfLearning)) {
                    foreach (var hiaMemory in hiaInstrument.GetAllMemories()) {
                        hiaMemory.SelfLearning = new SelfLearningBase(hiaInstrument, hiaMemory.MemoryIndex);
                    }
                }

                if (reflectAdjustments) {
                    if (((IFittingMdaV1)hiaInstrument.FittingMDA).AcousticPlumbingItemId == 0) {
                        SetDefaultAcousticPlumbingItem(hiaInstrument, loadParameters);
                    }

                    // to preserve the vents that are already in memory, don't reset the values, do a new read from RAM.
                    hiaInstrument.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(loadParameters);

                    ReflectInstrumentAdjustments(hiaInstrument, false);
                    ReflectAllMemoryAdjustments(hiaInstrument, false, false);
                    
                    var productFamily = hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.ToFirmware();
                    bool noUpdateFloppyConditions = (productFamily == Definition.Firmware.APRIORI || productFamily == Definition.Firmware.BATI);

                    if (!noUpdateFloppyConditions) {
                        // Need to reapply the defaults because the FittingMDA bypass flag was eliminated before the reflect
                        compressionThresholdFromPC = GetDefaultCompressionThresholdFromPC(
                            hiaInstrument, true, audiologyInstrumentConfig, hiaInstrument.EngineeringInstrument);
                        foreach (var memAdjustment in hiaInstrument.GetAllMemories()) {
                            FillAllCompressionThresholdAdjustmentsWithValues(memAdjustment, compressionThresholdFromPC);
                        }
                    }

                    EnsureMemoriesAreSetValid(hiaInstrument);

                    // Calculate availability states
                    hiaInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();

                    CommonAdjustmentFunctions.CalculateAvailableIndicatorAndAlertState(hiaInstrument, false, new List<IndicatorID>(){IndicatorID.NONE});
                }

                SetParametersForWhichNoAdjustmentWasCreated(hiaInstrument);
            }
            finally {
                modelAdapter.ModelChangeSequenceFinished(true, false);
            }

            this.CheckAidIsStartingInValidState(hiaInstrument);
        }
        
        protected virtual void SetParametersForWhichNoAdjustmentWasCreated(HIAInstrument hiaInstrument) { }
    }
}
