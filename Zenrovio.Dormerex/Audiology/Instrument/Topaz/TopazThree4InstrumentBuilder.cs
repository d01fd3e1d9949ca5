using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    using System.Reflection;


    /// <summary>
    /// Summary description for TopazInstrumentBuilder.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TopazThree4InstrumentBuilder : Topaz4InstrumentBuilder
    {
      
        /// <summary>
        /// CreateSelfLearningEnableAdjustment should only return a SelfLearningEnableAdjustment
        /// if the instrument supports SelfLearning.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIASelfLearningEnable</returns>
        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            // The adjustment is only created when the definition reports the self-learning
            // feature; otherwise null tells the base builder to leave it out.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.TopazSelfLearning))
            {
                return new HIASelfLearningEnable();
            }

            return null;
        }
        /// <summary>
        /// This function is overridden so that no NoiseOnlyGainReduction is created
        /// </summary>
        /// <param name="definition">Instrument definition object</param>
        /// <returns>HIANoiseOnlyGainReduction</returns>
        protected override HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(AudiologyInstrumentDefinition definition)
        {
            // Returning null leaves this adjustment out for every device built here.
            return null;
        }

        /// <summary>
        /// This function is overridden so that no Attack and Release
        /// Transition Time adjustments are created.
        /// </summary>
        /// <param name="ai">Instrument</param>
        /// <returns>HIACompressionExpansionTransition</returns>
        protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
        {
            // Null means no attack or release transition adjustments are created.
            return null;
        }

        /// <summary>
        /// This function is overridden so that no ComfortClarityAdjustment is created
        /// </summary>
        /// <returns>HIAComfortClarityAdjustment</returns>
        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            return null;
        }

        /// <summary>
        /// This function is overridden for createing VolumeControlStepSizeAdjustment
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAVolumeControlStepSizeForDRVCAdjustment</returns>
        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            // A physical volume control takes precedence, so no step-size adjustment is made even
            // when a digital control is also present.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            // Only devices with a digital volume control get the DRVC step-size type; the others
            // get the plain step-size type.
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }
            // The plain type is returned through the DRVC return type, so it must derive from it.
            return new HIAVolumeControlStepSizeAdjustment();
        }

        /// <summary>
        /// This function is overridden for createing ReserveGainAdjustment
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAReserveGainForDRVCAdjustment</returns>
        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            // This follows the same order of checks as the step-size factory: a physical control
            // gives none, a digital control gives the DRVC type, and everything else gets the
            // plain type.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAReserveGainForDRVCAdjustment();
            }

            // The plain reserve-gain type is returned through the DRVC return type, so it must
            // derive from it.
            return new HIAReserveGainAdjustment();
        }

        /// <summary>
        /// The VoiceLanguageAdjustment is be used no matter what instrument
        /// implements it.
        /// </summary>
        /// <returns>HIAVoiceLanguageAdjustment</returns>
        protected override HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment()
        {
            // The NX variant is always used, whatever the catalog or product type.
            return new NXVoiceLanguageAdjustment();
        }


        /// <summary>
        /// Push And Hold SwitchMemories is not created for this instrument.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAPushAndHoldSwitchMemoriesEnabled</returns>
        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            // Push-and-hold memory switching is left out for every device built here.
            return null;
        }


        /// <summary>
        /// This function is overridden for createing Wind Noise Gain.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAWindNoiseGainReductionAdjustment</returns>
        protected override HIAWindNoiseGainReductionAdjustment CreateHIAWindNoiseGainReductionAdjustment(IAudiologyInstrument ai)
        {
            // The Dlux720 catalog gets no wind noise adjustment; every other catalog gets the
            // Topaz4 version.
            if(ai.Definition.Catalog != Catalog.Dlux720)
                return new Topaz4WindNoiseGainReductionAdjustment();
            
            return null;
        }

        /// <summary>
        /// This function is overridden for createing StandbyBeepTonesFrequencyAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAStandbyBeepTonesFrequencyAdjustment</returns>
        protected override HIAStandbyBeepTonesFrequencyAdjustment CreateHIAStandbyBeepTonesFrequencyAdjustment(IAudiologyInstrument ai){
            // Calling the base method keeps the inherited behaviour, so changes here only take
            // effect if the body is replaced.
            return base.CreateHIAStandbyBeepTonesFrequencyAdjustment(ai);
        }

        /// <summary>
        /// This function is overridden for creating the StandbyBeepTonesEnabledAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAStandbyBeepTonesEnabledAdjustment</returns>
        protected override HIAStandbyBeepTonesEnabledAdjustment CreateHIAStandbyBeepTonesEnabledAdjustment(IAudiologyInstrument ai){
            // This defers to the base behaviour, like the other standby and telephone tone
            // factories nearby.
            return base.CreateHIAStandbyBeepTonesEnabledAdjustment(ai);
        }
 
        /// <summary>
        /// This function is overridden for createing StandbyBeepTonesLevelAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAStandbyBeepTonesLevelAdjustment</returns>
        protected override HIAStandbyBeepTonesLevelAdjustment CreateHIAStandbyBeepTonesLevelAdjustment(IAudiologyInstrument ai){
            return base.CreateHIAStandbyBeepTonesLevelAdjustment(ai);
        }

        /// <summary>
        /// This function is overridden for createing TelephoneBeepTonesEnabledAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAInstrumentAdjustmentBase</returns>
        protected override HIAInstrumentAdjustmentBase CreateHIATelephoneBeepTonesEnabledAdjustment(IAudiologyInstrument ai){
            return base.CreateHIATelephoneBeepTonesEnabledAdjustment(ai);
        }
 
        /// <summary>
        /// This function is overridden for creating the frequency of  TelephoneToneAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIATelephoneBeepTonesFrequencyAdjustment</returns>
        protected override HIATelephoneBeepTonesFrequencyAdjustment CreateHIATelephoneBeepTonesFrequencyAdjustment(IAudiologyInstrument ai){
            return base.CreateHIATelephoneBeepTonesFrequencyAdjustment(ai);
        }

        /// <summary>
        /// This function is overridden for creating the Level of  TelephoneToneAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIATelephoneBeepTonesLevelAdjustment</returns>
        protected override HIATelephoneBeepTonesLevelAdjustment CreateHIATelephoneBeepTonesLevelAdjustment(IAudiologyInstrument ai){
            return base.CreateHIATelephoneBeepTonesLevelAdjustment(ai);
        }
        /// <summary>
        /// This function is overridden for createing AutomaticBeepTonesLevelChangeEnabledAdjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAAutomaticBeepTonesLevelChangeEnabledAdjustment</returns>
        protected override HIAAutomaticBeepTonesLevelChangeEnabledAdjustment CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(IAudiologyInstrument ai){
            return base.CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(ai);
        }
 
        /// <summary>
        /// This function is overridden for creating Include Last Memory In Rotation Adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>Include LastMemoryInRotationAdjustment</returns>
        protected override HIAIncludeLastMemoryInRotation CreateIncludeLastMemoryInRotationAdjustment(IAudiologyInstrument ai){
            // Whether the last memory is included in rotation follows the base rule unchanged.
            return base.CreateIncludeLastMemoryInRotationAdjustment(ai);
        }

        /// <summary>
        /// Factory for the Volume control beep enable adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVolumeControlBeepTonesEnabledAdjustment</returns>
        protected override HIAVolumeControlBeepTonesEnabledAdjustment CreateVCBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            // The volume control enable, level, and min, max, decrease and increase tones use the
            // TopazTwo types, while their frequencies use the Tatra types.
            return new TopazTwoVolumeControlBeepTonesEnabledAdjustment();            
        }

        /// <summary>
        /// Factory for the Volume control beep frequency adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVolumeControlBeepTonesFrequencyAdjustment</returns>
        protected override HIAVolumeControlBeepTonesFrequencyAdjustment CreateVCBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Factory for the Volume control beep Level adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVolumeControlBeepTonesLevelAdjustment</returns>
        protected override HIAVolumeControlBeepTonesLevelAdjustment CreateVCBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Maximum beep frequency adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCMaxBeepTonesFrequencyAdjustment</returns>
        protected override HIAVCMaxBeepTonesFrequencyAdjustment CreateVCMaxBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // Frequency uses the Tatra type, while the level and enable tones alongside it use
            // TopazTwo.
            return new TatraVCMaxBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Maximum beep level adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCMaxBeepTonesLevelAdjustment</returns>
        protected override HIAVCMaxBeepTonesLevelAdjustment CreateVCMaxBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Maximum beep enable adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCMaxBeepTonesEnabledAdjustment</returns>
        protected override HIAVCMaxBeepTonesEnabledAdjustment CreateVCMaxBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Minimum beep frequency adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCMinBeepTonesFrequencyAdjustment</returns>
        protected override HIAVCMinBeepTonesFrequencyAdjustment CreateVCMinBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCMinBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Minimum beep level adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCMinBeepTonesLevelAdjustment</returns>
        protected override HIAVCMinBeepTonesLevelAdjustment CreateVCMinBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMinBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Minimum beep enable adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCMinBeepTonesEnabledAdjustment</returns>
        protected override HIAVCMinBeepTonesEnabledAdjustment CreateVCMinBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMinBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Decrease beep frequency adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCDecreaseBeepTonesFrequencyAdjustment</returns>
        protected override HIAVCDecreaseBeepTonesFrequencyAdjustment CreateVCDecreaseBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCDecreaseBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Decrease beep level adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCDecreaseBeepTonesLevelAdjustment</returns>
        protected override HIAVCDecreaseBeepTonesLevelAdjustment CreateVCDecreaseBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCDecreaseBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Decrease beep enable adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCDecreaseBeepTonesEnabledAdjustment</returns>
        protected override HIAVCDecreaseBeepTonesEnabledAdjustment CreateVCDecreaseBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCDecreaseBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Increase beep frequency adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCIncreaseBeepTonesFrequencyAdjustment</returns>
        protected override HIAVCIncreaseBeepTonesFrequencyAdjustment CreateVCIncreaseBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCIncreaseBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Increase beep level adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCIncreaseBeepTonesLevelAdjustment</returns>
        protected override HIAVCIncreaseBeepTonesLevelAdjustment CreateVCIncreaseBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCIncreaseBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Factory for the Volume Control Increase beep enable adjustment.
        /// </summary>
        /// <param name="ai">The AI.</param>
        /// <returns>HIAVCIncreaseBeepTonesEnabledAdjustment</returns>
        protected override HIAVCIncreaseBeepTonesEnabledAdjustment CreateVCIncreaseBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCIncreaseBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Factory for DTMF Unlock Beep Tone Frequency adjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns> HIADTMFUnlockBeepToneFrequency</returns>
        protected override HIADTMFUnlockBeepToneFrequency CreateDTMFUnlockBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // DTMF unlock tones are only offered on BTE product types; all three factories apply
            // this same check, so the frequency, level and enable adjustments are either all
            // present or all absent.
            if (ai.Definition.AudiologyInstrumentConfig.ProductType == Zenrovio.Dormerex.Audiology.Definition.ProductType.BTE)
            {
                return new HIADTMFUnlockBeepToneFrequency();
            }
            return null;
        }

        /// <summary>
        /// Factory for DTMF Unlock Beep Tone Level adjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIADTMFUnlockBeepToneLevel</returns>
        protected override HIADTMFUnlockBeepToneLevel CreateDTMFUnlockBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.AudiologyInstrumentConfig.ProductType == Zenrovio.Dormerex.Audiology.Definition.ProductType.BTE)
            {
                return new HIADTMFUnlockBeepToneLevel();
            }
            return null;
        }

        /// <summary>
        /// Factory for DTMF Unlock Beep Tone Enabled adjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIADTMFUnlockBeepToneEnabled</returns>
        protected override HIADTMFUnlockBeepToneEnabled CreateDTMFUnlockBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.AudiologyInstrumentConfig.ProductType == Zenrovio.Dormerex.Audiology.Definition.ProductType.BTE)
            {
                return new HIADTMFUnlockBeepToneEnabled();
            }
            return null;
        }

        /// <summary>
        /// Factory for the AlertLowBatteryBeepTone adjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIALowBatteryBeepTonesAlert</returns>
        protected override HIALowBatteryBeepTonesAlert CreateLowBatteryBeepToneAlert(IAudiologyInstrument ai)
        {
            // This alert is always created, whatever the product type or controls.
            return new HIALowBatteryBeepTonesAlert();
        }

        /// <summary>
        /// Factory for the AlertMemoryChangeBeepTone adjustment.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <returns>HIAMemoryChangeBeepTonesAlert</returns>
        protected override HIAMemoryChangeBeepTonesAlert CreateMemoryChangeBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIAMemoryChangeBeepTonesAlert();
        }


        #region Shutdown Beep Tone

        /// <summary>
        /// Factory for the ShutdownBeepTonesFrequency adjustment; not created for this instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <returns>HIAShutdownToneFrequency</returns>
        protected override HIAShutdownToneFrequency CreateShutdownToneFrequency(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument instrument)
        {
            // All three shutdown-tone factories return null, so no shutdown tone adjustments exist
            // for these devices.
            return null;
        }

        /// <summary>
        /// Factory for the ShutdownBeepTonesLevelAdjustment adjustment; not created for this instrument.
        /// </summary>
        /// <returns>HIAShutdownToneLevel</returns>
        protected override HIAShutdownToneLevel CreateShutdownToneLevel()
        {
            return null;
        }

        /// <summary>
        /// Factory for the ShutdownBeepTonesEnabled adjustment; not created for this instrument.
        /// </summary>
        /// <returns>HIAShutdownToneEnabled</returns>
        protected override HIAShutdownToneEnabled CreateShutdownToneEnabled()
        {
            return null;
        }
        #endregion

        #region HIAPowerOnBeepTones

        /// <summary>
        /// Factory for the PowerOnBeepTonesFrequencyAdjustment adjustment.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <returns>HIAPowerOnBeepTonesFrequencyAdjustment</returns>
        protected override HIAPowerOnBeepTonesFrequencyAdjustment CreatePowerOnBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // The power-on tone frequency, level, enable and alert are always created, with no
            // conditions.
            return new HIAPowerOnBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Factory for the PowerOnBeepTonesLevelAdjustment adjustment.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <returns>HIAPowerOnBeepTonesLevelAdjustment</returns>
        protected override HIAPowerOnBeepTonesLevelAdjustment CreatePowerOnBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Factory for the PowerOnBeepTonesEnabled adjustment.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <returns>HIAPowerOnBeepTonesEnabledAdjustment</returns>
        protected override HIAPowerOnBeepTonesEnabledAdjustment CreatePowerOnBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Factory for the PowerOnBeepTonesAlert adjustment.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <returns>HIAPowerOnBeepTonesAlert</returns>
        protected override HIAPowerOnBeepTonesAlert CreatePowerOnBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesAlert();
        }
        #endregion HIAPowerOnBeepTone
    }

}
