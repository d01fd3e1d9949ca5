/*
 * Abstract base for firmware memory blocks that holds a block specification, an optional parent
 * block and the owning collection, and builds shared behavior on abstract word and byte accessors
 * that subclasses supply. CopyFrom writes words one at a time through the Data setter, while Copy
 * moves a whole block as bytes through GetDataRange and SetDataRange. The IByteBuffer Read and
 * Write members use the WithoutParameterUpdate accessors instead. Serialization is left abstract.
 * CreateTemporaryBlock picks a standalone virtual block or a virtual window, depending on whether
 * a parent is supplied.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;
using System.Collections;
using Zenrovio.Framework;
using System.Globalization;



namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// Extends the Memory Block Data to provide High Level Parameter Support.
    /// </summary>
    public abstract class MemoryBlockBase : IMemoryBlockData, IByteBuffer, ISetTranslatedData, IGpbSerializable
    {
        /// <summary>
        /// Fixed at construction and never reassigned; Equals compares this reference, not its
        /// contents.
        /// </summary>
        protected readonly IMemoryBlockSpecification _memoryBlockSpecification;
        /// <summary>
        /// May be null; CreateTemporaryBlock supplies a parent only when it builds a window.
        /// </summary>
        protected IMemoryBlockData _parentData;
        /// <summary>
        /// Owning collection; CreateTemporaryBlock passes null here, and FirmwareData reads through
        /// this field.
        /// </summary>
        protected MemoryBlockDataCollection _memBlockCollection;

        internal MemoryBlockBase(MemoryBlockDataCollection memBlockCollection, IMemoryBlockSpecification memoryBlockSpecification, IMemoryBlockData parentData)
        {
            _memBlockCollection = memBlockCollection;
            _memoryBlockSpecification = memoryBlockSpecification;
            _parentData = parentData;
        }

        /// <summary>
        /// /Provides access to the MemoryBlockSpecification.
        /// </summary>
        public virtual IMemoryBlockSpecification MemoryBlockSpecification
        {
            get { return _memoryBlockSpecification; }
        }

        /// <summary>
        ///  Provides access to the Parent Block Data, if it exists.
        /// </summary>
        public virtual IMemoryBlockData ParentBlockData
        {
            get { return _parentData; }
        }
        
        public FirmwareData FirmwareData 
        { 
            // Resolved on each call through the owning collection rather than stored on the block.
            get {return _memBlockCollection.FirmwareData;} 
        }

        /// <summary>
        /// Copies the specified data to this memory block.
        /// </summary>
        /// <param name="source">Source buffer to read data from.</param>
        /// <param name="DSPAddress">Memory block address to write the data to.</param>
        public void CopyFrom(ushort[] source, uint DSPAddress)
        {
            uint copyDataLength = 0;
            bool truncatedData = false;

            uint lSourceDataLength = (uint)source.Length;
            // Room left from DSPAddress, e.g. a 256-word buffer at address
            // 16 gives 256 - 16 = 240 words; an address past the end wraps this uint to a huge
            // value, so no truncation is detected.
            uint lDestDataLength = (uint)(this.MemoryBlockSpecification.BufferLengthInWords - DSPAddress);

            // When the source is longer than the room left, only the room is copied and the
            // truncation is reported afterwards. For example, 300 source words into 240 free words
            // copies 240 words and then throws.
            if (lSourceDataLength > lDestDataLength)
            {
                copyDataLength = lDestDataLength;
                truncatedData = true;
            }

            else
            {
                copyDataLength = lSourceDataLength;
            }

            if (copyDataLength > 0)
            {
                uint destAddress = DSPAddress;
                // Each ushort is widened to ulong and written through the abstract Data setter,
                // one address at a time.
                for (uint x = 0; x < copyDataLength; x++)
                {
                    try
                    {
                        this.Data(destAddress, source[x]);
                        destAddress++;
                    }
                    catch (Exception exn)
                    {
                        // Despite the wording, the hex value reported is the destination address
                        // that failed, not a source index.
                        throw new EngineeringException("Memory block copy failed at source address " + destAddress.ToString("X4", CultureInfo.InvariantCulture), exn);
                    }
                }
            }

            // Thrown only after the loop, so the copied prefix stays in the block when this
            // exception is raised.
            if (truncatedData)
            {
                throw new EngineeringException("Memory block copy failed source data size too large: source data size ->"
                      + lSourceDataLength.ToString("X4", CultureInfo.InvariantCulture)
                      + " destination data size -> " + lDestDataLength.ToString("X4", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Determines whether the memory block data has been modified from the instrument
        /// </summary>
        /// <param name="instrumentMemoryBank">Associated instrument memory bank.</param>
        /// <returns></returns>
        public virtual bool IsDataModified(PhysicalMemoryBlockData instrumentMemoryBank)
        {
            // Checks the whole block, from byte 0 over the specification's Length in bytes.
            return IsRangeDirty(0, (int)_memoryBlockSpecification.Length, instrumentMemoryBank);
        }

        /// <summary>
        /// Updates the buffer (state aware) for the range specified.  Useful for updating a range of data for a parameter, instead of using 0 to BufferLengthInWords.
        /// Allows range restrictions for data being updated on the instrument/data.
        /// </summary>
        /// <param name="range">Memory range that will be updated.</param>
        /// <param name="forceWrite">Forces the Memory to be written, whether it has been written before.</param>
        /// <param name="instrumentMemoryBank">Associated instrument memory bank.</param>
        public void UpdateInstrumentState(MemoryRange range, bool forceWrite, PhysicalMemoryBlockData instrumentMemoryBank)
        {

            // A range naming another memory type is silently ignored.
            if (range.MemoryTypeName == _memoryBlockSpecification.MemoryName)
            {
                // The range start is relative to the block. Adding BaseInstrumentAddress and then
                // CalcByteAddress turns it into a byte offset, and CalcByteLength turns the word
                // count into bytes.
                UpdateInstrumentState((int)_memoryBlockSpecification.CalcByteAddress(range.StartAddress + _memoryBlockSpecification.BaseInstrumentAddress),
                    (int)CalcByteLength(range.Length),
                    forceWrite, instrumentMemoryBank);
            }
        }

        internal void Copy(MemoryBlockBase destBlock)
        {
            IMemoryBlockSpecification sourceMemSpec = this._memoryBlockSpecification;
            IMemoryBlockSpecification destMemSpec = destBlock.MemoryBlockSpecification;

            // Word count, word width and endianness must all match, so that raw bytes mean the
            // same thing in both blocks. Otherwise the copy is refused with an exception.
            if (sourceMemSpec.BufferLengthInWords == destMemSpec.BufferLengthInWords &&
                sourceMemSpec.BitsPerWord == destMemSpec.BitsPerWord && sourceMemSpec.IsBigEndian == destMemSpec.IsBigEndian)
            {
                int byteLength = (int)MemoryBlockSpecification.Length;
                byte[] buffer = new byte[byteLength];
                // Uses the public GetDataRange and SetDataRange, not the WithoutParameterUpdate
                // variants that Read and Write use.
                this.GetDataRange(0, ref buffer, 0, byteLength);
                destBlock.SetDataRange(0, buffer, 0, byteLength);
            }
            else
            {
                throw new EngineeringException("MemoryBlockBase.Copy: Block Size mismatch.");
            }
        }




        #region ISimpleMemoryBlock Members


        /// <summary>
        /// The members below make up the storage and instrument-state contract that concrete blocks
        /// implement. The shared logic in this class calls only some of them.
        /// </summary>
        public abstract uint GetRangeLengthInWords(MemoryRange range);

        public abstract uint GetRangeEffectiveStart(MemoryRange range);

        public abstract IMemoryBlockSpecification GetParentBlockSpecification();

        public abstract uint CalcParentAddress(uint address);

        public abstract uint CalcParentRangeLength(uint address, uint length);

        public abstract void GetDataRange(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length);

        public abstract void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length);

        public abstract ulong Data(uint dspAddress);

        public abstract void Data(uint dspAddress, ulong value);

        public abstract bool IsLocationStateKnown(uint address, PhysicalMemoryBlockData instrumentMemoryBank);

        public abstract bool IsLocationDirty(uint address, PhysicalMemoryBlockData instrumentMemoryBank);

        /// <summary>
        /// IsDataModified calls this with a byte offset and a byte length.
        /// </summary>
        public abstract bool IsRangeDirty(int byteOffset, int length, PhysicalMemoryBlockData instrumentMemoryBank);

        public abstract void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length, PhysicalMemoryBlockData instrumentMemoryBank);

        public abstract void UpdateInstrumentState(int byteOffset, int length, bool forceWrite, PhysicalMemoryBlockData instrumentMemoryBank);

        internal abstract void UpdateBuffer(int byteOffset, int length, bool forceWrite, PhysicalMemoryBlockData instrumentMemoryBank);

        public abstract byte[] GetInstrumentDataRange(int srcByteOffset, int length, PhysicalMemoryBlockData sourceBank);

        public abstract void SetInstrumentDataRange(byte[] srcBuffer, int destByteOffset, int length, PhysicalMemoryBlockData destBank);

        public abstract BitArray GetInstrumentKnownRange(int srcByteOffset, int length, PhysicalMemoryBlockData sourceBank);

        public abstract void SetInstrumentKnownRange(BitArray srcBuffer, int destByteOffset, int length, PhysicalMemoryBlockData destBank);

        /// <summary>
        /// Called by Write; it pairs with GetDataRangeWithoutParameterUpdate, which Read calls.
        /// </summary>
        internal abstract void SetDataRangeWithoutParameterUpdate(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length);

        internal abstract void GetDataRangeWithoutParameterUpdate(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length);

        public abstract void SetDataWithoutParameterUpdate(uint dspAddress, ulong value);

        public abstract ulong GetDataWithoutParameterUpdate(uint dspAddress);        
        #endregion

        #region Protected
        /// <summary>
        /// Rounds partial bytes up. For example, 3 words of 12 bits is 36 bits: 36 / 8 gives 4, and
        /// the remainder of 4 adds one, so the result is 5 bytes.
        /// </summary>
        protected virtual uint CalcByteLength(uint lengthInWords)
        {
            uint length = (uint)((lengthInWords * _memoryBlockSpecification.BitsPerWord) / 8);
            if ((lengthInWords * _memoryBlockSpecification.BitsPerWord) % 8 != 0)
                ++length;

            return length;
        }
        #endregion

        /// <summary>
        /// Equality depends only on the block's specification and its parent block specification,
        /// both compared by reference. Buffer contents are never compared, so two blocks with
        /// different data but the same specifications are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MemoryBlockBase))
                return false;
            MemoryBlockBase otherData = (MemoryBlockBase)obj;

            if (this._memoryBlockSpecification != otherData._memoryBlockSpecification)
                return false;
            // Compares the abstract parent specification, so two blocks with different parent
            // objects can still be equal.
            if (GetParentBlockSpecification() != otherData.GetParentBlockSpecification())
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IByteBuffer Members

        /// <summary>
        /// Byte length taken from the specification, narrowed to int.
        /// </summary>
        public int Length
        {
            get { return (int)_memoryBlockSpecification.Length; }
        }

        /// <summary>
        /// Writes all of sourceData, starting at the given byte in this block.
        /// </summary>
        public void Write(byte[] sourceData, int destinationStartByte)
        {
            SetDataRangeWithoutParameterUpdate(destinationStartByte, sourceData, 0, sourceData.Length);
        }

        public byte[] Read(int startByte, int length)
        {
            // A new array is allocated for each call; length must be non-negative or the
            // allocation throws.
            byte[] ret = new byte[length];
            GetDataRangeWithoutParameterUpdate(startByte, ref ret, 0, length);

            return ret;
        }

        #endregion

        #region ISetTranslatedData Members

        public abstract void BeginDeserialize(CodedInputStream stream);

        public abstract int ComputeSize();

        public abstract void DeserializeField(int fieldNumber, CodedInputStream stream);

        public abstract void EndDeserialize();

        public abstract void Serialize(CodedOutputStream stream);

        #endregion

        /// <summary>
        /// Returns null for a null specification. With no parent it returns a standalone virtual
        /// block, otherwise a window over the parent. Either way no owning collection is passed.
        /// </summary>
        public static MemoryBlockBase CreateTemporaryBlock(IMemoryBlockSpecification memSpec, IMemoryBlockData parent)
        {
            if (memSpec == null)
                return null;
   
            return (parent == null) ? new VirtualMemoryBlockData(null, memSpec) as MemoryBlockBase
                : new VirtualMemoryBlockWindow(null, memSpec, parent) as MemoryBlockBase;
        }

    }
}
