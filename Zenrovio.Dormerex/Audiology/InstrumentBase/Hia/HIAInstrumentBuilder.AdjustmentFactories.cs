using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Engineering = Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    ///     HIA Instrument builder
    /// </summary>
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        /// <summary>
        ///     Handles constructing the correct type of HIADynDirSwitchingThresholds.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIADynDirSwitchingThresholds adjustment</returns>
        protected virtual HIADynDirSwitchingThresholds CreateDirectionalSwitchingAdjustment(IAudiologyInstrument ai)
        {
            // The base builder returns null, so by default no directional switching thresholds are
            // created.
            return null;
        }

        /// <summary>
        ///     Handles constructing the correct type of GainForSoftMusic-based multiadjustment
        /// </summary>
        /// <param name="parentMemory">The parentMemory of the created multiadjustment</param>
        /// <returns>The new GainForSoft-based multiadjustment</returns>
        protected virtual MultiAdjustmentBase CreateGainForSoftMusicMultiAdjustment(IMemory parentMemory)
        {
            // Each music EQ and music gain factory returns null unless the parent instrument has
            // the music MECO feature, so callers must expect null for instruments without it.
            if (!parentMemory.ParentInstrument.Has(AudiologyFeature.HIAMusicMECO))
            {
                return null;
            }

            return new HIAGainForSoftMusicMultiAdjustment(parentMemory);
        }

        /// <summary>
        ///     Handles constructing the correct type of GainForLoudMusic-based multiadjustment
        /// </summary>
        /// <param name="parentMemory">The parentMemory of the created multiadjustment</param>
        /// <returns>The new GainForLoud-based multiadjustment</returns>
        protected virtual MultiAdjustmentBase CreateGainForLoudMusicMultiAdjustment(IMemory parentMemory)
        {
            if (!parentMemory.ParentInstrument.Has(AudiologyFeature.HIAMusicMECO))
            {
                return null;
            }

            return new HIAGainForLoudMusicMultiAdjustment(parentMemory);
        }

        /// <summary>
        ///     Handles constructing the correct type of BassMusicEQ-based multiadjustment
        /// </summary>
        /// <param name="parentMemory">The parentMemory of the created multiadjustment</param>
        /// <returns>The new BassMusicEQ-based multiadjustment</returns>
        protected virtual MusicQuickFitAdjustmentBase CreateBassMusicEqMultiAdjustment(IMemory parentMemory)
        {
            if (!parentMemory.ParentInstrument.Has(AudiologyFeature.HIAMusicMECO))
            {
                return null;
            }

            return new HIABassMusicEqMultiAdjustment(parentMemory);
        }

        /// <summary>
        ///     Handles constructing the correct type of MidMusicEQ-based multiadjustment
        /// </summary>
        /// <param name="parentMemory">The parentMemory of the created multiadjustment</param>
        /// <returns>The new MidMusicEQ-based multiadjustment</returns>
        protected virtual MusicQuickFitAdjustmentBase CreateMidMusicEqMultiAdjustment(IMemory parentMemory)
        {
            if (!parentMemory.ParentInstrument.Has(AudiologyFeature.HIAMusicMECO))
            {
                return null;
            }

            return new HIAMidMusicEqMultiAdjustment(parentMemory);
        }

        /// <summary>
        ///     Handles constructing the correct type of TrebleMusicEQ-based multiadjustment
        /// </summary>
        /// <param name="parentMemory">The parentMemory of the created multiadjustment</param>
        /// <returns>The new TrebleMusicEQ-based multiadjustment</returns>
        protected virtual MusicQuickFitAdjustmentBase CreateTrebleMusicEqMultiAdjustment(IMemory parentMemory)
        {
            if (!parentMemory.ParentInstrument.Has(AudiologyFeature.HIAMusicMECO))
            {
                return null;
            }

            return new HIATrebleMusicEqMultiAdjustment(parentMemory);
        }

        /// <summary>
        ///     Handles constructing the correct type of HIAExpansionAdjustment.
        /// </summary>
        /// <returns>The new HIAExpansionAdjustment</returns>
        protected virtual HIAExpansionAdjustment CreateExpansionAdjustment()
        {
            return new HIAExpansionAdjustment();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIABandAdjustment.
        /// </summary>
        /// <param name="bandNumber">The band number of the new HIABandAdjustment</param>
        /// <param name="definition">The definition object for introspection</param>
        /// <returns>The new HIABandAdjustment</returns>
        protected virtual HIABandAdjustment CreateBandAdjustment(
            int bandNumber, AudiologyInstrumentDefinition definition)
        {
            return new HIABandAdjustment(bandNumber);
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAOtherSpeechGainReductionAdjustment.
        /// </summary>
        /// <param name="definition">The definition object for introspection</param>
        /// <returns>The new HIAOtherSpeechGainReductionAdjustment</returns>
        protected virtual HIAOtherSpeechGainReductionAdjustment CreateOtherSpeechGainReduction(
            AudiologyInstrumentDefinition definition)
        {
            return new HIAOtherSpeechGainReductionAdjustment();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIANoiseOnlyGainReductionAdjustment.
        /// </summary>
        /// <param name="definition">The definition object for introspection</param>
        /// <returns>The new HIANoiseOnlyGainReduction</returns>
        protected virtual HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(
            AudiologyInstrumentDefinition definition)
        {
            return new HIANoiseOnlyGainReduction();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAGSoftAdjustment.
        /// </summary>
        /// <param name="definition">The definition object for introspection</param>
        /// <returns>The new HIAGSoftAdjustment</returns>
        protected virtual HIAGSoftAdjustment CreateGSoftAdjustment(AudiologyInstrumentDefinition definition)
        {
            return new HIAGSoftAdjustment();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAGAverageAjustment.
        /// </summary>
        /// <param name="definition">The definition object for introspection</param>
        /// <returns>The new HIAGAverageAjustment</returns>
        protected virtual HIAGAverageAdjustment CreateGAverageAdjustment(AudiologyInstrumentDefinition definition)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAGLoudAdjustment.
        /// </summary>
        /// <param name="definition">The definition object for introspection</param>
        /// <returns>The new HIAGLoudAdjustment</returns>
        protected virtual HIAGLoudAdjustment CreateGLoudAdjustment(AudiologyInstrumentDefinition definition)
        {
            return new HIAGLoudAdjustment();
        }

        /// <summary>
        /// Handle constructing the correct type of HIAMaxOutputAdjustment.
        /// </summary>
        /// <returns>The new HIAMaxOutputAdjustment</returns>
        protected virtual HIAMaxOutputAdjustment CreateMaxOutputAdjustment()
        {
            return new HIAMaxOutputAdjustment();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAThresholspectrumType.
        /// </summary>
        /// <returns>The new HIAThresholspectrumType</returns>
        protected virtual HIAThresholdSpectrumType CreateThresholdSpectrumTypeAdjustment()
        {
            return new HIAThresholdSpectrumType();
        }

        /// <summary>
        /// Handle constructing the correct type of HIAThreshldLowFrequencyFlat.
        /// </summary>
        /// <returns>The new HIAThreshldLowFrequencyFlat</returns>
        protected virtual HIAThresholdLowFrequencyFlat CreateThresholdLowFrequencyFlatAdjustment()
        {
            return new HIAThresholdLowFrequencyFlat();
        }

        /// <summary>
        /// Handle constructing the correct type of HIAThresholdHighFrequencyFlat.
        /// </summary>
        /// <returns>The new HIAThresholdHighFrequencyFlat</returns>
        protected virtual HIAThresholdHighFrequencyFlat CreateThresholdHighFrequencyFlatAdjustment()
        {
            return new HIAThresholdHighFrequencyFlat();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIATelephoneEnabledAdjustment.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIATelephoneEnabledAdjustment</returns>
        protected virtual HIATelephoneEnabledAdjustment CreateTelephoneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIATelephoneEnabledAdjustment();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIABalanceControlAdjustment.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create the adjustment for.
        /// </param>
        /// <returns>The new HIABalanceControlAdjustment</returns>
        protected virtual HIABalanceControlAdjustment CreateBalanceControlAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAComfortClarityAdjustment.
        /// </summary>
        /// <returns>The new HIAComfortClarityAdjustment</returns>
        protected virtual HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            return null;
        }

        /// <summary>
        ///     Handles constructing the correct type of BiCrosAdjustment-based multiadjustment.
        /// </summary>
        /// <param name="instrument">The parent instrument of the created multiadjustment</param>
        /// <returns>The new BiCrosAdjustment</returns>
        protected virtual HIACrosBiCrosAdjustment CreateCrosBiCrosAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAOCLPlusEnabledAdjustment.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIAOCLPlusEnabledAdjustment</returns>
        protected virtual HIAOCLPlusEnabledAdjustment CreateOCLPlusEnabledAdjustment(IAudiologyInstrument ai)
        {
            // The OCL Plus adjustment is created only when the instrument has that feature.
            // Otherwise the result is null.
            if (ai.Has(AudiologyFeature.HIAOCLPlus))
            {
                return new HIAOCLPlusEnabledAdjustment();
            }

            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAMediumPushAndHoldEnabledAdjustment.
        /// </summary>
        /// <returns>The new HIAMediumPushAndHoldEnabledAdjustment</returns>
        protected virtual HIAMediumPushAndHoldEnabled CreateMediumPushAndHoldEnabled()
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAVolumeResetOnMemoryChangeEnabled.
        /// </summary>
        /// <returns>The new HIAVolumeResetOnMemoryChangeEnabled</returns>
        protected virtual HIAVolumeResetOnMemoryChangeEnabled CreateVolumeResetOnMemoryChangeEnabled(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIADynamicVolumeControl.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIADynamicVolumeControl</returns>
        protected virtual HIADynamicVolumeControl CreateDynamicVolumeControlAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAVolumeControlIndicatorStyleAdjustment.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIAVolumeControlIndicatorStyleAdjustment</returns>
        protected virtual HIAVolumeControlIndicatorStyle CreateVolumeControlIndicatorStyleAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIASpatialHearingEnabledAdjustment.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIASpatialHearingEnabledAdjustment</returns>
        protected virtual HIASpatialHearingEnabledAdjustment CreateSpatialHearingEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIANaturalEarEnabledAdjustment.
        /// </summary>
        /// <returns>The new HIANaturalEarEnabledAdjustment</returns>
        protected virtual HIANaturalEarEnabledAdjustment CreateNaturalEarEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAAudioStreamingOverrideEnabled.
        /// </summary>
        /// <returns>The new HIAAudioStreamingOverrideEnabled</returns>
        protected virtual HIAAudioStreamingOverrideEnabled CreateAudioStreamingOverrideEnabled(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Handles constructing the correct type of HIAAudioStreamingMicrophoneEnabledPerMemory.
        /// </summary>
        /// <returns>The new HIAAudioStreamingMicrophoneEnabledPerMemory adjustment.</returns>
        protected virtual HIAAudioStreamingMicrophoneEnabledPerMemory CreateAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai)
        {
            return null;
        }

        internal protected virtual bool BuildWithOccludedThinTubeEarHook(AudiologyInstrumentConfig config)
        {
            // By default no build uses an occluded thin-tube ear hook.
            return false;
        }

        /// <summary>
        ///     Handle constructing the right type of HIAExperienceManagerLevelAdjustment.
        /// </summary>
        /// <param name="ai">AudiologyInstrument to create for</param>
        /// <returns>The new HIAExperienceManagerLevelAdjustment</returns>
        protected virtual HIAExperienceManagerLevelAdjustment CreateExperienceManagerLevel(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Hande contructing the right type of HIAOverrideEarToEarAdjustment
        /// </summary>
        /// <param name="ai">AudiologyInstrument to create for</param>
        /// <returns>The new HIAOverrideEarToEarAdjustment</returns>
        protected virtual HIAOverrideEarToEarAdjustment CreateEarToEarOverrideAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Handle constructing the right type of HIAMusicAdaptation
        /// </summary>
        /// <returns>New HIAMusicAdaptationAdjustment</returns>
        protected virtual HIAMusicAdaptationAdjustment CreateMusicAdaptationAdjustment()
        {
            return null;
        }

        protected virtual HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Handles constructing the right type of HIAAdvancedAutoDirectionalAvailable
        /// </summary>
        /// <param name="ai">AudiologyInstrument to create for</param>
        /// <returns>New HIAAdvancedAutoDirectionalAvailable</returns>
        protected virtual HIAAADAvailable CreateHIAAADAvailableAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Handle constructing the right type of HIADirectionalityPlusAdjustment
        /// </summary>
        /// <param name="definition">Definition to check for</param>
        /// <returns>New HIADirectionalityPlusAdjustment</returns>
        protected virtual HIADirectionalityPlusAdjustment CreateDirectionalityPlusAdjustment(
            AudiologyInstrumentDefinition definition)
        {
            return null;
        }

        /// <summary>
        /// Handle constructing the right type of HIAE2EPhoneStreamingModeAdjustment
        /// </summary>
        /// <param name="ai">Audiology instrument to create for</param>
        /// <returns>New HIAE2EPhoneStreamingModeAdjustment</returns>
        protected virtual HIAEarToEarPhoneStreamingMode CreateE2EPhoneStreamingModeAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Handle constructing the right type of HIAE2EPhoneStreamingMicGainAdjustment
        /// </summary>
        /// <param name="ai">Audiology instrument to create for</param>
        /// <returns>New HIAE2EPhoneStreamingMicGainAdjustment</returns>
        protected virtual HIAEarToEarPhoneStreamingMicGain CreateE2EPhoneStreamingMicGainAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Handle constructing the correct type of HIAFrequencyTranslationEnabledAdjustment.
        /// </summary>
        /// <param name="definition">
        /// The definition object for introspection.
        /// </param>
        /// <returns>The new HIAFrequencyTranslationEnabledAdjustment object.</returns>
        private HIAFrequencyTranslationEnabledAdjustment CreateFrequencyTranslationEnabledAdjustment(
            AudiologyInstrumentDefinition definition)
        {
            // This check runs against the definition, which describes what the model supports,
            // while CreateFrequencyTranslation checks the built instrument.
            if (
                definition.SupportsAudiologyFeature(AudiologyFeature.HIAFrequencyTranslation))
            {
                return new HIAFrequencyTranslationEnabledAdjustment();
            }

            return null;
        }

        /// <summary>
        /// Handle constructing the correct type of HIAFrequencyTranslationRangeAdjustment.
        /// </summary>
        /// <param name="definition">
        /// The definition object for introspection.
        /// </param>
        /// <returns>The new HIAFrequencyTranslationRangeAdjustment object.</returns>
        protected virtual HIAFrequencyTranslationRangeAdjustment CreateFrequencyTranslationRangeAdjustment(
            AudiologyInstrumentDefinition definition)
        {
            if (
                definition.SupportsAudiologyFeature(AudiologyFeature.HIAFrequencyTranslation))
            {
                return new HIAFrequencyTranslationRangeAdjustment();
            }

            return null;
        }

        /// <summary>
        /// Handle constructing the correct type of HIAFrequencyTranslationGainAdjustment.
        /// </summary>
        /// <param name="definition">
        /// The definition object for introspection.
        /// </param>
        /// <returns>The new HIAFrequencyTranslationGainAdjustment object.</returns>
        private HIAFrequencyTranslationGainAdjustment CreateFrequencyTranslationGainAdjustment(
            AudiologyInstrumentDefinition definition)
        {
            if (
                definition.SupportsAudiologyFeature(AudiologyFeature.HIAFrequencyTranslation))
            {
                return new HIAFrequencyTranslationGainAdjustment();
            }

            return null;
        }

        /// <summary>
        /// Handle constructing the correct type of FrequencyTranslation.
        /// </summary>
        /// <param name="ai">
        /// The audiologyInstrument for introspection.
        /// </param>
        /// <param name="memoryIndex">
        /// The index of the memory.
        /// </param>
        /// <returns>The new FrequencyTranslation object.</returns>
        private FrequencyTranslation CreateFrequencyTranslation(IAudiologyInstrument ai, int memoryIndex)
        {
            // Here the check runs against the instrument itself, and the result is bound to a
            // single memory index.
            if (
                ai.Has(AudiologyFeature.HIAFrequencyTranslation))
            {
                return new FrequencyTranslation(ai, memoryIndex);
            }

            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAFBCSensitivityAdjustment.
        /// </summary>
        /// <param name="ai">
        ///     The IAudiologyInstrument to create a channel for.
        /// </param>
        /// <returns>The new HIAFBCSensitivityAdjustment</returns>
        protected virtual HIAFBCSensitivityAdjustment CreateHIAFBCSensitivityAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAGenericFailBeepToneFrequency.
        /// </summary>
        /// <returns>New instance of HIAGenericFailBeepToneFrequency.</returns>
        protected virtual HIAGenericFailBeepToneFrequency CreateHIAGenericFailBeepToneFrequency()
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAGenericFailBeepToneLevel.
        /// </summary>
        /// <returns>New instance of HIAGenericFailBeepToneLevel.</returns>
        protected virtual HIAGenericFailBeepToneLevel CreateHIAGenericFailBeepToneLevel()
        {
            return null;
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAGenericFailBeepToneEnabled.
        /// </summary>
        /// <returns>New instance of HIAGenericFailBeepToneEnabled.</returns>
        protected virtual HIAGenericFailBeepToneEnabled CreateHIAGenericFailBeepToneEnabled()
        {
            return null;
        }

        protected virtual HIAAutoStreamingEnabledAdjustment CreateHIAAutoStreamingEnabled(IAudiologyInstrument ai)
        {
            // Auto-streaming is offered only when the instrument has dual wireless and is not
            // marked as streaming-restricted. Either condition failing gives null.
            if (ai.Has(AudiologyFeature.DualWireless) && !ai.Has(AudiologyFeature.StreamingRestricted))
            {
                return new HIAAutoStreamingEnabledAdjustment();
            }

            return null;
        }

        protected virtual HIACellPhoneEntertainmentDeviceEnabledAdjustment CreateCpedEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        protected virtual HIATruLinkEnabled CreateHIATruLinkEnabled(IAudiologyInstrument ai)
        {
            return null;
        }


        protected virtual HIARemoteMicEnabledAdjustment CreateRemoteMicEnabledAdjustment(IAudiologyInstrument ai)
        {
            // The remote mic adjustment is created only when the MobileMedicalAssistant feature is
            // present.
            if (ai.Has(AudiologyFeature.MobileMedicalAssistant))
            {
                return new HIARemoteMicEnabledAdjustment();
            }

            return null;
        }


        protected virtual HIAMiniMobileEnabledAdjustment CreateMiniMobileEnabledAdjustment(IAudiologyInstrument ai)
        {
            // The mini mobile adjustment uses the same MobileMedicalAssistant condition as the
            // remote mic adjustment.
            if (ai.Has(AudiologyFeature.MobileMedicalAssistant))
            {
                return new HIAMiniMobileEnabledAdjustment();
            }

            return null;
        }


        /// <summary>
        ///     Handle constructing the right type of DirectionalityManager.
        /// </summary>
        /// <param name="ai">AudiologyInstrument to create for</param>
        /// <param name="memory">Memory to create for</param>
        /// <returns>New Directionality Manager.</returns>
        protected virtual HIADirectionalityManager CreateDirectionalityManager(IAudiologyInstrument ai, IMemory memory)
        {
            // The instrument argument is not used here. The manager is bound only to the given
            // memory.
            return new HIADirectionalityManager(memory);
        }

        /// <summary>
        /// Handle constructing the correct type of CreateMusicMECOEnabledAdjustment.
        /// </summary>
        /// <param name="definition">
        /// The definition object for introspection.
        /// </param>
        /// <returns>The new CreateMusicMECOEnabledAdjustment object.</returns>
        private HIAMusicMECOEnabledAdjustment CreateMusicMECOEnableAdjustment(AudiologyInstrumentDefinition definition)
        {
            // Music MECO enablement is decided from the definition, while the music
            // sub-adjustments check the parent instrument. The two can differ if the instrument
            // and definition disagree.
            if (!definition.SupportsAudiologyFeature(AudiologyFeature.HIAMusicMECO))
            {
                return null;
            }

            return new HIAMusicMECOEnabledAdjustment();
        }

        /// <summary>
        ///     Handle constructing the correct type of HIAChannel.
        /// </summary>
        /// <param name="audiologyInstrumentConfig">
        ///     The configuration object.
        /// </param>
        /// <param name="parentMemory">
        ///     The parent IMemory object.
        /// </param>
        /// <param name="channelIndex">
        ///     The index of the channel.
        /// </param>
        /// <returns>The new IChannel</returns>
        protected virtual IChannel CreateChannelAndFill(
            AudiologyInstrumentConfig audiologyInstrumentConfig,
            IMemory parentMemory,
            int channelIndex)
        {
            HIAChannel channel = this.CreateChannel(parentMemory.ParentInstrument);
            channel.SetParentMemory(parentMemory);

            // Set Frequencies.
            int lowFrequency, highFrequency;
            // The band edges are looked up by channel index. The index is set before the
            // frequencies so that the channel's index and its range stay consistent.
            this.GetChannelFrequencies(channelIndex, out lowFrequency, out highFrequency);
            channel.SetChannelIndex(channelIndex);
            channel.SetFrequencies(lowFrequency, highFrequency);
            // Each channel receives the builder's full crossover frequency list in addition to its
            // own low and high edge.
            channel.ChannelFrequencies = this.CrossoverFrequencies;
            // The DSP channels are refreshed only after the index, edges and crossover list are
            // all set, because the refresh depends on those values.
            channel.RefreshDSPChannels();

            // adjustments
            HIAMaxOutputAdjustment maxOutputAdjustment = this.CreateMaxOutputAdjustment();
            if (maxOutputAdjustment != null)
            {
                maxOutputAdjustment.SetParentChannel(channel);
                // Adjustments are keyed by name, so two adjustments that share a name in one
                // channel would make Add throw.
                channel.Adjustments.Add(maxOutputAdjustment.Name, maxOutputAdjustment);
            }

            HIALowThresholdAdjustment hiaLowAdj =
                this.CreateLowThreshholdAdjustment(parentMemory.ParentInstrument);

            if (hiaLowAdj != null)
            {
                hiaLowAdj.SetParentChannel(channel);
                channel.Adjustments.Add(hiaLowAdj.Name, hiaLowAdj);
            }

            var gsoftAdjustment = this.CreateGSoftAdjustment(parentMemory.ParentInstrument.Definition);
            if (gsoftAdjustment != null)
            {
                gsoftAdjustment.SetParentChannel(channel);
                channel.Adjustments.Add(gsoftAdjustment.Name, gsoftAdjustment);
            }

            // The base class returns null here, so by default no average gain adjustment is added
            // to a channel.
            var gAverageAdjustment = this.CreateGAverageAdjustment(parentMemory.ParentInstrument.Definition);
            if (gAverageAdjustment != null)
            {
                gAverageAdjustment.SetParentChannel(channel);
                channel.Adjustments.Add(gAverageAdjustment.Name, gAverageAdjustment);
            }

            // The local variable shares its name with the HIAGLoudAdjustment type. Inside this
            // method the name refers to the variable.
            var HIAGLoudAdjustment = this.CreateGLoudAdjustment(parentMemory.ParentInstrument.Definition);
            if (HIAGLoudAdjustment != null)
            {
                HIAGLoudAdjustment.SetParentChannel(channel);
                channel.Adjustments.Add(HIAGLoudAdjustment.Name, HIAGLoudAdjustment);
            }

            // add multi-adjustments
            if (gsoftAdjustment != null && HIAGLoudAdjustment != null)
            {
                var ls = new LoudSoftPushableCombinedAdjustment(HIAGLoudAdjustment, gsoftAdjustment, channel);
                channel.MultiAdjustments.Add(ls.Name, ls);

                // The max-output combination is nested inside the loud/soft check, so it exists
                // only when the soft, loud and max-output adjustments were all created.
                if (maxOutputAdjustment != null)
                {
                    var maxOutputLoudSoftPushableCombinedAdjustment = new MaxOutputLoudSoftPushableCombinedAdjustment(
                        maxOutputAdjustment, HIAGLoudAdjustment, gsoftAdjustment, channel);
                    channel.MultiAdjustments.Add(
                        maxOutputLoudSoftPushableCombinedAdjustment.Name, maxOutputLoudSoftPushableCombinedAdjustment);
                }
            }      

            return channel;
        }

        /// <summary>
        ///     Create and fill global memory objects.
        /// </summary>
        /// <param name="audiologyInstrumentConfig">
        ///     The instrument configuration.
        /// </param>
        /// <param name="hiaInstrument">
        ///     The HIA instrument.
        /// </param>
        private void CreateMemoryObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
        {
            // Add visible memories
            var numberOfVisibleMemories = hiaInstrument.NumberOfMemories(false);
            // Visible memories take indexes 0 to count-1, so every private, streaming or factory
            // memory built after this loop takes an index at or above the visible count.
            for (var memoryIndex = 0; memoryIndex < numberOfVisibleMemories; memoryIndex++)
            {
                var memory = this.CreateMemoryAndFill(audiologyInstrumentConfig, hiaInstrument, memoryIndex, false, false);
                hiaInstrument.Memories.Add(memory);
            }

            // Add static, private memories
            if (numberOfVisibleMemories == 4)
            {
                // Auto-Streaming and Wireless Memories
                if (!hiaInstrument.Has(AudiologyFeature.AutoStreaming)
                    && hiaInstrument.Has(AudiologyFeature.Wireless))
                {
                    // Streaming is exposed on Memory 4, and there is no Private Memory.
                    var streamingMemory = this.CreateMemoryAndFill(
                        audiologyInstrumentConfig, hiaInstrument, numberOfVisibleMemories, false, true);
                    // Without AutoStreaming, streaming takes the first index past the visible
                    // memories and becomes a visible fifth memory, and no private memory is
                    // created.
                    hiaInstrument.Memories.Add(streamingMemory);
                }
                else if (hiaInstrument.Has(AudiologyFeature.AutoStreaming))
                {
                    // Streaming is not exposed on Memory 4.
                    var privateMemory = this.CreateMemoryAndFill(
                        audiologyInstrumentConfig, hiaInstrument, numberOfVisibleMemories, true, false);
                    // With AutoStreaming, the memory at the first index past the visible ones is
                    // private. It goes into NonVisibleMemories so that the visible Memories list
                    // stays four long until streaming is added.
                    hiaInstrument.NonVisibleMemories.Add(privateMemory);

                    // add Streaming as a visible memory after the private memory
                    if (hiaInstrument.Has(AudiologyFeature.Wireless) || hiaInstrument.Has(AudiologyFeature.FrequencyTranslationThinLines))
                    {
                        // Streaming is only exposed on Auto-Streaming instruments.
                        privateMemory = this.CreateMemoryAndFill(
                            audiologyInstrumentConfig, hiaInstrument, numberOfVisibleMemories + 1, false, true);
                        ((IFittingMdaV1)hiaInstrument.FittingMDA).SetMemoryEnvironment(
                            numberOfVisibleMemories + 1, MemoryEnvironment.Streaming);
                        // The streaming memory sits at index count+1, after the private memory at
                        // count. Its environment is set on the fitting MDA before it is added, so
                        // Memories holds five entries while the streaming memory's index is six.
                        hiaInstrument.Memories.Add(privateMemory);
                    }

                }
                else if (hiaInstrument.Has(AudiologyFeature.FrequencyTranslationThinLines))
                {
                    // Streaming is available as a Private Memory.
                    // add binaural streamer as a Private Memory, but don't insert it into the Memories list.
                    var streamingMemory = this.CreateMemoryAndFill(
                        audiologyInstrumentConfig, hiaInstrument, numberOfVisibleMemories, false, true);
                    // Here streaming is built at index count but kept only in NonVisibleMemories,
                    // so Memories stays four long.
                    hiaInstrument.NonVisibleMemories.Add(streamingMemory);
                }

                if (hiaInstrument.Has(AudiologyFeature.DualWireless) && !hiaInstrument.Has(AudiologyFeature.Wireless))
                {
                    // This check runs after any memories for the four-memory layout have been
                    // added, so an instrument with DualWireless but without Wireless fails here
                    // and the whole build is abandoned.
                    throw new AudiologyException("We don't support products that have AutoStreaming but do not expose it.");
                }
            }
            else if (numberOfVisibleMemories == 2 && hiaInstrument.Has(AudiologyFeature.FrequencyTranslationThinLines))
            {
                // FrequencyTranslation
                // Streaming is available as a Private Memory.
                // add binaural streamer as a Private Memory, but don't insert it into the Memories list.
                var streamingMemory = this.CreateMemoryAndFill(
                    audiologyInstrumentConfig, hiaInstrument, 4, false, true);
                // With two visible memories the streaming memory uses the fixed index 4, not the
                // visible count, so indexes 2 and 3 have no memory at all.
                hiaInstrument.NonVisibleMemories.Add(streamingMemory);
            }

            // Factory memories are built only when the identity MDA is the V1 interface, reports
            // at least version 1.3, and reports the aid as still in the factory. A null cast
            // result or an older version skips the step without error.
            var identityMda = hiaInstrument.IdentityMDA as IAudiologyIdentityMdaV1;
            if (identityMda != null && identityMda.IsMinimumVersion(1, 3))
            {
                if (identityMda.AidState == AidStateEnum.InFactory)
                {
                    CreateMemoriesForManufacturing(hiaInstrument);
                }                
            }
        }
    }
}
