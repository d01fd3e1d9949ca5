namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// FineTuningAdjustment encapsulation of Soft Adjustment.
    /// </summary>
    internal class FineTuningAdjustmentDualCompRatioSoft : FineTuningAdjustmentSoft
    {
        /// <summary>
        /// Soft fine tuning for dual compression. A blocked step on GSoft moves GAverage, and if
        /// needed GLoud, in tandem. In music MECO mode a bounded retry is used instead.
        /// </summary>
        internal FineTuningAdjustmentDualCompRatioSoft(
            IChannel parentChannel,
            IAdjustment gsoftAdjustment)
            : base(parentChannel, gsoftAdjustment)
        {
            m_parentChannel = parentChannel;
        }

        /// <summary>
        /// This method is required so that sub-classes may alter the
        /// adjustment that is being incremented before the IsMax recalculation is done and
        /// the IsMaxChanged event is fired.
        /// </summary>
        protected override void IncrementImpl()
        {
            // The mode is read from the parent memory on every step, so switching it takes effect
            // on the next step.
            if (IsMusicMECO())
            {
                IncrementMusicImpl();
                return;
            }
            
            // Added to support alternative methods of increment, (e.g. Music Tuning)
            // Adding this as a template method to save on rework for PDM.
            // This modification handles 'adjacent' to 'happen' with all channels.

            // Run an increment on the 'tandem' adjustment.
            int positionBefore = BasicAdjustment.Position - 1;
            // One position lower means one step more gain. The setter may leave a different value
            // when a neighbouring constraint blocks it.
            BasicAdjustment.Position = positionBefore;

            // A read-back mismatch means the step was blocked. GAverage moves one step toward more
            // gain. If GAverage is blocked too, GLoud moves first and GAverage is tried again.
            if (BasicAdjustment.Position != positionBefore)
            {
                // The pair below need to increment per increment.
                IAdjustment averageGainAdjustment = m_parentChannel.Adjustments["GAverage"];
                IAdjustment loudGainAdjustment = m_parentChannel.Adjustments["GLoud"];

                int averagePosition = averageGainAdjustment.Position;

                // Tandem with 'StopAbove'.
                averageGainAdjustment.Position--;

                if (averageGainAdjustment.Position == averagePosition)
                {
                    // Tandem with 'StopBelow'.
                    loudGainAdjustment.Position--;

                    // Ok to increment 'Average' before a change in 'Soft'. This is the adjacent fix if the tandem
                    // adjustment was not able to move.
                    averageGainAdjustment.Position--;
                }

                // Retried once after the neighbours moved. If it is still blocked, the position
                // stays where the setter leaves it, while GAverage and GLoud keep their moves.
                BasicAdjustment.Position = positionBefore;
            }
        }

        private void IncrementMusicImpl()
        {
            // Added to support alternative methods of increment, (e.g. Music Tuning)
            // Adding this as a template method to save on rework for PDM.
            // This modification handles 'adjacent' to 'happen', but does not have a tandem 
            // combo with the down gain group.

            // Run an increment on the 'tandem' adjustment.
            int positionBefore = BasicAdjustment.Position - 1;
            var gloud = m_parentChannel.Adjustments["GLoud"];

            int initialPosition = gloud.Position;
            int counter;

            // At most three tries. After each blocked try GLoud moves one step toward more gain.
            for (counter = 3; (BasicAdjustment.Position != positionBefore) && (counter > 0); counter--)
            {
                BasicAdjustment.Position = positionBefore;
                // Also stops once the soft adjustment itself reports max or GLoud is at max.
                if ((BasicAdjustment.Position == positionBefore) || (BasicAdjustment.IsMax) || (gloud.IsMax))
                {
                    break;
                }

                gloud.Position--;
            }

            // GLoud is always put back to its starting position, so only the soft adjustment keeps
            // the change.
            if (gloud.Position != initialPosition)
            {
                gloud.Position = initialPosition;
            }

            var recalcable = BasicAdjustment as IMinMaxRecalculable;

            // Skipped while the parent instrument suppresses min and max calculation during
            // position changes.
            if ((recalcable != null) && (!CurrentlySuppressingMinMaxCalculations))
            {
                recalcable.RecalculateMinMax(RecalcFlags.Tandem | RecalcFlags.Adjacent);
            }
        }

        /// <summary>
        /// This method is required so that sub-classes may alter the
        /// adjustment that is being decremented before the IsMin recalculation is done and
        /// the IsMinChanged event is fired.
        /// </summary>
        protected override void DecrementImpl()
        {
            if (IsMusicMECO())
            {
                DecrementMusicImpl();
                return;
            }

            // Run an decrement on the 'tandem' adjustment.
            int positionBefore = BasicAdjustment.Position + 1;
            // One position higher means one step less gain. The same blocked-step handling
            // applies, moving toward less gain.
            BasicAdjustment.Position = positionBefore;

            if (BasicAdjustment.Position != positionBefore)
            {
                IAdjustment averageGainAdjustment = m_parentChannel.Adjustments["GAverage"];
                IAdjustment loudGainAdjustment = m_parentChannel.Adjustments["GLoud"];

                int averagePosition = averageGainAdjustment.Position;

                // Tandem with 'StopBelow'
                averageGainAdjustment.Position++;

                if (averageGainAdjustment.Position == averagePosition)
                {
                    // Tandem with 'StopAbove'
                    loudGainAdjustment.Position++;

                    // Ok to decrement 'Average' before a change in 'Loud'. This is the adjacent fix if the tandem
                    // adjustment was not able to move.
                    averageGainAdjustment.Position++;
                }

                BasicAdjustment.Position = positionBefore;
            }
        }

        private void DecrementMusicImpl()
        {
            // Added to support alternative methods of increment, (e.g. Music Tuning)
            // Adding this as a template method to save on rework for PDM.
            // This modification handles 'adjacent' to 'happen', but does not have a tandem 
            // combo with the down gain group.

            var lastIsMin = BasicAdjustment.IsMin; // Handoff for sanity check.

            // Run an increment on the 'tandem' adjustment.
            int positionBefore = BasicAdjustment.Position + 1;

            var gloud = m_parentChannel.Adjustments["GLoud"];
            int initialPosition = gloud.Position;
            int counter;

            // At most three tries. After each blocked try GLoud moves one step toward less gain,
            // stopping when GLoud is at min.
            for (counter = 3; (BasicAdjustment.Position != positionBefore) && (counter > 0); counter--)
            {
                BasicAdjustment.Position = positionBefore;
                if ((BasicAdjustment.Position == positionBefore) || (gloud.IsMin))
                {
                    break;
                }

                gloud.Position++;
            }

            // GLoud is restored so only the soft adjustment keeps the change.
            if (gloud.Position != initialPosition)
            {
                gloud.Position = initialPosition;
            }

            var recalcable = BasicAdjustment as IMinMaxRecalculable;

            if ((recalcable != null) && (!CurrentlySuppressingMinMaxCalculations))
            {
                recalcable.RecalculateMinMax(RecalcFlags.Tandem | RecalcFlags.Adjacent);
            }
        }

        /// <summary>
        /// A missing entry or any position other than 1 means normal mode.
        /// </summary>
        private bool IsMusicMECO()
        {
            var mode = m_parentChannel.ParentMemory.Adjustments["MusicMECOEnabled"];
            return (mode != null) && (mode.Position == 1);
        }
    }
}
