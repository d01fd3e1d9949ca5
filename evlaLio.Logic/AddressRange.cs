/*
 * Represents a half-open span of bits, [BitIndex, EndBit). The constructor takes the span in bits
 * or bytes, stores it in bits, and derives from it the bytes the span touches, ByteIndex to
 * EndByte. Apart from a lazily built byte mask, instances do not change; offsetting, splitting,
 * expanding, combining, intersecting and subtracting all hand back ranges instead of altering this
 * one. Results with several pieces come back as an AddressRangeCollection. ReverseEndianness
 * splits a range into byte pieces and pairs each piece with its mirror byte in the word. Equality,
 * hashing and ordering use only BitIndex and BitCount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace evlaLio.Logic
{
    public class AddressRange : IComparable<AddressRange>, IEquatable<AddressRange>
    {
        /// <summary>
        /// Start of the range in bits, counted from bit 0 of byte 0; a byte index passed to the
        /// constructor is multiplied by 8.
        /// </summary>
        public readonly int BitIndex;
        /// <summary>
        /// Byte holding the first bit, BitIndex / 8 rounded down.
        /// </summary>
        public readonly int ByteIndex;
        /// <summary>
        /// Length in bits; always positive, because the constructor rejects a length of zero or
        /// less.
        /// </summary>
        public readonly int BitCount;
        /// <summary>
        /// Number of bytes the range touches, including partial bytes at either end.
        /// </summary>
        public readonly int ByteCount;
        /// <summary>
        /// Exclusive end in bits, BitIndex + BitCount.
        /// </summary>
        public readonly int EndBit;
        /// <summary>
        /// Exclusive end in bytes, ByteIndex + ByteCount.
        /// </summary>
        public readonly int EndByte;

        // ReSharper disable once InconsistentNaming
        private byte[] _bitMaskCache;

        // Constructors

        public AddressRange(int index, int length, AddressUnit unitOfMeasurement)
        {
            // Index and length are checked before conversion; GetBitCount also rejects values at
            // or above 0x0FFFFFFF, so the multiplication by 8 for bytes cannot overflow.
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            if (length <= 0)
                throw new ArgumentOutOfRangeException(nameof(length));

            BitIndex = GetBitCount(index, unitOfMeasurement);
            ByteIndex = GetByteCount(BitIndex);

            BitCount = GetBitCount(length, unitOfMeasurement);
            EndBit = BitIndex + BitCount;

            // Bits skipped in the first byte are added before rounding up to whole bytes. Example:
            // index 3 bits and length 10 bits give 3 + 10 = 13, then (13 + 7) / 8 = 2 bytes, so
            // ByteIndex is 0 and EndByte is 2.
            var bitsBeforeByteStart = BitIndex % 8;
            var totalBytesBits = bitsBeforeByteStart + BitCount; // as bits
            ByteCount = GetByteCount(totalBytesBits + 7); // again, as bits

            EndByte = ByteIndex + ByteCount;
        }

        /// <summary>
        /// Byte-wide mask over ByteIndex..EndByte, built on first use and cached in _bitMaskCache.
        /// Every byte starts as 0xFF, then ClearBitsOutsideOfRange is applied with this range.
        /// Callers receive the cached array itself, so writing into it affects later calls.
        /// </summary>
        internal byte[] BitMask
        {
            get
            {
                if (_bitMaskCache == null)
                {
                    _bitMaskCache = new byte[ByteCount];
                    _bitMaskCache.FillWith<byte>(0xFF);
                    _bitMaskCache.ClearBitsOutsideOfRange(this);
                }
                return _bitMaskCache;
            }
        }

        /// <summary>
        /// Mask of the first byte's bits from BitIndex upward, with bit 0 of a byte as the lowest
        /// address. Example: BitIndex 3 gives (1 &lt;&lt; 3) - 1 = 0x07, inverted to 0xF8; a
        /// byte-aligned start gives 0xFF.
        /// </summary>
        internal byte LeadingByteMask()
        {
            var bitsBeforeLeadingByte = BitIndex % 8;
            var mask = (1 << bitsBeforeLeadingByte) - 1;
            return (byte) ~mask;
        }

        /// <summary>
        /// Mask of the last byte's bits below EndBit. Subtracting 1 and then adding 1 maps a
        /// byte-aligned end to 8 bits instead of 0: EndBit 16 gives 8 bits and 0xFF, EndBit 13
        /// gives 5 bits and 0x1F.
        /// </summary>
        internal byte TrailingByteMask()
        {
            var bitsIntoTrailingByte = (EndBit - 1) % 8 + 1;
            var mask = (1 << bitsIntoTrailingByte) - 1;
            return (byte) mask;
        }

        public override string ToString()
        {
            // Uses the byte form only when both start and length are multiples of 8, e.g. "bytes
            // [2, 4)"; otherwise the bit form, e.g. "bits [3, 13)".
            if (BitIndex%8 == 0 && BitCount%8 == 0)
                return string.Format(CultureInfo.InvariantCulture, "bytes [{0}, {1})", ByteIndex, EndByte);
            return string.Format(CultureInfo.InvariantCulture, "bits [{0}, {1})", BitIndex, EndBit);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same two fields that Equals compares, so equal ranges hash equally;
                // unchecked lets the multiplication wrap.
                return (BitIndex*397) ^ BitCount;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so a subclass instance never equals a base instance
            // through this overload.
            if (obj.GetType() != GetType()) return false;
            return Equals((AddressRange) obj);
        }

        public bool Equals(AddressRange other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if(ReferenceEquals(this, other))
                return true;
            // Two ranges are equal when they start at the same bit and have the same bit length;
            // the cached mask plays no part.
            return BitIndex == other.BitIndex && BitCount == other.BitCount;
        }

        /// <summary>
        /// Orders by start bit, then by length, so of two ranges with the same start the shorter
        /// sorts first; the Sort call in AddressRangeCollection.EliminateGaps uses this ordering.
        /// </summary>
        public int CompareTo(AddressRange other)
        {
            var indexComparison = BitIndex.CompareTo(other.BitIndex);
            if (indexComparison != 0)
                return indexComparison;

            return BitCount.CompareTo(other.BitCount);
        }

        /* Operators:
         */
        public static bool operator ==(AddressRange lhs, AddressRange rhs)
        {
            // Two nulls are equal; a null on the right with a non-null left reaches Equals, which
            // returns false.
            if (ReferenceEquals(null, lhs))
                return ReferenceEquals(null, rhs);
            return lhs.Equals(rhs);
        }

        public static bool operator !=(AddressRange lhs, AddressRange rhs)
        {
            return !(lhs == rhs);
        }

        public static bool operator <(AddressRange lhs, AddressRange rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static bool operator >(AddressRange lhs, AddressRange rhs)
        {
            return lhs.CompareTo(rhs) > 0;
        }

        /* Public Functions: (non-static)
         */
        public bool Contains(AddressUnit unit, int index)
        {
            // Half-open test, so EndBit itself is outside. With AddressUnit.Byte the index stands
            // for the byte's first bit: Contains(Byte, 1) on bits [3, 9) is true because bit 8 is
            // inside.
            var indexInBits = GetBitCount(index, unit);
            return indexInBits >= BitIndex && indexInBits < EndBit;
        }

        public bool Contains(AddressRange other)
        {
            // True when other starts inside this range and ends no later than EndBit.
            return Contains(AddressUnit.Bit, other.BitIndex) && EndBit >= other.EndBit;
        }

        public bool Overlaps(AddressRange other)
        {
            // Strict overlap: ranges that only touch, such as [0, 8) and [8, 16), do not overlap.
            return BitIndex < other.EndBit && EndBit > other.BitIndex;
        }

        public bool IsAdjacentTo(AddressRange other)
        {
            // True when one range ends exactly where the other begins.
            return BitIndex == other.EndBit || EndBit == other.BitIndex;
        }

        public bool OverlapsOrIsAdjacentTo(AddressRange other)
        {
            // The inclusive comparisons make touching ranges count, as well as overlapping ones.
            return BitIndex <= other.EndBit && EndBit >= other.BitIndex;
        }

        public AddressRange CombineWith(AddressRange other)
        {
            return Combine(this, other);
        }

        public AddressRange IntersectWith(AddressRange other)
        {
            return Intersect(this, other);
        }

        public AddressRangeCollection Subtract(AddressRange other)
        {
            return Difference(this, other);
        }

        public int GetDistanceInBits(AddressRange other)
        {
            return GetDistanceInBits(this, other);
        }

        /// <summary>
        /// Bit index of the start of the byte holding BitIndex; for example, 13 gives 8.
        /// </summary>
        public int FirstByteBitIndex()
        {
            return FirstByteBitIndex(BitIndex);
        }

        public AddressRange ExpandToByteBounds()
        {
            // Rounds the start down and the end up to whole bytes using ByteCount: bits [3, 13)
            // becomes [0, 16).
            return new AddressRange(FirstByteBitIndex(), GetBitCount(ByteCount), AddressUnit.Bit);
        }

        /// <summary>
        /// Rounds the start down and the end up to multiples of the word size. Example with a
        /// 2-byte (16-bit) word: bits [3, 13) becomes [0, 16), and [20, 40) becomes [16, 48). An
        /// already aligned range is returned as this same instance.
        /// </summary>
        public AddressRange ExpandToWordBounds(int wordSizeInBytes)
        {
            if(wordSizeInBytes <= 0)
                throw new ArgumentOutOfRangeException(nameof(wordSizeInBytes));

            var result = this;
            var bitCount = GetBitCount(wordSizeInBytes);

            // Checking BitIndex and BitCount is enough, because an aligned start plus an aligned
            // length gives an aligned end.
            if (BitIndex % bitCount != 0 || BitCount % bitCount != 0)
            {
                var newBitIndex = BitIndex - (BitIndex % bitCount);
                var newEndBit = EndBit;

                if (newEndBit % bitCount != 0)
                    newEndBit += bitCount - (newEndBit % bitCount);

                result = new AddressRange(newBitIndex, newEndBit - newBitIndex, AddressUnit.Bit);
            }

            return result;
        }

        /// <summary>
        /// Cuts the range into pieces that each lie within a single byte, working backwards from
        /// EndBit and reversing at the end. Example: bits [3, 20) yields [16, 20), [8, 16) and [3,
        /// 8), returned as [3, 8), [8, 16), [16, 20). The do-while always yields at least one
        /// piece.
        /// </summary>
        public IEnumerable<AddressRange> SplitOnByteBounds()
        {
            var ranges = new List<AddressRange>();
            var endBit = EndBit;

            do
            {
                // For a byte-aligned end, the byte start equals endBit and would give an empty
                // piece, so the byte before it is used.
                var byteStart = FirstByteBitIndex(endBit);
                if (byteStart == endBit)
                    byteStart = FirstByteBitIndex(endBit - 1);

                // Note: we may have a partial byte at the beginning, so bounds-check this against BitIndex
                if (byteStart < BitIndex)
                    byteStart = BitIndex;

                var byteCount = endBit - byteStart;
                ranges.Add(new AddressRange(byteStart, byteCount, AddressUnit.Bit));

                endBit = byteStart;
            } while (endBit > BitIndex);

            ranges.Reverse();

            return ranges;
        }

        /// <summary>
        /// Mirrors the range's bits byte by byte within a word. The range is expanded to word
        /// bounds and split into bytes, and byte k is paired with byte n-1-k. Each byte's share of
        /// this range keeps its bit offset within the byte but moves to the partner byte. Without
        /// wordByteSize, the word runs from byte 0 to EndByte. Example: bits [0, 4) with a 2-byte
        /// word yields {bits [8, 12)}.
        /// </summary>
        public AddressRangeCollection ReverseEndianness(int? wordByteSize = null)
        {
            wordByteSize = wordByteSize ?? EndByte;

            var range = ExpandToWordBounds(wordByteSize.Value);
            // Fails if the range spans more than one word after expansion.
            if(range.ByteCount > wordByteSize)
                throw new ArgumentException("Range must not be greater than one word", nameof(wordByteSize));
            
            var bytes = range.SplitOnByteBounds().ToArray();
            // Half the byte count, rounded up. With an odd count the middle byte pairs with
            // itself, so both results land on the same bits, and the collection's Add ignores the
            // second as already contained.
            var bytesToProcess = bytes.Length%2 == 0 ? bytes.Length/2 : (bytes.Length/2) + 1;

            var firstHalfBytes = bytes.Take(bytesToProcess);
            var secondHalfBytes = bytes.Reverse().Take(bytesToProcess); // note, this is the mirror image, pairings are important later on!

            var newRanges = firstHalfBytes
                .Zip(secondHalfBytes, (firstByte, secondByte) =>
                {
                    // After word expansion, either byte may lie outside the original range, so
                    // IntersectWith can return null; such nulls are filtered out below.
                    var r1 = firstByte.IntersectWith(this);
                    var r2 = secondByte.IntersectWith(this);

                    // Normalize keeps only the bit offset within the byte (0-7), and then the
                    // partner byte's start is added.
                    if(r1 != null)
                        r1 = r1.Normalize().OffsetByBits(secondByte.BitIndex);
                    if (r2 != null)
                        r2 = r2.Normalize().OffsetByBits(firstByte.BitIndex);

                    return new[] {r1, r2};
                })
                .SelectMany(r => r)
                .Where(r => r != null);

            return new AddressRangeCollection(newRanges);
        }

        public AddressRange OffsetByBits(int numOfBits)
        {
            // Rejects shifts that would make the start negative; a negative shift that stays
            // within bounds is allowed.
            if (numOfBits + BitIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(numOfBits), numOfBits, "Cannot offset by more than the current BitIndex");

            return new AddressRange(numOfBits + BitIndex, BitCount, AddressUnit.Bit);
        }

        public AddressRange OffsetByBytes(int numOfBytes)
        {
            // Checked in bytes; since BitIndex is at least ByteIndex × 8, passing this check keeps
            // the new bit start non-negative.
            if (numOfBytes + ByteIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(numOfBytes), numOfBytes, "Cannot offset by more than the current ByteIndex");

            return new AddressRange(BitIndex + GetBitCount(numOfBytes), BitCount, AddressUnit.Bit);
        }

        /// <summary>
        /// Moves the range into byte 0 while keeping its offset within the byte: bits [19, 23)
        /// becomes [3, 7).
        /// </summary>
        public AddressRange Normalize()
        {
            return OffsetByBits(-FirstByteBitIndex());
        }

        /// <summary>
        /// Returns this range alone when the split point lies outside it, at its start, or at
        /// EndBit (outside under the half-open test). Otherwise returns two ranges meeting at the
        /// split point: bits [0, 16) split at byte 1 gives [0, 8) and [8, 16).
        /// </summary>
        public IEnumerable<AddressRange> SplitAt(int index, AddressUnit unitOfMeasurement)
        {
            var indexBits = GetBitCount(index, unitOfMeasurement);

            if (!Contains(AddressUnit.Bit, indexBits) || indexBits == this.BitIndex)
                return new[] { this };

            return new[]
            {
                new AddressRange(this.BitIndex, indexBits - this.BitIndex, AddressUnit.Bit),
                new AddressRange(indexBits, this.EndBit - indexBits, AddressUnit.Bit)
            };
        }

        public AddressRange[] SplitIntoSegments(int segmentationSize, AddressUnit unitOfMeasurement)
        {
            if(segmentationSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(segmentationSize));

            var segmentationSizeBits = GetBitCount(segmentationSize, unitOfMeasurement);
            // The segment count rounds up and the last segment takes the remainder: 20 bits in
            // 8-bit segments gives 3 segments of 8, 8 and 4 bits.
            var segmentCount = (int) Math.Ceiling(BitCount/(double) segmentationSizeBits);
            var segments = new AddressRange[segmentCount];

            var bitsRemaining = BitCount;
            for (var i = 0; i < segmentCount; i++)
            {
                var offset = BitIndex + (i*segmentationSizeBits);
                var length = Math.Min(bitsRemaining, segmentationSizeBits);
                segments[i] = new AddressRange(offset, length, AddressUnit.Bit);
                bitsRemaining -= length;
            }

            return segments;
        }

        /* Static Private Functions:
         */
        static int FirstByteBitIndex(int bitIndex)
        {
            // Rounds a non-negative bit index down to a multiple of 8.
            return bitIndex - (bitIndex%8);
        }

        /* Statice Public Functions: */
        public static AddressRange Combine(AddressRange lhs, AddressRange rhs)
        {
            if (ReferenceEquals(null, lhs))
                throw new ArgumentNullException(nameof(lhs));
            if (ReferenceEquals(null, rhs))
                throw new ArgumentNullException(nameof(rhs));

            // Covers both inputs and any gap between them: [0, 4) combined with [10, 12) gives [0,
            // 12).
            var newIndex = Math.Min(lhs.BitIndex, rhs.BitIndex);
            var newBitCount = Math.Max(lhs.EndBit, rhs.EndBit) - newIndex;
            
            return new AddressRange(newIndex, newBitCount, AddressUnit.Bit);
        }

        public static AddressRange Intersect(AddressRange lhs, AddressRange rhs)
        {
            if (ReferenceEquals(null, lhs))
                throw new ArgumentNullException(nameof(lhs));
            if (ReferenceEquals(null, rhs))
                throw new ArgumentNullException(nameof(rhs));

            var newIndex = Math.Max(lhs.BitIndex, rhs.BitIndex);
            var newBitCount = Math.Min(lhs.EndBit, rhs.EndBit) - newIndex;

            // Touching or separate ranges give a count of zero or less and return null, so callers
            // must check the result.
            if (newBitCount > 0)
                return new AddressRange(newIndex, newBitCount, AddressUnit.Bit);

            return null;
        }

        public static int GetDistanceInBits(AddressRange lhs, AddressRange rhs)
        {
            if (ReferenceEquals(null, lhs))
                throw new ArgumentNullException(nameof(lhs), "Value cannot be null");
            if (ReferenceEquals(null, rhs))
                throw new ArgumentNullException(nameof(rhs), "Value cannot be null");

            // Gap from the end of the earlier range to the start of the later one, with "earlier"
            // decided by CompareTo. Overlapping ranges give a negative value, e.g. [0, 10) and [5,
            // 15) give 5 - 10 = -5; equal ranges give 0.
            var comparison = lhs.CompareTo(rhs);
            if (comparison < 0)
                return rhs.BitIndex - lhs.EndBit;

            if (comparison > 0)
                return lhs.BitIndex - rhs.EndBit;

            return 0;
        }

        /// <summary>
        /// Bits of lhs that are not in rhs, as zero, one or two ranges in start order. An rhs that
        /// does not overlap leaves lhs whole; an rhs covering lhs leaves nothing.
        /// </summary>
        public static AddressRangeCollection Difference(AddressRange lhs, AddressRange rhs)
        {
            if (!lhs.Overlaps(rhs))
                return new AddressRangeCollection { lhs };

            if (lhs == rhs)
                return new AddressRangeCollection();

            // Overlapping, but not the same.
            if (rhs.BitIndex <= lhs.BitIndex)
            {
                // This would still result in one range
                if (rhs.EndBit < lhs.EndBit)
                    return new AddressRangeCollection {new AddressRange(rhs.EndBit, lhs.EndBit - rhs.EndBit, AddressUnit.Bit)};

                // This is the same as equal (from our previous check), return empty set
                return new AddressRangeCollection();
            }

            // Here rhs starts inside lhs, so the head of lhs survives; if rhs also ends before
            // lhs, the tail survives too. Example: [0, 32) minus [8, 16) gives [0, 8) and [16,
            // 32).
            if (rhs.EndBit >= lhs.EndBit)
                return new AddressRangeCollection { new AddressRange(lhs.BitIndex, rhs.BitIndex - lhs.BitIndex, AddressUnit.Bit)};

            return new AddressRangeCollection
            {
                new AddressRange(lhs.BitIndex, rhs.BitIndex - lhs.BitIndex, AddressUnit.Bit),
                new AddressRange(rhs.EndBit, lhs.EndBit - rhs.EndBit, AddressUnit.Bit)
            };
        }

        /// <summary>
        /// Returns only the first, lowest run of set bits in the mask, or null when the mask has
        /// none.
        /// </summary>
        public static AddressRange CreateFromBitMask(uint mask, int wordSizeInBytes = 4, int byteOffset = 0)
        {
            var ranges = AddressRangeCollection.CreateFromBitMask(mask, wordSizeInBytes, byteOffset);
            if (null == ranges || !ranges.Any())
                return null;

            return ranges.First();
        }

        /// <summary>
        /// Converts a count in the given unit to bits. Counts at or above 0x0FFFFFFF are rejected
        /// in either unit, which keeps count × 8 within int; negative counts pass through
        /// unchanged.
        /// </summary>
        public static int GetBitCount(int count, AddressUnit unitOfMeasurement)
        {
            if (count >= 0x0FFFFFFF)
                throw new ArgumentOutOfRangeException(nameof(count), count, "Value too big for conversion");

            if (unitOfMeasurement == AddressUnit.Byte)
                return count*8;

            return count;
        }

        public static int GetBitCount(int byteCount)
        {
            return GetBitCount(byteCount, AddressUnit.Byte);
        }

        /// <summary>
        /// Converts bits to bytes by truncating division, so 13 bits gives 1; the constructor adds
        /// 7 beforehand where it needs rounding up.
        /// </summary>
        public static int GetByteCount(int count, AddressUnit unitOfMeasurement)
        {
            if (unitOfMeasurement == AddressUnit.Byte)
                return count;

            // Note: this is integer division, not floating point
            return count/8;
        }

        public static int GetByteCount(int bitCount)
        {
            return GetByteCount(bitCount, AddressUnit.Bit);
        }
    }
}
