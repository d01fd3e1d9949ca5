/*
 * Long-press gesture adjustment that supplies its performance-list title, name, tooltip and undo
 * text, and names "GestureLongPressE2E" as its paired toggle, matching HIAGestureLongPressE2E's
 * m_name. It does not override the direction properties.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureLongPress : HIAGestureAdjustment
    {
        protected HIAGestureLongPress() : base(AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Long_Pressure_PerformanceList_Title))
        {
            m_name = "GestureLongPress";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Long_Pressure_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Long_Pressure_Undo_Title);
        }

        protected override string E2EAdjustmentName
        {
            get { return "GestureLongPressE2E"; }
        }
    }
}
