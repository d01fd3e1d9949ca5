/*
 * E2E toggle paired with the long-press gesture through "GestureLongPress". Its tooltip comes from
 * the TL long-press key, and its undo label is the user-control-toggles string joined to the CIC
 * push-button title.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureLongPressE2E : HIAGestureE2EAdjustment
    {
        protected override string GestureAdjustmentName
        {
            get { return "GestureLongPress"; }
        }

        public HIAGestureLongPressE2E()
        {
            m_name = "GestureLongPressE2E";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TL_Long_Press_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.userControlToggles) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.CIC_Push_Button_Title);
        }
    }
}
