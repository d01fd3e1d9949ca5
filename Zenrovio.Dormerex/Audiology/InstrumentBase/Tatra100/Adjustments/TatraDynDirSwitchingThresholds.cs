/*
 * Two Tatra adjustments live here. The directional switching-threshold adjustment maps its
 * position to a detect level and its release level. It also maps the position to a pair of
 * wind-noise thresholds, which are written into every memory. The experience-manager level
 * adjustment reruns competitive-fit processing only when a move involves the upper levels.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraDynDirSwitchingThresholds : HIADynDirSwitchingThresholds
    {
        public TatraDynDirSwitchingThresholds()
        {
        }

        /// <summary>
        /// An internal set also writes the parameters; it just skips the step for other
        /// adjustments, which is empty here.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments();
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The position must be a valid index into Taper and into both wind-noise threshold
            // arrays.
            HIAInstrument instrument = (HIAInstrument) ParentInstrument;

            double dotPrimaryChanell = Taper[e.NewPosition];
            double dotPrimaryChanelNoiseHighThreshold = m_EnvDetDirWindNoiseHighThreshold[e.NewPosition];
            double dotPrimaryChanelNoiseLowThreshold = m_EnvDetDirWindNoiseLowThreshold[e.NewPosition];

            // The detect and release levels go to PROFILEALL, with release 1.5 below detect. For
            // example, a taper value of 60 writes 60 and 58.5.
            instrument.SetParamValue(MemoryTypeID.PROFILEALL, ParamIdentifier.CHD_CENTER_WEIGHT_SWITCH_DET_LEVEL, dotPrimaryChanell);
            instrument.SetParamValue(MemoryTypeID.PROFILEALL, ParamIdentifier.CHD_CENTER_WEIGHT_SWITCH_REL_LEVEL, dotPrimaryChanell - 1.5);
			// The wind-noise thresholds are written per memory, using each memory's firmware
			// memory ID, so all memories share the same pair.
			foreach (IMemory memory in ParentInstrument.Memories)
			{	
				MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
				instrument.SetParamValue(firmwareMemory, ParamIdentifier.ENV_DET_DIR_WIND_NOISE_HIGH_THRESHOLD, dotPrimaryChanelNoiseHighThreshold);
				instrument.SetParamValue(firmwareMemory, ParamIdentifier.ENV_DET_DIR_WIND_NOISE_LOW_THRESHOLD, dotPrimaryChanelNoiseLowThreshold);
			}
			CalculateAndSetPerformanceString(e.NewPosition);
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }
    }

    public class TatraExperienceManagerLevelAdjustment : HIAExperienceManagerLevelAdjustment
    {
        public TatraExperienceManagerLevelAdjustment()
        {
        }

        /// <summary>
        /// Runs competitive fit only if the new or old position is 3 or higher. For example, 1 to 2
        /// is skipped, while 2 to 3 and 4 to 1 both run.
        /// </summary>
        protected override void DoCompetitiveFit(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition >= 3 || e.OldPosition >= 3)
            {
                CompetitiveFitProcessing();
            }
        }

        protected void CompetitiveFitProcessing()
        {
            // Enough part of the target match data process has already been run for
            // the VM.

            INonAcousticTargetMatchVariableProvider nonAcousticVariables = ParentInstrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>();
            // The non-acoustic variable provider comes from the instrument's external services and
            // is passed straight to the processor.
            CompetitiveFit.CompetitiveFitProcessor.DoCompetitiveFitProcessing(ParentInstrument, nonAcousticVariables);
        }
    }
}
