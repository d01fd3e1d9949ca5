using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// The firmware memory that holds the parameters of a memory index.
    /// </summary>
    public static class MemoryIndexExtensions
    {
        public static MemoryTypeID GetFirmwareMemory(this int memoryIndex)
        {
            return CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
        }
    }
}
