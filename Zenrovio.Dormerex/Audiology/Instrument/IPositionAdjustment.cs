using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for an Up/Down adjustment that has a position (int) value
    /// </summary>
    public interface IPositionAdjustment : IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Event to handle events where there is a pre-processing position change
        /// </summary>
        event AdjustmentPositionChangeAttemptedEventHandler PositionChangeAttempted;

        /// <summary>
        /// Sets the position to 0
        /// </summary>
        void PositionReset();

        /// <summary>
        /// Gets or sets the position of the up/down adjustment
        /// </summary>
        int Position { get; set; }

        /// <summary>
        /// Maximum value position of the up/down adjustment
        /// </summary>
        int MaxPosition { get; }

        /// <summary>
        /// Gets the collection of all possibile positions
        /// </summary>
        IEnumerable<int> Positions { get; }
    }
}
