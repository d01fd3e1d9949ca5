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
        AdjustmentNoModuleUpdate = 4402,
        AfterAdjusted = 4403,
        DefinedText = 4405,
        GainReductionAdjustments = 4406,
        LiteralCut = 4408,
        Logics = 4409,
        NotApplicable = 4410,
        On = 4411,
        PROPER_NAME_PROPER_UNITS = 4413,
        Position = 4414,
        UNDOCHANGE = 4415,
        UpdatingParameters = 4416,
    }
}
