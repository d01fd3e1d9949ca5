namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the text displayed by the "undo" functionality when executed for an adjustment.
    /// </summary>
    public enum UndoTextType
    {
        /// <summary>
        /// Show the text as an adjustment that can be either incremented or decremented.
        /// </summary>
        IncreaseDecrease = 0,

        /// <summary>
        /// Show the text as an adjustment that can be either incremented or decremented with a following colon (used with underline text field).
        /// </summary>
        IncreaseDecreaseWithColon,

        /// <summary>
        /// Show the text as an enabling/disabling adjustment.
        /// </summary>
        EnableDisable,

        /// <summary>
        /// Display no text for the undo function.
        /// </summary>
        NoActionText,
        // Undo text kind the Tatra adjustments name (value kept apart from the other additions).
        RemoteControl = 1200
    }
}
