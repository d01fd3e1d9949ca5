/*
 * Specializes Topaz6InstrumentBuilder by overriding factory methods that either return null
 * instead of the inherited result or construct one specific adjustment class. It repeats the
 * self-learning check against the instrument definition, as well as the volume control step size
 * and reserve gain choices keyed on the instrument's Adjustments entries. Noise-only gain
 * reduction, expansion attack/release, comfort-clarity, push-and-hold memory switching and the
 * three shutdown tone settings all come out null. The remaining overrides build beep-tone
 * adjustments for volume-control steps and limits, DTMF unlock, low battery, memory change and
 * power on, drawing on TopazTwo, Tatra and base HIA classes, plus an NX voice language adjustment.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Class for building the adjustments, matrices, and objects of type "Topaz 3 6"
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TopazThree6InstrumentBuilder : Topaz6InstrumentBuilder
    {
        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            // Gated on the definition's SelfLearning support: null when unsupported, otherwise a
            // new HIASelfLearningEnable per call.
            if (ai.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.SelfLearning))
            {
                return new HIASelfLearningEnable();
            }
            return null;
        }

        /// <summary>
        /// The definition parameter is not consulted, so noise-only gain reduction is null whatever
        /// definition is passed.
        /// </summary>
        protected override HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(Definition.AudiologyInstrumentDefinition definition)
        {
            return null;
        }

        /// <summary>
        /// Expansion attack/release and comfort-clarity below both return null without reading any
        /// input.
        /// </summary>
        protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Creates the "VolumeControlStepSize" adjustment object.  Has different classes for DRVC and not-DRVC.
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            // Order matters: with both "PhysicalVolumeControl" and "DigitalVolumeControl" present
            // the physical check wins and the result is null. Only "DigitalVolumeControl" alone
            // selects the DRVC class.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }

            // Neither key present. The plain class goes out through the DRVC-typed signature,
            // which requires it to be assignable to HIAVolumeControlStepSizeForDRVCAdjustment.
            return new HIAVolumeControlStepSizeAdjustment();
        }

        /// <summary>
        /// Creates the "ReserveGainAdjustment" adjustment object. 
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            // Same key order as the step size factory, so both factories agree on null versus
            // built for the same Adjustments contents.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAReserveGainForDRVCAdjustment();
            }
            // Neither key present. The plain reserve gain class must likewise be assignable to the
            // DRVC return type.
            return new HIAReserveGainAdjustment();
        }

        /// <summary>
        /// Voice language is built from the NX class rather than the base HIA type.
        /// </summary>
        protected override HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment()
        {
            return new NXVoiceLanguageAdjustment();
        }

        /// <summary>
        /// Creates the "HIAPushAndHoldSwitchMemoriesEnabled" adjustment object. Topaz 3.6 doesn't have power on toggle feature.
        /// </summary>
        /// <param name="ai">Not used. </param>
        /// <returns>returns null</returns>
        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// In each of the max, min, decrease and increase volume-control beep groups, frequency
        /// comes from a Tatra class while level and enabled come from TopazTwo classes.
        /// </summary>
        protected override HIAVCMaxBeepTonesFrequencyAdjustment CreateVCMaxBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCMaxBeepTonesFrequencyAdjustment();
        }

        protected override HIAVCMaxBeepTonesLevelAdjustment CreateVCMaxBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesLevelAdjustment();
        }

        protected override HIAVCMaxBeepTonesEnabledAdjustment CreateVCMaxBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// The general volume-control beep differs from the limit and direction groups by using
        /// TopazTwo classes for enabled, frequency and level alike.
        /// </summary>
        protected override HIAVolumeControlBeepTonesEnabledAdjustment CreateVCBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesEnabledAdjustment();
        }

        protected override HIAVolumeControlBeepTonesFrequencyAdjustment CreateVCBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesFrequencyAdjustment();
        }

        protected override HIAVolumeControlBeepTonesLevelAdjustment CreateVCBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesLevelAdjustment();
        }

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
        /// DTMF unlock, low battery alert and memory change alert use the base HIA classes
        /// directly, each created new on every call and ignoring the instrument argument.
        /// </summary>
        protected override HIADTMFUnlockBeepToneFrequency CreateDTMFUnlockBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneFrequency();
        }

        protected override HIADTMFUnlockBeepToneLevel CreateDTMFUnlockBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneLevel();
        }

        protected override HIADTMFUnlockBeepToneEnabled CreateDTMFUnlockBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneEnabled();
        }

        protected override HIALowBatteryBeepTonesAlert CreateLowBatteryBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIALowBatteryBeepTonesAlert();
        }

        protected override HIAMemoryChangeBeepTonesAlert CreateMemoryChangeBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIAMemoryChangeBeepTonesAlert();
        }

        /// <summary>
        /// All three shutdown tone settings return null. The frequency factory takes an
        /// HIAInstrument but does not read it.
        /// </summary>
        protected override HIAShutdownToneFrequency CreateShutdownToneFrequency(InstrumentBase.Hia.HIAInstrument instrument)
        {
            return null;
        }

        protected override HIAShutdownToneLevel CreateShutdownToneLevel()
        {
            return null;
        }

        protected override HIAShutdownToneEnabled CreateShutdownToneEnabled()
        {
            return null;
        }

        /// <summary>
        /// The power-on beep frequency, level, enabled and alert factories build base HIA objects,
        /// so power-on beep adjustments are created even though the shutdown tone factories above
        /// return null.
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
    }
}
