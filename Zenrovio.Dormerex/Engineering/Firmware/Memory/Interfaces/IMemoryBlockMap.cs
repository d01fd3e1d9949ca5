using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    /// <summary>
    /// Maps each RAM memory block to the EEPROM block it is stored in.
    /// </summary>
    public interface IMemoryBlockMap : IDictionary<MemoryTypeID, MemoryTypeID>
    {
    }
}
