using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// This is the old instrument memory bank manager, kept to support legacy codebases.
    /// Deprecated
    /// </summary>
    public class PhysicalMemoryBlockCollectionOld : IPhysicalMemoryBlockCollection
    {
        /// <summary>
        /// Sets a range of byte values onto the instrument memory bank.
        /// </summary>
        /// <param name="memBlock">The memory block doing the operation.</param>
        /// <param name="byteOffset">The byte address of the beginning of the instrument memory range.</param>
        /// <param name="srcbuffer">The data buffer containing data to copy to the instrument memory.</param>
        /// <param name="srcbyteOffset">The byte address of the beginning of the data buffer.</param>
        /// <param name="length">The number of bytes to copy to the instrument.</param>
        public virtual void SetDataRange(IMemoryBlockData memBlock, int byteOffset, byte[] srcbuffer,
            int srcbyteOffset, int length)
        {
            ((MemoryBlockDefinition)memBlock).SetDataRange(byteOffset, srcbuffer, srcbyteOffset, length, true);
        }
        /// <summary>
        /// Gets a list of modified ranges (MemoryRange) in the specified memory block
        /// that are detected as dirty following the last block Commit.
        /// </summary>
        /// <param name="memBlock">A reference to the memory bank containing the memory range.</param>
        /// <returns>A list of dirty (modified) MemoryRanges in the specified memory block.</returns>
        public virtual List<MemoryRange> FindModifiedRanges(IMemoryBlockData memBlock)
        {
            // Each call casts memBlock to MemoryBlockDefinition, so passing any other
            // IMemoryBlockData throws InvalidCastException before any work is done.
            return ((MemoryBlockDefinition)memBlock).FindModifiedRanges();
        }
        /// <summary>
        /// Finds the smallest modified memory range within a given memory block.  Addresses have memory block base address added.
        /// </summary>
        /// <param name="memBlock">Memory block whos modified ranges are to be evaluated</param>
        /// <returns>smallest modified memory range</returns>
        public virtual MemoryRange FindSmallestModifiedRange(IMemoryBlockData memBlock)
        {
            // The same cast rule applies here: only MemoryBlockDefinition instances are accepted,
            // and the result comes straight from that block.
            return ((MemoryBlockDefinition)memBlock).FindSmallestModifiedRange();
        }
        /// <summary>
        /// Checks the known status of the memory location bits against the internal memory data buffer at
        /// the specified location.  This method returns true if the data buffer value is different than
        /// the instrument memory data value AND the instrument memory has been committed or updated from
        /// the instrument yet, indicating that a data transmission is required.
        /// </summary>
        /// <param name="memBlock">The memory block doing the operation.</param>
        /// <param name="address">The DSP address of the memory location to check.</param>
        /// <returns>Returns true if the internal memory data buffer has been modified from the last known
        /// instrument value, indicating that the instrument must be written to.</returns>
        public virtual bool IsLocationDirty(IMemoryBlockData memBlock, uint address)
        {
            // The address is forwarded unchanged, so any base-address adjustment is left to
            // MemoryBlockDefinition.
            return ((MemoryBlockDefinition)memBlock).IsLocationDirty(address);
        }
        /// <summary>
        /// Checks the known status of the memory location of the instrument memory bank.
        /// If the location has not been Commit or getting data from the instrument,
        /// then the known state of the location is false, indicating that the data may
        /// not be valid until the instrument memory location is read from the instrument
        /// and committed into the instrument memory bank.
        /// </summary>
        /// <param name="memBlock">The memory block doing the operation.</param>
        /// <param name="address">The DSP address of the memory location to check.</param>
        /// <returns>Returns true if the instrument memory location has been Commit or
        /// committed from the instrument.</returns>
        public virtual bool IsLocationStateKnown(IMemoryBlockData memBlock, uint address)
        {
            // This is a plain pass-through. The known state is whatever MemoryBlockDefinition
            // reports for this address.
            return ((MemoryBlockDefinition)memBlock).IsLocationStateKnown(address);
        }
        /// <summary>
        /// Checks the known status of the entire memory block of the instrument memory bank.
        /// If any location in the memory block has not been committed or getting data from the instrument,
        /// then the state of the block is false, indicating that the data may not be valid until the
        /// memory block in the instrument memory is read from the instrument into the block instrument memory bank.
        /// </summary>
        /// <param name="memBlock">The memory block doing the operation.</param>
        /// <returns>True if all locations in the memory block in the instrument memory are known.</returns>
        public virtual bool IsBlockStateKnown(IMemoryBlockData memBlock)
        {
            // The block-wide check is delegated whole. This adapter keeps no state of its own
            // between calls.
            return ((MemoryBlockDefinition)memBlock).IsBlockStateKnown();
        }
        /// <summary>
        /// Sets the known state of a specified instrument memory range and copies
        /// data from the internal memory data buffer to the instrument memory bank.
        /// </summary>
        /// <param name="memBlock">The memory block doing the operation.</param>
        /// <param name="byteOffset">The byte address of the beginning of the instrument memory range.</param>
        /// <param name="length">The number of bytes in the instrument memory range.</param>
        /// <param name="forceWrite">Set to false to write only values that are known to be different
        /// from those in the instrument.</param>
        public virtual void UpdateInstrumentState(IMemoryBlockData memBlock, int byteOffset, int length,
                                                  bool forceWrite)
        {
            ((MemoryBlockDefinition)memBlock).UpdateInstrumentState(byteOffset, length, forceWrite);
        }

        /// <summary>
        /// Sets the known state of a specified instrument memory range and copies
        /// data from the internal memory data buffer to the instrument memory bank.
        /// </summary>
        /// <param name="memBlock">The memory block doing the operation.</param>
        /// <param name="range">The MemoryRange to write to instrument memory.</param>
        /// <param name="forceWrite">Set to false to write only values that are known to be different
        /// from those in the instrument.</param>
        public virtual void UpdateInstrumentState(IMemoryBlockData memBlock, MemoryRange range, 
            bool forceWrite)
        {
            ((MemoryBlockDefinition)memBlock).UpdateInstrumentState(range, forceWrite);
        }
        /// <summary>
        /// Checks the modified data status of a specified memory block.
        /// This value is read-only and is set by SetDataRange and GetDataRange calls.
        /// </summary>
        /// <param name="memBlock">Memory block to be evaluated</param>
        /// <returns>True if SetDataRange or SetData(word) calls have been made</returns>
        public virtual bool IsDataModified(IMemoryBlockData memBlock)
        {
            // This reads the flag as a property and has no side effects. Repeated calls return the
            // same value until the block changes.
            return ((MemoryBlockDefinition)memBlock).IsDataModified;
        }

        /// <summary>
        /// Restore the state of the instrument given a memory read transaction which failed.
        /// </summary>
        /// <param name="fwDef">Firmware data definitian which created transaction which is being restored</param>
        /// <param name="failedTransaction">the transaction which failed and needs to be restored</param>
        public virtual void RestoreInstrumentStateGivenFailedTransaction(IFirmwareData fwDef, IMemoryWriteTransaction failedTransaction)
        {
            ((FirmwareDefinition)fwDef).RestoreInstrumentStateGivenFailedTransaction(failedTransaction);
        }

        /// <summary>
        /// This operation takes a memory type/block and captures the type/block's data in RAM that is out of sync with the instrument
        /// and makes and instrument transaction out of it, changing the state of instrument from knows to unknown along the way.
        /// </summary>
        /// <param name="fwDef">the firmware data which defines the instrument to capture a transaction from</param>
        /// <param name="ramBlocksToCapture">the RAM blocks to check for transactions that were not written to the instrument that
        ///     need to be written to the instrument.  The actual blocks written are dependent on whether they span on another.</param>
        /// <param name="transactionTarget">Describes the transaction target for this transaction.</param>
        /// <param name="forceWrite">Set to true to make transaction include all data (non compressed) for all ram blocks to be captured.</param>
        /// <returns>the write transaction which was created for the RAM blocks specified.</returns>
        public virtual IMemoryWriteTransaction CaptureWriteTransaction(IFirmwareData fwDef, MemoryTypeID[] ramBlocksToCapture, WriteTransactionTarget transactionTarget, bool forceWrite )
        {
            // fwDef must be a FirmwareDefinition, and the cast throws for any other IFirmwareData.
            // All three arguments are forwarded unchanged.
            return ((FirmwareDefinition)fwDef).CaptureWriteTransaction(ramBlocksToCapture, transactionTarget, forceWrite);
        }

        /// <summary>
        /// This stages a read from instrument.
        /// </summary>
        /// <param name="fwdef">firmware definition for which we will find memory definitions for for the read transaction</param>
        /// <param name="blocksToRead">blocks to read</param>
        /// <param name="updateEEPROMState">true if you wish to include EEPROM data in the block read.</param>
        /// <returns>a read transaction object allowing the read of the instrument memory locations to be decoupled from the action of updating the data set with the values received.</returns>
        public virtual IMemoryReadTransaction CreateReadTransaction(IFirmwareData fwdef, MemoryTypeID[] blocksToRead, bool updateEEPROMState)
        {
            // updateEEPROMState is passed through as given. The returned transaction comes from
            // FirmwareDefinition, not from this adapter.
            return ((FirmwareDefinition)fwdef).CreateReadTransaction(blocksToRead, updateEEPROMState);
        }

        /// <summary>
        /// This applies a read transaction to update the instrument state with current instrument data.
        /// </summary>
        /// <param name="fwdef">firmware definition for which we found memory definitions for for the read transaction</param>
        /// <param name="memoryReadTransaction">read transaction get memory data may have been aplied to since it was created</param>
        /// <param name="blocksToApplyReadToMap">inverse translation map of the block we are applying read to when we are applying a transaction
        /// meant for another block specified in blocksToRead when block memory data was read.
        /// key block to apply read transaction to - value block whose transaction to apply to it</param>
        public virtual void ApplyReadTransaction(IFirmwareData fwdef, IMemoryReadTransaction memoryReadTransaction, IDictionary<MemoryTypeID, MemoryTypeID[]> blocksToApplyReadToMap = null)
        {
            ((FirmwareDefinition)fwdef).ApplyReadTransaction(memoryReadTransaction);
        }

        /// <summary>
        /// Copies one memory block to another in the instrument chip memory bank on both
        /// instrument memory and the general memory array.
        /// </summary>
        /// <param name="memBlocks">Reference to the memory block collection containing the original instrument memory. </param>
        /// <param name="sourceType">The source memory type.</param>
        /// <param name="destType">The destination memory type.</param>
        public virtual void Copy(IMemoryBlockDataCollection memBlocks, MemoryTypeID sourceType, MemoryTypeID destType)
        {
            ((MemoryBlockCollection)memBlocks).Copy(sourceType, destType, true);
        }
        /// <summary>
        /// This operation will attain back the instrument data in the same compression that instrument data was received in.
        /// This supports SendMemoryToInstrument in Tatra3 and similar instruments.
        /// Deprecated
        /// </summary>
        /// <param name="memBlock">The memory block to take instrument data from</param>
        /// <param name="startAddress">start address of the range in DSP address</param>
        /// <param name="lengthOfRange">The length of the range in words</param>
        /// <returns>Instrument data returned as a byte stream</returns>
        public virtual byte[] GetInstrumentDataRange(IMemoryBlockData memBlock, int startAddress, int lengthOfRange)
        {
            // This method always throws, so callers on this adapter must not use it for compressed
            // data retrieval.
            throw new NotImplementedException("Needed for Tatra3 compressed writes; not implemented yet for old firmwaredefinition");
        }
    }
}
