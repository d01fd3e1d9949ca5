using System.Linq;

namespace evlaLio.Logic
{
    /// <summary>
    /// A segment is a bit range plus the bytes that cover it, starting at the byte holding the
    /// range's first bit; bits of those bytes outside the range are kept zero by the range-checked
    /// constructor.
    /// </summary>
    public class BufferSegment : IBufferSegment, System.IComparable<IBufferSegment>, System.IEquatable<IBufferSegment>
    {
        private readonly AddressRange _bitRange;
        private readonly byte[] _bytes;
        /// <summary>
        /// Constructs a buffer segment object. The number of Bits manipulated on the device does not
        /// necessarily equal the number of bytes. The number of bytes will round up to include all of the
        /// manipulated bits. This follows the convention that a device can only read and write in
        /// multiples of bytes on byte boundaries. For more information, search the web for the word "Endian".
        /// </summary>
        /// <param name="byteIndex">The byte index of this segment</param>
        /// <param name="bytes">The bytes contained in this segment.</param>
        public BufferSegment(int byteIndex, byte[] bytes)
        {
            if (null == bytes)
            {
                throw new System.ArgumentNullException("bytes");
            }
            // Guards the multiplication by 8 below from overflowing int; 268435455 * 8 still fits,
            // for example.
            if (byteIndex >= 268435455) // 2^28-1
            {
                throw new System.ArgumentOutOfRangeException("byteIndex", byteIndex, "Value is too large");
            }
            // Whole bytes only: byte index 3 with two bytes gives bits 24 through 39.
            _bitRange = new AddressRange(byteIndex * 8, bytes.Length * 8, AddressUnit.Bit);
            // Cloned so later changes to the caller's array do not alter this segment.
            _bytes = (byte[]) bytes.Clone();
        }
        /// <summary>
        /// Constructs a buffer segment object. The number of Bits manipulated on the device does not
        /// necessarily equal the number of bytes. The number of bytes will round up to include all of the
        /// manipulated bits. This follows the convention that a device can only read and write in
        /// multiples of bytes on byte boundaries. The number of byte objects required to represent the bitRange
        /// must be less than or equal to the number of byte objects in the provided bytes collection.
        /// Extra bit objects in the collection will be discarded.
        /// </summary>
        /// <param name="bitRange">The loction of the bytes contained in this segment.</param>
        /// <param name="bytes">The bytes contained in this segment.</param>
        public BufferSegment(AddressRange bitRange, byte[] bytes)
        {
            if (null == bitRange)
                throw new System.ArgumentNullException("bitRange");
            if (null == bytes)
                throw new System.ArgumentNullException("bytes");
            // The array must hold exactly the bytes the range touches; extra or missing bytes are
            // rejected rather than trimmed.
            if (bytes.Length != bitRange.ByteCount)
                throw new System.ArgumentOutOfRangeException("bytes",
                    string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "{0} byte(s) were expected, but {1} byte(s) received.",
                        bitRange.ByteCount, bytes.Length));

            _bitRange = bitRange;
            _bytes = (byte[]) bytes.Clone();
            // Zeroes the bits of the first and last byte that lie outside the range, so Add can OR
            // bytes together without stray bits.
            _bytes.ClearBitsOutsideOfRange(_bitRange);
        }
        /// <summary>
        /// Constructs a buffer segment object. The number of Bits manipulated on the device does not
        /// necessarily equal the number of bytes. The number of bytes will round up to include all of the
        /// manipulated bits. This follows the convention that a device can only read and write in
        /// multiples of bytes on byte boundaries. For more information, search the web for the word "Endian".
        /// </summary>
        /// <param name="bitIndex">The bit index of this segment</param>
        /// <param name="bits">The bits contained in the segment</param>
        public BufferSegment(int bitIndex, System.Collections.BitArray bits)
        {
            if (null == bits)
                throw new System.ArgumentNullException("bits");
            // The BitArray is copied packed from bit 0, so its bits must then be shifted up to the
            // range's offset within its first byte.
            _bitRange = new AddressRange(bitIndex, bits.Length, AddressUnit.Bit);
            var bytes = new byte[UnalignedByteCount(bits.Length)];
            bits.CopyTo(bytes, 0);
            _bytes = AlignBits(bytes, _bitRange);
        }
        public AddressRange Location
        {
            get { return _bitRange; }
        }
        public byte[] Data
        {
            get { return _bytes; }
        }
        public int CompareTo(IBufferSegment other)
        {
            if (null == other)
                return 1;

            var address = _bitRange.CompareTo(other.Location);
            // Equal locations with different data would otherwise compare as 0 while Equals is
            // false; the first differing byte breaks the tie.
            if (0 == address && false == _bytes.SequenceEqual(other.Data))
            {
                // The addresses are the same, but the data is different.
                // So we sort by data as a surrogate key for sorting.
                address = _bytes
                    .Zip(other.Data, (byte1, byte2) => byte1.CompareTo(byte2))
                    .First(i => 0 != i);
            }
            return address;
        }
        public IBufferSegment Add(IBufferSegment other)
        {
            if (null == other)
                throw new System.ArgumentNullException("other");
            var combinedRange = _bitRange.CombineWith(other.Location);
            // Bit index of the start of the byte holding the combined range's first bit; every
            // byte position below is counted from it.
            var offset = combinedRange.FirstByteBitIndex();
            // New segment may be smaller, so we need to do this index determination now
            int thisByteLength, otherByteLength, trailingByteIndex;
            // Byte positions of this segment, the other segment and the other's last byte inside
            // the combined array; for example, with offset 16 and the other starting at bit 29,
            // the other lands at byte 1.
            thisByteLength = (_bitRange.BitIndex - offset)/8;
            otherByteLength = (other.Location.BitIndex - offset)/8;
            trailingByteIndex = (other.Location.EndBit - offset - 1)/8;
            var newData = new byte[combinedRange.ByteCount];
            System.Array.Copy(Data, 0, newData, thisByteLength, Data.Length);
            // The other segment is copied second, so where the two overlap its data wins.
            System.Array.Copy(other.Data, 0, newData, otherByteLength, other.Data.Length);
            // Only the other's first and last bytes can also hold bits of this segment that the
            // copy above overwrote; the set drops the duplicate when both are the same byte.
            var differentlyAlignedBytes = new System.Collections.Generic.HashSet<int>();
            differentlyAlignedBytes.Add(otherByteLength);
            differentlyAlignedBytes.Add(trailingByteIndex);
            foreach (var byteIndex in differentlyAlignedBytes)
            {
                var byteRange = new AddressRange(offset + byteIndex * 8, 8, AddressUnit.Bit);
                // A boundary byte this segment does not reach has nothing of this segment to
                // restore.
                if (false == _bitRange.Overlaps(byteRange))
                {
                    // There was only one of the two bytes, so don't clear bits that didn't exist to begin with
                    continue;
                }
                var otherByte = newData[byteIndex];
                var thisByte = Data[byteIndex - thisByteLength];

                var bitsToClear = byteRange
                    .IntersectWith(_bitRange)
                    .IntersectWith(other.Location);

                // Bits that both segments cover are taken from the other segment, so this
                // segment's copies are cleared before merging; its remaining bits in the shared
                // byte are ORed back in.
                thisByte = thisByte.ClearBits(bitsToClear);
                newData[byteIndex] = (byte) (thisByte | otherByte);
            }
            return new BufferSegment(combinedRange, newData);
        }
        public IBufferSegment Intersect(AddressRange addressRange)
        {
            if (null == addressRange)
                throw new System.ArgumentNullException("addressRange");
            var intersection = addressRange.IntersectWith(_bitRange);
            var result = new byte[intersection.ByteCount];
            // Difference in whole bytes between the start of the intersection and the start of
            // this segment, used as the source index of the copy.
            var offset = intersection.FirstByteBitIndex()/8 - _bitRange.FirstByteBitIndex()/8;
            System.Array.Copy(_bytes, offset, result, 0, result.Length);
            return new BufferSegment(intersection, result);
        }
        public System.Collections.Generic.IEnumerable<IBufferSegment> Subtract(AddressRange addressRange)
        {
            // A segment that does not overlap is returned unchanged as the only element.
            if (_bitRange.Overlaps(addressRange))
            {
                // Subtracting from the middle can leave two pieces; each one copies its bytes out
                // and is masked by the range-checked constructor.
                var ranges = _bitRange.Subtract(addressRange);
                var result = new System.Collections.Generic.List<IBufferSegment>();
                foreach (var range in ranges)
                {
                    var bytes = new byte[range.ByteCount];
                    var offset = range.FirstByteBitIndex()/8 - _bitRange.FirstByteBitIndex()/8;
                    System.Array.Copy(_bytes, offset, bytes, 0, bytes.Length);
                    var segment = new BufferSegment(range, bytes);
                    result.Add(segment);
                }
                return result;
            }
            return new IBufferSegment[] {this};
        }
        public int SizeInBytes
        {
            get { return _bytes.Length; }
        }
        public override string ToString()
        {
            return _bitRange.ToString();
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as BufferSegment);
        }
        public virtual bool Equals(IBufferSegment other)
        {
            return null != other && Location.Equals(other.Location) && Data.SequenceEqual(other.Data);
        }
        public override int GetHashCode()
        {
            // Hashes the array contents, as Equals compares contents.
            return unchecked(((null != _bitRange ? _bitRange.GetHashCode() : 0)*397)
                   ^ (null != _bytes ? _bytes.Aggregate(0, (hash, b) => hash*31 + b) : 0));
        }
        private static byte[] AlignBits(byte[] unalignedBytes, AddressRange bitRange)
        {
            // A range that starts on a byte boundary needs no shifting, and the packed bytes are
            // returned as they are.
            var offset = bitRange.BitIndex%8;
            if (0 == offset)
            {
                return unalignedBytes;
            }
            var result = new byte[bitRange.ByteCount];
            // Each byte is shifted up by the offset, and its top bits carry into the next byte;
            // bit offset 3 moves the top 5 bits of a byte into the next one.
            var overshift = 8 - offset;
            byte overlap = 0x00;
            for (var i = 0; i < unalignedBytes.Length; i++)
            {
                result[i] = (byte)((unalignedBytes[i] << offset) | overlap);
                overlap = (byte)(unalignedBytes[i] >> overshift);
            }
            // A range that spills into one more byte keeps the last carry as its final byte.
            if (result.Length > unalignedBytes.Length)
                result[result.Length - 1] = overlap;
            return result;
        }
        private static int UnalignedByteCount(int bitCount)
        {
            return (bitCount+7)/8;
        }
    }
}
