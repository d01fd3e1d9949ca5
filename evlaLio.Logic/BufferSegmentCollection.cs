using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace evlaLio.Logic
{
    /// <summary>
    /// Segments are kept sorted by start bit with no two of them overlapping or touching;
    /// overlapping or adjacent additions are merged into one segment.
    /// </summary>
    public class BufferSegmentCollection : IEnumerable<IBufferSegment>
    {
        private readonly Lazy<List<IBufferSegment>> _lazySegments;
        public BufferSegmentCollection()
            : this((IEnumerable<IBufferSegment>)null)
        {
        }
        public BufferSegmentCollection(IBufferSegment segment)
            : this(segment == null ? null : new[] {segment})
        {
        }
        /// <summary>
        /// Buffer Segments are consolidated lazily, when the collection is first accessed.
        /// </summary>
        public BufferSegmentCollection(IEnumerable<IBufferSegment> initialBufferSegments)
        {
            _lazySegments =
                new Lazy<List<IBufferSegment>>( () => AddRange( new List<IBufferSegment>(), initialBufferSegments ));
        }
        /// <summary>
        /// Skips merging; used where the given segments are already in order and apart, as when
        /// they are cut from this collection's own segments.
        /// </summary>
        internal static BufferSegmentCollection CreateFromDiscreteSegments(IEnumerable<IBufferSegment> initialBufferSegments)
        {
            var newInstance = new BufferSegmentCollection();
            newInstance.Segments.AddRange(initialBufferSegments);
            return newInstance;
        }
        public virtual void Add(IBufferSegment segment)
        {
            Add(Segments, segment);
        }
        private static void Add(List<IBufferSegment> currentSegments, IBufferSegment newSegment)
        {
            if (null == newSegment)
            {
                throw new ArgumentNullException("newSegment");
            }

            var start = newSegment.Location.BitIndex;
            int? indexOfNewSegment = null;
            // If nothing takes its place, then we will insert the new segment after the last segment that starts before our new segment
            var insertionIndex = -1;
            // The index only advances when nothing is removed, because RemoveAt shifts the next
            // segment into the current slot.
            for (var index = 0; index < currentSegments.Count;)
            {
                var currentSegment = currentSegments[index];
                if (currentSegment.Location.BitIndex < start)
                {
                    insertionIndex = index;
                }
                if (newSegment.Location.OverlapsOrIsAdjacentTo(currentSegment.Location))
                {
                    if (false == indexOfNewSegment.HasValue)
                    {
                        indexOfNewSegment = index;
                    }
                    currentSegments.RemoveAt(index);
                    // The existing segment is the receiver, so the incoming data wins where the
                    // two overlap.
                    newSegment = currentSegment.Add(newSegment);
                }
                else
                {
                    index += 1;
                }
            }
            // The merged segment takes the place of the first segment it absorbed; otherwise it
            // goes right after the last segment that starts before it, or at 0 when there is none.
            currentSegments.Insert(indexOfNewSegment ?? insertionIndex + 1, newSegment);
        }
        public void AddRange(IEnumerable<IBufferSegment> segments)
        {
            if (null == segments)
            {
                throw new ArgumentNullException("segments");
            }
            AddRange(Segments, segments);
        }
        private static List<IBufferSegment> AddRange(List<IBufferSegment> currentSegments, IEnumerable<IBufferSegment> newSegments)
        {
            if (null == newSegments)
            {
                return currentSegments;
            }
            foreach (var newSegment in newSegments)
            {
                Add(currentSegments, newSegment);
            }
            return currentSegments;
        }
        /// <summary>
        /// Gets the BufferSegment that describes the value stored at the requested range. If the requested bit range
        /// overlaps any known values, the known values are used to populate the returned buffer segment. If not,
        /// then null is returned. If the combined lengths of the overlapping values are shorter than
        /// the byte length of the requested range, then the end of the returned buffer segment is overlayed with
        /// the default value.
        /// </summary>
        /// <param name="rangeToRead">The location of the value to retrieve, in bits.</param>
        /// <returns>Returns a buffer segment describing the value at the requested location.</returns>
        public IBufferSegment Read(AddressRange rangeToRead)
        {
            if (null == rangeToRead)
                throw new ArgumentNullException("rangeToRead");
            var overlappingSegments
                = Segments.Where(candidate => candidate.Location.Overlaps(rangeToRead));
            if (false == overlappingSegments.Any())
            {
                return null; // Because it is more computationally efficient.
            }
            // Starts from zeros over the whole requested range, so bits no segment covers read
            // back as 0.
            IBufferSegment result = new BufferSegment(rangeToRead, new byte[rangeToRead.ByteCount]);
            foreach (var segment in overlappingSegments)
            {
                result = result.Add(segment.Intersect(rangeToRead));
            }
            return result;
        }
        /// <summary>
        /// Gets the intersection between this Buffer Segment Collection and a collection of Address Ranges.
        /// </summary>
        /// <param name="addressRanges">The address ranges that overlap the part of the buffer segment collection to be returned.</param>
        /// <returns>A new BufferSegmentCollection</returns>
        public BufferSegmentCollection Intersection(IEnumerable<AddressRange> addressRanges)
        {
            if (null == addressRanges)
                throw new ArgumentNullException("addressRanges");
            var intersections = new List<IBufferSegment>();
            foreach (var range in addressRanges)
            {
                foreach (var segment in Segments)
                {
                    if (range.Overlaps(segment.Location))
                    {
                        // Pieces are gathered range by range, not in address order, and are
                        // merged into order when the new collection is built.
                        intersections.Add(segment.Intersect(range));
                    }
                }
            }
            return new BufferSegmentCollection(intersections);
        }
        /// <summary>
        /// Gets the difference between this Buffer Segment Collection and an Address Range.
        /// </summary>
        /// <param name="rangeToRemove">The addresses to remove from the buffer segment collection.</param>
        /// <returns>A new BufferSegmentCollection</returns>
        public BufferSegmentCollection Subtract(AddressRange rangeToRemove)
        {
            // A null range removes nothing, and the same instance is returned rather than a copy.
            if (null == rangeToRemove)
                return this;
            var differences = new List<IBufferSegment>();
            foreach (var segment in Segments)
            {
                if (rangeToRemove.Overlaps(segment.Location))
                {
                    differences.AddRange(segment.Subtract(rangeToRemove));
                }
                else
                {
                    differences.Add(segment);
                }
            }
            return CreateFromDiscreteSegments(differences);
        }
        /// <summary>
        /// Gets the difference between this Buffer Segment Collection and a collection of Address Ranges.
        /// </summary>
        /// <param name="addressRanges">The addresses to remove from the buffer segment collection.</param>
        /// <returns>A new BufferSegmentCollection</returns>
        public BufferSegmentCollection Subtract(IEnumerable<AddressRange> addressRanges)
        {
            // Each subtraction builds a new collection; this one is never changed.
            return addressRanges.Aggregate(this, (bsc, addr) => bsc.Subtract(addr));
        }
        public AddressRangeCollection ToAddressRangeCollection()
        {
            return new AddressRangeCollection(this);
        }
        public IEnumerable<AddressRange> AddressRanges()
        {
            return Segments.Select(segment => segment.Location);
        }
        /// <summary>
        /// Gets an adjusted BufferSegmentCollection that has all of it's addresses shifted by a number bytes.
        /// Added to this is done for the sake of performing batching operations where multiple copies of
        /// values need to be sent to a device that is capable of accepting an entire array of values at once.
        /// </summary>
        /// <param name="offsetInBytes">The number of bytes by which to offset the starting address of each 
        /// segment in the buffer.</param>
        /// <returns>A new BufferSegmentCollection with the offset addresses</returns>
        public BufferSegmentCollection OffsetByBytes(int offsetInBytes)
        {
            var offsetCollection = new BufferSegmentCollection();
            foreach (var segment in this)
            {
                // Uses Add, so shifted segments that now overlap or touch are merged again.
                offsetCollection.Add(
                    new BufferSegment(
                        segment.Location.OffsetByBytes(offsetInBytes),
                        segment.Data));
            }
            return offsetCollection;
        }
        public void Clear()
        {
            Segments.Clear();
        }
        public IEnumerator<IBufferSegment> GetEnumerator()
        {
            return ((IEnumerable<IBufferSegment>)Segments).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Segments.GetEnumerator();
        }
        public int Count
        {
            get { return Segments.Count; }
        }
        protected List<IBufferSegment> Segments
        {
            get
            {
                return _lazySegments.Value;
            }
        }
        public override string ToString()
        {
            return "{" + string.Join(",", Segments) + "}";
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as BufferSegmentCollection);
        }
        protected bool Equals(BufferSegmentCollection other)
        {
            if (null == other || Segments.Count != other.Count)
            {
                return false;
            }
            return Segments.Zip(other, (segment1, segment2) => ((IEquatable<IBufferSegment>)segment1).Equals(segment2)).All(equality => equality);
        }
        public override int GetHashCode()
        {
            // Based on the segment count, so two collections that are equal by Equals hash alike.
            return Segments == null ? 0 : Segments.Count;
        }
    }
}
