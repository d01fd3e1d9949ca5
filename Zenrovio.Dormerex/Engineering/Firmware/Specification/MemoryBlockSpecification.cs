using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// Layout of one memory block. A block without a parent (ParentMemoryType NotDefined or None)
    /// holds its own bytes; any other block is a window onto its parent, starting at
    /// BaseInstrumentAddress, which counts in the parent's words.
    /// </summary>
    public class MemoryBlockSpecification : IMemoryBlockSpecification
    {
        public MemoryBlockSpecification()
        {
            BitsPerWord = 16;
            IsBigEndian = true;
            DeviceAddress = 64;
            ParentMemoryType = MemoryTypeID.NotDefined;
            Description = string.Empty;
        }

        public bool Allocated
        {
            get { return ParentMemoryType == MemoryTypeID.NotDefined || ParentMemoryType == MemoryTypeID.None; }
        }

        public MemoryTypeID MemoryType { get; set; }

        public string MemoryName { get; set; }

        public MemoryGroupID MemoryGroup { get; set; }

        /// <summary>
        /// Size of the block in bytes.
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// Words in the block; a trailing partial word counts as one.
        /// </summary>
        public int BufferLengthInWords
        {
            get { return (int)(((long)Length * 8 + BitsPerWord - 1) / BitsPerWord); }
        }

        public uint BaseInstrumentAddress { get; set; }

        public uint DeviceAddress { get; set; }

        public int BitsPerWord { get; set; }

        public bool IsBigEndian { get; set; }

        public uint VirtualAddress { get; set; }

        public string Description { get; set; }

        public MemoryTypeID ParentMemoryType { get; set; }

        /// <summary>
        /// Key of the definition file this block was loaded from.
        /// </summary>
        public string SourceKey { get; set; }

        /// <summary>
        /// Byte index in the block's buffer of an absolute word address (one that includes
        /// BaseInstrumentAddress).
        /// </summary>
        public uint CalcByteAddress(uint dspAddress)
        {
            return (uint)(((dspAddress - BaseInstrumentAddress) * BitsPerWord) / 8);
        }

        /// <summary>
        /// The parent word address, relative to the parent's base, of a word address of this
        /// block. With different word widths only the offset inside the block is scaled: a 24-bit
        /// block at base 0 over a 16-bit parent maps address 3 to 72/16 = 4.
        /// </summary>
        public uint CalcParentAddress(uint address, IMemoryBlockSpecification parentSpecification)
        {
            uint parentAddress = address + BaseInstrumentAddress;
            if (BitsPerWord != parentSpecification.BitsPerWord)
            {
                parentAddress = (uint)((BitsPerWord * address) / parentSpecification.BitsPerWord) + BaseInstrumentAddress;
            }
            return parentAddress - parentSpecification.BaseInstrumentAddress;
        }

        public override string ToString()
        {
            return MemoryName;
        }
    }
}
