/*
 * Moves the soft gain of one channel by one position per fine-tuning step, with the step direction
 * inverted against the position value. When the adjustment does not keep the value written to it,
 * the channel's "GLoud" adjustment is moved the same way and the soft value is written once more,
 * so both gains shift together.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    internal class FineTuningAdjustmentSoft : FineTuningAdjustmentBase
    {
        protected IChannel m_parentChannel;

        internal FineTuningAdjustmentSoft(IChannel parentChannel, IAdjustment gsoftAdjustment)
            : base(parentChannel.ParentMemory, gsoftAdjustment)
        {
            m_parentChannel = parentChannel;
        }

        /// <summary>
        /// Position 5 becomes 4; if it reads back as anything else, "GLoud" is lowered one step and
        /// 4 is written again, and that second write is not checked.
        /// </summary>
        protected override void IncrementImpl()
        {
            int originalPosition = BasicAdjustment.Position - 1;
            BasicAdjustment.Position = originalPosition;

            if (BasicAdjustment.Position != originalPosition)
            {
                m_parentChannel.Adjustments["GLoud"].Position--;
                BasicAdjustment.Position = originalPosition;
            }
        }

        /// <summary>
        /// Raises the position by one, and raises "GLoud" one step before rewriting when soft gain
        /// alone does not keep the new value.
        /// </summary>
        protected override void DecrementImpl()
        {
            int originalPosition = BasicAdjustment.Position + 1;
            BasicAdjustment.Position = originalPosition;

            if (BasicAdjustment.Position != originalPosition)
            {
                m_parentChannel.Adjustments["GLoud"].Position++;
                BasicAdjustment.Position = originalPosition;
            }
        }

        public override string UndoText
        {
            get
            {
                // get the translated string for step 
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_FineTuningAdjustmentSoft_UndoText);
            }
        }

        public override string ToolTipTextBase
        {
            get
            {
                // get the translated string for step 
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_FineTuningAdjustmentSoft_ToolTipText);
            }
        }
    }
}
