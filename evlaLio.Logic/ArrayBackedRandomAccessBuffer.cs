/*
 * Wraps a plain byte array as a random-access buffer that can be read by address ranges and
 * written by byte copies or by bit-addressed buffer segments. A buffer comes from an existing
 * array, which is kept by reference, from a size, or from a set of segments that also decides its
 * length. Reads wrap the whole array as one segment at offset 0 and let BufferSegmentCollection
 * pick out the requested range. Writes of segments that span several bytes are split into one-byte
 * pieces, and each piece is merged bit by bit into the stored byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evlaLio.Logic;

namespace evlaLio.Logic
{
    public class ArrayBackedRandomAccessBuffer : IRandomAccessBuffer
    {
        private readonly byte[] _buffer;

        public ArrayBackedRandomAccessBuffer(byte[] state)
        {
            // The array is stored, not copied, so later writes through this buffer change the
            // caller's array and the caller's writes show up here.
            _buffer = state;
        }

        public ArrayBackedRandomAccessBuffer(int size)
            :this(new byte[size])
        {
        }

        public ArrayBackedRandomAccessBuffer(IEnumerable<IBufferSegment> bufferSegments)
        {
            // Any() is checked before ToArray, so an empty sequence is rejected before a
            // zero-length buffer could be sized.
            if(bufferSegments == null || !bufferSegments.Any())
            {
                throw new ArgumentException("Buffer segments cannot be null or empty", "bufferSegments");
            }

            var bufferSegmentArray = bufferSegments as IBufferSegment[] 
                                     ?? bufferSegments.ToArray();
            var bufferSegmentCollection = new BufferSegmentCollection(bufferSegmentArray);
            // The length is the EndByte of the segments' locations after Combine(), so the buffer
            // reaches just past the furthest byte any segment touches.
            var bufferSize = bufferSegmentCollection.ToAddressRangeCollection().Combine().EndByte;

            _buffer = new byte[bufferSize];
            // The array must exist before SetData, because every segment write reads and then
            // rewrites bytes of _buffer.
            SetData(bufferSegmentArray);
        }

        /// <summary>
        /// Returns the buffer as a byte array.
        /// </summary>
        public byte[] ReadToEnd(int startByteIndex = 0)
        {
            if (startByteIndex >= _buffer.Length)
            {
                throw new ArgumentOutOfRangeException("startByteIndex", startByteIndex, 
                    "Start index cannot be more than buffer length.");
            }
            else if (startByteIndex == 0)
            {
                // At index 0 the backing array itself is returned, not a copy, so changes to the
                // result change this buffer.
                return _buffer;
            }
            else
            {
                // Any other start reads from startByteIndex to the end; for example, a 10-byte
                // buffer read from 4 asks for a 6-byte range.
                return Read(new AddressRange(startByteIndex, _buffer.Length - startByteIndex,
                                             AddressUnit.Byte));
            }
        }

		private IBufferSegment ReadSegment(AddressRange rangeToRead)
		{
			if (rangeToRead == null)
			{
				throw new ArgumentNullException("rangeToRead", "Cannot read a null range");
			}

			// The whole array is treated as one segment at offset 0, and the read result is
			// intersected with that segment's own location so that it stays within the buffer.
			var bufferSegmentAll = new BufferSegment(0, _buffer);
			var bufferSegmentCollectionAll = new BufferSegmentCollection(bufferSegmentAll);
			return bufferSegmentCollectionAll.Read(rangeToRead).Intersect(bufferSegmentAll.Location);
		}
		
		public byte[] Read(AddressRange rangeToRead)
        {
            return ReadSegment(rangeToRead).Data;
        }

        public byte[] Read(IEnumerable<AddressRange> rangesToRead)
        {
            if(rangesToRead == null)
            {
                throw new ArgumentNullException("rangesToRead", "Cannot read a null collection of ranges");
            }

            var rangesToReadList = rangesToRead.ToList();
            var firstRange = rangesToReadList.FirstOrDefault();

            // FirstOrDefault returns null both for an empty list and for a list whose first
            // element is null, so both cases end here.
            if(firstRange == null)
            {
                throw new ArgumentException("Cannot read an empty collection of ranges", "rangesToRead");
            }

            var buffer = ReadSegment(firstRange);

            foreach(var range in rangesToReadList.Skip(1))
            {
                // Each further range is joined onto the running segment with Add, and the data of
                // the final combined segment is returned.
                buffer = buffer.Add(ReadSegment(range));
            }

            return buffer.Data;
        }

        public void SetBytes(byte[] data, int destinationByteOffset = 0, int sourceOffset = 0, 
            int sourceLength = -1)
        {
            // A negative sourceLength means copy as much as fits: the smaller of the space after
            // destinationByteOffset and data.Length. For a 10-byte buffer, offset 7 and 5 bytes of
            // data, that is 3 bytes.
            var numBytesToCopy = sourceLength >= 0 
                ? sourceLength 
                : Math.Min(_buffer.Length - destinationByteOffset, data.Length);

            // Array.ConstrainedCopy throws on ranges that don't fit and leaves the destination
            // unchanged when it fails.
            Array.ConstrainedCopy(data, sourceOffset, _buffer, destinationByteOffset, numBytesToCopy);
        }

        public void SetData(IEnumerable<IBufferSegment> segmentsToCopy)
        {
            if(segmentsToCopy == null)
            {
                throw new ArgumentNullException("segmentsToCopy", "Cannot write to a null collection of buffer segments");
            }
            if(!segmentsToCopy.Any())
            {
                throw new ArgumentException("Cannot write to an empty list of buffer segments", "segmentsToCopy");
            }

            foreach (var segment in segmentsToCopy)
            {
                SetData(segment);
            }
        }

        public void SetData(IBufferSegment segmentToCopy)
        {
            if(segmentToCopy == null)
            {
                throw new ArgumentNullException("segmentToCopy", "Cannot write to a null buffer segment");
            }

            // The location is split into ranges that each lie within one byte, so each piece can
            // be merged into a single stored byte.
            var splitAddresses = segmentToCopy.Location.SplitOnByteBounds().ToList();

            if(splitAddresses.Count > 1)
            {
                // multibyte segment requires a bit-wise masking operation.
                SetData(segmentToCopy.Data.Zip(splitAddresses, (b, range) =>
                    new BufferSegment(range, new[]{b})));
            }
            else
            {
                // ClearBits is applied to the stored byte with the segment's location, and the
                // segment's first data byte is ORed in whole. Any data bit that lies outside the
                // location is therefore set too.
                var newValue = (byte)(_buffer[segmentToCopy.Location.ByteIndex].ClearBits(segmentToCopy.Location) | segmentToCopy.Data[0]);
                // The merged byte goes back through SetBytes at the location's byte index, which
                // writes exactly one byte.
                SetBytes(new[] { newValue }, segmentToCopy.Location.ByteIndex);
            }
        }


        public int ByteCount
        {
            get { return _buffer.Length; }
        }
    }
}
