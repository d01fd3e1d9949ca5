/*
 * Specializes Topaz8NXInstrumentBuilder through overrides that either replace an inherited
 * factory's result with null or return a particular adjustment class. Only the self-learning,
 * volume control step size and reserve gain factories look at the IAudiologyInstrument. The first
 * uses the definition's feature support, and the other two use the presence of volume-control keys
 * in ai.Adjustments, so their output follows whatever those entries hold when they are called. The
 * self-diagnostic group assembles its objects from TopazTwo, Tatra and base HIA classes.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Class for building the adjustments, matrices, and objects of type "Topaz 3 8"
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TopazThree8InstrumentBuilder : Topaz8NXInstrumentBuilder
    {
        /// <summary>
        /// Null replaces the inherited expansion attack/release transition, and the instrument
        /// argument is unused.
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
            // A definition without SelfLearning produces null. Otherwise each call returns a new
            // HIASelfLearningEnable.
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
            // Checked before the digital key, so an instrument holding both keys gets null. A DRVC
            // step size object needs "DigitalVolumeControl" with no "PhysicalVolumeControl".
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }

            // Fallback with neither key present. Returning the plain class under the DRVC-typed
            // signature requires it to be assignable to that type.
            return new HIAVolumeControlStepSizeAdjustment();
        }

        /// <summary>
        /// Creates the "ReserveGainAdjustment" adjustment object. 
        /// </summary>
        /// <param name="ai">The IAudiologyInstrument to primarily interrogate when building the DRVC adjustment object</param>
        protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
        {
            // Mirrors the step size key order, so reserve gain is null exactly when step size is,
            // for the same Adjustments contents.
            if (ai.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                return null;
            }
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAReserveGainForDRVCAdjustment();
            }
            // Fallback with neither key present. The plain class must be assignable to
            // HIAReserveGainForDRVCAdjustment.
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
        /// Enable and fail-tone frequency use TopazTwo classes, pass-tone frequency uses a Tatra
        /// class, and enabled, alert and level flags use base HIA classes.
        /// </summary>
        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return new TopazTwoSelfDiagEnable();
        }

        /// <summary>
        /// The shared fail-and-reminder frequency is null while a dedicated fail frequency object
        /// is built next, leaving that frequency to the TopazTwo class.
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
