namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Name of the volume control max beep tones level adjustment. Instruments with separate
    /// increment and decrement beep tones register its decrement variant as this name plus
    /// "_Decrement".
    /// </summary>
    public static class VolumeControlMaxBeepTonesLevelAdjustment
    {
        public const string AdjustmentName = "VolumeControlMaxBeepTonesLevel";
    }
}
