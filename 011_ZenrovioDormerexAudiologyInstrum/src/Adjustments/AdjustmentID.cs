namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Identifies an HIA adjustment; the member's name is the name the adjustment is kept under.
    /// </summary>
    public enum AdjustmentID
    {
        BalanceHomeIndicatorTonesEnabled,
        BalanceHomeIndicatorTonesLevel,
        BalanceMaxIndicatorTonesEnabled,
        BalanceMaxIndicatorTonesLevel,
        BalanceMinIndicatorTonesEnabled,
        BalanceMinIndicatorTonesLevel,
        BalanceStepIndicatorTonesEnabled,
        BalanceStepIndicatorTonesLevel,
        DigitalBalanceControlEnabled,
        DigitalVolumeControlEnabled,
        GestureExtendedPress,
        GestureRotate,
        GestureShortPress,
        LowThreshold,
        MaxOutput,
        PhysicalVolumeControl,
        PhysicalVolumeControlEnabled,
        QuietGainReduction,
        VCDecreaseBeepTonesEnabled,
        VCDecreaseBeepTonesFrequency,
        VCDecreaseBeepTonesLevel,
        VCIncreaseBeepTonesEnabled,
        VCIncreaseBeepTonesFrequency,
        VCIncreaseBeepTonesLevel,
        VCIntermediateBeepTonesEnabled,
        VCIntermediateBeepTonesLevel,
        VCMaxBeepTonesEnabled,
        VCMaxBeepTonesLevel,
        VCMinBeepTonesEnabled,
        VCMinBeepTonesLevel,
        VolumeControlBeepTonesEnabled,
        VolumeControlBeepTonesLevel,
        WidebandOCLPlusEnabled
    }
}
