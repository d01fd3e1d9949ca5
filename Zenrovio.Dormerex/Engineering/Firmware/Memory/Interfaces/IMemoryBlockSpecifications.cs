using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    public interface IMemoryBlockSpecification
    {
        /// <summary>
        /// Indicates the block has allocated memory
        /// </summary>
        bool Allocated { get; }

        MemoryTypeID MemoryType { get; }

        string MemoryName { get;}

        MemoryGroupID MemoryGroup { get; }

        /// <summary>
        /// Get the size of the memory blocks (in bytes)
        /// </summary>
        uint Length { get;  }

        int BufferLengthInWords { get; }

        uint BaseInstrumentAddress { get; }

        uint DeviceAddress { get;  }

        int BitsPerWord { get; }

        bool IsBigEndian { get; }

        uint VirtualAddress { get; }

        string Description { get; }

        /// <summary>
        /// Get the RAM equivalent of the block (returns NONE if no RAM equivalent)
        /// </summary>
        MemoryTypeID ParentMemoryType { get; }


        uint CalcByteAddress(uint dspAddress);
    }

    public interface IMemoryBlockSpecifications
    {
        /// <summary>
        /// Returns the list itself, so a change made through it is seen by every later reader.
        /// </summary>
        List<MemoryTypeID> MemoryTypes { get; }

        IMemoryBlockSpecification GetMemoryBlockSpecification(MemoryTypeID memType);
    }
}
