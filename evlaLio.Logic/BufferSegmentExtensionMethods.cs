using System;
using System.Globalization;

namespace evlaLio.Logic
{
    public static class BufferSegmentExtensionMethods
    {
        public static byte ClearBits(this byte data, AddressRange bitsToClear)
        {
            if (null != bitsToClear)
            {
                // Bit indexes are taken modulo 8 by ClearBit, so the range must lie within one
                // byte for the result to be meaningful.
                for (var bitIndex = bitsToClear.BitIndex; bitIndex < bitsToClear.EndBit; bitIndex++)
                {
                    data = data.ClearBit(bitIndex);
                }
            }
            return data;
        }
        public static void ClearBits(this byte[] data, AddressRange bitsToClear)
        {
            if (null != bitsToClear)
            {
                for (var bitIndex = bitsToClear.BitIndex; bitIndex < bitsToClear.EndBit; bitIndex++)
                {
                    // Bit indexes here are counted from the start of the array, so the range must
                    // start at the array's first byte.
                    var byteIndex = bitIndex/8;
                    data[byteIndex] = data[byteIndex].ClearBit(bitIndex);
                }
            }
        }
        public static byte ClearBit(this byte data, int bitIndex)
        {
            // Only the bit position within a byte counts: bit index 11 clears bit 3.
            var mask = (byte) ~(0x01 << (bitIndex%8));
            return (byte) (data & mask);
        }
        /// <summary>
        /// Masks off any bits outside of the value described by the bitRange. If the whole byte array
        /// represents the value, then nothing is changed. If one or more bytes to the sides of the byte array
        /// do not overlap the bit range, then they are set to zero.
        /// </summary>
        /// <param name="bytes">The array of bytes with unwanted excess bits that need to be cleared.</param>
        /// <param name="bitRange">The location of value, in bits.</param>
        public static void ClearBitsOutsideOfRange(this byte[] bytes, AddressRange bitRange)
        {
            // The two masks below only touch the end bytes, so the array must span exactly the
            // range's bytes.
            if (bytes.Length != bitRange.ByteCount)
                throw new ArgumentOutOfRangeException("bitRange",
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Length mismatch: AddressRange is {0} bytes, but byte[] is {1} bytes.",
                        bitRange.ByteCount,
                        bytes.Length));
            bytes[0] &= bitRange.LeadingByteMask();
            // When the array has one byte, both masks apply to that same byte.
            bytes[bytes.Length - 1] &= bitRange.TrailingByteMask();
        }
    }
}
