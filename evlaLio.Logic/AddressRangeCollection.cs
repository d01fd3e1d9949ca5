/*
 * Keeps a set of bits as a list of AddressRange values sorted by start bit. Add merges any new
 * range that overlaps or touches an existing one, so a collection built through Add holds no
 * overlapping or touching ranges. Add finds its place with a binary search that classifies the new
 * range against the list, then inserts it, ignores it, or merges and repeats. Remove and the
 * Except overloads subtract ranges piece by piece, while Intersect, the expand methods and
 * EliminateGaps build new collections. CreateFromDiscreteRanges and the BufferSegmentCollection
 * constructor skip merging and hold exactly the ranges given, in the order given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace evlaLio.Logic
{
    public class AddressRangeCollection : IEnumerable<AddressRange>, ICloneable, IEquatable<AddressRangeCollection>
    {
        /// <summary>
        /// Result of classifying a range against the sorted list in BinaryFindRelationFor.
        /// </summary>
        enum Relation
        {
            Contained,
            Adjacent,
            Overlaps,
            Separate
        }

        /// <summary>
        /// Sorted by BitIndex; free of overlaps and touching neighbours when filled through Add.
        /// </summary>
        readonly List<AddressRange> _addressRanges = new List<AddressRange>();

        public AddressRangeCollection() { }

        public AddressRangeCollection(IEnumerable<AddressRange> ranges)
        {
            AddRanges(ranges ?? Enumerable.Empty<AddressRange>());
        }

        /// <summary>
        /// A null range gives an empty collection through the enumerable constructor.
        /// </summary>
        public AddressRangeCollection(AddressRange range) : this(range == null ? null : new [] { range }) { }

        public AddressRangeCollection(BufferSegmentCollection bufferSegments)
        {
            _addressRanges.AddRange(bufferSegments.AddressRanges());
        }

        /// <summary>
        /// Copies the ranges into a new list exactly as given, without sorting or merging; Clone,
        /// OffsetBy and EliminateGaps pass lists that are already in order.
        /// </summary>
        internal static AddressRangeCollection CreateFromDiscreteRanges(IEnumerable<AddressRange> ranges)
        {
            var c = new AddressRangeCollection();
            c._addressRanges.AddRange(ranges);
            return c;
        }

        /// <summary>
        /// Starts from the whole word at byteOffset and removes each run of zero bits, so the set
        /// bits remain as ranges; bit 0 of the mask maps to the word's first bit. Example: mask
        /// 0b0110 with a 4-byte word at byte 0 removes [0, 1), skips 2 set bits to reach bit 3,
        /// then removes [3, 32), leaving {bits [1, 3)}. A zero mask or an empty result gives null,
        /// not an empty collection.
        /// </summary>
        public static AddressRangeCollection CreateFromBitMask(uint mask, int wordSizeInBytes = 4, int byteOffset = 0)
        {
            AddressRangeCollection result = null;

            if (mask != 0)
            {
                var word = new AddressRange(byteOffset, wordSizeInBytes, AddressUnit.Byte);
                result = new AddressRangeCollection { word };

                var bitIndex = word.BitIndex;
                while (mask != 0)
                {
                    int trailingZeroes = 0;
                    // This loop always stops, because the outer loop runs only while mask is
                    // non-zero, so a set bit is reached.
                    while ((mask & 0x01) != 0x01)
                    {
                        mask >>= 1;
                        trailingZeroes++;
                    }

                    if (trailingZeroes > 0)
                    {
                        result.RemoveRange(new[]
                            {new AddressRange(bitIndex, trailingZeroes, AddressUnit.Bit)});
                    }

                    int bitCount = 0;
                    while ((mask & 0x01) == 0x01)
                    {
                        mask >>= 1;
                        bitCount++;
                    }

                    // bitIndex is the absolute bit position of the next mask bit not yet consumed.
                    bitIndex += trailingZeroes + bitCount;
                }

                // Remove the end
                if (bitIndex < word.EndBit)
                    result.RemoveRange(new[] {new AddressRange(bitIndex, word.EndBit - bitIndex, AddressUnit.Bit)});
            }

            if (null == result || !result.Any())
                return null;

            return result;
        }

        /// <summary>
        /// Tests a single unit at index: one bit, or eight bits for AddressUnit.Byte.
        /// </summary>
        public bool Contains(AddressUnit unit, int index)
        {
            return Contains(new AddressRange(index, 1, unit));
        }

        public bool Contains(AddressRange subset)
        {
            // True only when one stored range holds the whole subset; a subset crossing a gap
            // between ranges is not contained.
            return BinaryFindRelationFor(subset).Item1 == Relation.Contained;
        }

        public bool Overlaps(AddressRangeCollection other)
        {
            // Checks every range here against every range of other.
            return this.Any(r => other.Any(o => o.Overlaps(r)));
        }

        /// <summary>
        /// Binary search over the sorted list. It returns how subset relates to the list, plus an
        /// index: for Contained, Adjacent and Overlaps, the stored range involved; for Separate,
        /// the range after which subset belongs, where -1 means before the first. An empty list
        /// gives (Separate, -1).
        /// </summary>
        private Tuple<Relation, int> BinaryFindRelationFor(AddressRange subset)
        {
            // http://www.codecodex.com/wiki/Calculate_an_overlap_between_two_given_ranges
            // Determine if these two ranges overlap at all. If they do, there are
            // four ways the new range could contain the old range.
            // 1) It could start before and end after
            // 2) It could end after it starts, but not before the existing start
            // 3) It could be complete contained
            // 4) It could start before the end of the given range

            var bottom = 0;
            var top = _addressRanges.Count - 1;

            if (top == -1)
                return new Tuple<Relation, int>(Relation.Separate, -1);

            int middle;

            do
            {
                middle = (top + bottom)/2;
                // subset ends where middle begins. It only touches, unless it also reaches back
                // into the previous range, in which case that range is reported as overlapping.
                if (subset.EndBit == _addressRanges[middle].BitIndex)
                {
                    if(middle == 0 || subset.BitIndex >= _addressRanges[middle-1].EndBit)
                        return new Tuple<Relation, int>(Relation.Adjacent, middle);
                    return new Tuple<Relation, int>(Relation.Overlaps, middle-1);
                }

                // Mirror case: subset starts where middle ends, and the next range is checked for
                // overlap.
                if (subset.BitIndex == _addressRanges[middle].EndBit)
                {
                    if(middle == _addressRanges.Count - 1 || subset.EndBit <= _addressRanges[middle+1].BitIndex)
                        return new Tuple<Relation, int>(Relation.Adjacent, middle);
                    return new Tuple<Relation, int>(Relation.Overlaps, middle+1);
                }

                // Past these two tests, a subset that is neither before nor after middle shares
                // bits with it; Contained requires it to sit entirely inside middle.
                if (subset.EndBit < _addressRanges[middle].BitIndex)
                    top = middle - 1;
                else if (subset.BitIndex > _addressRanges[middle].EndBit)
                    bottom = middle + 1;
                else
                {
                    if (subset.BitIndex >= _addressRanges[middle].BitIndex)
                    {
                        if (subset.EndBit <= _addressRanges[middle].EndBit)
                            return new Tuple<Relation, int>(Relation.Contained, middle);
                        return new Tuple<Relation, int>(Relation.Overlaps, middle);
                    }
                    return new Tuple<Relation, int>(Relation.Overlaps, middle);
                }
            } while (bottom <= top);

            // The search ended without a hit, so subset lies strictly between two ranges or beyond
            // an end, and the index names the range before it. Example: list [0, 8), [16, 24) and
            // subset [10, 12) end with middle 1 and return (Separate, 0).
            if (subset.EndBit < _addressRanges[middle].BitIndex)
                return new Tuple<Relation, int>(Relation.Separate, middle - 1);

            return new Tuple<Relation, int>(Relation.Separate, middle);
        }

        /// <summary>
        /// Inserts while keeping the list sorted and merged. For Adjacent or Overlaps, the related
        /// range is removed, combined with subset and added again recursively, so a subset spanning
        /// several stored ranges absorbs them one per call until the result is Contained or
        /// Separate. A range already inside a stored one changes nothing.
        /// </summary>
        public void Add(AddressRange subset)
        {
            if (_addressRanges.Count == 0)
            {
                _addressRanges.Add(subset);
                return;
            }

            var relation = BinaryFindRelationFor(subset);

            switch (relation.Item1)
            {
                case Relation.Contained:
                    break;
                case Relation.Separate:
                    _addressRanges.Insert(relation.Item2 + 1, subset);
                    break;
                case Relation.Adjacent:
                case Relation.Overlaps:
                    var relatedRange = _addressRanges[relation.Item2];
                    _addressRanges.RemoveAt(relation.Item2);
                    Add(subset.CombineWith(relatedRange));
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void AddRanges(IEnumerable<AddressRange> addressRanges)
        {
            foreach(var addressRange in addressRanges)
                Add(addressRange);
        }

        /// <summary>
        /// Subtracts rangeToRemove from every stored range it overlaps, replacing each in place
        /// with the 0-2 remaining pieces, which i then skips. The pieces lie within the old range,
        /// so the order is kept; ranges that only touch rangeToRemove are left alone.
        /// </summary>
        public void Remove(AddressRange rangeToRemove)
        {
            var i = 0;
            while (i < _addressRanges.Count)
            {
                var range = _addressRanges[i];
                if (rangeToRemove.Overlaps(range))
                {
                    _addressRanges.RemoveAt(i);
                    var subtractedRanges = range.Subtract(rangeToRemove);
                    _addressRanges.InsertRange(i, subtractedRanges);
                    i += subtractedRanges.Count;
                }
                else
                {
                    ++i;
                }
            }
        }

        public void RemoveRange(IEnumerable<AddressRange> addressRanges)
        {   
            foreach (var addressRange in addressRanges)
                Remove(addressRange);
        }

        /// <summary>
        /// Works on a clone, leaving this collection unchanged.
        /// </summary>
        public AddressRangeCollection Except(IEnumerable<AddressRange> addressRanges)
        {
            var newlist = (AddressRangeCollection) Clone();
            newlist.RemoveRange(addressRanges);
            return newlist;
        }

        /// <summary>
        /// Each stored range is cut against every overlapping range of other; the pieces go through
        /// Add, so the result is sorted and merged.
        /// </summary>
        public AddressRangeCollection Intersect(AddressRangeCollection other)
        {
            var newlist = new AddressRangeCollection();
            
            foreach (var entry in _addressRanges)
            {
                newlist.AddRanges(other.Where(b => entry.Overlaps(b)).Select(b => entry.IntersectWith(b)));
            }

            return newlist;
        }

        public AddressRangeCollection Intersect(AddressRange addressRange)
        {
            return Intersect(new AddressRangeCollection {addressRange});
        }

        /// <summary>
        /// Single range spanning from the first to the last stored range, gaps included; null when
        /// the collection is empty.
        /// </summary>
        public AddressRange Combine()
        {
            var combined = _addressRanges.FirstOrDefault();
            foreach (var range in _addressRanges.Skip(1))
                combined = combined.CombineWith(range);
            return combined;
        }

        public void Clear()
        {
            _addressRanges.Clear();
        }

        public IEnumerator<AddressRange> GetEnumerator()
        {
            return _addressRanges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Merges neighbours whose gap is smaller than the given byte count. Example with 1 byte (8
        /// bits): [0, 8), [12, 16), [40, 48) becomes [0, 16), [40, 48), since 12 - 8 = 4 is below 8
        /// but 40 - 16 = 24 is not. Touching ranges have distance 0 and merge for any positive
        /// size.
        /// </summary>
        public AddressRangeCollection EliminateGaps(int minAllowedGapSizeInBytes)
        {
            if (minAllowedGapSizeInBytes < 0)
                throw new ArgumentOutOfRangeException(nameof(minAllowedGapSizeInBytes), "value cannot be negative.");

            // Returns this same instance, not a copy, when nothing can change.
            if (minAllowedGapSizeInBytes == 0 || Count <= 1)
                return this;

            var minAllowedGapSizeInBits = minAllowedGapSizeInBytes * 8;
            var sortedList = this.ToList();
            sortedList.Sort();

            var result = new List<AddressRange>(sortedList.Count);

            AddressRange prevRange = sortedList.First();
            foreach (
                var range in
                    sortedList.Skip(1))
            {
                // Overlaps is tested first, so only disjoint pairs reach the distance test, where
                // range sorts after prevRange and the distance is range.BitIndex -
                // prevRange.EndBit.
                if (range.Overlaps(prevRange) || range.GetDistanceInBits(prevRange) < minAllowedGapSizeInBits)
                {
                    prevRange = prevRange.CombineWith(range);
                }
                else
                {
                    result.Add(prevRange);
                    prevRange = range;
                }
            }

            result.Add(prevRange);

            return CreateFromDiscreteRanges(result);
        } 

        /// <summary>
        /// Ranges that meet after expansion are merged by Add: with a 2-byte word, bits [3, 5) and
        /// [20, 22) become [0, 16) and [16, 32), and then one range, [0, 32).
        /// </summary>
        public AddressRangeCollection ExpandRangesToWordBounds(int wordSizeInBytes)
        {
            if(wordSizeInBytes <= 0)
                throw new ArgumentOutOfRangeException(nameof(wordSizeInBytes), "Must be a positive number");

            var result = new AddressRangeCollection();
            foreach(var range in this)
                result.Add(range.ExpandToWordBounds(wordSizeInBytes));

            return result;
        }

        public AddressRangeCollection ExpandRangesToByteBounds()
        {
            var result = new AddressRangeCollection();
            foreach (var range in this)
                result.Add(range.ExpandToByteBounds());

            return result;
        }

        /// <summary>
        /// For each stored range, ANDs its BitMask with bitsToExclude starting at the range's
        /// ByteIndex. The result goes to BufferBitmask.ConvertMaskToRanges with that byte offset,
        /// and the returned ranges are removed from a clone. bitsToExclude must reach at least the
        /// EndByte of every range, or the indexing throws.
        /// </summary>
        public AddressRangeCollection Except(byte[] bitsToExclude)
        {
            var newlist = (AddressRangeCollection) Clone();

            // Reads the original list while changing only the clone, so the enumeration is not
            // disturbed.
            foreach (var addressRange in _addressRanges)
            {
                var count = addressRange.ByteCount;
                var byteOffset = addressRange.ByteIndex;
                var mask = addressRange.BitMask;
                var testBits = new byte[count];

                for (var i = 0; i < count; ++i)
                    testBits[i] = (byte)(mask[i] & bitsToExclude[byteOffset + i]);

                var ranges = BufferBitmask.ConvertMaskToRanges(testBits, byteOffset);
                newlist.RemoveRange(ranges);
            }

            return newlist;
        }

        /// <summary>
        /// Same as the single-array overload, except that a bit is excluded when it is set in
        /// either list.
        /// </summary>
        public AddressRangeCollection Except(IList<byte> bitsToExclude1, IList<byte> bitsToExclude2)
        {
            var newlist = (AddressRangeCollection)Clone();

            foreach (var addressRange in _addressRanges)
            {
                var count = addressRange.ByteCount;
                var byteOffset = addressRange.ByteIndex;
                var mask = addressRange.BitMask;
                var testBits = new byte[count];

                for (var i = 0; i < count; ++i)
                    testBits[i] = (byte)(mask[i] & (bitsToExclude1[byteOffset + i] | bitsToExclude2[byteOffset + i]));

                var ranges = BufferBitmask.ConvertMaskToRanges(testBits, byteOffset);
                newlist.RemoveRange(ranges);
            }

            return newlist;
        }

        /// <summary>
        /// Every range moves by the same amount, so order and gaps are kept and no merging is
        /// needed; OffsetByBits throws if any start would fall below 0.
        /// </summary>
        public AddressRangeCollection OffsetBy(int offset, AddressUnit unitOfMeasurement)
        {
            var bitOffset = AddressRange.GetBitCount(offset, unitOfMeasurement);
            return CreateFromDiscreteRanges(this.Select(r => r.OffsetByBits(bitOffset)));
        }

        public int Count
        {
            get { return _addressRanges.Count;}
        }

        public override string ToString()
        {
            // Produces text such as "{bytes [0, 2),bits [20, 22)}".
            return "{" + string.Join(",", _addressRanges) + "}";
        }

        public object Clone()
        {
            // A new list holding the same AddressRange instances.
            return CreateFromDiscreteRanges(_addressRanges);
        }

        public bool Equals(AddressRangeCollection other)
        {
            if (null == other)
                return false;
            if(ReferenceEquals(this, other))
                return true;

            // Equal when both hold the same ranges in the same order.
            return this.SequenceEqual(other);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType()) return false;
            return Equals((AddressRangeCollection) obj);
        }

        public override int GetHashCode()
        {
            // Combines the range hashes in list order, matching the order-sensitive Equals.
            var hash = 19;
            foreach (var r in _addressRanges)
                hash = (hash * 31) + r.GetHashCode();
            return hash;
        }
    }
}
