namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// These enumerations are only valid values for the third byte of the data returned by the output power status command (SSI_CF50_SEND_PO_STATUS)
    /// </summary>
    public enum PowerOffReason
    {
        /// <summary>
        /// The values are the exact bytes reported by the device, so do not renumber them.
        /// </summary>
        IdleTimeElapsed = 1,
        InsertedInCharger = 2,
        PowerKeyPressed = 3,
        SystemPowerOffCalled = 4,
        Unknown = 5
    }
}
