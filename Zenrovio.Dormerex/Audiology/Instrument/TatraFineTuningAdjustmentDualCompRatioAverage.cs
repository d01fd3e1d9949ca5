namespace Zenrovio.Dormerex.Audiology.Instrument
{
    using Zenrovio.Dormerex.Audiology;

    /// <summary>
    /// Fine-tuning step that moves the compression average by one position. When the average is
    /// already at its limit, it shifts GSoft or GLoud by one instead and then retries, so the
    /// average can keep moving past its own range.
    /// </summary>
    public class TatraFineTuningAdjustmentDualCompRatioAverage : FineTuningAdjustmentBase
    {
        // fields
        private IChannel m_parentChannel;

        // constructors
        internal TatraFineTuningAdjustmentDualCompRatioAverage(IChannel parentChannel, IAdjustment gAverageAdjustment)
            : base(parentChannel.ParentMemory, gAverageAdjustment)
        {
            m_parentChannel = parentChannel;
        }

        // methods
        protected override void IncrementImpl()
        {
            // Grab the current position
            int currentPosition = this.BasicAdjustment.Position;

            // Increment lowers the position by one. This step direction is the reverse of
            // DecrementImpl.
            int newPosition = currentPosition - 1;

            // The setter clamps to the valid range. A read-back that differs from newPosition
            // means the limit was hit.
            this.BasicAdjustment.Position = newPosition;

            // if the position clamped.
            if (this.BasicAdjustment.Position != newPosition)
            {
                IAdjustment gSoftAdjustment = m_parentChannel.Adjustments["GSoft"];
                IAdjustment gLoudAdjustment = m_parentChannel.Adjustments["GLoud"];

                // If the global average is at the bottom of the basic adjustment, roll over to the top.
                if (this.BasicAdjustment.Position == gSoftAdjustment.Position)
                {
                    // borrowedPosition is assigned but never read.
                    int borrowedPosition = gSoftAdjustment.Position;
                    // The average sits on GSoft, so GSoft is moved down first. The retry on the
                    // next line then tests whether the average can follow it.
                    gSoftAdjustment.Position--;

                    this.BasicAdjustment.Position = newPosition;
                    // it's still at the end we must need to roll the other way.
                    if (this.BasicAdjustment.Position != newPosition)
                    {
                        // The average is still clamped after GSoft moved, so GLoud is moved down
                        // as well.
                        gLoudAdjustment.Position--;
                    }
                }
                else
                {
                    gLoudAdjustment.Position--;
                }

                // Final retry after GSoft or GLoud has moved. If the limit still holds, the setter
                // clamps again and the average stays where it was.
                this.BasicAdjustment.Position = newPosition;
            }
        }

        /// <summary>
        /// Mirror of IncrementImpl: raises the position by one and borrows from GLoud first, then
        /// from GSoft.
        /// </summary>
        protected override void DecrementImpl()
        {
            // Grab the current position
            int currentPosition = this.BasicAdjustment.Position;

            int newPosition = currentPosition + 1;

            this.BasicAdjustment.Position = newPosition;

            // if the position clamped.
            if (this.BasicAdjustment.Position != newPosition)
            {
                IAdjustment gSoftAdjustment = m_parentChannel.Adjustments["GSoft"];
                IAdjustment gLoudAdjustment = m_parentChannel.Adjustments["GLoud"];

                // If the global average is at the top of the basic adjustment, roll over to the bottom.
                if (this.BasicAdjustment.Position == gLoudAdjustment.Position)
                {
                    int borrowedPosition = gLoudAdjustment.Position;
                    // The average sits on GLoud, so GLoud is moved up before the retry.
                    gLoudAdjustment.Position++;

                    this.BasicAdjustment.Position = newPosition;
                    // it's still at the end we must need to roll the other way.
                    if (this.BasicAdjustment.Position != newPosition)
                    {
                        gSoftAdjustment.Position++;
                    }
                }
                else
                {
                    gSoftAdjustment.Position++;
                }

                this.BasicAdjustment.Position = newPosition;
            }
        }

        // properties
        /// <summary>
        /// Returns the Undo text for this action
        /// </summary>
        public override string UndoText
        {
            get { return Zenrovio.Dormerex.Audiology.AudiologyTranslator.GetString(Zenrovio.Dormerex.Audiology.AudiologyStringKeys.GAverage_Milliseconds); }
        }
        
        /// <summary>
        /// Returns the tool tip text for this fine tuning base class adjustment
        /// </summary>
        public override string ToolTipTextBase
        {
            get { return Zenrovio.Dormerex.Audiology.AudiologyTranslator.GetString(Zenrovio.Dormerex.Audiology.AudiologyStringKeys.FineTuningAdj_GlobalCompressionSpeedAverage); }
        }
    }
}
