namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Enum to describe commands to the Instrument Interface Objects
    /// </summary>
    public enum InstrumentOperation
    {
        /// <summary>
        /// Operations that can be requested from an instrument interface. None of them is given an
        /// explicit value, so the values follow declaration order starting at 0 (Detect).
        /// </summary>
        Detect,
        Identify,
        Read,
        RealTimeDataStart,
        RealTimeDataStop,
        WriteToVolatileOnly,
        WriteToVolatileAndNonVolatile,
        InitiateWirelessConnection
    }
}
