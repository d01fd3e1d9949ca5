namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Firmware values of the dynamic advantage (TRAMPMODE) mode that leave the advantage unfixed.
    /// </summary>
    public enum DynamicAdvantageMode
    {
        Unfixed5 = 5,
        Unfixed7 = 7
    }
}
