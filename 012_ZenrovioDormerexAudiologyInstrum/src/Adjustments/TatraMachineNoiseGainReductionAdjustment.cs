using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraMachineNoiseGainReductionAdjustment : HIAMachineNoiseGainReductionAdjustment
    {
        public TatraMachineNoiseGainReductionAdjustment()
        {
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.GP5MachineNoiseGainReductionUndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.GP5MachineNoiseGainReductionToolTipBase);
        }
    }
}
