/*
 * Keeps a sparse image of device memory as two same-sized byte arrays: _data holds bit values, and
 * _mask marks which of those bits are defined. Both arrays are supplied by the caller and used in
 * place; only the private copy constructor clones them, so Intersection(byte[]) and the Subtract
 * methods return independent copies while AddSegment, Add, AddPartial, RemoveMatchingBytes and
 * Clear change this instance. Segments are merged in by ORing their bit masks into _mask and
 * overwriting the covered _data bits. Other bitmasks of the same _maxBytes can be added, merged
 * with priority, intersected or subtracted. Runs of set mask bits, scanned from the least
 * significant bit of byte 0 upward, are turned back into bit-addressed ranges or buffer segments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace evlaLio.Logic
{
    public class BufferBitmask
    {
        #region Fields

        /// <summary>
        /// The number of bytes the whole-buffer loops walk; operations that combine two bitmasks
        /// require both to have the same value.
        /// </summary>
        private readonly int _maxBytes;

        // array that holds the actual data for ease of extraction
        private readonly byte[] _data;

        // array that holds the mask indicating which bits are contained by this Bitmask
        private readonly byte[] _mask;

        private readonly ReadOnlyCollection<byte> _readOnlyMask;
        /// <summary>
        /// The wrapper stays on the live mask array, so it shows later changes without copying.
        /// </summary>
        public ReadOnlyCollection<byte> Mask { get { return _readOnlyMask; } }

        #endregion

        #region Constructors
        /// <summary>
        /// Both arrays are cloned, so the new instance can be changed without touching this one.
        /// </summary>
        private BufferBitmask(BufferBitmask other)
            : this(other._maxBytes, (byte[])other._data.Clone(), (byte[])other._mask.Clone())
        { }

        /// <summary>
        /// Creates a BufferBitmask over the provided backing buffers.
        /// </summary>
        public BufferBitmask(int maxBytes, byte[] backingDataBuffer, byte[] backingMaskBuffer)
        {
            // Nothing is checked or copied here; the arrays are expected to hold at least maxBytes
            // bytes.
            _maxBytes = maxBytes;
            _data = backingDataBuffer;
            _mask = backingMaskBuffer;
            _readOnlyMask = _mask.ToReadOnly();
        }

        /// <summary>
        /// Creates a BufferBitmask and adds the provided segment to it.
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="maxBytes">The maximum bytes to encompass</param>
        public BufferBitmask(IBufferSegment segment, int maxBytes, byte[] backingDataBuffer, byte[] backingMaskBuffer)
            : this(maxBytes, backingDataBuffer, backingMaskBuffer)
        {
            if (segment != null)
            {
                AddSegment(segment);
            }
        }

        /// <summary>
        /// Creates a BufferBitmask and adds each of the provided segments to it.
        /// </summary>
        /// <param name="initialBufferSegments"></param>
        /// <param name="maxBytes">The maximum bytes to encompass</param>
        public BufferBitmask(IEnumerable<IBufferSegment> initialBufferSegments, int maxBytes, byte[] backingDataBuffer, byte[] backingMaskBuffer)
            : this(maxBytes, backingDataBuffer, backingMaskBuffer)
        {
            if (initialBufferSegments != null)
            {
                AddSegments(initialBufferSegments);
            }
        }
        #endregion // Constructors

        #region Public Methods

        public void AddSegment(IBufferSegment segment)
        {
            // The mask is widened first, then the segment's bits are written into _data.
            AddToMask(segment.Location);
            AddToData(segment);
        }

        public void AddSegments(IEnumerable<IBufferSegment> segments)
        {
            if (segments == null)
            {
                throw new ArgumentNullException("segments");
            }
            foreach (var segment in segments)
            {
                AddSegment(segment);
            }
        }

        public void Add(BufferBitmask other)
        {
            if(other._maxBytes != _maxBytes)
            {
                throw new ArgumentOutOfRangeException(
                    "other", 
                    String.Format(CultureInfo.InvariantCulture, 
                        "Expected a BufferBitmask of {0} bytes, but was {1} bytes instead.", 
                        _maxBytes, other._maxBytes)
                        );
            }

            // overwrite all bytes here, because all bytes are either defined (other mask byte != 0) or previously defined (mask bit == 1)
            for(int byteIndex = 0; byteIndex < _maxBytes; ++byteIndex)
            {
                // The method throws on a size mismatch before writing anything.
                AddByte(byteIndex, other, this);
            }
        }

        /// <summary>
        /// Adds bytes from the other buffer, but only within the given byte ranges.
        /// </summary>
        /// <param name="other"></param>
        public void AddPartial(BufferBitmask other, IEnumerable<AddressRange> byteRangesToAdd)
        {
            if(byteRangesToAdd == null)
            {
                throw new ArgumentNullException("byteRangesToAdd");
            }
            if(other._maxBytes != _maxBytes)
            {
                throw new ArgumentOutOfRangeException(
                    "other", 
                    String.Format(CultureInfo.InvariantCulture, 
                        "Expected a BufferBitmask of {0} bytes, but was {1} bytes instead.", 
                        _maxBytes, other._maxBytes)
                        );
            }

            foreach(var range in byteRangesToAdd)
            {
                int startIndex = range.ByteIndex;
                // Whole bytes from ByteIndex up to ByteIndex + ByteCount are copied, so bits of
                // those bytes outside the range's own bit span are added as well.
                for(int byteIndex = startIndex, stopIndex = startIndex + range.ByteCount; byteIndex < stopIndex; ++byteIndex)
                {
                    AddByte(byteIndex, other, this);
                }
            }
        }

        public BufferBitmask Merge(BufferBitmask priorityBuffer, byte[] backingDataBuffer, byte[] backingMaskBuffer)
        {
            if(priorityBuffer == null)
            {
                throw new ArgumentNullException("priorityBuffer");
            }
            if(backingDataBuffer == null)
            {
                throw new ArgumentNullException("backingDataBuffer");
            }
            if(backingMaskBuffer == null)
            {
                throw new ArgumentNullException("backingMaskBuffer");
            }
            if(priorityBuffer._maxBytes != _maxBytes)
            {
                throw new ArgumentOutOfRangeException(
                    "priorityBuffer", 
                    String.Format(CultureInfo.InvariantCulture, 
                        "Expected a BufferBitmask of {0} bytes, but was {1} bytes instead.", 
                        _maxBytes, priorityBuffer._maxBytes)
                        );
            }

            // The result uses the caller's new arrays. This instance and priorityBuffer are left
            // unchanged; only the first _maxBytes bytes of the new arrays are written.
            var merged = new BufferBitmask(_maxBytes, backingDataBuffer, backingMaskBuffer);
            for(int byteIndex = 0; byteIndex < _maxBytes; ++byteIndex)
            {
                merged._data[byteIndex] = _data[byteIndex];
                merged._mask[byteIndex] = _mask[byteIndex];

                // Bytes where the priority mask is zero keep this buffer's copy; elsewhere the
                // priority's defined bits replace this buffer's bits.
                if(priorityBuffer._mask[byteIndex] != 0)
                {
                    AddByte(byteIndex, priorityBuffer, merged);
                }
            }
            return merged;
        }

        private static void AddByte(int byteIndex, BufferBitmask source, BufferBitmask target)
        {
            // Mask bits are ORed. The target's data bits under the source mask are then cleared
            // and the source data is ORed in. For example, a target with mask 0x0F and data 0x05
            // plus a source with mask 0xF0 and data 0xA0 gives mask 0xFF and data 0xA5.
            target._mask[byteIndex] = (byte)(target._mask[byteIndex] | source._mask[byteIndex]);
            var clearMask = (byte)~source._mask[byteIndex];
            target._data[byteIndex] = (byte)(target._data[byteIndex] & clearMask);
            // The source data byte is ORed in whole, so any source data bit outside its mask also
            // lands in the target.
            target._data[byteIndex] = (byte)(target._data[byteIndex] | source._data[byteIndex]);
        }

        public IBufferSegment Read(AddressRange rangeToRead)
        {
            if(rangeToRead == null)
            {
                throw new ArgumentNullException("rangeToRead");
            }
            if(rangeToRead.EndByte > _maxBytes)
            {
                throw new ArgumentOutOfRangeException(
                    "rangeToRead", 
                    String.Format(CultureInfo.InvariantCulture, 
                        "Cannot read range: {0}. Exceeds maximum buffer size of {1} bytes.", 
                        rangeToRead, _maxBytes)
                        );
            }

            // A range with no defined bits reads as null rather than as a zero-filled segment.
            if(!Overlaps(rangeToRead))
            {
                return null;
            }

            var dataToRead = new byte[rangeToRead.ByteCount];
            // Every byte the range touches is copied whole, including bits the mask does not
            // define.
            Array.Copy(_data, rangeToRead.ByteIndex, dataToRead, 0, dataToRead.Length);
            return new BufferSegment(rangeToRead, dataToRead);
        }

        public bool Overlaps(AddressRange range)
        {
            var byteOffset = range.ByteIndex;
            var bitMask = range.BitMask;
            for(int index = 0; index < range.ByteCount; ++index)
            {
                // The range's BitMask is indexed from 0 at range.ByteIndex, so index lines up with
                // byte byteOffset + index of _mask.
                if((_mask[byteOffset + index] & bitMask[index]) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        public BufferBitmask Intersection(IEnumerable<AddressRange> addressRanges, AddressRange combinedRange, byte[] backingDataBuffer, byte[] backingMaskBuffer)
        {
            var byteOffset = combinedRange.ByteIndex;
            var byteCount = combinedRange.ByteCount;
            // Only the bytes of combinedRange are zeroed in the caller's arrays, so combinedRange
            // must cover every range in addressRanges; other bytes keep whatever the arrays
            // already held.
            Array.Clear(backingDataBuffer, byteOffset, byteCount);
            Array.Clear(backingMaskBuffer, byteOffset, byteCount);
            var intersection = new BufferBitmask(_maxBytes, backingDataBuffer, backingMaskBuffer);
            foreach (var addressRange in addressRanges)
            {
                var addressRangeMask = addressRange.BitMask;
                var addressRangeOffset = addressRange.ByteIndex;
                var addressRangeSize = addressRangeMask.Length + addressRangeOffset;
                for (var index = addressRangeOffset; index < addressRangeSize; ++index)
                {
                    // The mask gains only bits that are in both the range and this mask, and data
                    // is copied through the mask built so far, so overlapping ranges accumulate
                    // without losing earlier bits.
                    intersection._mask[index] |= (byte) (addressRangeMask[index - addressRangeOffset] & _mask[index]);
                    intersection._data[index] |= (byte)(_data[index] & intersection._mask[index]);
                }
            }
            return intersection;
        }

        /// <summary>
        /// Returns the intersection of this BufferBitmask and the provided mask.
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public BufferBitmask Intersection(byte[] mask)
        {
            if (mask == null)
            {
                throw new ArgumentNullException("mask");
            }

            var result = new BufferBitmask(this);
            for (int index = 0; index < _maxBytes; ++index)
            {
                // The supplied mask must have at least _maxBytes entries. Data bits are cut back
                // to the new mask, so bits no longer defined read as zero.
                result._mask[index] &= mask[index];
                result._data[index] &= result._mask[index];
            }
            return result;
        }

        public BufferBitmask Subtract(AddressRange rangeToRemove)
        {
            var newBitmask = new BufferBitmask(this);
            if(rangeToRemove == null)
            {
                // A null range removes nothing, but a separate copy is still returned.
                return newBitmask;
            }

            var subtractMask = rangeToRemove.BitMask;
            var byteOffset = rangeToRemove.ByteIndex;
            for(int i = 0; i < rangeToRemove.ByteCount; ++i)
            {
                var index = byteOffset + i;
                // Removed bits are cleared in the mask, and the data is re-masked so those bits
                // read as zero.
                newBitmask._mask[index] &= (byte)~subtractMask[i];
                newBitmask._data[index] &= newBitmask._mask[index];
            }
            return newBitmask;
        }

        public BufferBitmask Subtract(byte[] bitsToRemove)
        {
            // The array must match _maxBytes exactly, because it is applied byte for byte across
            // the whole buffer.
            if(bitsToRemove.Length != _maxBytes)
            {
                throw new ArgumentOutOfRangeException(
                    "bitsToRemove", 
                    String.Format(CultureInfo.InvariantCulture, 
                        "Expected array of {0} bytes, but received {1} bytes instead.", 
                        _maxBytes, bitsToRemove.Length)
                        );
            }
            var result = new BufferBitmask(this);
            for(int i = 0; i < _maxBytes; ++i)
            {
                result._mask[i] &= (byte)~bitsToRemove[i];
                result._data[i] &= result._mask[i];
            }
            return result;
        }

        /// <summary>
        /// Combines an AddressRange into an existing bitmask array.
        /// </summary>
        /// <param name="thisMask"></param>
        /// <param name="rangeToAdd"></param>
        public static void AddToBitmask(byte[] thisMask, AddressRange rangeToAdd)
        {
            var mask = rangeToAdd.BitMask;
            var byteOffset = rangeToAdd.ByteIndex;
            for (int index = 0; index < rangeToAdd.ByteCount; ++index)
            {
                // The range's bits are ORed into thisMask starting at its ByteIndex; the array
                // must extend to the range's last byte.
                thisMask[index + byteOffset] |= mask[index];
            }
        }

        /// <summary>
        /// Removes bits from an existing bitmask array.
        /// </summary>
        /// <param name="thisMask"></param>
        /// <param name="bitsToRemove"></param>
        public static void RemoveFromBitmask(byte[] thisMask, byte[] bitsToRemove)
        {
            if (thisMask.Length != bitsToRemove.Length)
            {
                throw new ArgumentOutOfRangeException("bitsToRemove", String.Format(CultureInfo.InvariantCulture, "Expected array of {0} bytes, but received {1} bytes instead.", thisMask.Length, bitsToRemove.Length));
            }

            for (int index = 0; index < thisMask.Length; ++index)
            {
                thisMask[index] &= (byte)~bitsToRemove[index];
            }
        }

        public void RemoveMatchingBytes(BufferBitmask dataToRemove)
        {
            if(dataToRemove == null)
            {
                throw new ArgumentNullException("dataToRemove");
            }
            if(dataToRemove._maxBytes != _maxBytes)
            {
                throw new ArgumentOutOfRangeException(
                    "dataToRemove", 
                    String.Format(CultureInfo.InvariantCulture, 
                        "Expected a BufferBitmask of {0} bytes, but was {1} bytes instead.", 
                        _maxBytes, dataToRemove._maxBytes)
                        );
            }

            for(int index = 0; index < _maxBytes; ++index)
            {
                // A byte is dropped when every bit this mask defines is also defined in
                // dataToRemove and the data under this mask is equal. For example, mask 0x0F with
                // data 0x03 against mask 0xFF with data 0x13 compares 0x03 with 0x03 and is
                // cleared. A byte whose own mask is 0 always passes both tests.
                if ((byte)(_mask[index]&dataToRemove._mask[index]) == _mask[index] // masks match partially or wholly
                        &&
                    (byte)(_data[index] & _mask[index]) == (byte)(dataToRemove._data[index] & _mask[index]) // bits in that range match
                    )
                {
                    _mask[index] = 0;
                    _data[index] = 0;
                }
            }
        }

        public static explicit operator BufferSegmentCollection(BufferBitmask thisMask)
        {
            // The scan walks bits from the least significant bit of byte 0 upward, opening a
            // segment at the first set mask bit and closing it at the next clear one.
            var segments = new List<IBufferSegment>();

            int bitOffset = 0;
            int byteOffset = 0;
            bool segmentInProgress = false;
            for(int maskByteIndex = 0; maskByteIndex < thisMask._maxBytes; ++maskByteIndex)
            {
                // Whole bytes can be skipped when they cannot change the state: all ones inside a
                // run, or all zeros outside one.
                if (segmentInProgress && thisMask._mask[maskByteIndex] == byte.MaxValue)
                {
                    continue;
                }
                if(!segmentInProgress && thisMask._mask[maskByteIndex] == 0)
                {
                    continue;
                }

                for(int bitIndex = 0; bitIndex < 8; ++bitIndex)
                {
                    var mask = (byte)(1 << bitIndex);
                    if (segmentInProgress)
                    {
                        if ((mask & thisMask._mask[maskByteIndex]) == 0)
                        {
                            // no device data within the current byte for this bit
                            // completes a segment, finish segment
                            var location = new AddressRange(bitOffset, (bitIndex + maskByteIndex*8) - bitOffset,
                                                            AddressUnit.Bit);
                            var numBytes = location.ByteCount;
                            var data = new byte[numBytes];
                            // Data is copied in whole bytes, from the byte where the run began,
                            // for the range's ByteCount bytes.
                            Array.Copy(thisMask._data, byteOffset, data, 0, numBytes);
                            segments.Add(new BufferSegment(location, data));
                            segmentInProgress = false;
                        }
                    }
                    else
                    {
                        if((mask & thisMask._mask[maskByteIndex]) != 0)
                        {
                            // found device data for this bit, start segment
                            segmentInProgress = true;
                            byteOffset = maskByteIndex;
                            bitOffset = maskByteIndex * 8 + bitIndex;
                        }
                    }
                }
            }

            if (segmentInProgress)
            {
                // A run still open after the last byte runs to bit _maxBytes × 8, and its data
                // covers the bytes from byteOffset to _maxBytes.
                var endLocation = new AddressRange(bitOffset, (thisMask._maxBytes * 8) - bitOffset, AddressUnit.Bit);
                var bytes = thisMask._maxBytes - byteOffset;
                var endData = new byte[bytes];
                Array.Copy(thisMask._data, byteOffset, endData, 0, bytes);

                segments.Add(new BufferSegment(endLocation, endData));
            }

            return BufferSegmentCollection.CreateFromDiscreteSegments(segments);
        }

        internal static List<AddressRange> ConvertMaskToRanges(byte[] mask, int byteOffset)
        {
            var ranges = new List<AddressRange>();
            // Ranges are found relative to the start of the mask array and then shifted by
            // byteOffset × 8 bits. For example, mask {0x06} with byteOffset 2 gives one 2-bit
            // range starting at bit 17.
            var bitOffset = byteOffset*8;

            int bitOffsetFromByteIndex = 0;
            bool segmentInProgress = false;

            for(int byteIndex = 0; byteIndex < mask.Length; ++byteIndex)
            {
                if (segmentInProgress && mask[byteIndex] == byte.MaxValue)
                {
                    continue;
                }
                if(!segmentInProgress && mask[byteIndex] == 0)
                {
                    continue;
                }

                for(int bitIndex = 0; bitIndex < 8; ++bitIndex)
                {
                    var bitMask = (byte)(1 << bitIndex);
                    if (segmentInProgress)
                    {
                        if ((bitMask & mask[byteIndex]) == 0)
                        {
                            // no device data within the current byte for this bit
                            // completes a segment, finish segment
                            ranges.Add(new AddressRange(bitOffsetFromByteIndex + bitOffset,
                                                            (bitIndex + byteIndex * 8) - bitOffsetFromByteIndex,
                                                            AddressUnit.Bit));
                            segmentInProgress = false;
                        }
                    }
                    else
                    {
                        if((bitMask & mask[byteIndex]) != 0)
                        {
                            // found device data for this bit, start segment
                            segmentInProgress = true;
                            bitOffsetFromByteIndex = byteIndex * 8 + bitIndex;
                        }
                    }
                }
            }

            if (segmentInProgress)
            {
                // A run still open at the end stops at the last bit of the mask array.
                ranges.Add(new AddressRange(bitOffsetFromByteIndex + bitOffset, (mask.Length * 8) - bitOffsetFromByteIndex,
                                                AddressUnit.Bit));
            }

            return ranges;
        }

        public BufferSegmentCollection ToBufferSegmentCollection(AddressRange bytesOfConcern)
        {
            var segments = new List<IBufferSegment>();

            int bitOffset = 0;
            int byteOffset = 0;
            bool segmentInProgress = false;
            // This is the same run scan as the explicit conversion, limited to the bytes from
            // bytesOfConcern.ByteIndex up to its EndByte.
            for(int maskByteIndex = bytesOfConcern.ByteIndex; maskByteIndex < bytesOfConcern.EndByte; ++maskByteIndex)
            {
                if (segmentInProgress && _mask[maskByteIndex] == byte.MaxValue)
                {
                    continue;
                }
                if(!segmentInProgress && _mask[maskByteIndex] == 0)
                {
                    continue;
                }

                for(int bitIndex = 0; bitIndex < 8; ++bitIndex)
                {
                    var mask = (byte)(1 << bitIndex);
                    if (segmentInProgress)
                    {
                        if ((mask & _mask[maskByteIndex]) == 0)
                        {
                            // no device data within the current byte for this bit
                            // completes a segment, finish segment
                            var location = new AddressRange(bitOffset, (bitIndex + maskByteIndex*8) - bitOffset,
                                                            AddressUnit.Bit);
                            var numBytes = location.ByteCount;
                            var data = new byte[numBytes];
                            Array.Copy(_data, byteOffset, data, 0, numBytes);
                            segments.Add(new BufferSegment(location, data));
                            segmentInProgress = false;
                        }

                        // else -> device data continues within current byte, continue segment
                    }
                    else
                    {
                        if((mask & _mask[maskByteIndex]) != 0)
                        {
                            // found device data for this bit, start segment
                            segmentInProgress = true;
                            byteOffset = maskByteIndex;
                            bitOffset = maskByteIndex * 8 + bitIndex;
                        }
                    }
                }
            }

            if (segmentInProgress)
            {
                // An open run is closed at the end of bytesOfConcern rather than at _maxBytes.
                var endLocation = new AddressRange(bitOffset, (bytesOfConcern.EndByte * 8) - bitOffset, AddressUnit.Bit);
                var bytes = bytesOfConcern.EndByte - byteOffset;
                var endData = new byte[bytes];
                Array.Copy(_data, byteOffset, endData, 0, bytes);

                segments.Add(new BufferSegment(endLocation, endData));
            }

            return BufferSegmentCollection.CreateFromDiscreteSegments(segments);
        }

        public AddressRangeCollection ToAddressRangeCollection()
        {
            // The whole _mask array is scanned with no offset, so the ranges are absolute bit
            // addresses from byte 0.
            return AddressRangeCollection.CreateFromDiscreteRanges(ConvertMaskToRanges(_mask, 0));
        }

        public List<AddressRange> AddressRanges()
        {
            return ConvertMaskToRanges(_mask, 0);
        }

        #endregion

        #region Utility Methods

        public void Clear()
        {
            // The range covers all of _data.Length, which can be more than _maxBytes.
            Clear(new AddressRange(0, _data.Length, AddressUnit.Byte));
        }

        public void Clear(AddressRange rangeToClear)
        {
            if(rangeToClear.EndByte > _data.Length)
            {
                throw new ArgumentOutOfRangeException("rangeToClear", rangeToClear.EndByte, "Range must lie within the buffer");
            }
            // Whole bytes of the range are zeroed in both arrays, so partly covered bytes are
            // cleared completely.
            Array.Clear(_data, rangeToClear.ByteIndex, rangeToClear.ByteCount);
            Array.Clear(_mask, rangeToClear.ByteIndex, rangeToClear.ByteCount);
        }

        #endregion // Public Methods

		#region Object Overrides
		[ExcludeFromCodeCoverage]
		public override string ToString()
		{
            return _maxBytes + "-byte bitmask";
		}
		#endregion // Object Overrides

        
		#region Private Methods

        private void AddToMask(AddressRange rangeToAdd)
        {
            var mask = rangeToAdd.BitMask;
            var byteOffset = rangeToAdd.ByteIndex;
            // The span is the length of the range's BitMask, ORed in starting at its ByteIndex.
            for (int index = 0; index < mask.Length; ++index)
            {
                _mask[index + byteOffset] |= mask[index];
            }
        }

        private void AddToData(IBufferSegment newSegment)
        {
            var mask = newSegment.Location.BitMask;
            for (int index = 0; index < mask.Length; ++index)
            {
                var offset = newSegment.Location.ByteIndex;
                var clearMask = (byte) ~mask[index];
                // Bits under the segment's mask are cleared before its data byte is ORed in. The
                // segment must supply at least BitMask.Length data bytes, and any data bit outside
                // the mask is ORed in as well.
                _data[offset + index] = (byte)(_data[offset + index] & clearMask);
                _data[offset + index] = (byte)(_data[offset + index] | newSegment.Data[index]);
            }
        }
        #endregion // Private Methods
    }
}
