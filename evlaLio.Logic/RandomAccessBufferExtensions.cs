/*
 * Reads one small unsigned value from a buffer. ReadWord shifts each address range by byteOffset,
 * reads those bytes and optionally reverses them. It then places them at the low-order end of a
 * four-byte array for the host byte order, converts that to a uint and shifts it right. Example on
 * a little-endian host: the bytes {0x34, 0x12} become {0x34, 0x12, 0, 0}, which is 0x1234, and a
 * shift of 4 gives 0x123. Reading more than four bytes makes Array.Copy throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evlaLio.Logic
{
    public static class RandomAccessBufferExtensions
    {
        private static readonly int SizeOfUInt32 = BitConverter.GetBytes(0u).Length;

        public static uint ReadWord(this IRandomAccessBuffer buffer, AddressRange range, int byteOffset = 0, int shift = 0, bool reverseEndianness = false)
        {
            return buffer.ReadWord(new [] { range }, byteOffset, shift, reverseEndianness);
        }

        public static uint ReadWord(this IRandomAccessBuffer buffer, IEnumerable<AddressRange> ranges, int byteOffset = 0, int shift = 0, bool reverseEndianness = false)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (ranges == null)
            {
                throw new ArgumentNullException("ranges");
            }

            var data = buffer.Read(ranges.Select(r => r.OffsetByBytes(byteOffset)));

            if (reverseEndianness) {
                // The reversal happens before padding, so it swaps the order of only the bytes
                // actually read, whatever their count.
                Array.Reverse(data);
            }

            var paddedData = new byte[SizeOfUInt32];
            var paddedDataIndex = BitConverter.IsLittleEndian ? 0 : (SizeOfUInt32 - data.Length);
            Array.Copy(data, 0, paddedData, paddedDataIndex, data.Length);

            // A right shift on uint uses only the low five bits of shift, so a shift of 32 acts
            // like 0.
            return BitConverter.ToUInt32(paddedData, 0) >> shift;
        }
    }
}
