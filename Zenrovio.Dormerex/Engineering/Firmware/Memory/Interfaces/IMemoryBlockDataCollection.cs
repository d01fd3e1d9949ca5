/*
 * Declares lookup of block data by memory type and a copy between two memory types.
 */
using System;
using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    public interface IMemoryBlockDataCollection
    {
        IMemoryBlockData CreateOrFind(MemoryTypeID memType);

        void Copy(MemoryTypeID sourceMemType, MemoryTypeID destMemType);
    }
}
