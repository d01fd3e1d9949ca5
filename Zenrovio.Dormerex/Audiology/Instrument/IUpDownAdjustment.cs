using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IUpDownAdjustment : IToolTipAdjustment
    {
        /// <summary>
        /// Raised when IsMax flips, so controls bound to Increment can enable or disable
        /// themselves.
        /// </summary>
        event EventHandler IsMaxChanged;
        /// <summary>
        /// Raised when IsMin flips, the counterpart for Decrement.
        /// </summary>
        event EventHandler IsMinChanged;

        /// <summary>
        /// Tells if the adjustment is at its maximum setting
        /// </summary>
        bool IsMax { get; }

        /// <summary>
        /// Tells if the adjustment is at its minimum setting
        /// </summary>
        bool IsMin { get; }

        /// <summary>
        /// Increments the current setting by one position setting (if possiblel)
        /// </summary>
        void Increment();

        /// <summary>
        /// Decrements the current setting by one position setting (if possiblel)
        /// </summary>
        void Decrement();

        /// <summary>
        /// Text shown by the undo function after an increment or decrement.
        /// </summary>
        string UndoText { get; }
    }
}
