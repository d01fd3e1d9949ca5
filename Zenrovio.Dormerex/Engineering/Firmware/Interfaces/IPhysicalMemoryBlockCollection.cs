/*
 * Records, for each memory block, what the instrument's memory was last known to hold. Modified
 * and unknown locations can then be found by address, by range or for a whole block. Data moves
 * through transactions. A write transaction is captured from chosen RAM blocks, and if it fails it
 * is handed back to restore the recorded state. A read transaction is created first and then
 * applied to the firmware data.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// What is known of the instrument's own memory: the last data written to or read from it,
    /// which of it is known, and the transactions that move data between it and the firmware data.
    /// </summary>
    public interface IPhysicalMemoryBlockCollection
    {
        /// <summary>
        /// Offsets and length are in bytes: length bytes starting at srcbyteOffset in srcbuffer go
        /// to byteOffset in the block.
        /// </summary>
        void SetDataRange(IMemoryBlockData memBlock, int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length);

        List<MemoryRange> FindModifiedRanges(IMemoryBlockData memBlock);

        MemoryRange FindSmallestModifiedRange(IMemoryBlockData memBlock);

        bool IsLocationDirty(IMemoryBlockData memBlock, uint address);

        bool IsLocationStateKnown(IMemoryBlockData memBlock, uint address);

        bool IsBlockStateKnown(IMemoryBlockData memBlock);

        void UpdateInstrumentState(IMemoryBlockData memBlock, int byteOffset, int length, bool forceWrite);

        /// <summary>
        /// This overload performs the same update as the one above, but takes the span as a
        /// MemoryRange instead of a byte offset and length.
        /// </summary>
        void UpdateInstrumentState(IMemoryBlockData memBlock, MemoryRange range, bool forceWrite);

        bool IsDataModified(IMemoryBlockData memBlock);

        /// <summary>
        /// Takes the transaction that CaptureWriteTransaction produced, after that transaction
        /// fails.
        /// </summary>
        void RestoreInstrumentStateGivenFailedTransaction(IFirmwareData fwDef, IMemoryWriteTransaction failedTransaction);

        IMemoryWriteTransaction CaptureWriteTransaction(IFirmwareData fwDef, MemoryTypeID[] ramBlocksToCapture, WriteTransactionTarget transactionTarget, bool forceWrite);

        IMemoryReadTransaction CreateReadTransaction(IFirmwareData fwdef, MemoryTypeID[] blocksToRead, bool updateEEPROMState);

        /// <summary>
        /// blocksToApplyReadToMap defaults to null, so callers without a mapping can omit it. Its
        /// type pairs each memory type with an array of memory types.
        /// </summary>
        void ApplyReadTransaction(IFirmwareData fwdef, IMemoryReadTransaction memoryReadTransaction, IDictionary<MemoryTypeID, MemoryTypeID[]> blocksToApplyReadToMap = null);

        /// <summary>
        /// Both block types are looked up in the memBlocks collection that is passed in.
        /// </summary>
        void Copy(IMemoryBlockDataCollection memBlocks, MemoryTypeID sourceType, MemoryTypeID destType);

        byte[] GetInstrumentDataRange(IMemoryBlockData memBlock, int startAddress, int lengthOfRange);
    }
}
