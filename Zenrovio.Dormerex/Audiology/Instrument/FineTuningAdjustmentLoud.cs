/*
 * Moves the wrapped BasicAdjustment one position per fine-tuning step, against the direction of
 * the step's name: an increment lowers Position by one and a decrement raises it. When
 * BasicAdjustment does not end up at the requested position, the channel's "GSoft" adjustment is
 * moved one step the same way and the position is requested again. Undo and tooltip texts come
 * from the audiology translator.
 */
using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.Instrument
{
    internal class FineTuningAdjustmentLoud : FineTuningAdjustmentBase
    {
        /// <summary>
        /// Channel whose adjustment list supplies the "GSoft" adjustment used when BasicAdjustment
        /// will not move on its own.
        /// </summary>
        protected IChannel m_parentChannel;
        
        internal FineTuningAdjustmentLoud(IChannel parentChannel, IAdjustment gloudAdjustment)
            : base(parentChannel.ParentMemory, gloudAdjustment)
        {
            m_parentChannel = parentChannel;
        }


        protected override void IncrementImpl()
        {
            // Read back right after the write to learn whether the new position was accepted. For
            // example, from Position 5 the target is 4; if 5 is read back, GSoft is decremented
            // and 4 is requested again.
            int originalPosition = BasicAdjustment.Position - 1;
            BasicAdjustment.Position = originalPosition;

            if (BasicAdjustment.Position != originalPosition)
            {
                // Assumes the channel has an adjustment named "GSoft".
                m_parentChannel.Adjustments["GSoft"].Position--;
                BasicAdjustment.Position = originalPosition;
            }
        }

        protected override void DecrementImpl()
        {
            int originalPosition = BasicAdjustment.Position + 1;
            BasicAdjustment.Position = originalPosition;

            // Same check as in IncrementImpl, with the target one position higher.
            if (BasicAdjustment.Position != originalPosition)
            {
                m_parentChannel.Adjustments["GSoft"].Position++;
                BasicAdjustment.Position = originalPosition;
            }
        }

        public override string UndoText
        {
            get
            {
                // get the translated string for step 
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_FineTuningAdjustmentLoud_UndoText);
            }
        }

        public override string ToolTipTextBase
        {
            get
            {
                // get the translated string for step 
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_FineTuningAdjustmentLoud_ToolTipText);
            }
        }
    }
}
