using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    /// <summary>
    /// Pairs of memory types, e.g. each RAM block and the EEPROM block it is stored in.
    /// </summary>
    public interface IMemoryBlockMap : IDictionary<MemoryTypeID, MemoryTypeID>
    {
    }
}
