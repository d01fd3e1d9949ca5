namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The two positions of an enable adjustment (an indicator's or a feature's on/off switch).
    /// </summary>
    public enum HIAEnableAdjustment
    {
        Disabled = 0,
        Enabled = 1
    }
}
