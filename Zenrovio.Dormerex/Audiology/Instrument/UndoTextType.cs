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
        Adjustment = 1100,
        AdjustmentNameSideLabel = 1101,
        AdjustmentValueToString = 1102,
        AttackRelease = 1103,
        ColonDelineated = 1104,
        Default = 1105,
        GenericAdjustment = 1106,
        GenericImproveSound = 1107,
        GenericOfAdjustment = 1108,
        IdentifiesGroup = 1109,
        IncludesOnOff = 1110,
        IncludesSetting = 1111,
        Level = 1112,
        None = 1113,
        On_Off = 1114,
        PrefixOnly = 1115,
        Tag = 1116,
        ToggleUndo = 1117,
        UndoTextType_Attack_Time = 1118,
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
        // Undo text kind the Tatra adjustments name (value kept apart from the other additions).
        RemoteControl = 1200,
        // Names the Opal files use.
        UseBaseText = 22000,
        IndividualBased = 22001,
        Success = 22002,
        enableAction = 22003
    }
}
