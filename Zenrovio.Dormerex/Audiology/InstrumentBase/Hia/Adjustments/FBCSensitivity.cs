namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the feedback cancellation sensitivity adjustment.
    /// </summary>
    public enum FBCSensitivity
    {
        LowSensitivity = 0,
        HighSensitivity = 1
    }
}
