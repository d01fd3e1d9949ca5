using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// This inteface allows for write transations for the MemoryModule.  
    /// </summary>
    public interface IMemoryWriteTransaction
    {
        /// <summary>
        /// List of blocks that will be written.
        /// </summary>
        string[] BlocksToWrite { get; }

        /// <summary>
        /// Memory block collection for purposes of data transfer.
        /// </summary>
        MemoryBlockCollection MemoryBlocks { get;}

        /// <summary>
        /// Ram Eeprom dictionary.
        /// </summary>
        Dictionary<string, string> RamEepromMap { get;}

        /// <summary>
        /// Commit to EEPROM indicator.  This is <c>true</c> to
        /// write captured ram blocks to EEPROM blocks. 
        /// </summary>
        bool CommitRamToEeprom { get; }

        /// <summary>
        /// MemoryBlockWriteTransaction throws NotImplementedException here, so callers holding it
        /// should use BlocksToWrite.
        /// </summary>
        MemoryTypeID[] BlocksToWriteByID { get; }

        IMemoryBlockDataCollection MemoryBlockCollection { get; }

        /// <summary>
        /// The same pairs as RamEepromMap, keyed by ID. MemoryBlockWriteTransaction converts them
        /// once, when it is constructed.
        /// </summary>
        IMemoryBlockMap RamEepromSpecification { get; }
    }
}
