/*
 * Holds one write transaction: the block names to write, the block data, a RAM to EEPROM map kept
 * both as names and as an IMemoryBlockMap of IDs, and a commit flag. Both constructors finish by
 * converting the name map with ConvertToMemoryBlockMap, so each name is looked up in
 * MemoryTypeIDStrings. The ID constructor goes from ID to name and back to ID; the string
 * constructor keeps the caller's array and dictionary by reference.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    class MemoryBlockWriteTransaction : IMemoryWriteTransaction
    {
        string[] m_blocksToWrite;
        IMemoryBlockDataCollection m_memoryBlocks;
        Dictionary<string, string> m_stringRamEepromMapDictionary;
        /// <summary>
        /// Built once from the name map in the constructor and never rebuilt afterwards.
        /// </summary>
        IMemoryBlockMap m_ramEePromMapDictionary;
        bool m_commitToEeprom;

        public string[] BlocksToWrite
        {
            get { return m_blocksToWrite; }
        }

        public MemoryBlockCollection MemoryBlocks
        {
            get
            {
                return (m_memoryBlocks is MemoryBlockCollection) ? (MemoryBlockCollection)m_memoryBlocks : null;
            }
        }

        public Dictionary<string, string> RamEepromMap
        {
            get { return m_stringRamEepromMapDictionary; }
        }

        public bool CommitRamToEeprom
        {
            get { return m_commitToEeprom; }
        }

        internal MemoryBlockWriteTransaction(string[] capturedRamBlocks, MemoryBlockCollection memoryBlocks, Dictionary<string, string> ramEepromMap, bool commitToEeprom)
        {
            m_blocksToWrite = capturedRamBlocks;

            m_memoryBlocks = memoryBlocks;

            m_stringRamEepromMapDictionary = ramEepromMap;
            
            // A null ramEepromMap throws here when the loop in the extension reads it; later
            // changes to the caller's dictionary show in RamEepromMap but not in
            // RamEepromSpecification.
            m_ramEePromMapDictionary = m_stringRamEepromMapDictionary.ConvertToMemoryBlockMap();

            m_commitToEeprom = commitToEeprom;
        }

        internal MemoryBlockWriteTransaction(MemoryTypeID[] capturedRamBlocks, MemoryBlockCollection memoryBlocks, Dictionary<MemoryTypeID, MemoryTypeID> ramEepromMap, bool commitToEeprom)
        {
            m_blocksToWrite = new string[capturedRamBlocks.Length];
            // Keeps the order and length of capturedRamBlocks, one name per ID.
            for (int i = 0; i < capturedRamBlocks.Length; i++)
            {
                m_blocksToWrite[i] = MemoryBlockDefinition.GetMemoryTypeName(capturedRamBlocks[i]);
            }

            m_memoryBlocks = memoryBlocks;

            m_commitToEeprom = commitToEeprom;

            // Must be filled before the conversion below, which reads this dictionary; names
            // repeated across keys make Add throw.
            m_stringRamEepromMapDictionary = new Dictionary<string, string>();
            foreach (MemoryTypeID ramMem in ramEepromMap.Keys)
            {
                m_stringRamEepromMapDictionary.Add(MemoryBlockDefinition.GetMemoryTypeName(ramMem), MemoryBlockDefinition.GetMemoryTypeName(ramEepromMap[ramMem]));
            }

            m_ramEePromMapDictionary = m_stringRamEepromMapDictionary.ConvertToMemoryBlockMap();
        }

        #region IMemoryWriteTransaction Members

        public MemoryTypeID[] BlocksToWriteByID
        {
            get { throw new NotImplementedException("Only supported for new objects"); }
        }

        public IMemoryBlockDataCollection MemoryBlockCollection
        {
            get { return m_memoryBlocks; }
        }

        public IMemoryBlockMap RamEepromSpecification
        {
            // Gives the ID form of the same pairs that RamEepromMap gives as names.
            get { return m_ramEePromMapDictionary; }
        }
        #endregion
    }
}
