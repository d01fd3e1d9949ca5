using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Interface for objects that will use MemoryBlocks.  This interface is meant to
    /// indicate a class contains MemoryBlocks, and is an object that the Memory Module
    /// will be capable of passing blocks to.
    /// </summary>
    public interface IMemoryBlockUpdater
    {
        /// <summary>
        /// The UpdateMemory block method is for when a new Memory Module is set in a
        /// MemoryBlock User;  This method is how the instance will receive the updated
        /// references to MemoryBlocks
        /// </summary>
        void UpdateMyMemory();
    }
}
