using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// This interface provides read access to the memory module. It effectively represents
    /// a read transaction for purposes of logging (only for production read transactions, 
    /// not general reads allowed by engineering platform)
    /// </summary>
    public interface IMemoryReadTransaction
    {
        /// <summary>
        /// Blocks and the RAM-to-EEPROM map appear twice, once by name and once by MemoryTypeID.
        /// </summary>
        string[] BlocksRead { get;}

        MemoryBlockCollection MemoryBlocks { get;}

        Dictionary<string, string> RamEepromMap { get;}

        bool UpdateEEPROMState { get; }

        /// <summary>
        /// Can be null: MemoryBlockReadTransaction returns null here and for
        /// RamEepromSpecification. Use BlocksRead and RamEepromMap with it.
        /// </summary>
        MemoryTypeID[] BlocksReadByID { get; }

        IMemoryBlockDataCollection MemoryBlockCollection { get; }

        IMemoryBlockMap RamEepromSpecification { get; }
    }
}
