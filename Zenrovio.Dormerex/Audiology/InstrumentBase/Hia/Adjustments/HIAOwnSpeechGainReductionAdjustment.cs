/*
 * Gain-reduction adjustment bound to the WDR_Max value and the gWDREnbl flag, with its behaviour
 * coming from HIAGainReductionAdjustmentBase. This class only sets its name, texts and taper.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAOwnSpeechGainReductionAdjustment : HIAGainReductionAdjustmentBase
	{
		public HIAOwnSpeechGainReductionAdjustment()
		{
			m_name = "OwnSpeechGainReduction";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.OwnSpeechGainReduction_UndoText);
            m_undoTextType = UndoTextType.LiteralCut;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.OwnSpeechGainReduction_ToolTip);
            m_firmwareParameter = ParamIdentifier.WDR_Max;
            m_firmwareFlagParameter = ParamIdentifier.gWDREnbl;
        }

        protected override void OnParentSet()
        {
			// This override does not call base.OnParentSet, unlike the machine noise adjustment.
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
