using System;
using System.Collections;
using System.Data;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// A memory bank is a group of memory locations.  This class manages the memory locations
    /// in the DSP memory bank that make up the differnet types of memory in the
    /// instrument.
    /// </summary>
    public class PhysicalMemoryBlockData : VirtualMemoryBlockData, IGpbSerializable
    {
        //Maintains a bit array of memory locations to know whether the memory location is known in the instrument
        private BitArray _instrumentBufferStateKnown;

        private const int Version = 1;

        #region Protobuffer Serialization constants
        private const int VersionField = 1;
        private const int InstrumentBufferField = 2;
        private const int InstrumentBufferKnownField = 3;
        #endregion

        /// <summary>
        /// Allocates internal memory structures and initializes critical structures.
        /// </summary>
        internal PhysicalMemoryBlockData(Memory.Interfaces.IMemoryBlockSpecification memSpec)
            : base(null, memSpec)
        {
            // There is one known-flag bit per byte of the block, sized to memSpec.Length to match
            // the byte buffer. Every bit starts false, so no location is known until it is written
            // or read.
            _instrumentBufferStateKnown = new BitArray((int)memSpec.Length);
        }

        /// <summary>
        /// Checks the known status of the memory location of the instrument memory bank.
        /// If the location has not been Committed to the instrument device,
        /// then the known state of the location is false, indicating that the data may
        /// not be valid until the instrument memory location is read from the instrument
        /// and committed into the instrument memory bank.
        /// </summary>
        /// <param name="address">The DSP address of the memory location to check; DSP address 100 = byte address 200.</param>
        /// <returns>Returns true if the instrument memory location has been
        /// committed to the instrument.</returns>
        public bool IsLocationStateKnown(UInt32 address)
        {
            //start a var to indicate whether the memory location value is known
            bool isStateKnown = true;
            //compute the byte address of the location
            UInt32 byteAddress = _memoryBlockSpecification.CalcByteAddress(address + _memoryBlockSpecification.BaseInstrumentAddress);
            //find out how many bytes a word of this memory type consists of, and save in local variable.
            UInt32 wordLength = CalcByteLength(1);
            //for each byte in the memory location...	

            //will point to byte in our sparse memory buffer; will use later to loop through
            //the physical buffer as well as the declared one.
            int indexPointer = (int)byteAddress;
            // Every byte of the word must be known. For example, a 16-bit word at byte 200 checks
            // flags 200 and 201, and a single false flag makes the whole location unknown.
            for (UInt32 index = 0; index < wordLength; index++)
            {
                //if any bytes fail the state check the whole location fails.
                isStateKnown &= _instrumentBufferStateKnown[indexPointer];
                indexPointer++;
            }

            return isStateKnown;
        }


        /// <summary>
        /// Writes a range of byte values to the memory bank.
        /// For speed, the length and offests are not validated with the memory type.
        /// No data validations are made on this write. The caller must ensure the 
        /// validity of the data for the specified memory type.
        /// </summary>
        /// <param name="byteOffset">Offset into Instrument buffer range to write.</param>
        /// <param name="srcbuffer">Buffer containing data range to write.</param>
        /// <param name="srcbyteOffset">Offset into incoming data buffer.</param>
        /// <param name="length">Number of bytes to write.</param>
        public override void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset,
                                               int length)
        {
            // Copying into the instrument buffer counts as confirmation. The matching bytes are
            // marked known straight after the copy.
            Buffer.BlockCopy(srcbuffer, srcbyteOffset, _buffer, byteOffset, length);
            // This step must follow the copy so that known flags only cover bytes that now hold
            // the written data.
            SetStateKnownFlags((UInt32)byteOffset, (UInt32)length);
        }
        /// <summary>
        /// Reads a range of byte values from the memory bank.
        /// For speed, the length and offests are not validated with the memory type.
        /// No data validations are made on this Read.  The caller must ensure the 
        /// validity of the data for the specified memory type.
        /// </summary>
        /// <param name="byteOffset">Offset into the memory buffer to start reading.</param>
        /// <param name="destBuffer">Destination byte array for memory read.</param>
        /// <param name="destByteOffset">Offset into the destination to save the data.</param>
        /// <param name="length">Number of bytes to transfer.</param>
        public override void GetDataRange(int byteOffset, ref byte[] destBuffer,
                                               int destByteOffset, int length)
        {
            Buffer.BlockCopy(_buffer, byteOffset, destBuffer, destByteOffset, length);
        }


        /// <summary>
        /// Copies the the source buffer to the memory buffer.  If the targeted data
        /// to modify is not "state known" then this will have no affect.
        /// The buffer length MUST be the same as the variable length.
        /// </summary>
        /// <param name="srcBuffer">Source buffer to transfer from.</param>
        /// <param name="byteOffset">Byte offset location to start the transfer.</param>
        /// <param name="length">Number of bytes to transfer.</param>
        internal void UpdateInstrumentState(byte[] srcBuffer, int byteOffset, int length)
        {
            // Only bytes already known are overwritten. Unknown bytes keep their current value, so
            // they stay distinguishable until a real read or forced write.
            for (int destIndex = byteOffset; destIndex < byteOffset + length; destIndex++)
            {
                //BitArray is indexed as Least Significant Bit byte...
                if (_instrumentBufferStateKnown[destIndex])
                    _buffer[destIndex] = srcBuffer[destIndex];
            }
        }

        /// <summary>
        /// Gets the state known bits from a range of addresses.
        /// </summary>
        /// <param name="byteOffset">Location to start the transfer</param>
        /// <param name="length">Number of bytes to transfer</param>
        /// <returns>Returns a byte array of state known bits.  The length
        /// is the same as the input length.</returns>
        internal BitArray GetInstrumentKnownRange(int byteOffset, int length)
        {
            // The returned array has exactly length bits, one per byte, and bit 0 corresponds to
            // byteOffset.
            BitArray retVal = new BitArray(length);
            //BitArray is indexed as Least Significant Bit byte...
            int sourceByteIndex = byteOffset;
            for (int destIndex = 0; destIndex < length; destIndex++)
            {
                // There is no bounds check here. An offset plus length past the block size throws
                // from the BitArray indexer.
                retVal[destIndex] = _instrumentBufferStateKnown[sourceByteIndex];
                sourceByteIndex++;
            }
            return retVal;
        }
        /// <summary>
        /// Sets a range of the stateknown bits to the value supplied.
        /// </summary>
        /// <param name="byteOffset">Location to start the Set.</param>
        /// <param name="length">Number of bits to set</param>
        /// <param name="value">True or false to set all stateknown bits to.</param>
        internal void SetInstrumentKnownRange(int byteOffset, int length, bool value = true)
        {
            //BitArray is indexed as Least Significant Bit byte...
            int destByteIndex = byteOffset;
            int sourceIndex = 0;
            while (sourceIndex < length)
            {
                // Every flag in [byteOffset, byteOffset+length) gets the same value. A length of
                // zero or less changes nothing.
                _instrumentBufferStateKnown[destByteIndex] = value;
                sourceIndex++;
                destByteIndex++;
            }
        }
        /// <summary>
        /// Sets a range of the stateknown bits to the value supplied.
        /// </summary>
        /// <param name="sourceData">Source data to copy into the known bits.</param>
        /// <param name="byteOffset">Location to start the Set.</param>
        /// <param name="length">Number of bits to set</param>
        internal void SetInstrumentKnownRange(BitArray sourceData,
                                                    int byteOffset, int length)
        {
            //BitArray is indexed as Least Significant Bit byte...
            int destByteIndex = byteOffset;
            int sourceIndex = 0;
            while (sourceIndex < length)
            {
                // Bits are copied one to one from sourceData index 0, so sourceData must hold at
                // least length bits.
                _instrumentBufferStateKnown[destByteIndex] = sourceData[sourceIndex];
                sourceIndex++;
                destByteIndex++;
            }
        }
        /// <summary>
        /// Checks if the location state is known in the instrument.
        /// </summary>
        /// <param name="byteOffset">Byte address</param>
        /// <returns>true if true.</returns>
        internal bool IsByteStateKnown(int byteOffset)
        {
            return _instrumentBufferStateKnown[byteOffset];
        }

        /// <summary>
        /// Sets the location dirty with the incoming byte.
        /// </summary>
        /// <param name="bufferaddress">Byte address</param>
        /// <param name="data">Data to set to DSP buffer</param>
        internal void SetBufferLocationDirty(UInt32 bufferaddress, byte data)
        {
            // Only unknown bytes are touched. A known byte keeps its confirmed value.
            if (!_instrumentBufferStateKnown[(int)bufferaddress])
            {
                // The stored byte is the complement of data, so it always differs from data. For
                // example, 0x3C is stored as 0xC3, which makes any later compare against data
                // register as changed.
                _buffer[(int)bufferaddress] = (byte)(data ^ 0xFF);
            }
        }
        /// <summary>
        /// This method sets the internal data buffer state state known flags for a 
        /// specified byte address and byte length.
        /// </summary>
        /// <param name="byteAddress">Byte address to start the setting the flags.</param>
        /// <param name="byteLength">Number of bytes to set the conforming flags.</param>
        /// A word can be defined to be 1, 2, 3, or 4 bytes.  Word addresses are the address range
        /// that the parameters use in the DSP code.
        private void SetStateKnownFlags(UInt32 byteAddress, UInt32 byteLength)
        {
            // byteOffset here holds the exclusive end address. For example, address 10 with length
            // 4 sets flags 10 through 13.
            Int32 byteOffset = (Int32)(byteAddress + byteLength);
            //Calculate end address...
            for (Int32 index = (Int32)byteAddress; index < byteOffset; index++)
            {
                _instrumentBufferStateKnown[index] = true;
            }
        }
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (!(obj is PhysicalMemoryBlockData)) return false;
            // The base comparison already checks the byte buffer, so only the known flags remain
            // to compare here.
            if(!base.Equals(obj)) return false;

            PhysicalMemoryBlockData compObject = (PhysicalMemoryBlockData)obj;
            // The bit arrays are compared as packed bytes because BitArray has no value equality.
            if (!BitArrayToByteArray(_instrumentBufferStateKnown).
                SequenceEqual(BitArrayToByteArray(compObject._instrumentBufferStateKnown))) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The hash ignores the known flags. Objects that are equal still hash alike because
            // the base uses the same inputs or fewer.
            return base.GetHashCode();
        }

        internal static Byte[] BitArrayToByteArray(BitArray bits)
        {
            // The length is rounded up to whole bytes. For example, 13 bits need 2 bytes, and the
            // unused high bits in the last byte are zero.
            int len = bits.Length / 8;
            if (bits.Length % 8 != 0) len++;
            Byte[] bytes = new Byte[len];
            bits.CopyTo(bytes, 0);
            return bytes;
        }

        int IGpbSerializable.ComputeSize()
        {
            // This must stay in step with Serialize, which writes the same three fields in the
            // same encodings.
            return 0 +
                CodedOutputStream.ComputeInt32Size(VersionField, Version) +
                CodedOutputStream.ComputeBytesSize(InstrumentBufferField, _buffer) +
                CodedOutputStream.ComputeBytesSize(InstrumentBufferKnownField, BitArrayToByteArray(_instrumentBufferStateKnown));
        }

        void IGpbSerializable.Serialize(CodedOutputStream stream)
        {
            // The field numbers here are this class's own and do not reuse the base Serialize.
            // Both classes use 1 and 2, but this one adds field 3.
            stream.WriteInt32(VersionField, Version);
            stream.WriteBytes(InstrumentBufferField, _buffer);
            stream.WriteBytes(InstrumentBufferKnownField, BitArrayToByteArray(_instrumentBufferStateKnown));
        }

        void IGpbSerializable.BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(((IGpbSerializable)this).DeserializeField);
        }

        void IGpbSerializable.DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case VersionField:
                    // Only version 1 is accepted. Any other value stops deserialization.
                    if (stream.ReadInt32() != Version)
                        throw new VersionNotFoundException("PhysicalMemoryBlockData.DeserializeField: Version Mismatch");
                    break;
                case InstrumentBufferField:
                    _buffer = stream.ReadBytes();
                    break;
                case InstrumentBufferKnownField:
                    byte[] tempBuffer = stream.ReadBytes();
                    // The restored array's length is the byte count times 8, so it can be longer
                    // than the block by up to 7 padding bits.
                    _instrumentBufferStateKnown = new BitArray(tempBuffer);
                    break;
                default:
                    // Unknown field numbers abort deserialization rather than being skipped.
                    throw new EngineeringException("PhysicalMemoryBlockData: DeSerialization error.");
            }
        }

        void IGpbSerializable.EndDeserialize()
        { }
    }
}
