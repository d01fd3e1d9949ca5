using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Collections;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// A memory bank is a group of memory locations.  This class manages the memory locations
    /// in the DSP memory bank that make up the differnet types of memory in the
    /// instrument. 
    /// </summary>
    public class VirtualMemoryBlockData : MemoryBlockBase
    {
        //memory buffer to back up instrument data
        protected byte[] _buffer;

        private const int Version = 1;

        #region Protobuffer Serialization constants
        private const int VersionField = 1;
        private const int InstrumentBufferField = 2;
        #endregion

        /// <summary>
        /// Allocates internal memory structures and initializes critical structures.
        /// </summary>
        internal VirtualMemoryBlockData(MemoryBlockDataCollection memBlockCollection, Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces.IMemoryBlockSpecification memSpec)
            : base(memBlockCollection, memSpec, null)
        {
            _buffer = new Byte[(int)memSpec.Length];
            // A virtual block is its own parent, so the parent-address helpers below return their
            // inputs unchanged.
            _parentData = this; //this is the parent data...
        }



        public override uint GetRangeLengthInWords(Memory.MemoryRange range)
        {
            // For a non-composite block the range length in words equals the range's stored
            // length.
            return range.Length;
        }
        /// <summary>
        /// Return the start address for a virtual block.
        /// </summary>
        /// <param name="range">memory range to get effective start for (not impacted on non composite blocks).</param>
        /// <returns>return the effective start address of the block in dsp address space.</returns>
        public override uint GetRangeEffectiveStart(Memory.MemoryRange range)
        {
            // The start is not adjusted, because a virtual block does not span another block.
            return range.StartAddress;
        }
        /// <summary>
        /// No parent data for virtual memory block; return block specification for this block
        /// as the parent data block.
        /// </summary>
        /// <returns>the specification of the memory block for this data</returns>
        public override Memory.Interfaces.IMemoryBlockSpecification GetParentBlockSpecification()
        {
            return MemoryBlockSpecification;
        }

        /// <summary>
        /// Recalculates the address for a memory location offset from our backing data block
        /// because a block could span other blocks.  
        /// Put back in for Tatra3 support.
        /// </summary>
        /// <param name="address">DSP address to be adjusted.</param>
        /// <returns>the effective address after being adjusted by the backing data block offsets.</returns>
        public override uint CalcParentAddress(uint address)
        {
            // This returns the identity. Composite blocks override it to add offsets.
            return address;
        }

        /// <summary>
        /// Calcuates the length of a range of locations from our backing data block
        /// given that a block could span other blocks.  
        /// </summary>
        /// <param name="address">DSP address to calculate the length in parent backing data block.</param>
        /// <param name="length">Length to calculate in the parent backing data block.</param>
        /// <returns>the effective length in the range as computed from the backing data block (block we are span onto).</returns>
        public override uint CalcParentRangeLength(uint address, uint length)
        {
            return length;
        }

        /// <summary>
        /// Checks the known status of the memory location against the instrument memory bank.
        /// If the location has not been committed(determined) from the instrument,
        /// then the known state of the location is false, indicating that the data may
        /// not be valid until the instrument memory location is read from the instrument
        /// and written into the instrument memory bank.
        /// </summary>
        /// <param name="address">The dsp (4, 8, 12...) address of the memory location to check.</param>
        /// <param name="instrumentMemoryBank">Instrument memory bank being manipulated by the call.</param>
        /// <returns>Returns true if the instrument memory location has been
        /// committed from the instrument.</returns>
        public override bool IsLocationStateKnown(uint address, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            // Without an instrument bank nothing is confirmed, so a null bank reports unknown.
            if (instrumentMemoryBank == null)
                return false;

            return instrumentMemoryBank.IsLocationStateKnown(address);
        }

        /// <summary>
        /// Checks the known status of the memory location bits against the internal memory data buffer at
        /// the specified location against the instrument memory bank.  If the instrument memory bank's state is 
        /// not known then it will return false.  This method returns true if the data buffer value is different than
        /// the instrument memory data value AND the instrument memory has been committed or updated from
        /// the instrument yet, indicating that a data transmission is required.
        /// </summary>
        /// <param name="address">Base DSP 8 bit byte address of the memory location to check.  Use MemoryBlockData.Block(address)</param>
        /// <param name="instrumentMemoryBank">Instrument memory bank being manipulated by the call.</param>
        /// <returns>Returns true if the internal memory data buffer has been modified from the last known
        /// instrument value, indicating that the instrument must be written to.</returns>
        public override bool IsLocationDirty(uint address, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            // A null bank means there is nothing to compare against, so the location is reported
            // as not dirty.
            if (instrumentMemoryBank == null)
                return false;

            //convert from woefully inconsistent DSP addresses into useful byte addresses.
            UInt32 byteAddress = _memoryBlockSpecification.CalcByteAddress(address + MemoryBlockSpecification.BaseInstrumentAddress);
            //find out how many bytes a word of this memory type consists of, and save in local variable.
            UInt32 wordLength = CalcByteLength(1);

            //Set a state so if a byte in the location is not known the location is not known.
            bool isLocationDirty = false;
            //Instrumentdatarange will share the byte offset to the memory buffer.  The source byte offset will be 0.
            //pull the data desired into this array.
            byte[] sourceData = new byte[wordLength];
            // The device-side bytes are captured before the parameter refresh below. The refresh
            // updates only this block's buffer, so the captured copy stays the instrument view.
            instrumentMemoryBank.GetDataRange((int)byteAddress, ref sourceData, 0, (int)wordLength);

            //do collection based update before proceeding with determining if data's dirty...
            if (_memBlockCollection != null)
                _memBlockCollection.UpdateMemoryBlockLocationFromParameterValues(this, (int)byteAddress, (int)wordLength);

            //points to the byte in the memory buffer while walking the location
            int byteIndex = (int)byteAddress;
            //for each byte in the memory location...	
            for (UInt32 index = 0; index < wordLength; index++)
            {
                // Any unknown byte makes the result not dirty rather than dirty. An unread
                // location is never queued for writing this way.
                if (!instrumentMemoryBank.IsByteStateKnown(byteIndex))
                    return false;
                // The loop stops at the first differing byte. A later unknown byte in the same
                // word is then never checked.
                if (_buffer[byteIndex] != sourceData[index])
                {
                    isLocationDirty = true;
                    break;
                }
                byteIndex++;
            }

            return isLocationDirty;
        }

        /// <summary>
        /// Checks the known status of a memory block range (bits) against the internal memory data buffer at
        /// the specified location against the instrument memory bank.  If the instrument memory bank's state is 
        /// not known then it will return false.  This method returns true if the data buffer value is different than
        /// the instrument memory data value AND the instrument memory has been committed or updated from
        /// the instrument yet, indicating that a data transmission is required.
        /// </summary>
        /// <param name="byteOffset">byte address of the first memory byte location to check.</param>
        /// <param name="length">length of the number of bytes to check for dirty</param>
        /// <param name="instrumentMemoryBank">Instrument memory bank being manipulated by the call.</param>
        /// <returns>Returns true if the internal memory data buffer has been modified from the last known
        /// instrument value, indicating that the instrument must be written to.</returns>
        public override bool IsRangeDirty(int byteOffset, int length, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            if (instrumentMemoryBank == null)
                return false;

            //do collection based update before proceeding with determining if data's dirty...
            if (_memBlockCollection != null)
                _memBlockCollection.UpdateMemoryBlockLocationFromParameterValues(this, byteOffset, length);

            // Bytes are scanned in order. The first unknown byte returns false, even if an earlier
            // byte was equal and a later one differs.
            for (int index = byteOffset; index < byteOffset + length; index++)
            {
                if (!instrumentMemoryBank.IsByteStateKnown(index))
                    return false;

                // This reads the bank's protected buffer directly, avoiding a per-byte copy.
                if (_buffer[index] != instrumentMemoryBank._buffer[index])
                    return true;
            }

            return false;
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
            //do collection based update before proceeding with determining if data's dirty...
            if (_memBlockCollection != null)
                _memBlockCollection.UpdateMemoryBlockLocationFromParameterValues(this, byteOffset, length);
            Buffer.BlockCopy(_buffer, byteOffset, destBuffer, destByteOffset, length);
        }

        /// <summary>
        /// Reads a range of byte values from the memory bank, but don't update it from parameter space.
        /// For speed, the length and offests are not validated with the memory type.
        /// No data validations are made on this Read.  The caller must ensure the 
        /// validity of the data for the specified memory type.
        /// </summary>
        /// <param name="byteOffset">Offset into the memory buffer to start reading.</param>
        /// <param name="destBuffer">Destination byte array for memory read.</param>
        /// <param name="destByteOffset">Offset into the destination to save the data.</param>
        /// <param name="length">Number of bytes to transfer.</param>
        internal override void GetDataRangeWithoutParameterUpdate(int byteOffset, ref byte[] destBuffer,
                                               int destByteOffset, int length)
        {
            Buffer.BlockCopy(_buffer, byteOffset, destBuffer, destByteOffset, length);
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
            Buffer.BlockCopy(srcbuffer, srcbyteOffset, _buffer, byteOffset, length);
            // This method requires _memBlockCollection. Unlike the read paths there is no null
            // check, so a null collection throws here.
            _memBlockCollection.UpdateParameterValuesFromMemoryBuffer(this, byteOffset, length);
        }
        /// <summary>
        /// Writes a range of byte values to the memory bank, but don't update it in parameter space..
        /// For speed, the length and offests are not validated with the memory type.
        /// No data validations are made on this write. The caller must ensure the 
        /// validity of the data for the specified memory type.
        /// </summary>
        /// <param name="byteOffset">Offset into Instrument buffer range to write.</param>
        /// <param name="srcbuffer">Buffer containing data range to write.</param>
        /// <param name="srcbyteOffset">Offset into incoming data buffer.</param>
        /// <param name="length">Number of bytes to write.</param>
        internal override void SetDataRangeWithoutParameterUpdate(int byteOffset, byte[] srcbuffer, int srcbyteOffset,
                                               int length)
        {
            Buffer.BlockCopy(srcbuffer, srcbyteOffset, _buffer, byteOffset, length);
        }

        /// <summary>
        /// Writes a range of byte values to the memory bank as well as the
        /// instrument memory bank.  The call does not Commit the values to the instrument.
        /// For speed, the length and offests are not validated with the memory type.
        /// No data validations are made on this write, the caller must ensure the 
        /// validity of the data for the specified memory type.
        /// </summary>
        /// <param name="byteOffset">Offset into Instrument buffer range to write.</param>
        /// <param name="srcbuffer">Buffer containing data range to write.</param>
        /// <param name="srcbyteOffset">Offset into incoming data buffer.</param>
        /// <param name="length">Number of bytes to write.</param>
        /// <param name="instrumentMemoryBank">Memory bank to copy the memory buffer values into.</param>
        public override void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset,
                                                int length, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            // The block buffer is written first, then the parameters and then the instrument bank.
            // The bank copy then marks those bytes known as well.
            Buffer.BlockCopy(srcbuffer, srcbyteOffset, _buffer, byteOffset, length);
            _memBlockCollection.UpdateParameterValuesFromMemoryBuffer(this, byteOffset, length);
            if (instrumentMemoryBank != null)
                instrumentMemoryBank.SetDataRange(byteOffset, srcbuffer, srcbyteOffset, length);
        }

        /// <summary>
        /// Gets a value from the memory bank.  Data is assumed to be
        /// the number of words indicated in the Memory bank. Data is a byte stream
        /// so the storage of the data values is unsigned.  Casts should be used
        /// to create signed representations of the data.
        /// </summary>
        /// <param name="dspAddress">DSP address to retrieve.</param>
        public override ulong Data(UInt32 dspAddress)
        {
            // The value is refreshed from parameters before it is read, so stale buffer bytes are
            // not returned.
            UpdateFromParameter(dspAddress);
            return GetDataWithoutParameterUpdate(dspAddress);
        }
        /// <summary>
        /// Gets a value from the memory bank for the 
        /// dspAddress specified, but don't update it in parameter space.  Data is assumed to be
        /// the number of words indicated in the Memory bank. Data is a byte stream
        /// so the storage of the data values is unsigned.  Casts should be used
        /// to create signed representations of the data.
        /// </summary>
        /// <param name="dspAddress">DSP address to retrieve.</param>
        public override ulong GetDataWithoutParameterUpdate(UInt32 dspAddress)
        {
            // The block's base address is added here. Callers pass an address relative to the
            // block, and ReadWord takes the absolute one.
            return ReadWord(dspAddress + MemoryBlockSpecification.BaseInstrumentAddress);
        }

        /// <summary>
        /// Updates the specified Memory address from the associated parameter values.
        /// </summary>
        /// <param name="dspAddress">DSP address to retrieve.</param>
        internal void UpdateFromParameter(UInt32 dspAddress)
        {
            if (_memBlockCollection != null)
                _memBlockCollection.UpdateMemoryBlockLocationFromParameterValues(this,
                    (int)_memoryBlockSpecification.CalcByteAddress(dspAddress + MemoryBlockSpecification.BaseInstrumentAddress),
                    (int)CalcByteLength(1));
        }

        /// <summary>
        /// Sets a value from the memory bank at the DSP address specified.
        /// Data is assumed to be the number of words indicated in the Memory bank. 
        /// Data is a byte stream so the storage of the data values is unsigned.  
        /// Casts should be used to create signed representations of the data.
        /// </summary>
        /// <param name="dspAddress">DSP memory address to set.</param>
        /// <param name="value">Value to set the DSP memory address to.</param>
        public override void Data(UInt32 dspAddress, ulong value)
        {
            // The buffer is written before the parameters are updated, so the update reads the new
            // bytes.
            SetDataWithoutParameterUpdate(dspAddress, value);
            UpdateParameter(dspAddress);
        }
        /// <summary>
        /// Updates the specified memory address from the Parameter space
        /// associated with the address.
        /// </summary>
        /// <param name="dspAddress">DSP address to update.</param>
        internal void UpdateParameter(UInt32 dspAddress)
        {
            if (_memBlockCollection != null)
                _memBlockCollection.UpdateParameterValuesFromMemoryBuffer(this,
                    (int)_memoryBlockSpecification.CalcByteAddress(dspAddress + MemoryBlockSpecification.BaseInstrumentAddress),
                    (int)CalcByteLength(1));
        }

        /// <summary>
        /// Sets a value from the memory bank for the 
        /// dspAddress specified, but don't update it in parameter space.
        /// Data is assumed to be the number of words indicated in the Memory bank. 
        /// Data is a byte stream so the storage of the data values is unsigned.  
        /// Casts should be used to create signed representations of the data.
        /// </summary>
        /// <param name="dspAddress">DSP memory address to set.</param>
        /// <param name="value">Value to set the DSP memory address to.</param>
        public override void SetDataWithoutParameterUpdate(UInt32 dspAddress, ulong value)
        {
            // The base is added the same way as in GetDataWithoutParameterUpdate, so a write
            // followed by a read of the same dspAddress round-trips.
            WriteWord(dspAddress + MemoryBlockSpecification.BaseInstrumentAddress, value);
        }


        /// <summary>
        /// Sets the known state of a specified instrument memory range and copies
        /// data from the internal memory data buffer to the instrument memory bank.
        /// </summary>
        /// <param name="byteOffset">The byte address of the beginning of the instrument memory range.</param>
        /// <param name="length">The number of bytes in the instrument memory range.</param>
        /// <param name="forceWrite">Set to false to write only values that are known to be different
        /// from those in the instrument.</param>
        /// <param name="instrumentMemoryBank">Byte mapped array of DSP specific memory.</param>
        public override void UpdateInstrumentState(int byteOffset, int length, bool forceWrite,
            PhysicalMemoryBlockData instrumentMemoryBank)
        {
            // A forced write copies the whole range and marks it all known. Otherwise only
            // already-known bytes are refreshed and their known flags stay as they are.
            if (forceWrite)
                instrumentMemoryBank.SetDataRange(byteOffset, _buffer, byteOffset, length);
            else
                instrumentMemoryBank.UpdateInstrumentState(_buffer, byteOffset, length);
        }

        /// <summary>
        /// Updates buffer data from the specified instrument memory bank.  Useful for
        /// virtual data blocks that want to overlay data from another memory block.
        /// </summary>
        /// <param name="byteOffset">Offset into the memory data buffer of the range to update.</param>
        /// <param name="length">Number of bytes to update from the instrument memory bank.</param>
        /// <param name="forceWrite">Set to false to write only values that are known to be different
        /// from those in the instrument.</param>
        /// <param name="instrumentMemoryBank">Byte mapped array of DSP specific memory.</param>
        internal override void UpdateBuffer(int byteOffset, int length, bool forceWrite, 
            PhysicalMemoryBlockData instrumentMemoryBank)
        {
            //do collection based update before proceeding with determining if data's dirty...
            if (_memBlockCollection != null)
                _memBlockCollection.UpdateMemoryBlockLocationFromParameterValues(this, byteOffset, length);
        }

        /// <summary>
        /// This takes the source bank passed in and obtains a range of data that this data block can interpret.
        /// This is required for Composite blocks because to obtain instrument data I have to do data interpretations
        /// with composite blocks and their underlying constituant blocks
        /// </summary>
        /// <param name="srcByteOffset">Byte offset into the source bank of the range.</param>
        /// <param name="length">Number of bytes to obtain.</param>
        /// <param name="sourceBank">Instrument memory bank to take the data from.</param>
        /// <returns>The data range read from the source bank.</returns>
        public override byte[] GetInstrumentDataRange(int srcByteOffset, int length, 
            PhysicalMemoryBlockData sourceBank)
        {
            // The result is a new array of exactly length bytes, copied from sourceBank without a
            // parameter refresh.
            byte[] destBuffer = new byte[length];
            sourceBank.GetDataRange(srcByteOffset, ref destBuffer, 0, length);
            return (destBuffer);
        }

        /// <summary>
        /// This takes the destination bank passed in and modifies an instrument range of state known data.
        /// </summary>
        /// <param name="srcBuffer">Data to write into the destination bank.</param>
        /// <param name="destByteOffset">Byte offset into the destination bank of the range.</param>
        /// <param name="length">Number of bytes to write.</param>
        /// <param name="destBank">Instrument memory bank to modify.</param>
        public override void SetInstrumentDataRange(byte[] srcBuffer, int destByteOffset, 
            int length, PhysicalMemoryBlockData destBank)
        {
            // Writing through the bank's SetDataRange also marks those bytes known.
            destBank.SetDataRange(destByteOffset, srcBuffer, 0, length);
        }

        /// <summary>
        /// This operation will get a corresponding range of state known information from the source bank corresponding
        /// to this data block.
        /// </summary>
        /// <param name="srcByteOffset">Byte offset into the source bank of the range.</param>
        /// <param name="length">Number of bytes in the range.</param>
        /// <param name="sourceBank">Instrument memory bank to take the state known bits from.</param>
        /// <returns>The state known bits of the range.</returns>
        public override System.Collections.BitArray GetInstrumentKnownRange(int srcByteOffset, int length, 
            PhysicalMemoryBlockData sourceBank)
        {
            return sourceBank.GetInstrumentKnownRange(srcByteOffset, length);
        }

        /// <summary>
        /// This operation will set a corresponding range of state known information in the destination bank corresponding
        /// to this data block.
        /// </summary>
        /// <param name="srcBuffer">State known bits to copy into the destination bank.</param>
        /// <param name="destByteOffset">Byte offset into the destination bank of the range.</param>
        /// <param name="length">Number of bytes in the range.</param>
        /// <param name="destBank">Instrument memory bank to modify.</param>
        public override void SetInstrumentKnownRange(System.Collections.BitArray srcBuffer, int destByteOffset, int length, 
            PhysicalMemoryBlockData destBank)
        {
            destBank.SetInstrumentKnownRange(srcBuffer, destByteOffset, length);
        }


        /// <summary>
        /// Reads the value from the memory bank for the memory type location specified by the dspAddress.
        /// </summary>
        /// <param name="dspAddress">Memory location to retrieve.</param>
        /// <returns>The 8, 16, 24 or 32 bit value.  Data is unsigned, casts
        /// can be used to force into a signed value if necessary.</returns>
        /// <exception cref="System.IndexOutOfRangeException">The specified dspAddress is invalid. 
        /// </exception> 
        /// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Unsupported data word size.</exception> 
        private UInt64 ReadWord(UInt32 dspAddress)
        {
            // Each case below checks that the last byte of the word lies inside the buffer before
            // reading. For example, a 32-bit word needs byteAddress+3 < Length.
            UInt64 returnValue = 0;
            //Get byte address of where to save the value...
            UInt32 byteAddress = _memoryBlockSpecification.CalcByteAddress(dspAddress);


            switch (_memoryBlockSpecification.BitsPerWord)
            {
                case 8:
                    if (byteAddress < _buffer.Length)
                        returnValue = _buffer[byteAddress];
                    else
                        throw new IndexOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Block Address {0} is out of bounds for {1}, Length = {2}", byteAddress, MemoryBlockSpecification.MemoryType.ToString(), _buffer.Length));
                    break;
                case 16:
                    if (byteAddress + 1 < _buffer.Length)
                    {
                        returnValue = _buffer[byteAddress];
                        // The bytes are assembled low byte first. For example, buffer bytes 0x34
                        // then 0x12 give 0x1234 before any swap.
                        returnValue += (UInt64)(_buffer[byteAddress + 1]) * 256;
                        //swap the bytes if needed here...
                        if (_memoryBlockSpecification.IsBigEndian)
                            returnValue = UintBE16.SwapBytes((UInt16)returnValue);
                    }
                    else
                        throw new IndexOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Block Address {0} is out of bounds for {1}, Length = {2}", byteAddress, MemoryBlockSpecification.MemoryType.ToString(), _buffer.Length));
                    break;
                case 24:
                    //this is only used on the sound address counters when the AKRecord is used...
                    if (byteAddress + 2 < _buffer.Length)
                    {
                        returnValue = _buffer[byteAddress];
                        returnValue += (UInt64)(_buffer[byteAddress + 1]) * 256;
                        // For a 24-bit word, bytes 0x01, 0x02, 0x03 give 0x030201 before any swap.
                        returnValue += (UInt64)(_buffer[byteAddress + 2]) * 65536;
                        //swap the bytes if needed here...
                        if (_memoryBlockSpecification.IsBigEndian)
                            returnValue = UintBE24.SwapBytes(returnValue);
                    }
                    else
                        throw new IndexOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Block Address {0} is out of bounds for {1}, Length = {2}", byteAddress, MemoryBlockSpecification.MemoryType.ToString(), _buffer.Length));
                    break;
                case 32:
                    if (byteAddress + 3 < _buffer.Length)
                    {
                        returnValue = _buffer[byteAddress];
                        returnValue += (UInt64)(_buffer[byteAddress + 1]) * 256;
                        returnValue += (UInt64)(_buffer[byteAddress + 2]) * 65536;
                        // The 32-bit value is built little-endian and then swapped only for
                        // big-endian specs. The result always fits in the low 32 bits.
                        returnValue += (UInt64)(_buffer[byteAddress + 3]) * 16777216;
                        //swap the bytes if needed here...
                        if (_memoryBlockSpecification.IsBigEndian)
                            returnValue = UintBE32.SwapBytes(returnValue);
                    }
                    else
                        throw new IndexOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Block Address {0} is out of bounds for {1}, Length = {2}", byteAddress, MemoryBlockSpecification.MemoryType.ToString(), _buffer.Length));
                    break;
                default:
                    // Word sizes other than 8, 16, 24 or 32 bits are rejected rather than read
                    // partially.
                    throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "Unsupported Data Word size in {0}.", MemoryBlockSpecification.MemoryType.ToString()));
            }

            return returnValue;
        }

        /// <summary>
        /// Writes a value to the memory bank as represented by the indicated 
        /// physical dspAddress.
        /// </summary>
        /// <param name="dspAddress">DSP address to store the value in.</param>
        /// <param name="value">The value to store.  The number of lower order bytes
        /// are saved in the memory bank according to the memory bank's
        /// memory type.</param>
        /// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Unsupported data word size. 
        /// </exception> 
        private void WriteWord(UInt32 dspAddress, UInt64 value)
        {
            // Only the low bytes for the word size are stored. Higher bits of value are dropped
            // without error.
            UInt64 localValue = value;
            //Get byte indicator that we are modifying the instrument memory
            UInt32 bufferaddress = _memoryBlockSpecification.CalcByteAddress(dspAddress);
            //convert to the proper placement/swapping of bytes based on instrument's
            //interpretation of the values being placed into the data buffer...
            //Swap all the bytes (but not the interleaved bits) so the processor order
            //is in DSP order for data transmissions.  The tx data will only remove the 
            //interleaved bits and leave the rest...
            switch (_memoryBlockSpecification.BitsPerWord)
            {
                case 8:
                    SetByteData(bufferaddress, (byte)(localValue & 0xFF));
                    break;
                case 16:
                    //swap the bytes if needed here...
                    if(_memoryBlockSpecification.IsBigEndian)
                        localValue = UintBE16.SwapBytes((UInt16)localValue);
                    SetByteData(bufferaddress, (byte)(localValue & 0x00FF));
                    // The swap happens before splitting, so big-endian words land with the high
                    // byte at the lower address.
                    SetByteData(bufferaddress + 1, (byte)((localValue & 0xFF00) >> 8));
                    break;
                case 24:
                    //swap the bytes if needed here...
                    if(_memoryBlockSpecification.IsBigEndian)
                        localValue = UintBE24.SwapBytes(localValue);
                    SetByteData(bufferaddress, (byte)(localValue & 0x0000FF));
                    SetByteData(bufferaddress + 1, (byte)((localValue & 0x00FF00) >> 8));
                    SetByteData(bufferaddress + 2, (byte)((localValue & 0xFF0000) >> 16));
                    break;
                case 32:
                    //swap the bytes if needed here...
                    if(_memoryBlockSpecification.IsBigEndian)
                        localValue = UintBE32.SwapBytes(localValue);
                    SetByteData(bufferaddress, (byte)(localValue & 0x000000FF));
                    SetByteData(bufferaddress + 1, (byte)((localValue & 0x0000FF00) >> 8));
                    SetByteData(bufferaddress + 2, (byte)((localValue & 0x00FF0000) >> 16));
                    // The bytes are stored one at a time. If a later byte is out of range, the
                    // earlier bytes have already been written when the exception is thrown.
                    SetByteData(bufferaddress + 3, (byte)((localValue & 0xFF000000) >> 24));
                    break;
                default:
                    throw new EngineeringException("Unsupported Data Word size in " + MemoryBlockSpecification.MemoryType.ToString());
            }
        }

        /// <summary>
        /// This method sets the DSP memory bytes one at a time.  This helps
        /// to set a byte from a port address.  The physical DSP register consists
        /// of 16 bits where each LWORD and UWORD is stored into the start of port memory.
        /// </summary>
        /// <param name="bufferaddress">Address for where to set the data.</param>
        /// <param name="data">Byte of data to place into the instrument.</param>
        /// <exception cref="System.IndexOutOfRangeException">The specified address is invalid. 
        /// </exception> 
        private void SetByteData(UInt32 bufferaddress, byte data)
        {
            // The range is checked per byte, so a word that straddles the buffer end fails only at
            // its first out-of-range byte.
            if (bufferaddress >= _buffer.Length)
                throw new IndexOutOfRangeException();
            _buffer[bufferaddress] = data;
        }
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (!(obj is VirtualMemoryBlockData)) return false;
            if(!base.Equals(obj)) return false;

            VirtualMemoryBlockData compObject = (VirtualMemoryBlockData)obj;
            // Equality depends on the buffer contents plus the base class checks. Parameter values
            // are not compared.
            if (!_buffer.SequenceEqual(compObject._buffer)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IGpbSerializable
        /// <summary>
        /// This must match Serialize, which writes the version and then the buffer.
        /// </summary>
        public override int ComputeSize()
        {
            return 0 +
                CodedOutputStream.ComputeInt32Size(VersionField, Version) +
                CodedOutputStream.ComputeBytesSize(InstrumentBufferField, _buffer);
        }

        public override void Serialize(CodedOutputStream stream)
        {
            stream.WriteInt32(VersionField, Version);
            stream.WriteBytes(InstrumentBufferField, _buffer);
        }

        public override void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(((IGpbSerializable)this).DeserializeField);
        }

        public override void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case VersionField:
                    // A version mismatch aborts the load before the buffer is replaced, if the
                    // version field comes first in the stream.
                    if (stream.ReadInt32() != Version)
                        throw new VersionNotFoundException("InstrumentMemoryBufferCollection.DeserializeField: Version Mismatch");
                    break;
                case InstrumentBufferField:
                    // The buffer is replaced with the stored bytes, whose length may differ from
                    // memSpec.Length.
                    _buffer = stream.ReadBytes();
                    break;
                default:
                    // Unknown fields abort deserialization. A stream written by
                    // PhysicalMemoryBlockData, which has field 3, is rejected here.
                    throw new EngineeringException("InstrumentMemoryBufferCollection: DeSerialization error.");
            }
        }

        public override void EndDeserialize()
        { }
        #endregion
    }
}
