/*
 * E2E toggle paired with the extended-press gesture through the name "GestureExtendedPress", which
 * matches HIAGestureExtendedPress's m_name. It sets only its names and texts, and its undo label
 * is prefixed by the user-control-toggles string.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureExtendedPressE2E : HIAGestureE2EAdjustment
    {
        protected override string GestureAdjustmentName
        {
            get { return "GestureExtendedPress"; }
        }

        public HIAGestureExtendedPressE2E()
        {
            m_name = "GestureExtendedPressE2E";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Extended_Press_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.userControlToggles) + ": " +  AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Extended_Press_Undo_Title);
        }
    }
}
