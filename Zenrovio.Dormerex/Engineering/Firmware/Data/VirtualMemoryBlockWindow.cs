/*
 * Presents a child memory block as a window onto its parent block and holds no data of its own, so
 * reads and writes all go to ParentBlockData. Byte-range operations shift the offset with
 * ParentByteAddress and pass the length on unchanged. Word access through Data and the
 * WithoutParameterUpdate pair converts between word widths. Equal widths map the address with
 * CalcParentAddress, a wider parent is handled as a byte span, and an 8- or 16-bit parent narrower
 * than this block is read from and written to as several parent words, with SwapData for
 * big-endian byte order. Serialization stores the whole window as one byte field and restores it
 * through SetDataRange.
 */
using System;
using System.Collections;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    // internal virtual memory block data
    internal class VirtualMemoryBlockWindow : MemoryBlockBase
    {
        /// <summary>
        /// Field number of the single byte field that Serialize writes and DeserializeField
        /// accepts; any other number makes deserialization throw.
        /// </summary>
        private const int InstrumentBufferField = 1;

        /// <summary>
        /// Passes everything to the base; the window adds no state beyond the constant field, and
        /// its methods later depend on the parent supplied here being present.
        /// </summary>
        internal VirtualMemoryBlockWindow(MemoryBlockDataCollection memBlockCollection, IMemoryBlockSpecification memoryBlockSpecification, IMemoryBlockData parentData)
            : base(memBlockCollection, memoryBlockSpecification, parentData)
        { }

        /// <summary>
        /// Converts a length in this block's words into a count of parent words, rounding up so
        /// that a partly covered parent word is included.
        /// </summary>
        public override uint GetRangeLengthInWords(MemoryRange range)
        {
            uint length = range.Length;

            IMemoryBlockSpecification blockSpecification = GetParentBlockSpecification();

            // With equal word widths the length is returned unchanged. Otherwise, for example, 3
            // words of 24 bits over a 16-bit parent give 72 / 16 = 4.5, which rounds up to 5.
            if (_memoryBlockSpecification.BitsPerWord != blockSpecification.BitsPerWord)
            {
                length =
                    System.Convert.ToUInt32(
                        Math.Ceiling((_memoryBlockSpecification.BitsPerWord * length) /
                                     (double) blockSpecification.BitsPerWord));
            }

            return length;
        }

        /// <summary>
        /// Maps the range start into the parent's address space, then moves it from this block's
        /// base instrument address to the parent's.
        /// </summary>
        public override uint GetRangeEffectiveStart(MemoryRange range)
        {
            IMemoryBlockSpecification blockSpec = GetParentBlockSpecification();

            return CalcParentAddress(range.StartAddress) + blockSpec.BaseInstrumentAddress -
                   _memoryBlockSpecification.BaseInstrumentAddress;
        }

        public override IMemoryBlockSpecification GetParentBlockSpecification()
        {
            return ParentBlockData.MemoryBlockSpecification;
        }

        /// <summary>
        /// Delegates the word-address mapping to the specification. The cast means this block's
        /// specification must be a concrete MemoryBlockSpecification.
        /// </summary>
        public override uint CalcParentAddress(uint address)
        {
            IMemoryBlockSpecification blockSpec = GetParentBlockSpecification();

            return ((MemoryBlockSpecification)(_memoryBlockSpecification)).CalcParentAddress(address, blockSpec);
        }

        /// <summary>
        /// Counts the parent words that a span of child words touches, including the extra word
        /// needed when the span starts partway into a parent word.
        /// </summary>
        public override uint CalcParentRangeLength(uint address, uint length)
        {
            uint parentLength = length;
            IMemoryBlockSpecification blockSpec = GetParentBlockSpecification();

            if (_memoryBlockSpecification.BitsPerWord != blockSpec.BitsPerWord)
            {
                // The bit offset is measured from this block's base instrument address, so the
                // same child address can start at different positions inside a parent word
                // depending on where the window sits.
                uint tempAddress = address + _memoryBlockSpecification.BaseInstrumentAddress;
                double offset = Convert.ToDouble(_memoryBlockSpecification.BitsPerWord * tempAddress) % blockSpec.BitsPerWord;
                // Example with a 24-bit child, a 16-bit parent and base 0: address 1 gives offset
                // 24 % 16 = 8, so one word needs ceil((24 + 8) / 16) = 2 parent words. Address 0
                // gives ceil(24 / 16) = 2 as well, and an 8-bit parent gives 3.
                parentLength = System.Convert.ToUInt32(Math.Ceiling((Convert.ToDouble(length * _memoryBlockSpecification.BitsPerWord) + offset) / blockSpec.BitsPerWord));
            }
            return parentLength;
        }

        /// <summary>
        /// A child word counts as known only when every parent word it overlaps is known. A null
        /// bank gives false without asking the parent.
        /// </summary>
        public override bool IsLocationStateKnown(uint address, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            if (instrumentMemoryBank == null)
            {
                return false;
            }

            VirtualMemoryBlockData parentBlockData = (VirtualMemoryBlockData)(ParentBlockData);
            uint offset = CalcParentAddress(address);
            uint length = CalcParentRangeLength(address, 1);

            // The loop stops at the first unknown parent word; offset moves on one parent word per
            // pass.
            for (int j = 0; j < length; j++)
            {
                if (!parentBlockData.IsLocationStateKnown(offset++, instrumentMemoryBank))
                return false;
            }

            return true;
        }

        /// <summary>
        /// A child word is dirty if any parent word it overlaps is dirty. A null bank gives false,
        /// and the loop returns as soon as one dirty word is found.
        /// </summary>
        public override bool IsLocationDirty(uint address, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            if (instrumentMemoryBank == null)
            {
                return false;
            }

            VirtualMemoryBlockData parentBlockData = (VirtualMemoryBlockData)(ParentBlockData);
            uint offset = CalcParentAddress(address);
            uint length = CalcParentRangeLength(address, 1);

            for (int j = 0; j < length; j++)
            {
                if (parentBlockData.IsLocationDirty(offset++, instrumentMemoryBank))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This and the byte-range methods below all translate only the starting byte through
        /// ParentByteAddress. Lengths and buffer offsets are passed to the parent unchanged, so
        /// bytes are copied one-for-one.
        /// </summary>
        public override bool IsRangeDirty(int byteOffset, int length, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            return ((VirtualMemoryBlockData)(ParentBlockData)).IsRangeDirty(ParentByteAddress(byteOffset), length, instrumentMemoryBank);
        }

        /// <summary>
        /// Goes through the IMemoryBlockData interface of the parent without a cast. GetBuffer
        /// reads the whole window through this method.
        /// </summary>
        public override void GetDataRange(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length)
        {
            ParentBlockData.GetDataRange(ParentByteAddress(byteOffset), ref destBuffer, destByteOffset, length);
        }

        public override void UpdateInstrumentState(int byteOffset, int length, bool forceWrite, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            ((VirtualMemoryBlockData)(ParentBlockData)).UpdateInstrumentState(ParentByteAddress(byteOffset), length, forceWrite, instrumentMemoryBank);
        }

        override internal void UpdateBuffer(int byteOffset, int length, bool forceWrite, PhysicalMemoryBlockData instrumentMemoryBank)
        {
            ((VirtualMemoryBlockData)(ParentBlockData)).UpdateBuffer(ParentByteAddress(byteOffset), length, forceWrite, instrumentMemoryBank);
        }

        /// <summary>
        /// Used by DeserializeField to write a restored buffer into the parent at the window's own
        /// starting byte.
        /// </summary>
        public override void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length)
        {
            ParentBlockData.SetDataRange(ParentByteAddress(byteOffset), srcbuffer, srcbyteOffset, length);
        }

        /// <summary>
        /// These internal variants are what the word accessors use for a wider parent. They read
        /// and write the raw buffer without updating parameters.
        /// </summary>
        override internal void SetDataRangeWithoutParameterUpdate(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length)
        {
            ((VirtualMemoryBlockData)(ParentBlockData)).SetDataRangeWithoutParameterUpdate(ParentByteAddress(byteOffset), srcbuffer, srcbyteOffset, length);
        }

        override internal void GetDataRangeWithoutParameterUpdate(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length)
        {
            ((VirtualMemoryBlockData)(ParentBlockData)).GetDataRangeWithoutParameterUpdate(ParentByteAddress(byteOffset), ref destBuffer, destByteOffset, length);
        }

      /// <summary>
      /// This overload also names the instrument bank, which is passed on to the parent together
      /// with the translated byte offset.
      /// </summary>
      public override void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length, PhysicalMemoryBlockData instrumentMemoryBank)
      {
         ((VirtualMemoryBlockData)(ParentBlockData)).SetDataRange(ParentByteAddress(byteOffset), srcbuffer, srcbyteOffset, length, instrumentMemoryBank);
      }

        /// <summary>
        /// Instrument-side data is read from the given bank at the parent-relative byte offset.
        /// </summary>
        public override byte[] GetInstrumentDataRange(int srcByteOffset, int length, PhysicalMemoryBlockData sourceBank)
        {
            return ((VirtualMemoryBlockData)(ParentBlockData)).GetInstrumentDataRange(ParentByteAddress(srcByteOffset), length, sourceBank);
        }

        public override void SetInstrumentDataRange(byte[] srcBuffer, int destByteOffset, int length, PhysicalMemoryBlockData destBank)
        {
            ((VirtualMemoryBlockData)(ParentBlockData)).SetInstrumentDataRange(srcBuffer, ParentByteAddress(destByteOffset), length, destBank);
        }

        /// <summary>
        /// Returns the parent's known-bit map for the translated range. The window does not convert
        /// it.
        /// </summary>
        public override BitArray GetInstrumentKnownRange(int srcByteOffset, int length, PhysicalMemoryBlockData sourceBank)
        {
            return ((VirtualMemoryBlockData)(ParentBlockData)).GetInstrumentKnownRange(ParentByteAddress(srcByteOffset), length, sourceBank);
        }

        public override void SetInstrumentKnownRange(BitArray srcBuffer, int destByteOffset, int length, PhysicalMemoryBlockData destBank)
        {
            ((VirtualMemoryBlockData)(ParentBlockData)).SetInstrumentKnownRange(srcBuffer, ParentByteAddress(destByteOffset), length, destBank);
        }

        /// <summary>
        /// Every forwarding method reaches the parent through this property, so a window built
        /// without a parent throws here on first use, not when it is constructed.
        /// </summary>
        public override IMemoryBlockData ParentBlockData
        {
            get
            {
                if (_parentData == null)
                    throw new EngineeringException("MemoryBlockData.ParentBlockData - Child Memory Block has no parent.\n");
                
                return _parentData;
            }
        }

        #region IMemoryLocation
        /// <summary>
        /// Refreshes the parent's buffer from its parameter at the mapped address first, so the
        /// read that follows sees current data.
        /// </summary>
        public override ulong Data(uint dspAddress)
        {
            // Update the parameter from the trim data in the parent memory block.
            UpdateFromParameter(dspAddress);

            // Return the value from buffer
            return GetDataWithoutParameterUpdate(dspAddress);
        }

        #region byte/ushort getter
        /// <summary>
        /// Reads one word without refreshing parameters. If the parent has no specification, the
        /// result is 0.
        /// </summary>
        public override ulong GetDataWithoutParameterUpdate(uint dspAddress)
        {
            ulong result = 0;
            IMemoryBlockSpecification parentSpec = GetParentBlockSpecification();

            if (parentSpec != null)
            {
                ISetTranslatedData parentData = (ISetTranslatedData)(this.ParentBlockData);
                // With equal word widths, the word at the mapped parent address is returned
                // directly. The cast keeps only its low 32 bits.
                if (parentSpec.BitsPerWord == _memoryBlockSpecification.BitsPerWord)
                {
                    //Parents Quality Values array shall (should) also line up with the parent values array
                    uint parentAddress = ((MemoryBlockSpecification)(_memoryBlockSpecification)).CalcParentAddress(dspAddress, parentSpec);
                    result = (uint)(parentData.GetDataWithoutParameterUpdate(parentAddress));
                    return result;
                }
                else if (parentSpec.BitsPerWord > _memoryBlockSpecification.BitsPerWord)
                {
                    //if parentspec = 24 and childspec = 16 there will be times that byteAddress is not 0 or even
                    // 24 and 16 however the parent block address to which the buffer will read and write
                    // will always be 0 or even. The child blocks address gets mapped in the upper 16 bits of the
                    // parent so that the parent can do all the writing. The bottum 8 bits of the parent address is
                    // data that does not pertain to the child bank. Read one more byte.

                    int length = _memoryBlockSpecification.BitsPerWord / 8;
                    // Byte count for one child word, rounded up: 8 bits need 1 byte, 16 bits need
                    // 2, and 12 bits would also need 2.
                    if (_memoryBlockSpecification.BitsPerWord % 8 != 0)
                        length++;

                    // The byte address is the child word's bit position divided by 8. For example,
                    // a 16-bit child at address 3 starts at byte 6.
                    uint byteAddress = (uint)(dspAddress * _memoryBlockSpecification.BitsPerWord) / 8;
                    // The window's start in parent bytes: its base instrument address scaled by
                    // the parent's word width.
                    uint parentByteAddress = (uint)(_memoryBlockSpecification.BaseInstrumentAddress * parentSpec.BitsPerWord) / 8;

                    byte[] parentbuffer = new byte[length];
                    ((VirtualMemoryBlockData)parentData).GetDataRangeWithoutParameterUpdate((int)(parentByteAddress + byteAddress), ref parentbuffer, 0, length);


                    // Only 8- and 16-bit children are decoded from the bytes that were read; any
                    // other width returns 0.
                    if (_memoryBlockSpecification.BitsPerWord == 8)
                    {
                        result = parentbuffer[0];
                    }
                    else if (_memoryBlockSpecification.BitsPerWord == 16)
                    {
                        // The parent's byte order decides which of the two bytes is the high byte.
                        // With a big-endian parent, bytes 0x12 and 0x34 give 0x1234.
                        if (parentSpec.IsBigEndian)
                        {
                            result = (ulong)((parentbuffer[1]) + (parentbuffer[0] << 8));
                        }
                        else
                        {
                            result = (ulong)((parentbuffer[0]) + (parentbuffer[1] << 8));
                        }
                    }
                    return result;
                }
                else
                {
                    //get address in child bitsPerWord size
                    uint parentChildAddress = CalcParentAddress(dspAddress);

                    //get number of parent words used by child address
                    uint parentLength = CalcParentRangeLength(dspAddress, 1);

                    // Only 8- and 16-bit parents can be combined into a wider child word. Any
                    // other parent width throws.
                    switch (parentSpec.BitsPerWord)
                    {
                        case 8:
                            result = 0;
                            for (int x = 0; x < parentLength; x++)
                            {
                                // Parent bytes are stacked from least significant upward, so bytes
                                // 0xEF, 0xCD, 0xAB read in order give 0xABCDEF before SwapData.
                                result += parentData.GetDataWithoutParameterUpdate((uint)(parentChildAddress + x)) << (8 * x);
                            }
                            result = SwapData(result);
                            break;

                        // A 24-bit child spans two 16-bit parent words, and which byte of each is
                        // used depends on whether the child address is even or odd.
                        case 16:
                            result = 0;
                            for (int x = 0; x < parentLength; x++)
                            {
                                ulong localData = parentData.GetDataWithoutParameterUpdate((uint)(parentChildAddress + x));
                                // The swap here depends on this block's byte order, not the
                                // parent's, and is done before the bytes are placed.
                                if (_memoryBlockSpecification.IsBigEndian)
                                    localData = UintBE16.SwapBytes((ushort)localData);

                                if (_memoryBlockSpecification.BitsPerWord == 24)
                                {
                                    // Even address: the first parent word gives bits 0 to 15 and
                                    // the low byte of the second gives bits 16 to 23. Odd address:
                                    // the high byte of the first word gives bits 0 to 7 and the
                                    // whole second word gives bits 8 to 23.
                                    if ((dspAddress & 1) == 0)
                                    {
                                        // even address gets full least significant and upper byte of most significant word
                                        if ((x & 1) == 1)
                                        {
                                            localData &= 0x00FF;
                                            result += localData << 16;
                                        }
                                        else
                                        {
                                            result += localData;
                                        }
                                    }
                                    else
                                    {
                                        // odd address gets full most significant word and upper byte of least significant word
                                        if ((x & 1) == 0)
                                        {
                                            localData &= 0xFF00;
                                            localData >>= 8;
                                            result += localData;
                                        }
                                        else
                                        {
                                            result += (localData << 8);
                                        }
                                    }
                                }
                                // A 32-bit child takes its low half from the first parent word and
                                // its high half from the second.
                                if (_memoryBlockSpecification.BitsPerWord == 32)
                                {
                                    result += (localData << (16 * x));
                                }
                            }
                            // The assembled value is in little-endian order and is swapped as a
                            // whole only if this block is big-endian.
                            result = SwapData(result);
                            break;
                        default:
                            throw new EngineeringException("No Conversion available for large data types.");
                    }
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Sets the order opposite to the getter: the buffer is written first, then UpdateParameter
        /// pushes the new value from the parent buffer into its parameter.
        /// </summary>
        public override void Data(uint dspAddress, ulong value)
        {
            SetDataWithoutParameterUpdate(dspAddress, value);
            UpdateParameter(dspAddress);
        }

        #region Byte Setter
        /// <summary>
        /// Writes one word without updating parameters, following the same three width cases as
        /// GetDataWithoutParameterUpdate. If the parent has no specification, nothing is written.
        /// </summary>
        public override void SetDataWithoutParameterUpdate(uint dspAddress, ulong value)
        {
            ulong localValue = value; //save lower 8 bits of word

            // set values in parent
            // base unsigned address is the least significant bit of the lowest address (LSBitAddress).
            IMemoryBlockSpecification parentSpec = GetParentBlockSpecification();


            if (parentSpec != null)
            {
                ISetTranslatedData parentData = (ISetTranslatedData)(this.ParentBlockData);

                if (parentSpec.BitsPerWord == _memoryBlockSpecification.BitsPerWord)
                {
                    parentData.SetDataWithoutParameterUpdate(CalcParentAddress(dspAddress), value);
                    return;
                }

                //if parentspec = 24 and childspec = 16 for example there will be times that byteAddress is not 0 or even
                // 24 and 16 however the parent block address to which the buffer will read and write
                // will always be 0 or even. The child blocks address gets mapped in the upper 16 bits of the
                // parent so that the parent can do all the writing. The bottum 8 bits of the parent address is
                // data that does not pertain to the child bank. Set the 8 bits outside the child range to what
                // they already were. Get the current byte as read from the parent and preserve the bits outside
                // the range of the child.
                if (parentSpec.BitsPerWord > _memoryBlockSpecification.BitsPerWord)
                {
                    // Same byte count and addresses as the getter, so a value that is written can
                    // be read back from the same parent bytes.
                    int length = _memoryBlockSpecification.BitsPerWord / 8;
                    if (_memoryBlockSpecification.BitsPerWord % 8 != 0)
                        length++;

                    uint byteAddress = (uint)(dspAddress * _memoryBlockSpecification.BitsPerWord) / 8;
                    uint parentByteAddress = (uint)(_memoryBlockSpecification.BaseInstrumentAddress * parentSpec.BitsPerWord) / 8;

                    byte[] parentbuffer = new byte[length];
                    //uses parent specification smallest word to index into the parents buffer
                    ((VirtualMemoryBlockData)(this.ParentBlockData)).GetDataRangeWithoutParameterUpdate((int)(parentByteAddress + byteAddress), ref parentbuffer, 0, length);



                    // The current bytes are read first. For 8- and 16-bit children they are
                    // overwritten with the new value; for other widths the same bytes are written
                    // back unchanged.
                    if (_memoryBlockSpecification.BitsPerWord == 8)
                    {
                        parentbuffer[0] = (byte)(localValue & 0xFF);
                    }
                    else if (_memoryBlockSpecification.BitsPerWord == 16)
                    {
                        // The byte order follows the parent's setting, matching the getter. With a
                        // big-endian parent, 0x1234 is stored as 0x12 followed by 0x34.
                        if (parentSpec.IsBigEndian)
                        {
                            parentbuffer[1] = (byte)(localValue & 0xFF);
                            parentbuffer[0] = (byte)((localValue >> 8) & 0xFF);

                        }
                        else
                        {
                            parentbuffer[0] = (byte)(localValue & 0xFF);
                            parentbuffer[1] = (byte)((localValue >> 8) & 0xFF);
                        }
                    }

                    ((VirtualMemoryBlockData)(this.ParentBlockData)).SetDataRangeWithoutParameterUpdate((int)(parentByteAddress + byteAddress), parentbuffer, 0, length);
                    return;
                }
                else
                {
                    // localData holds the neighbouring parent word that is read back when a 24-bit
                    // child is split into 16-bit words.
                    ulong localData = 0;
                    // byte address is not a reliable indicator of parent address because it does not account for
                    // the subtle differences between the bit sizes.
                    uint parentChildAddress = CalcParentAddress(dspAddress);

                    // Length in words only updates the length based on the precise start and stop.  Parent length needs
                    // to additionally take into account the address constraints.
                    uint parentLength = CalcParentRangeLength(dspAddress, 1);

                    switch (parentSpec.BitsPerWord)
                    {
                        case 8:
                            // The value is put into little-endian order first, so each pass takes
                            // the next byte from the bottom: 0xABCDEF is written as 0xEF, 0xCD,
                            // 0xAB.
                            localValue = SwapData(value);

                            for (int x = 0; x < parentLength; x++)
                            {
                                parentData.SetDataWithoutParameterUpdate((uint)(parentChildAddress + x), localValue >> (8 * x));
                            }
                            break;
                        case 16:
                            localValue = SwapData(value);

                            // For a little-endian 24-bit child, 0xABCDEF at an even address splits
                            // into lowPart 0xCDEF and highPart 0x00AB. At an odd address the shift
                            // by 8 gives lowPart 0xEF00 and highPart 0xABCD.
                            if (_memoryBlockSpecification.BitsPerWord == 24)
                            {
                                if ((dspAddress & 1) == 1)
                                    localValue <<= 8; //align the bottom byte with the BE data map

                                ulong lowPart = localValue & 0xFFFF;
                                ulong highPart = (localValue & 0xFFFF0000) >> 16;

                                // Here the parent's byte order decides whether each 16-bit half is
                                // swapped, while the 32-bit case below uses this block's.
                                if (parentSpec.IsBigEndian)
                                {               // lowPart and highPart are loaded in little-endian so we need to Swap them.
                                    lowPart = UintBE16.SwapBytes((ushort)lowPart);
                                    highPart = UintBE16.SwapBytes((ushort)highPart);
                                }

                                // preserve bytes that are not in the virtual register but is in the parent register
                                // if address is odd we need the upper byte of the parent register at word address
                                // 0 (little endian) else we need upper byte of lower parent register.
                                if ((dspAddress & 1) == 1)
                                {
                                    // The neighbouring parent word is read through Data, which
                                    // first refreshes that word from its parameter. Its masked
                                    // byte is then ORed into the half being written.
                                    localData = this.ParentBlockData.Data(parentChildAddress);
                                    lowPart |= localData & 0xFF00;
                                }
                                else
                                {
                                    localData = this.ParentBlockData.Data(parentChildAddress + 1);
                                    highPart |= localData & 0x00FF;
                                }
                                // Write the low register
                                parentData.SetDataWithoutParameterUpdate(parentChildAddress, lowPart);
                                // Write the high register
                                parentData.SetDataWithoutParameterUpdate(parentChildAddress + 1, highPart);
                            }
                            // A 32-bit child is written as two parent words, first the low half at
                            // the mapped address and then the high half at the next one.
                            if (_memoryBlockSpecification.BitsPerWord == 32)
                            {
                                ulong lowPart = localValue & 0xFFFF;
                                ulong highPart = (localValue >> 16) & 0xFFFF;

                                if (_memoryBlockSpecification.IsBigEndian)
                                {               // lowPart and highPart are loaded in little-endian so we need to Swap them.
                                    lowPart = UintBE16.SwapBytes((ushort)lowPart);
                                    highPart = UintBE16.SwapBytes((ushort)highPart);
                                }
                                // Write the low register
                                parentData.SetDataWithoutParameterUpdate(parentChildAddress, lowPart);
                                // Write the high register
                                parentData.SetDataWithoutParameterUpdate(parentChildAddress + 1, highPart);
                            }

                            break;//case 16:
                        // Only 8- and 16-bit parents can be split into; any other width throws, as
                        // in the getter.
                        default:
                            throw new EngineeringException("No Conversion available for large data types.");
                    }
                }
            }
        }
        #endregion
        #endregion PhysicalMemoryLocation

        /// <summary>
        /// Maps the child word address to the parent word address and asks the parent to update its
        /// parameter there.
        /// </summary>
        private void UpdateParameter(uint dspAddress)
        {
            // dspAddress in the child block will be the dspAddress in the parent
            ((VirtualMemoryBlockData)(ParentBlockData)).UpdateParameter(CalcParentAddress(dspAddress));
        }

        /// <summary>
        /// The reverse direction: the parent refreshes its buffer from its parameter at the mapped
        /// word address.
        /// </summary>
        private void UpdateFromParameter(uint dspAddress)
        {
            // dspAddress in the child block will be the dspAddress in the parent
            ((VirtualMemoryBlockData)(ParentBlockData)).UpdateFromParameter(CalcParentAddress(dspAddress));
        }

        /// <summary>
        /// Converts a byte offset inside the window into a byte offset inside the parent by adding
        /// the parent's byte address for this block's base instrument address.
        /// </summary>
        internal int ParentByteAddress(int byteOffset)
        {
            return (int) (
                GetParentBlockSpecification().CalcByteAddress(
                    _memoryBlockSpecification.BaseInstrumentAddress)) + byteOffset;
        }

        /// <summary>
        /// Changes byte order only when this block is big-endian with a 16-, 24- or 32-bit word;
        /// otherwise the value is returned unchanged.
        /// </summary>
        private ulong SwapData(ulong Value)
        {
            ulong localValue = Value;

            if (MemoryBlockSpecification.IsBigEndian)
            {
                switch (MemoryBlockSpecification.BitsPerWord)
                {
                    case 16:
                        localValue = UintBE16.SwapBytes((ushort)Value);
                        break;
                    case 24:
                        localValue = UintBE24.SwapBytes(Value);
                        break;
                    case 32:
                        localValue = UintBE32.SwapBytes(Value);
                        break;
                    default:
                        localValue = Value;
                        break;
                }
            }

            return localValue;
        }

        #region serialization

        /// <summary>
        /// Reads the whole window through GetDataRange, with Length taken as the byte count.
        /// </summary>
        private byte[] GetBuffer()
        {
            int byteLength = (int) MemoryBlockSpecification.Length;
            byte[] buffer = new byte[byteLength];
            GetDataRange(0, ref buffer, 0, byteLength);

            return buffer;
        }

        /// <summary>
        /// Builds the full buffer just to measure it, so computing the size reads the window once
        /// and Serialize reads it again.
        /// </summary>
        override public int ComputeSize()
        {
            int sz = 0;
            byte[] buffer = GetBuffer();
            return (sz + Framework.Serialization.CodedOutputStream.ComputeBytesSize(
                InstrumentBufferField, buffer));
        }

        /// <summary>
        /// Writes the window as a single byte field, which DeserializeField restores.
        /// </summary>
        override public void Serialize(Framework.Serialization.CodedOutputStream stream)
        {
            byte[] buffer = GetBuffer();
            stream.WriteBytes(InstrumentBufferField, buffer);
        }

        /// <summary>
        /// Hands DeserializeField to the stream as the handler for each field it reads.
        /// </summary>
        override public void BeginDeserialize(Framework.Serialization.CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }

        /// <summary>
        /// Writes the bytes of field 1 back at byte 0 with their own length. Any other field number
        /// throws.
        /// </summary>
        override public void DeserializeField(int fieldNumber, Framework.Serialization.CodedInputStream stream)
        {
            if(fieldNumber == InstrumentBufferField)
            {
                byte[] buffer = stream.ReadBytes();
                SetDataRange(0, buffer, 0, buffer.Length);
            }
            else
            {
                throw new EngineeringException("VirtualMemoryBlockWindow: Deserialization Error");
            }
        }

        /// <summary>
        /// Nothing to finish here, since DeserializeField has already written each field into the
        /// parent.
        /// </summary>
        override public void EndDeserialize()
        {
        }

        #endregion serialization
    }
}
