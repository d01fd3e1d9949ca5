/*
 * Keeps one instrument-side buffer for each memory type, holding data bytes and per-word "known"
 * bits. It mirrors the firmware's own memory blocks, so that the firmware and instrument copies
 * can be compared for dirty words and modified ranges. Memory-block objects are always passed in,
 * and the matching physical buffer is looked up or created by memory type, with virtual windows
 * resolved to their parent block. Write transactions snapshot the firmware data and this
 * collection through a serialize/deserialize round trip before instrument state is updated, and
 * restoring a failed write copies that snapshot back. Read transactions copy data and instrument
 * state from a transaction's collection into this one, optionally mirroring RAM into its EEPROM
 * partner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
	public class PhysicalMemoryBlockCollectionNew : IPhysicalMemoryBlockCollection, IGpbSerializable
	{
		/// <summary>
		/// Instrument buffers keyed by memory type; an entry exists only once some call has created
		/// it, so lookup-only paths may see none for a block.
		/// </summary>
		private readonly Dictionary<MemoryTypeID, PhysicalMemoryBlockData> _savedBuffers = new Dictionary<MemoryTypeID, PhysicalMemoryBlockData>();
		/// <summary>
		/// Firmware data whose specification and block collection are used to resolve memory types
		/// during deserialization and by PhysicalMemoryWindow.
		/// </summary>
		private FirmwareData _fwData;

		public PhysicalMemoryBlockCollectionNew(FirmwareData fwData)
		{
			_fwData = fwData;
		}

		private PhysicalMemoryBlockData CreateOrFindPhysicalMemoryBlockData(IMemoryBlockData memBlock)
		{
			// A virtual window has no buffer of its own; recursing to the parent makes every
			// window over a block share that block's single buffer.
			if (memBlock is VirtualMemoryBlockWindow)
			{
				return CreateOrFindPhysicalMemoryBlockData(memBlock.ParentBlockData);
			}
			IMemoryBlockSpecification memBlockSpec = memBlock.MemoryBlockSpecification;
			MemoryTypeID memBlockID = memBlockSpec.MemoryType;

			// The first request for a memory type creates an empty buffer sized by its
			// specification; later requests return the same instance.
			if (!_savedBuffers.ContainsKey(memBlockID))
			{
				_savedBuffers.Add(memBlockID, new PhysicalMemoryBlockData(memBlockSpec));
			}
			return _savedBuffers[memBlockID];
		}

		/// <summary>
		/// Lookup-only twin of CreateOrFindPhysicalMemoryBlockData: it resolves windows the same
		/// way but returns null instead of adding an entry.
		/// </summary>
		private PhysicalMemoryBlockData FindPhysicalMemoryBlockData(IMemoryBlockData memBlock)
		{
			if (memBlock is VirtualMemoryBlockWindow)
			{
				return FindPhysicalMemoryBlockData(memBlock.ParentBlockData);
			}

			MemoryTypeID memBlockID = memBlock.MemoryBlockSpecification.MemoryType;
			if (_savedBuffers.ContainsKey(memBlockID))
			{
				return _savedBuffers[memBlockID];
			}
			return null;
		}

		/// <summary>
		/// Copies instrument data bytes and known bits for the source block's whole length, from
		/// sourceInstrumentBlocks (which may be this collection) into this collection's buffer for
		/// destBlock, creating buffers on both sides if absent.
		/// </summary>
		private void InstrumentBuffersCopy(
			PhysicalMemoryBlockCollectionNew sourceInstrumentBlocks,
			IMemoryBlockData sourceBlock, IMemoryBlockData destBlock)
		{
			if (sourceBlock == null || destBlock == null)
			{
				throw new EngineeringException(
					"InstrumentMemoryBankCollection.Copy: Memory block id not found");
			}


			var sourceMemDataValues = sourceInstrumentBlocks.CreateOrFindPhysicalMemoryBlockData(sourceBlock);
			var destMemoryDataValues = CreateOrFindPhysicalMemoryBlockData(destBlock);

			// Data and known bits are copied separately because they are stored separately;
			// copying only the data would leave the destination's known state unchanged.
			byte[] packet = ((MemoryBlockBase)sourceBlock).
				GetInstrumentDataRange(0, sourceBlock.Length, sourceMemDataValues);
			((MemoryBlockBase)destBlock).SetInstrumentDataRange(packet, 0, sourceBlock.Length, destMemoryDataValues);

			var knownStates = ((MemoryBlockBase)sourceBlock).
				GetInstrumentKnownRange(0, sourceBlock.Length, sourceMemDataValues);
			((MemoryBlockBase)destBlock).SetInstrumentKnownRange(knownStates, 0, sourceBlock.Length, destMemoryDataValues);
		}


		#region IPhysicalMemoryBlockCollection methods

		/// <summary>
		/// Writes go through the block's own SetDataRange with the instrument buffer, which is
		/// created first so that writing to a never-seen block still has one.
		/// </summary>
		public virtual void SetDataRange(
			IMemoryBlockData memBlock, int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length)
		{
			((MemoryBlockBase)memBlock).SetDataRange(byteOffset, srcbuffer, srcbyteOffset, length,
			                      CreateOrFindPhysicalMemoryBlockData(memBlock));
		}

		/// <summary>
		/// Scans every word and groups runs of consecutive dirty words. Example with 5 words, dirty
		/// at 1, 2 and 3: at i=1 the range starts with len 1; the while loop counts words 2 and 3
		/// (len 3) and stops after testing clean word 4 with i=5; i-- returns it to 4 and the for
		/// increment ends the scan, giving one range {start 1, length 3}.
		/// </summary>
		public virtual List<MemoryRange> FindModifiedRanges(IMemoryBlockData memBlock)
		{
			var modifiedRanges = new List<MemoryRange>();
			uint bufferSize = (uint)memBlock.MemoryBlockSpecification.BufferLengthInWords;
			for (uint i = 0; i < bufferSize; i++)
			{
				if (IsLocationDirty(memBlock, i))
				{
					var range = new MemoryRange();
					modifiedRanges.Add(range);
					range.MemoryTypeName = memBlock.MemoryBlockSpecification.MemoryName;
					range.MemoryTypeID = memBlock.MemoryBlockSpecification.MemoryType;
					range.StartAddress = i;
					uint len = 1;
					i++;
					// The post-increment also moves i past the first clean word it tests; the
					// decrement below undoes one step so the for loop's own i++ resumes just after
					// the run.
					while (i < bufferSize && IsLocationDirty(memBlock, i++))
					{
						len++;
					}
					i--;
					range.Length = len;
				}
			}
			return modifiedRanges;
		}

		/// <summary>
		/// Returns one range from the first to the last word that is both known and dirty, so clean
		/// words between them are included. Example: words 2 and 6 dirty gives start 2, length
		/// 6-2+1=5. If no such word exists, Length is 0 and StartAddress keeps its default.
		/// </summary>
		public virtual MemoryRange FindSmallestModifiedRange(IMemoryBlockData memBlock)
		{
			var range = new MemoryRange();
			range.MemoryTypeName = memBlock.MemoryBlockSpecification.MemoryName;
			range.MemoryTypeID = memBlock.MemoryBlockSpecification.MemoryType;
			bool dirtyFound = false;

			for (uint i = 0; i < memBlock.MemoryBlockSpecification.BufferLengthInWords; i++)
			{
				if (IsLocationStateKnown(memBlock, i) && IsLocationDirty(memBlock, i))
				{
					range.StartAddress = i;
					dirtyFound = true;
					break;
				}
			}
			if (dirtyFound)
			{
				range.Length = 1;
				// Scans backward and stops above StartAddress; if nothing is found there, the
				// Length of 1 set above stands for a single dirty word.
				for (var i = (uint)(memBlock.MemoryBlockSpecification.BufferLengthInWords - 1); i > range.StartAddress; i--)
				{
					if (IsLocationStateKnown(memBlock, i) && IsLocationDirty(memBlock, i))
					{
						range.Length = i - range.StartAddress + 1;
						break;
					}
				}
				var startA = range.StartAddress;
				// Every word in the span, clean or dirty, must be in a known state; one unknown
				// word makes the whole range unusable and throws.
				for (uint i = 0; i < range.Length; i++)
				{
					uint addr = startA + i;
					if (!IsLocationStateKnown(memBlock, addr))
					{
						throw new EngineeringException("Addresses within the modified range are in an unknown state."
							+ memBlock.MemoryBlockSpecification.MemoryType + " " + addr.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
				}
			}
			else
			{
				range.Length = 0;
			}
			return range;
		}

		public virtual bool IsLocationDirty(IMemoryBlockData memBlock, uint address)
		{
			// Uses the lookup-only path, so the block method receives whatever
			// FindPhysicalMemoryBlockData returns, including null for a never-tracked block.
			return ((MemoryBlockBase)memBlock).IsLocationDirty(address, FindPhysicalMemoryBlockData(memBlock));
		}

		public virtual bool IsLocationStateKnown(IMemoryBlockData memBlock, uint address)
		{
			return ((MemoryBlockBase)memBlock).IsLocationStateKnown(address, FindPhysicalMemoryBlockData(memBlock));
		}

		/// <summary>
		/// A block with no instrument buffer counts as unknown; otherwise it is known only if every
		/// word up to the buffer length has its known bit set.
		/// </summary>
		public virtual bool IsBlockStateKnown(IMemoryBlockData memBlock)
		{
			var memDefValues = FindPhysicalMemoryBlockData(memBlock);
			if (memDefValues == null)
			{
				return false;
			}
			int len = memDefValues.MemoryBlockSpecification.BufferLengthInWords;
			for (uint i = 0; i < len; i++)
			{
				if (!((MemoryBlockBase)memBlock).IsLocationStateKnown(i, memDefValues))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// With forceWrite a buffer is created if needed; without it, blocks that were never
		/// tracked are skipped silently.
		/// </summary>
		private void UpdateBuffer(IMemoryBlockData memBlock, int byteOffset,
		                          int length, bool forceWrite)
		{
			var memDefValues = forceWrite ? CreateOrFindPhysicalMemoryBlockData(memBlock) : FindPhysicalMemoryBlockData(memBlock);
			if (memDefValues != null)
			{
				((MemoryBlockBase)memBlock).UpdateBuffer(byteOffset, length, forceWrite, memDefValues);
			}
		}

		private void UpdateBufferAndInstrumentState(
			IMemoryBlockData memBlock, int byteOffset, int length, bool forceWrite)
		{
			var memDefValues = forceWrite ? CreateOrFindPhysicalMemoryBlockData(memBlock) : FindPhysicalMemoryBlockData(memBlock);
			if (memDefValues != null)
			{
				((MemoryBlockBase)memBlock).UpdateBuffer(byteOffset, length, forceWrite, memDefValues);
				((MemoryBlockBase)memBlock).UpdateInstrumentState(byteOffset, length, forceWrite, memDefValues);
			}
		}


		/// <summary>
		/// Same create-or-skip rule as UpdateBuffer, applied to the instrument state over a byte
		/// offset and length.
		/// </summary>
		public virtual void UpdateInstrumentState(IMemoryBlockData memBlock,
		                                          int byteOffset, int length, bool forceWrite)
		{
			var memDefValues = forceWrite ? CreateOrFindPhysicalMemoryBlockData(memBlock) : FindPhysicalMemoryBlockData(memBlock);
			if (memDefValues != null)
			{
				((MemoryBlockBase)memBlock).UpdateInstrumentState(byteOffset, length, forceWrite, memDefValues);
			}
		}

		/// <summary>
		/// Overload that takes a MemoryRange; the forceWrite rule is the same as in the byte-range
		/// version.
		/// </summary>
		public virtual void UpdateInstrumentState(IMemoryBlockData memBlock, MemoryRange range, bool forceWrite)
		{
			var memDefValues = forceWrite ? CreateOrFindPhysicalMemoryBlockData(memBlock) : FindPhysicalMemoryBlockData(memBlock);
			if (memDefValues != null)
			{
				((MemoryBlockBase)memBlock).UpdateInstrumentState(range, forceWrite, memDefValues);
			}
		}

		public virtual bool IsDataModified(IMemoryBlockData memBlock)
		{
			return ((MemoryBlockBase)memBlock).IsDataModified(FindPhysicalMemoryBlockData(memBlock));
		}

		/// <summary>
		/// Only memory types already present here are restored; a type that exists only in the
		/// failed transaction's snapshot is ignored. Each restored buffer is overwritten in full,
		/// data first and then known bits.
		/// </summary>
		public virtual void RestoreInstrumentStateGivenFailedTransaction(IFirmwareData fwDef,
																IMemoryWriteTransaction failedTransaction)
		{

			// Restore state with the saved buffers of the failed transaction
			foreach (var savedBufferValues in ((MemoryDataWriteTransaction)failedTransaction).LiveMemoryBlocks._savedBuffers.Values)
			{
				if (_savedBuffers.ContainsKey(savedBufferValues.MemoryBlockSpecification.MemoryType))
				{
					var currentBufferValues = _savedBuffers[savedBufferValues.MemoryBlockSpecification.MemoryType];
					int length = savedBufferValues.Length;
					var tmpBytes = new byte[length];
					savedBufferValues.GetDataRange(0, ref tmpBytes, 0, length);
					currentBufferValues.SetDataRange(0, tmpBytes, 0, length);
					var knownStates = savedBufferValues.GetInstrumentKnownRange(0, length);
					currentBufferValues.SetInstrumentKnownRange(knownStates, 0, length);
				}
			}
		}

		/// <summary>
		/// First pass: syncs buffers for the requested RAM blocks and, for non-volatile targets,
		/// their EEPROM partners, and copies RAM into EEPROM when the target is
		/// VolatileCopiedToNonVolatile. Then it snapshots, and a second pass updates instrument
		/// state. The snapshot is taken between the passes, so it holds the state before the
		/// instrument update.
		/// </summary>
		public virtual IMemoryWriteTransaction CaptureWriteTransaction(
			IFirmwareData fwDef, MemoryTypeID[] ramBlocksToCapture,
			WriteTransactionTarget transactionTarget, bool forceWrite)
		{

			// Extract all bytes from selected ram blocks in the write transaction to protect from exceptions (leaving firmwareDef corrupt)
			// for a copy of the writeTransaction
			foreach (MemoryTypeID memID in ramBlocksToCapture)
			{
				// In this first pass a missing block is skipped without error; the second pass
				// throws for the same case.
				IMemoryBlockData memBlock = fwDef.MemoryBlockCollection.CreateOrFind(memID);
				if (memBlock != null)
				{
					UpdateBuffer(memBlock, 0, memBlock.Length, forceWrite);
					if (transactionTarget == WriteTransactionTarget.NonVolatile ||
						transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile)
					{
						// For ram, include EEPROM
						if (fwDef.FirmwareSpecification.RamEepromSpecification.ContainsKey(memID))
						{
							var eepromDest = fwDef.FirmwareSpecification.RamEepromSpecification[memID];
							IMemoryBlockData eepromBlock = fwDef.MemoryBlockCollection.CreateOrFind(eepromDest);
							if (eepromBlock != null)
							{
								UpdateBuffer(eepromBlock, 0, eepromBlock.Length, forceWrite);
								if (transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile)
								{
									fwDef.MemoryBlockCollection.Copy(memID,
										fwDef.FirmwareSpecification.RamEepromSpecification[memID]);
								}
							}
						}
					}
				}
			}

			//Clone a copy of the current Framework and the normal memory buffers at this point
			//We need them to return to our transaction.
			FirmwareData theClonedFirmwareDataValues = GpbSerializer.Deserialize<FirmwareData>(
					GpbSerializer.Serialize((FirmwareData)fwDef), new FirmwareData(fwDef.FirmwareSpecification));

			IMemoryBlockDataCollection theClonedfwDef = theClonedFirmwareDataValues.MemoryBlockCollection;
			// The cloned collection is bound to the cloned firmware data because its
			// deserialization resolves each memory type through _fwData's specification.
			PhysicalMemoryBlockCollectionNew theClonedSavedBuffers =
				new PhysicalMemoryBlockCollectionNew(theClonedFirmwareDataValues);
			GpbSerializer.Deserialize(GpbSerializer.Serialize(this), theClonedSavedBuffers);

			List<MemoryTypeID> ramAffectedByTransaction = new List<MemoryTypeID>();

			// Save a copy of the current instrument state of the blocks of memory in a write transaction.
			// We don't need to copy the data, just the state of the instrument buffers.
			foreach (MemoryTypeID memID in ramBlocksToCapture)
			{
				IMemoryBlockData memBlock = fwDef.MemoryBlockCollection.CreateOrFind(memID);
				if (memBlock != null)
				{
					// Update the instrument states.
					if (transactionTarget == WriteTransactionTarget.Volatile ||
						transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile)
					{
						// RAM instrument state is updated only for targets that write volatile
						// memory; a pure NonVolatile target updates only the EEPROM partner below.
						UpdateInstrumentState(memBlock, 0, memBlock.Length, forceWrite);
					}
					if ((transactionTarget == WriteTransactionTarget.NonVolatile ||
						transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile) &&
						fwDef.FirmwareSpecification.RamEepromSpecification.ContainsKey(memID))
					{
						// Include EEPROM
						var eepromDest = fwDef.FirmwareSpecification.RamEepromSpecification[memID];
						IMemoryBlockData eepromBlock = fwDef.MemoryBlockCollection.CreateOrFind(eepromDest);
						if (eepromBlock != null)
						{
							if (transactionTarget == WriteTransactionTarget.NonVolatile)
							{
								// For NonVolatile targets the affected list names only the EEPROM
								// destinations, since the RAM itself is not written.
								ramAffectedByTransaction.Add(eepromDest);
							}
							UpdateInstrumentState(eepromBlock, 0, eepromBlock.Length, forceWrite);
						}
					}
				}
				else
				{
					throw new EngineeringException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"InstrumentMemoryBankCollection.CaptureWriteTransaction: Memory block id not found: {0}", memID));
				}

			}
			// Example: capturing RAM {A} with EEPROM mapping A→E reports {E} for NonVolatile and
			// {A} for Volatile or VolatileCopiedToNonVolatile.
			MemoryTypeID[] affectedRAM = (transactionTarget == WriteTransactionTarget.NonVolatile)
				? ramAffectedByTransaction.ToArray() : ramBlocksToCapture;

			return new MemoryDataWriteTransaction(
				affectedRAM,
				theClonedfwDef,
				theClonedSavedBuffers,
				fwDef.FirmwareSpecification.RamEepromSpecification,
				(transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile));
		}


		/// <summary>
		/// The read transaction gets this collection itself, not a copy; ApplyReadTransaction later
		/// reads that transaction's LiveMemoryBlocks.
		/// </summary>
		public virtual IMemoryReadTransaction CreateReadTransaction(
			IFirmwareData fwdef, MemoryTypeID[] blocksToRead, bool updateEEPROMState)
		{
			return new MemoryDataReadTransaction(blocksToRead, (FirmwareData)fwdef, this,
			                                     fwdef.FirmwareSpecification.RamEepromSpecification, updateEEPROMState);
		}

		public virtual void ApplyReadTransaction(
			IFirmwareData fwdef,
			IMemoryReadTransaction memoryReadTransaction,
			IDictionary<MemoryTypeID, MemoryTypeID[]> blocksToApplyReadToMap = null)
		{
			// The optional map redirects read IDs to other targets. IDs not in the map are kept,
			// mapped IDs are replaced by their targets, and Union drops duplicates. Example: read
			// {A, B} with map B→[C, D] applies to {A, C, D}.
			MemoryTypeID[] blocksToApplyTo = memoryReadTransaction.BlocksReadByID;
			if (blocksToApplyReadToMap != null)
			{
				IEnumerable<MemoryTypeID> x =
					memoryReadTransaction.BlocksReadByID.Where(b => !blocksToApplyReadToMap.ContainsKey(b));
				var y = memoryReadTransaction.BlocksReadByID.Where(b => blocksToApplyReadToMap.ContainsKey(b)).
					SelectMany(m => blocksToApplyReadToMap[m]);
				blocksToApplyTo = x.Union(y).ToArray();
			}

			foreach (var memoryBlockID in blocksToApplyTo)
			{
				// Source and destination are looked up by the same ID, so each mapped target is
				// taken from the transaction's collection under the target ID.
				IMemoryBlockData memBlockSrc = memoryReadTransaction.MemoryBlockCollection.CreateOrFind(memoryBlockID);
				IMemoryBlockData memBlockDest = fwdef.MemoryBlockCollection.CreateOrFind(memoryBlockID);

				// Update firmware with the transaction data. This doesn't update state
				byte[] tmpBytes = new byte[memBlockSrc.Length];
				memBlockSrc.GetDataRange(0, ref tmpBytes, 0, memBlockSrc.Length);
				memBlockDest.SetDataRange(0, tmpBytes, 0, memBlockSrc.Length);

				// Now need to update state
				// * Update instrument state for whole source block so its instrument data is correct
				{
					PhysicalMemoryBlockCollectionNew instrumentMemoryBlocks = ((MemoryDataReadTransaction)memoryReadTransaction).LiveMemoryBlocks;
					PhysicalMemoryBlockData instrumentMemBlockDef =
						instrumentMemoryBlocks.CreateOrFindPhysicalMemoryBlockData(memBlockSrc);

					// Data just read from the device is marked known for the whole source buffer
					// before it is copied, so the destination receives all-known bits.
					instrumentMemBlockDef.SetInstrumentKnownRange(0, instrumentMemBlockDef.Length, true);

					InstrumentBuffersCopy(instrumentMemoryBlocks, memBlockSrc, memBlockDest);
				}

				// When requested, a read RAM block is also copied to its EEPROM partner, in both
				// firmware data and instrument buffers.
				if (memoryReadTransaction.UpdateEEPROMState &&
					 memoryReadTransaction.RamEepromSpecification.ContainsKey(memoryBlockID))
				{
					Copy(fwdef.MemoryBlockCollection, memoryBlockID, memoryReadTransaction.RamEepromSpecification[memoryBlockID]);
				}
			}
		}

		/// <summary>
		/// Copies the firmware block data first, then mirrors the instrument data and known bits
		/// within this collection, so both sides agree on the destination.
		/// </summary>
		public virtual void Copy(
			IMemoryBlockDataCollection memBlocks, MemoryTypeID sourceType, MemoryTypeID destType)
		{

			memBlocks.Copy(sourceType, destType);

			IMemoryBlockData sourceBlock = memBlocks.CreateOrFind(sourceType);
			IMemoryBlockData destBlock = memBlocks.CreateOrFind(destType);

			InstrumentBuffersCopy(this, sourceBlock, destBlock);

		}

		#endregion

		/// <summary>
		/// Creates the instrument buffer if absent, so reading a never-tracked block returns the
		/// contents of a freshly created buffer.
		/// </summary>
		public virtual byte[] GetInstrumentDataRange(IMemoryBlockData memDef, int startAddress, int lengthOfRange)
		{
			var memDefValues = CreateOrFindPhysicalMemoryBlockData(memDef);
			return ((MemoryBlockBase)memDef).GetInstrumentDataRange(startAddress, lengthOfRange, memDefValues);
		}

		// Used to implement serialization. Access these serialized buffers
		private class PhysicalMemoryWindow : IGpbSerializable
		{
			private MemoryTypeID _memType;
			private IMemoryBlockData _memoryBlockWindow;
			private PhysicalMemoryBlockData _physicalMemoryData;
			private PhysicalMemoryBlockCollectionNew _physicalMemoryBlockCollection;

			private const int InstrumentBufferField = 1;
			private const int InstrumentBufferKnownField = 2;
			private const int MemoryTypeField = 3;

			/// <summary>
			/// Serialization constructor: it binds the window to the block and its instrument
			/// buffer immediately, creating the buffer if needed.
			/// </summary>
			internal PhysicalMemoryWindow(MemoryTypeID memoryTypeId,
				PhysicalMemoryBlockCollectionNew physicalMemoryBlockCollection)
			{
				_memType = memoryTypeId;
				_physicalMemoryBlockCollection = physicalMemoryBlockCollection;
				_memoryBlockWindow = _physicalMemoryBlockCollection._fwData.MemoryBlockCollection.
					CreateOrFind(_memType);
				// Yanks the serialized instrument memory block
				_physicalMemoryData = _physicalMemoryBlockCollection.CreateOrFindPhysicalMemoryBlockData(_memoryBlockWindow);
			}

			/// <summary>
			/// Deserialization constructor: the block and buffer stay unbound until the memory type
			/// field is read.
			/// </summary>
			internal PhysicalMemoryWindow(PhysicalMemoryBlockCollectionNew physicalMemoryBlockCollection)
			{
				_physicalMemoryBlockCollection = physicalMemoryBlockCollection;
			}

			/// <summary>
			/// Must mirror Serialize field for field so the computed size matches the bytes
			/// written.
			/// </summary>
			public int ComputeSize()
			{
				var buffer = ((MemoryBlockBase)_memoryBlockWindow).GetInstrumentDataRange(0,
					_memoryBlockWindow.Length, _physicalMemoryData);
				var known = ((MemoryBlockBase)_memoryBlockWindow).GetInstrumentKnownRange(0,
					_memoryBlockWindow.Length, _physicalMemoryData);
				return 0 +
					CodedOutputStream.ComputeInt32Size(MemoryTypeField, (int)_memType) +
					CodedOutputStream.ComputeBytesSize(InstrumentBufferField, buffer) +
					CodedOutputStream.ComputeBytesSize(InstrumentBufferKnownField,
						PhysicalMemoryBlockData.BitArrayToByteArray(known));
			}

			public void Serialize(CodedOutputStream stream)
			{
				var buffer = ((MemoryBlockBase)_memoryBlockWindow).GetInstrumentDataRange(0,
					_memoryBlockWindow.Length, _physicalMemoryData);
				var bufferKnown = ((MemoryBlockBase)_memoryBlockWindow).GetInstrumentKnownRange(0,
					_memoryBlockWindow.Length, _physicalMemoryData);

				// The memory type is written first because deserializing the buffer fields needs
				// the block it binds.
				stream.WriteInt32(MemoryTypeField, (int)_memType);
				stream.WriteBytes(InstrumentBufferField, buffer);
				stream.WriteBytes(InstrumentBufferKnownField,
					PhysicalMemoryBlockData.BitArrayToByteArray(bufferKnown));
			}

			public void BeginDeserialize(CodedInputStream stream)
			{
				stream.BeginDeserialize(DeserializeField);
			}

			public void DeserializeField(int fieldNumber, CodedInputStream stream)
			{
				switch (fieldNumber)
				{
					case MemoryTypeField:
						// Binds the window to the target block and buffer; the data and known
						// fields below depend on this having run first.
						_memType = (MemoryTypeID)stream.ReadInt32();
						_memoryBlockWindow = _physicalMemoryBlockCollection._fwData.MemoryBlockCollection.
							CreateOrFind(_memType);
						// Yanks the serialized instrument memory block
						_physicalMemoryData =
							_physicalMemoryBlockCollection.CreateOrFindPhysicalMemoryBlockData(_memoryBlockWindow);
						break;
					case InstrumentBufferField:
						var b = stream.ReadBytes();
						((MemoryBlockBase)_memoryBlockWindow).SetInstrumentDataRange(b, 0, _memoryBlockWindow.Length, _physicalMemoryData);
						break;
					case InstrumentBufferKnownField:
						// BitArray over the raw bytes unpacks the bits that BitArrayToByteArray
						// packed on serialization.
						var bits = new BitArray(stream.ReadBytes());
						((MemoryBlockBase)_memoryBlockWindow).
							SetInstrumentKnownRange(bits, 0, _memoryBlockWindow.Length, _physicalMemoryData);
						break;
					default:
						throw new EngineeringException("PhysicalMemoryBlockCollectionNew.PhysicalMemoryWindow: DeSerialization error.");
				}
			}

			public void EndDeserialize()
			{
			}
		}

		// Access these serialized buffers
		public byte[] SerializePhysicalMemoryWindow(MemoryTypeID memType)
		{
			// Produces a standalone byte array for one memory type's instrument state.
			return GpbSerializer.Serialize(new PhysicalMemoryWindow(memType, this));
		}

		public void DeserializePhysicalMemoryWindow(byte[] serializedArray)
		{
			// Writes the serialized data and known bits into this collection's buffer for the
			// memory type named inside the bytes, creating that buffer if needed.
			GpbSerializer.Deserialize(serializedArray, new PhysicalMemoryWindow(this));
		}
		#region Serialization

		/// <summary>
		/// Equal when both collections hold the same set of memory types and each pair of buffers
		/// compares equal; the bound firmware data is not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is PhysicalMemoryBlockCollectionNew))
			{
				return false;
			}
			var those = (PhysicalMemoryBlockCollectionNew)obj;
			if (_savedBuffers.Count != those._savedBuffers.Count)
			{
				return false;
			}

			foreach (var kvp in _savedBuffers)
			{
				if (!those._savedBuffers.ContainsKey(kvp.Key))
				{
					return false;
				}
				if (!kvp.Value.Equals(those._savedBuffers[kvp.Key]))
				{
					return false;
				}
			}
			return true;	
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Stream layout: a version, a count, then that many pairs of an untagged memory type and
		/// an untagged buffer object.
		/// </summary>
		private const int Version = 1;
		private const int VersionField = 1;
		private const int MemoryBankCountField = 2;

		/// <summary>
		/// Must mirror Serialize exactly, including the untagged key and object sizes per entry.
		/// </summary>
		public int ComputeSize()
		{
			int size = 0;
			size += CodedOutputStream.ComputeInt32Size(VersionField, Version);
			size += CodedOutputStream.ComputeInt32Size(MemoryBankCountField,
				_savedBuffers.Count);

			// Memory Buffers
			foreach (var blockKvp in _savedBuffers)
			{
				size += CodedOutputStream.ComputeInt32SizeWithoutTag((int)blockKvp.Key);
				size += CodedOutputStream.ComputeObjectSizeWithoutTag(blockKvp.Value);
			}
			return size;
		}


		public void Serialize(CodedOutputStream stream)
		{
			stream.WriteInt32(VersionField, Version);
			// Instrument buffers for each memory block we keep buffers for
			stream.WriteInt32(MemoryBankCountField, _savedBuffers.Count);
			foreach (var blockKvp in _savedBuffers)
			{
				// Keys and buffers are written without tags, so a reader must know the count in
				// advance to read them back.
				stream.WriteInt32WithoutTag((int)blockKvp.Key);
				stream.WriteObjectWithoutTag(blockKvp.Value);
			}
		}

		public void BeginDeserialize(CodedInputStream stream)
		{
			stream.BeginDeserialize(DeserializeField);
		}

		public void DeserializeField(int fieldNumber, CodedInputStream stream)
		{
			switch (fieldNumber)
			{
				case VersionField:
					var version = stream.ReadInt32();
					// Any other version is rejected rather than read in a possibly different
					// layout.
					if (version != Version)
					{
						throw new VersionNotFoundException(
							"InstrumentMemoryBufferCollection.DeserializeField: Version Mismatch");
					}
					break;
				case MemoryBankCountField:
					// All entries are read inside this one field, using the count written just
					// before them.
					var count = stream.ReadInt32();

					// Instrument buffers for each memory block we keep buffers for
					for (int i = 0; i < count; i++)
					{
						var memID = (MemoryTypeID)stream.ReadInt32();
						var insBlock = stream.ReadObject(
							new PhysicalMemoryBlockData(_fwData.FirmwareSpecification.FindMemoryBlockNOMASK(memID)));
						// Dictionary.Add throws if the key already exists, so deserializing into a
						// collection that already holds that type fails; CaptureWriteTransaction
						// always deserializes into a new one.
						_savedBuffers.Add(memID, insBlock);
					}
					break;
				default:
					throw new EngineeringException("InstrumentMemoryBufferCollection: DeSerialization error.");
			}
		}

		public void EndDeserialize() { }
		#endregion
	}
}
