namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Identifies a memory block of the firmware (a memory, a register set, an identity area).
    /// The firmware definition of each platform says which of these it holds.
    /// </summary>
    public enum MemoryTypeID
    {
    }
}
