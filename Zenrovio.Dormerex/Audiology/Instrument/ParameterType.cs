namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines whether a memory parameter is memory specific or not. A system parameter is one which does
    /// not vary by memory.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>System parameter (not memory specific)</summary>
        System = 0,

        /// <summary>Parameter is memory specific</summary>
        MemorySpecific,

        /// <summary>Parameter is learned by the instrument while it is worn (trained)</summary>
        Trained = 22000,
        // Kinds the Opal adjustments name.
        ParameterDefinition = 22001,
        Firmware = 22002,
        Live = 22003
    }
}
