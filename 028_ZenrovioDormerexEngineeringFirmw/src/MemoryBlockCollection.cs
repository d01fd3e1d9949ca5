using System;
using System.Collections;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// The memory block definitions of one firmware definition, keyed by memory id. Blocks added
    /// here find their parent blocks through this collection, and a block whose MemoryType changes
    /// is filed again under its new id.
    /// </summary>
    public class MemoryBlockCollection : IMemoryBlockDataCollection, IMemoryBlockSpecifications, IEnumerable<MemoryBlockDefinition>
    {
        private readonly Dictionary<int, MemoryBlockDefinition> _blocks = new Dictionary<int, MemoryBlockDefinition>();
        // Kept in the order blocks were added; MemoryTypes hands out this list itself.
        private readonly List<MemoryTypeID> _memoryTypes = new List<MemoryTypeID>();

        public int Count
        {
            get { return _blocks.Count; }
        }

        /// <summary>
        /// Adds the block and makes this collection its ParentCollection. A block with the same id
        /// replaces the one held.
        /// </summary>
        public void Add(MemoryBlockDefinition block)
        {
            if (block == null)
                throw new ArgumentNullException("block");

            MemoryBlockDefinition previous;
            if (_blocks.TryGetValue(block.MemoryID, out previous) && !ReferenceEquals(previous, block))
            {
                previous.MemoryBlockIdChanged -= Block_MemoryBlockIdChanged;
            }
            else if (!_blocks.ContainsKey(block.MemoryID))
            {
                _memoryTypes.Add(block.MemoryType);
            }
            _blocks[block.MemoryID] = block;
            block.ParentCollection = this;
            block.MemoryBlockIdChanged -= Block_MemoryBlockIdChanged;
            block.MemoryBlockIdChanged += Block_MemoryBlockIdChanged;
        }

        public bool Remove(MemoryBlockDefinition block)
        {
            if (block == null || !_blocks.ContainsKey(block.MemoryID) || !ReferenceEquals(_blocks[block.MemoryID], block))
                return false;
            _blocks.Remove(block.MemoryID);
            _memoryTypes.Remove(block.MemoryType);
            block.MemoryBlockIdChanged -= Block_MemoryBlockIdChanged;
            return true;
        }

        public MemoryBlockDefinition Find(MemoryTypeID memType)
        {
            return Find((int)memType);
        }

        /// <summary>
        /// Returns null for an id that no block in the collection has.
        /// </summary>
        public MemoryBlockDefinition Find(int memoryId)
        {
            MemoryBlockDefinition block;
            _blocks.TryGetValue(memoryId, out block);
            return block;
        }

        /// <summary>
        /// Finds a block by its memory name; a name that maps to no memory id finds nothing.
        /// </summary>
        public MemoryBlockDefinition Find(string memoryName)
        {
            if (string.IsNullOrEmpty(memoryName))
                return null;
            foreach (MemoryBlockDefinition block in _blocks.Values)
            {
                if (block.MemoryName == memoryName)
                    return block;
            }
            int id = MemoryBlockDefinition.GetIdOfMemoryString(memoryName);
            return (id == -1) ? null : Find(id);
        }

        /// <summary>
        /// Copies the data of one block onto another of the same size and word width.
        /// </summary>
        public void Copy(MemoryTypeID sourceMemType, MemoryTypeID destMemType)
        {
            Copy(sourceMemType, destMemType, false);
        }

        /// <summary>
        /// Copies the data of one block onto another; with copyInstrumentState the destination also
        /// takes the source's instrument copy and known flags, as when the instrument itself
        /// copied the block.
        /// </summary>
        public void Copy(MemoryTypeID sourceMemType, MemoryTypeID destMemType, bool copyInstrumentState)
        {
            Copy(Find(sourceMemType), Find(destMemType), copyInstrumentState);
        }

        public void Copy(string sourceMemName, string destMemName, bool copyInstrumentState)
        {
            Copy(Find(sourceMemName), Find(destMemName), copyInstrumentState);
        }

        private static void Copy(MemoryBlockDefinition source, MemoryBlockDefinition dest, bool copyInstrumentState)
        {
            if (source == null || dest == null)
                throw new EngineeringException("MemoryBlockCollection.Copy: Memory block id not found");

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

        #region IMemoryBlockDataCollection

        /// <summary>
        /// Definition blocks are made when the definition is loaded, so this only finds them.
        /// </summary>
        public IMemoryBlockData CreateOrFind(MemoryTypeID memType)
        {
            return Find(memType);
        }

        #endregion

        #region IMemoryBlockSpecifications

        public List<MemoryTypeID> MemoryTypes
        {
            get { return _memoryTypes; }
        }

        public IMemoryBlockSpecification GetMemoryBlockSpecification(MemoryTypeID memType)
        {
            return Find(memType);
        }

        #endregion

        public IEnumerator<MemoryBlockDefinition> GetEnumerator()
        {
            return _blocks.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Block_MemoryBlockIdChanged(object sender, MemoryBlockIdChangedEventArgs e)
        {
            MemoryBlockDefinition block = (MemoryBlockDefinition)sender;
            MemoryBlockDefinition held;
            if (_blocks.TryGetValue(e.OldIdentifier, out held) && ReferenceEquals(held, block))
            {
                _blocks.Remove(e.OldIdentifier);
                _memoryTypes.Remove((MemoryTypeID)e.OldIdentifier);
            }
            _blocks[e.NewIdentifier] = block;
            if (!_memoryTypes.Contains(block.MemoryType))
                _memoryTypes.Add(block.MemoryType);
        }
    }
}
