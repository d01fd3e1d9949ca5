/*
 * E2E toggle paired with the short-press gesture through "GestureShortPress", matching
 * HIAGestureShortPress's m_name. It sets only its name, tooltip and an undo label prefixed by the
 * user-control-toggles string.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public abstract class HIAGestureShortPressE2E : HIAGestureE2EAdjustment
	{
		protected override string GestureAdjustmentName
		{
			get { return "GestureShortPress"; }
		}

		public HIAGestureShortPressE2E()
		{
			m_name = "GestureShortPressE2E";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Single_Pressure_ToolTip_Title);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.userControlToggles) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Single_Pressure_Undo_Title);
		}
	}
}
