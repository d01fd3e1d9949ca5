/*
 * Gives the HIA adjustments an enum key whose member names double as lookup strings. Through
 * ToString(), a member's name, not its number, is what finds the adjustment.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The HIA adjustments that are looked up by identifier: ToString() gives the name under
    /// which the instrument, memory or channel keeps the adjustment.
    /// </summary>
    public enum AdjustmentID
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, so this one is 0 and
        /// WidebandOCLPlusEnabled is 32. Renaming any member changes the string its ToString()
        /// returns.
        /// </summary>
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
        /// <summary>
        /// LowThreshold, MaxOutput and QuietGainReduction match AdjustmentTag constants of the same
        /// value, so a rename here must be matched there.
        /// </summary>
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
        WidebandOCLPlusEnabled,
    }
}
