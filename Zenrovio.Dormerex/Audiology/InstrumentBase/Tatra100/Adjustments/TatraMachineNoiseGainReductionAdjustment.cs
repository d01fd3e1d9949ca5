/*
 * Gives the machine noise gain reduction adjustment translated undo and tooltip texts; everything
 * else comes from HIAMachineNoiseGainReductionAdjustment.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraMachineNoiseGainReductionAdjustment : HIAMachineNoiseGainReductionAdjustment
    {
        /// <summary>
        /// The base constructor runs first, so these two texts replace any values it sets for them.
        /// </summary>
        public TatraMachineNoiseGainReductionAdjustment()
        {
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_TatraHIAMachineNoiseAdaptationGainReductionAdjustment_UndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_TatraHIAMachineNoiseAdaptationGainReductionAdjustment_ToolTip);
        }
    }
}
