using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Class for building the adjustments, matrices, and objects of type "Topaz 3 16"
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TopazThree16InstrumentBuilder : Topaz16NXInstrumentBuilder
    {
        /// <summary>
        /// Creates the "HIASelfLearningEnable" adjustment.
        /// </summary>
        /// <param name="ai">Used to determine whether self learning is enabled by the parameter database.</param>
        /// <returns>returns null if ai.defintion doesn't define it, else returns a new instance of an adjustment</returns>
        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            // Self-learning depends only on the definition's SelfLearning feature; null means the
            // setting is not offered.
            if (ai.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.SelfLearning))
            {
                return new HIASelfLearningEnable();
            }
            return null;
        }

        /// <summary>
        /// All five reminder settings return null, removing the whole reminder group that
        /// Topaz16NXInstrumentBuilder may supply. Keep them together so no partial group remains.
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

        #region N/A adjustments

        /// <summary>
        /// Null leaves the expansion attack/release transition out for this model.
        /// </summary>
        protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        /// <summary>
        /// Null removes the comfort/clarity adjustment.
        /// </summary>
        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Creates the "VolumeControlStepSize" adjustment object.  Has different classes for DRVC and not-DRVC.
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        /// <returns>returns null if it contains "physical"</returns>
        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            // The physical check comes first: a physical volume control wins over a digital one
            // and no step size is created.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }

            // Fallback when neither volume control key is present.
            return new HIAVolumeControlStepSizeAdjustment();
        }

        /// <summary>
        /// Creates the "ReserveGainAdjustment" adjustment object. 
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        /// <returns>returns null if it contains "physical", else returns an adjustment</returns>
        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            // Same precedence as step size; a physical volume control suppresses reserve gain.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAReserveGainForDRVCAdjustment();
            }
            // Fallback when neither volume control key exists.
            return new HIAReserveGainAdjustment();
        }

        /// <summary>
        /// Creates the "HIAPushAndHoldSwitchMemoriesEnabled" adjustment object. Always null for Topaz 3
        /// </summary>
        /// <param name="ai">Not used. </param>
        /// <returns>returns null</returns>
        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            // Always null, so push-and-hold memory switching is never offered.
            return null;
        }

        #endregion
    }
}
