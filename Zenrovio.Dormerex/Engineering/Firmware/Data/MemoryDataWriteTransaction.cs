/*
 * Carries what a memory write needs: the ids of the RAM blocks to write, the memory block data
 * collection, the live physical blocks, the RAM/EEPROM map and whether RAM should be committed to
 * EEPROM. Unlike the read transaction, it makes no copies; the constructor stores the caller's
 * objects as given, so changes made to them afterward show through these properties.
 */
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
	public class MemoryDataWriteTransaction : IMemoryWriteTransaction
	{
		#region private fields

		private IMemoryBlockDataCollection m_memoryBlocks;
	    private bool m_commitToEeprom;

        private MemoryTypeID[] m_blocksToWriteById;
        private IMemoryBlockMap m_RamEepromSpecification;
		#endregion private fields

		#region constructor

		/// <summary>
		/// Internal, so only this assembly can create one. No argument is checked, so null values
		/// are stored and returned as they are.
		/// </summary>
		internal MemoryDataWriteTransaction(MemoryTypeID[] capturedRamBlocks, IMemoryBlockDataCollection memoryBlocks, PhysicalMemoryBlockCollectionNew liveMemoryBlocks,IMemoryBlockMap ramEepromMap, bool commitToEeprom)
		{
            m_blocksToWriteById = capturedRamBlocks;
			m_memoryBlocks = memoryBlocks;
            m_RamEepromSpecification = ramEepromMap;
            m_commitToEeprom = commitToEeprom;

            LiveMemoryBlocks = liveMemoryBlocks;
		}

		#endregion constructor

		#region property methods

		public string[] BlocksToWrite { get; private set; }
		public MemoryBlockCollection MemoryBlocks { get; private set; }
		public Dictionary<string, string> RamEepromMap { get; private set; }

	    /// <summary>
	    /// Reports the flag given to the constructor; nothing in this class acts on it.
	    /// </summary>
	    public bool CommitRamToEeprom { get { return m_commitToEeprom; } }

        /// <summary>
        /// I return the ids of the memory blocks that are to be written.
        /// </summary>
        public MemoryTypeID[] BlocksToWriteByID { get { return m_blocksToWriteById; } }

        public IMemoryBlockDataCollection MemoryBlockCollection 
		{ 
			get  {
			    return m_memoryBlocks; } 
		}

        public IMemoryBlockMap RamEepromSpecification
        {
            get { return m_RamEepromSpecification; }
        }

        #endregion property methods	

		
        public PhysicalMemoryBlockCollectionNew LiveMemoryBlocks { get; set; }
    }
}
