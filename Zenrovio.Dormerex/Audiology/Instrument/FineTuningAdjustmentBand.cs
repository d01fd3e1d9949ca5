/*
 * Wraps a band adjustment in the fine-tuning base, which does the stepping, min/max tracking and
 * volume-control handling; this class only supplies the translated undo and tool tip texts.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// FineTuningAdjustment encapsulation of Band Adjusment.
    /// </summary>
    internal class FineTuningAdjustmentBand : FineTuningAdjustmentBase
    {
        internal FineTuningAdjustmentBand(IMemory parentMemory, IAdjustment bandAdjustment)
            : base(parentMemory, bandAdjustment)
        {

        }

        public override string UndoText
        {
            // The base Increment and Decrement pass this through FormatUndoText when they open an
            // undo transaction.
            get { return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_FineTuningAdjustmentBand_UndoText); }
        }

        public override string ToolTipTextBase
        {
            // The base ToolTipTextWithSide appends the translated, lower-cased instrument side to
            // this text.
            get { return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_FineTuningAdjustmentBand_ToolTipText); }
        }
    }
}
