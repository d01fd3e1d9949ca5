/*
 * Specializes Topaz12NXInstrumentBuilder by overriding chosen factory methods, each of which
 * either returns null in place of the inherited result or constructs one specific adjustment
 * class. Most overrides ignore their argument. The self-learning, volume control step size and
 * reserve gain factories inspect the IAudiologyInstrument: its definition's feature support, or
 * which volume-control keys its Adjustments collection already holds. The volume-control results
 * therefore depend on what entries ai.Adjustments contains at the moment these factories run.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Class for building the adjustments, matrices, and objects of type "Topaz 3 12/16"
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TopazThree12InstrumentBuilder : Topaz12NXInstrumentBuilder
    {
        /// <summary>
        /// Yields null for the expansion attack/release transition instead of the inherited result,
        /// without reading the instrument argument.
        /// </summary>
        protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
        {
            return null;
        }

        protected override HIAComfortClarityAdjustment CreateComfortClarityAdjustment()
        {
            return null;
        }

        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            // Support is read from the instrument definition. A definition lacking SelfLearning
            // gets null, and one that has it gets a fresh HIASelfLearningEnable on each call.
            if (ai.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.SelfLearning))
            {
                return new HIASelfLearningEnable();
            }
            return null;
        }

        /// <summary>
        /// Creates the "VolumeControlStepSize" adjustment object.  Has different classes for DRVC and not-DRVC.
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            // The physical key is tested first. An Adjustments collection holding both
            // "PhysicalVolumeControl" and "DigitalVolumeControl" still yields null, and only a
            // digital key without a physical one yields the DRVC class.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }

            // Reached when neither key exists. The plain class is returned through the DRVC-typed
            // signature, so it must be assignable to HIAVolumeControlStepSizeForDRVCAdjustment.
            return new HIAVolumeControlStepSizeAdjustment();
        }

        /// <summary>
        /// Creates the "ReserveGainAdjustment" adjustment object. 
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            // Uses the same key order as the step size factory, so for the same Adjustments
            // contents reserve gain and step size are either both null or both built.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAReserveGainForDRVCAdjustment();
            }
            // Reached with neither key present. Like the step size case, the plain class must be
            // assignable to the DRVC return type.
            return new HIAReserveGainAdjustment();
        }


        /// <summary>
        /// Creates the "HIAPushAndHoldSwitchMemoriesEnabled" adjustment object. Always null for Topaz 3
        /// </summary>
        /// <param name="ai">Not used. </param>
        /// <returns>returns null</returns>
        protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null;
        }

        #region SELF DIAGNOSTICS

        /// <summary>
        /// The self-diagnostic factories mix sources. Enable and fail-tone frequency come from
        /// TopazTwo classes, pass-tone frequency from a Tatra class, and the enabled, alert and
        /// level settings from base HIA classes.
        /// </summary>
        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return new TopazTwoSelfDiagEnable();
        }

        /// <summary>
        /// The combined fail-and-reminder frequency is null, while a separate fail frequency object
        /// is built below, so the fail tone frequency is carried by the TopazTwo class.
        /// </summary>
        protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
        {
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
        #endregion

    }
}
