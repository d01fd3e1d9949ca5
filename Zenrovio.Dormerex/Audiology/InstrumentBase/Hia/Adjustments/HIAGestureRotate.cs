/*
 * Rotate gesture adjustment that sets its performance-list title, name, tooltip and undo text, and
 * names "GestureRotateE2E" as its paired toggle, matching HIAGestureRotateE2E's m_name. The
 * direction properties are left to the base class.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureRotate : HIAGestureAdjustment
    {
        public HIAGestureRotate() : base(AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Rotate_PerformanceList_Title))
        {
            m_name = "GestureRotate";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Rotate_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Rotate_Undo_Title);
        }

        protected override string E2EAdjustmentName
        {
            get { return "GestureRotateE2E"; }
        }
    }
}
