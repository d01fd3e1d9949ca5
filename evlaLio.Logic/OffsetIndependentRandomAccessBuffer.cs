/*
 * Wraps a fixed-size array-backed buffer and serves every read and write from its first byte,
 * ignoring the offsets it is given. AdjustToDefinitionPrecision fills one of these with encoded
 * segments and then decodes from it. This lets a definition round-trip a value without knowing
 * where its bytes live.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evlaLio.Logic
{
    /// <summary>
    /// Like an <see cref="ArrayBackedRandomAccessBuffer"/>, but all the offsets it returns are 
    /// normalized to 0. This is useful for parameter definitions, because the offset of the 
    /// parameter buffer won't be known by the definition object.
    /// </summary>
    internal class OffsetIndependentRandomAccessBuffer : IRandomAccessBuffer
    {
        private readonly ArrayBackedRandomAccessBuffer _backing;

        internal OffsetIndependentRandomAccessBuffer(Int32 size)
        {
            _backing = new ArrayBackedRandomAccessBuffer(size);
        }

        public Int32 ByteCount
        {
            get { return _backing.ByteCount; }
        }

        public Byte[] Read(AddressRange rangeToRead)
        {
            // Only the requested length is kept; the start of the range is replaced by 0.
            return _backing.Read(new AddressRange(0, rangeToRead.ByteCount, AddressUnit.Byte));
        }

        public Byte[] Read(IEnumerable<AddressRange> rangesToRead)
        {
            // An empty collection has no first range to seed the combined segment, so it is
            // rejected.
            var firstRange = rangesToRead.FirstOrDefault();
            if (firstRange == null)
            {
                throw new ArgumentException("Cannot read an empty collection of ranges", "rangesToRead");
            }

            // Each range is read from byte 0 and added to a segment built from the first range.
            // The combined Data of that segment is returned.
            var result = new BufferSegment(firstRange, Read(firstRange));
            foreach (var r in rangesToRead.Skip(1))
            {
                result.Add(new BufferSegment(r, Read(r)));
            }
            return result.Data;
        }

        public Byte[] ReadToEnd(Int32 startByteIndex = 0)
        {
            // The start index is not forwarded, so the whole backing buffer is read.
            return _backing.ReadToEnd();
        }

        public void SetBytes(Byte[] data, Int32 destinationByteOffset = 0, Int32 sourceOffset = 0, Int32 sourceLength = -1)
        {
            // The destination offset is replaced by 0, while the source offset and length are
            // passed through unchanged.
            _backing.SetBytes(data, 0, sourceOffset, sourceLength);
        }

        public void SetData(IEnumerable<IBufferSegment> segmentsToCopy)
        {
            foreach (var s in segmentsToCopy)
            {
                SetData(s);
            }
        }

        public void SetData(IBufferSegment segmentToCopy)
        {
            // Only the segment's bytes are used, so each segment is written from byte 0 and its
            // range is never consulted.
            SetBytes(segmentToCopy.Data);
        }
    }
}
