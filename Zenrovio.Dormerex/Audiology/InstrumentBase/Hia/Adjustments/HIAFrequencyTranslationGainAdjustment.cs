using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This adjustment allows user control over the Frequency Translation gain parameter. Frequency
    /// translation is less effective when high frequency gain is reduced too much.
    /// </summary>
    public class HIAFrequencyTranslationGainAdjustment : HIAFrequencyTranslationBase
    {
        /// <summary>
        /// Gain control for frequency lowering, bound to the FrequencyTranslationAdjustFtGain
        /// parameter. All behaviour comes from the base class.
        /// </summary>
        public HIAFrequencyTranslationGainAdjustment()
        {
            m_name = "FrequencyTranslationGain";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.FrequencyTranslationGainAdjustmentToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.FrequencyTranslationGainAdjustmentUndoText);
            ParamIdentifier = ParamIdentifier.FrequencyTranslationAdjustFtGain;
        }
    }
}
