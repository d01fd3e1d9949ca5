using System;
using System.Collections;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// The memory block definitions of one instrument, keyed by memory id. A block added here
    /// finds its parent block through this collection.
    /// </summary>
    public class MemoryBlockCollection : IMemoryBlockDataCollection, IMemoryBlockSpecifications, IEnumerable<MemoryBlockDefinition>
    {
        private readonly Dictionary<int, MemoryBlockDefinition> _blocks = new Dictionary<int, MemoryBlockDefinition>();

        public int Count
        {
            get { return _blocks.Count; }
        }

        /// <summary>
        /// Adds the block, replacing one of the same id, and makes this its parent collection.
        /// </summary>
        public void Add(MemoryBlockDefinition block)
        {
            block.ParentCollection = this;
            _blocks[block.MemoryID] = block;
        }

        public MemoryBlockDefinition Find(MemoryTypeID memType)
        {
            return Find((int)memType);
        }

        /// <summary>
        /// Returns the block of the id, or null when there is none.
        /// </summary>
        public MemoryBlockDefinition Find(int memoryId)
        {
            MemoryBlockDefinition block;
            _blocks.TryGetValue(memoryId, out block);
            return block;
        }

        /// <summary>
        /// Returns the block of the memory name, or null when there is none.
        /// </summary>
        public MemoryBlockDefinition Find(string memoryName)
        {
            if (string.IsNullOrEmpty(memoryName))
            {
                return null;
            }
            foreach (MemoryBlockDefinition block in _blocks.Values)
            {
                if (block.MemoryName == memoryName)
                {
                    return block;
                }
            }
            return null;
        }

        /// <summary>
        /// The blocks are defined when the collection is loaded, so this finds the block of the
        /// type; null when the type is not defined.
        /// </summary>
        public IMemoryBlockData CreateOrFind(MemoryTypeID memType)
        {
            return Find(memType);
        }

        public void Copy(MemoryTypeID sourceMemType, MemoryTypeID destMemType)
        {
            Copy(sourceMemType, destMemType, false);
        }

        /// <summary>
        /// Copies the data words of one block into another of the same size; with
        /// copyInstrumentState the copy of the instrument's memory and which of it is known are
        /// copied too.
        /// </summary>
        public void Copy(MemoryTypeID sourceMemType, MemoryTypeID destMemType, bool copyInstrumentState)
        {
            MemoryBlockDefinition source = Find(sourceMemType);
            MemoryBlockDefinition dest = Find(destMemType);

            if (source == null || dest == null)
            {
                throw new EngineeringException("MemoryBlockCollection.Copy: Memory block id not found");
            }

            source.CopyTo(dest);

            if (copyInstrumentState && source.Length == dest.Length)
            {
                int length = (int)source.Length;
                byte[] instrumentData = new byte[length];
                source.GetInstrumentDataRange(0, ref instrumentData, 0, length);
                dest.SetInstrumentDataRange(0, instrumentData, 0, length);
                dest.SetInstrumentKnownRange(source.GetInstrumentKnownRange(0, length), 0, length);
            }
        }

        /// <summary>
        /// Copy by memory names, as the string-keyed RAM to EEPROM maps name the blocks.
        /// </summary>
        public void Copy(string sourceMemName, string destMemName, bool copyInstrumentState)
        {
            MemoryBlockDefinition source = Find(sourceMemName);
            MemoryBlockDefinition dest = Find(destMemName);

            if (source == null || dest == null)
            {
                throw new EngineeringException("MemoryBlockCollection.Copy: Memory block not found");
            }

            Copy(source.MemoryType, dest.MemoryType, copyInstrumentState);
        }

        /// <summary>
        /// The memory types of the blocks, in id order.
        /// </summary>
        public List<MemoryTypeID> MemoryTypes
        {
            get
            {
                List<MemoryTypeID> types = new List<MemoryTypeID>();
                foreach (MemoryBlockDefinition block in _blocks.Values)
                {
                    types.Add(block.MemoryType);
                }
                types.Sort();
                return types;
            }
        }

        public IMemoryBlockSpecification GetMemoryBlockSpecification(MemoryTypeID memType)
        {
            return Find(memType);
        }

        public IEnumerator<MemoryBlockDefinition> GetEnumerator()
        {
            return _blocks.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
