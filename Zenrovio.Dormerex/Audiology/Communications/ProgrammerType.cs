namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// The type of programmer supported by this software
    /// </summary>
    // The underlying type is 'int' so the enum value can be assigned directly to an 'int'
    // parameter without connverting it.  This allows us to pass this value through the
    // programmer RPC interface (IHardwareProgrammer) to the programming service.
    public enum ProgrammerType
    {
        /// <summary>
        /// These values are passed across the RPC boundary as plain ints, so each position is part
        /// of the contract. Inserting or reordering members shifts every value after that point.
        /// Undefined is 0.
        /// </summary>
        Undefined,
        HIPRO,
        Noahlink,
        CompactFlash2,
        USBWirelessProgrammer,
        SpeedPortProgrammer,
        TurboHIPRO,
        BLEProgrammer,
        BLEDualProgrammer,
        NoahlinkWireless,        
    }
}
