/*
 * E2E toggle paired with the rotate gesture through "GestureRotate". Its constructor is protected,
 * so only subclasses create it, and its undo label is the user-control-toggles string joined to
 * the rotate undo title.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureRotateE2E : HIAGestureE2EAdjustment
    {
        protected override string GestureAdjustmentName
        {
            get { return "GestureRotate"; }
        }

        protected HIAGestureRotateE2E()
        {
            m_name = "GestureRotateE2E";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Rotate_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.userControlToggles) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Rotate_Undo_Title);
        }
    }
}
