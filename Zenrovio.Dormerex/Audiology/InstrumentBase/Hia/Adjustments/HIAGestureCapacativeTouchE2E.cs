/*
 * Abstract E2E toggle paired with the gesture named "GestureCapacativeTouch"; it only sets its
 * name, tooltip and undo label, and all behaviour comes from HIAGestureE2EAdjustment.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureCapacativeTouchE2E : HIAGestureE2EAdjustment
    {
        protected override string GestureAdjustmentName
        {
            // The base class uses this name to look up the paired gesture in
            // ParentInstrument.Adjustments, so it must match that adjustment's name exactly.
            get { return "GestureCapacativeTouch"; }
        }

        public HIAGestureCapacativeTouchE2E()
        {
            m_name = "GestureCapacativeTouchE2E";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Touch_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.userControlToggles) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Touch_Undo_Title);
        }
    }
}
