/*
 * Holds one read transaction: the names of blocks read, the block data collection, a name map from
 * RAM to EEPROM blocks and an update flag. The MemoryTypeID constructor turns IDs into names
 * through MemoryBlockDefinition.GetMemoryTypeName, while the string constructor keeps the caller's
 * array and dictionary by reference, so the caller's later changes show through. All state is set
 * in the constructors and the properties only read it.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    public class MemoryBlockReadTransaction : IMemoryReadTransaction
    {
        private string[] m_blocksRead;
        private IMemoryBlockDataCollection m_memoryBlocks;
        private Dictionary<string, string> m_ramEepromDictionary;
        private bool m_updateEEPROMState;

        public string[] BlocksRead
        {
            get { return m_blocksRead; }
        }

        public MemoryBlockCollection MemoryBlocks
        {
            get
            {
                // Both constructors store a MemoryBlockCollection, so this returns that same
                // object, or null when null was passed in.
                return (m_memoryBlocks is MemoryBlockCollection) ? (MemoryBlockCollection)m_memoryBlocks : null;
            }
        }

        public Dictionary<string, string> RamEepromMap
        {
            get { return m_ramEepromDictionary; }
        }

        public bool UpdateEEPROMState
        {
            get { return m_updateEEPROMState; }
        }

        public MemoryBlockReadTransaction(MemoryTypeID[] blocksRead, MemoryBlockCollection memoryBlocks, Dictionary<MemoryTypeID, MemoryTypeID> ramEepromMap, bool updateEEPROMState)
        {
            // The name array has the same length and order as the ID array; an empty array gives
            // an empty result.
            m_blocksRead = new string[blocksRead.Length];
            for (int i = 0; i < blocksRead.Length; i++)
            {
                m_blocksRead[i] = MemoryBlockDefinition.GetMemoryTypeName(blocksRead[i]);
            }

            m_memoryBlocks = memoryBlocks;

            m_ramEepromDictionary = new Dictionary<string,string>();
            // Each RAM ID key becomes its name and maps to the name of its EEPROM ID; if two IDs
            // give the same name, Add throws ArgumentException.
            foreach(MemoryTypeID ramMem in ramEepromMap.Keys)
            {
                m_ramEepromDictionary.Add(MemoryBlockDefinition.GetMemoryTypeName(ramMem), MemoryBlockDefinition.GetMemoryTypeName(ramEepromMap[ramMem]));
            }

            m_updateEEPROMState = updateEEPROMState;
        }

        public MemoryBlockReadTransaction(string[] blocksRead, MemoryBlockCollection memoryBlocks, Dictionary<string, string> ramEepromMap, bool updateEEPROMState)
        {
            // No copy is made here, unlike the other constructor, which builds a new array and
            // dictionary.
            m_blocksRead = blocksRead;

            m_memoryBlocks = memoryBlocks;

            m_ramEepromDictionary = ramEepromMap;

            m_updateEEPROMState = updateEEPROMState;
        }

        #region IMemoryReadTransaction Members

        public MemoryTypeID[] BlocksReadByID
        {
            get
            {
                return null;
            }
        }

        public IMemoryBlockDataCollection MemoryBlockCollection
        {
            get { return m_memoryBlocks; }
        }

        public IMemoryBlockMap RamEepromSpecification
        {
            get { return null; }
        }
        #endregion
    }
}
