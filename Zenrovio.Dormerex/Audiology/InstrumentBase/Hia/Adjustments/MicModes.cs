namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the ear-to-ear phone streaming microphone gain adjustment.
    /// </summary>
    public enum MicModes
    {
        AudioOnly = 0,
        DualModeDA = 1
    }
}
