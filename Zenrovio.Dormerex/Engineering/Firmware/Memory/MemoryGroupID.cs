namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// The memory space a block lives in. Values are stored by number in exported image files.
    /// </summary>
    public enum MemoryGroupID
    {
        None = 0,
        PRAM = 1,
        XRAM = 2,
        YRAM = 3
    }
}
