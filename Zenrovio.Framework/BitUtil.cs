/*
 * Reads and writes integer fields of any bit width inside byte arrays, and converts integers and
 * chars to and from big-endian byte order. GetBit, CopyBits and the BigEndianBits methods count
 * bit positions from the most significant bit of byte 0. The two BitArray methods use BitArray's
 * order instead, where the least significant bit of byte 0 comes first. The field readers build a
 * 4- or 8-byte big-endian image, copy the field into its low-order bits and decode it. The writers
 * encode the integer big-endian and copy its low-order bits out. The array CopyBits works in
 * chunks through the single-byte CopyBits.
 */
namespace Zenrovio.Framework
{

    using System;
    using System.Collections;
    public class BitUtil
    {
        /// <summary>
        /// Byte counts come from sizeof: 4 for the 32-bit types and 8 for the 64-bit types. The
        /// converters check buffer lengths against them.
        /// </summary>
        public const int BytesPerInt32 = (sizeof(int) / sizeof(byte));
        public const int BytesPerUInt32 = BytesPerInt32;
        public const int BytesPerInt64 = (sizeof(long) / sizeof(byte));
        public const int BytesPerUInt64 = BytesPerInt64;
        /// <summary>
        /// A char is one UTF-16 code unit, so it takes 2 bytes and 16 bits.
        /// </summary>
        public const int BytesPerChar = (sizeof(char) / sizeof(byte));
        public const int BitsPerByte = 8;
        public const int BitsPerChar = (sizeof(char) * BitsPerByte);

        /// <summary>
        /// Splits the position into a byte and a bit within that byte, counting from the top bit of
        /// byte 0. Example: bitIndex 10 reads byte 1 at its third-highest bit, mask 0x20. An index
        /// below 0, or at least 8 times the buffer length, throws.
        /// </summary>
        public static bool GetBit(byte[] buffer, int bitIndex)
        {
            int totalBits = buffer.Length * BitsPerByte;
            if (bitIndex >= totalBits || bitIndex < 0)
            {
                throw new System.ArgumentOutOfRangeException(
                    "bitIndex",
                    bitIndex,
                    "Invalid bit index specified.");
            }

            int byteIndex = bitIndex / BitsPerByte;
            int byteBitIndex = bitIndex % BitsPerByte;

            return GetBit(buffer[byteIndex], byteBitIndex);
        }

        /// <summary>
        /// Index 0 is the most significant bit, because the mask is 2 to the power (7 - index).
        /// Index 0 tests 0x80 and index 7 tests 0x01; indexes outside 0 to 7 throw.
        /// </summary>
        public static bool GetBit(byte data, int bitHighOrderIndex)
        {
            if (bitHighOrderIndex >= BitUtil.BitsPerByte || bitHighOrderIndex < 0)
            {
                throw new System.ArgumentOutOfRangeException(
                    "bitHighOrderIndex",
                    bitHighOrderIndex,
                    "Invalid bit index specified.");
            }

            byte bitSingularMask = (byte)(MathUtil.Pow(2, BitsPerByte - bitHighOrderIndex - 1));
            return (data & bitSingularMask) > 0;
        }

        /// <summary>
        /// BitArray puts the least significant bit of byte 0 first, and each set bit i of the field
        /// adds 2^i, so the first bit read is the field's lowest bit. Example: buffer {0x06},
        /// offset 1, length 2 reads bits 1 and 2, both set, giving 3.
        /// </summary>
        public static uint GetUIntUsingBitArray(byte[] buffer, int bitOffset, int bitLength)
        {
            BitArray arr = new BitArray(buffer);

            uint value = 0;

            int startIndex = bitOffset;
            for (int i = 0; i < bitLength; i++)
            {
                if (arr[startIndex + i])
                {
                    value += (uint)Math.Pow(2, i);
                }
            }

            return value;
        }

        /// <summary>
        /// Reverses GetUIntUsingBitArray: bit i of number goes to BitArray position bitOffset + i,
        /// lowest bit first. The whole array is then copied back, so bits outside the field keep
        /// their values. Example: number 3, offset 1, length 2 turns {0x00} into {0x06}.
        /// </summary>
        public static void SetUIntUsingBitArray(uint number, byte[] buffer, int bitOffset, int bitLength)
        {
            int sum = bitOffset + bitLength - 1;
            int counter = 1;

            BitArray arr = new BitArray(buffer);

            for (int i = bitOffset; i <= sum; i++)
            {
                arr[i] = Convert.ToBoolean(counter & number);
                counter *= 2;
            }

            arr.CopyTo(buffer, 0);
        }

        /// <summary>
        /// Reads a signed two's complement field of bitLength bits starting at startBit. The output
        /// starts as all 0xFF bytes when the field's top bit is set, so copying the field into the
        /// lowest bits sign-extends it. Example: bits 101 give FF FF FF FD, which decodes to -3.
        /// </summary>
        public static int GetInt32FromBigEndianBits(byte[] buffer, int startBit, int bitLength)
        {
            int totalBits = BitUtil.BitsPerByte * buffer.Length;

            if (bitLength < 1 || bitLength > totalBits)
            {
                throw new ArgumentOutOfRangeException("bitLength", bitLength, "Bit length invalid");
            }

            if (startBit < 0)
            {
                throw new ArgumentOutOfRangeException("startBit", startBit, "Starting bit invalid");
            }

            if (startBit + bitLength > totalBits)
            {
                throw new ArgumentException("The bit mask specified does not fit in buffer supplied.");
            }

            byte[] outputBuffer = new byte[BytesPerInt32];

            bool signBitSet = GetBit(buffer, startBit);
            for (int i = 0; i < outputBuffer.Length; i++)
            {
                outputBuffer[i] = signBitSet ? (byte)255 : (byte)0;
            }


            // Pad out leading bits with the sign bit on the underlying byte.
            CopyBits(buffer, startBit, outputBuffer, 32 - bitLength, bitLength);

            // Convert from big endian in the buffer to whatever
            // we need
            return ConvertBigEndianBytesToInt32(outputBuffer);

        }

        /// <summary>
        /// Unsigned form: the field lands in the low bits of a zeroed 4-byte image, so it is
        /// zero-extended. Example: field 101 gives 00 00 00 05, which returns 5.
        /// </summary>
        public static uint GetUInt32FromBigEndianBits(byte[] buffer, int startBit, int bitLength)
        {
            int totalBits = BitUtil.BitsPerByte * buffer.Length;

            if (bitLength < 1 || bitLength > totalBits)
            {
                throw new ArgumentOutOfRangeException("bitLength", bitLength, "Bit length invalid");
            }

            if (startBit < 0)
            {
                throw new ArgumentOutOfRangeException("startBit", startBit, "Starting bit invalid");
            }

            if (startBit + bitLength > totalBits)
            {
                throw new ArgumentException("The bit mask specified does not fit in buffer supplied.");
            }

            byte[] outputBuffer = new byte[BytesPerInt32];
            for (int i = 0; i < outputBuffer.Length; i++)
            {
                outputBuffer[i] = 0;
            }

            // Pad out leading bits with zeros so that we can convert 
            // to an integer.
            CopyBits(buffer, startBit, outputBuffer, 32 - bitLength, bitLength);

            // Convert from big endian in the buffer to whatever
            // we need
            return ConvertBigEndianBytesToUInt32(outputBuffer);

        }

        /// <summary>
        /// Same as the 32-bit unsigned reader, but the image has 8 bytes, so the field starts at
        /// bit 64 - bitLength.
        /// </summary>
        public static ulong GetUInt64FromBigEndianBits(byte[] buffer, int startBit, int bitLength)
        {
            int totalBits = BitUtil.BitsPerByte * buffer.Length;

            if (bitLength < 1 || bitLength > totalBits)
            {
                throw new ArgumentOutOfRangeException("bitLength", bitLength, "Bit length invalid");
            }

            if (startBit < 0)
            {
                throw new ArgumentOutOfRangeException("startBit", startBit, "Starting bit invalid");
            }

            if (startBit + bitLength > totalBits)
            {
                throw new ArgumentException("The bit mask specified does not fit in buffer supplied.");
            }

            byte[] outputBuffer = new byte[BytesPerInt64];
            for (int i = 0; i < outputBuffer.Length; i++)
            {
                outputBuffer[i] = 0;
            }

            // Pad out leading bits with zeros so that we can convert 
            // to an integer.
            CopyBits(buffer, startBit, outputBuffer, 64 - bitLength, bitLength);

            // Convert from big endian in the buffer to whatever
            // we need
            return ConvertBigEndianBytesToUInt64(outputBuffer);

        }

        /// <summary>
        /// Writes the low outputBitLength bits of integer at outputStartBit and leaves the
        /// surrounding bits untouched. A value above 2^outputBitLength - 1 throws OverflowException
        /// before anything is written. Example: 9 with 4 bits encodes as 00 00 00 09, and bits 28
        /// to 31 (1001) are copied out.
        /// </summary>
        public static void CopyIntegerToBigEndianBits(uint integer, byte[] outputBuffer, int outputStartBit, int outputBitLength)
        {
            int totalBits = outputBuffer.Length * BitUtil.BitsPerByte;

            if (outputBitLength < 1 || (outputStartBit + outputBitLength) > totalBits)
            {
                throw new ArgumentException("Number of output bits is less than 1 or not large enough for the buffer and specified start bit.");
            }

            int outputBufferLength = outputBuffer.Length * BitUtil.BitsPerByte;

            if (outputStartBit < 0 || outputStartBit >= outputBufferLength)
            {
                throw new ArgumentOutOfRangeException("outputStartBit", outputStartBit, "Output start bit is invalid for the buffer length.");
            }

            if ((Math.Pow(2, outputBitLength) - 1) < integer)
            {
                throw new OverflowException("The number specified is too large to fit within the bits masked.");
            }

            byte[] inputBuffer = ConvertToBigEndianBytes(integer);

            CopyBits(inputBuffer, 32 - outputBitLength, outputBuffer, outputStartBit, outputBitLength);
        }

        /// <summary>
        /// 64-bit form: the value is encoded into 8 bytes, and its low bits start at 64 -
        /// outputBitLength.
        /// </summary>
        public static void CopyIntegerToBigEndianBits(ulong integer, byte[] outputBuffer, int outputStartBit, int outputBitLength)
        {
            int totalBits = outputBuffer.Length * BitUtil.BitsPerByte;

            if (outputBitLength < 1 || (outputStartBit + outputBitLength) > totalBits)
            {
                throw new ArgumentException("Number of output bits is less than 1 or not large enough for the buffer and specified start bit.");
            }

            int outputBufferLength = outputBuffer.Length * BitUtil.BitsPerByte;

            if (outputStartBit < 0 || outputStartBit >= outputBufferLength)
            {
                throw new ArgumentOutOfRangeException("outputStartBit", outputStartBit, "Output start bit is invalid for the buffer length.");
            }

            if ((Math.Pow(2, outputBitLength) - 1) < integer)
            {
                throw new OverflowException("The number specified is too large to fit within the bits masked.");
            }

            byte[] inputBuffer = ConvertToBigEndianBytes(integer);

            CopyBits(inputBuffer, 64 - outputBitLength, outputBuffer, outputStartBit, outputBitLength);
        }

        /// <summary>
        /// Signed form: for n = outputBitLength it accepts -2^(n-1) up to 2^(n-1) - 1 and copies
        /// the low n bits of the two's complement encoding. Example: n = 4 accepts -8 to 7, and -3
        /// (FF FF FF FD) is written as 1101.
        /// </summary>
        public static void CopyIntegerToBigEndianBits(int integer, byte[] outputBuffer, int outputStartBit, int outputBitLength)
        {
            // The top bit is the sign - so we need 2 bits at minimum
            int totalBits = outputBuffer.Length * BitUtil.BitsPerByte;

            if (outputBitLength < 2 || (outputStartBit + outputBitLength) > totalBits)
            {
                throw new ArgumentException("Number of output bits is less than 2 or not large enough for the buffer and specified start bit.");
            }

            int outputBufferLength = outputBuffer.Length * BitUtil.BitsPerByte;

            if (outputStartBit < 0 || outputStartBit >= outputBufferLength)
            {
                throw new ArgumentOutOfRangeException("outputStartBit", outputStartBit, "Output start bit is invalid for the buffer length.");
            }

            // magnitudeBits is the largest positive value an n-bit signed field can hold, 7 when n
            // is 4. The smallest allowed value is one below its negation.
            int magnitudeBits = (int)Math.Pow(2, (outputBitLength - 1)) - 1;
            if (integer >= 0)
            {
                if (integer > magnitudeBits) //We don't check against int.MaxValue because we need a free bit for a sign.
                {
                    throw new OverflowException("The number specified is too large to fit within the bits masked.");
                }
            }
            else
            {
                if (integer < ((-magnitudeBits) - 1))
                {
                    throw new OverflowException("The number specified is too small to fit within the bits masked.");
                }
            }

            byte[] inputBuffer = ConvertToBigEndianBytes(integer);

            CopyBits(inputBuffer, 32 - outputBitLength, outputBuffer, outputStartBit, outputBitLength);

        }


        /// <summary>
        /// Copies bits between any two positions, numbering from the top bit on both sides. Each
        /// pass moves the longest run that stays inside both the current input byte and the current
        /// output byte. A side moves to its next byte once its current byte is used up. Example: 6
        /// bits from input bit 5 to output bit 2. The first pass moves 3 bits, finishes the input
        /// byte and leaves the output at bit 5. The second pass moves the last 3 bits and finishes
        /// both bytes.
        /// </summary>
        public static void CopyBits(byte[] inputBuffer, int inputStartBit, byte[] outputBuffer, int outputStartBit, int bitsToCopy)
        {
            // These range checks all run before any output byte is written.
            int totalIntBits = inputBuffer.Length * 8;
            int totalOutputBits = outputBuffer.Length * (sizeof(byte) * 8);

            if (bitsToCopy < 1)
            {
                throw new ArgumentOutOfRangeException("bitsToCopy", bitsToCopy, "Invalid number of bits to copy");
            }

            if (inputStartBit >= totalIntBits)
            {
                throw new ArgumentOutOfRangeException("inputStartBit", inputStartBit, "Bit is out of range for the buffer");
            }

            if (outputStartBit >= totalOutputBits)
            {
                throw new ArgumentOutOfRangeException("outputStartBit", outputStartBit, "Bit is out of range for the buffer");
            }

            if ((totalIntBits - inputStartBit) < bitsToCopy)
            {
                throw new ArgumentException("The selected bits to copy exceeds the available range in the input array.");
            }

            if ((totalOutputBits - outputStartBit) < bitsToCopy)
            {
                throw new ArgumentException("The selected bits to copy exceeds the available range in the output array.");
            }

            int bitsCopied = 0;
            int startInputByte = inputStartBit / 8;
            int startInputByteBit = inputStartBit % 8;

            int startOutputByte = outputStartBit / 8;
            int startOutputByteBit = outputStartBit % 8;

            while (bitsCopied < bitsToCopy)
            {

                // Each chunk is limited by the bits left in the current input byte and in the
                // current output byte. The bits still to be copied also cap the chunk, so the
                // total stays in range.
                int inputBits = Math.Min(8 - startInputByteBit, bitsToCopy - bitsCopied);
                int outputBits = Math.Min(8 - startOutputByteBit, bitsToCopy - bitsCopied);

                int bitsTransferred = Math.Min(inputBits, outputBits);

                CopyBits(
                    inputBuffer[startInputByte],
                    startInputByteBit,
                    ref outputBuffer[startOutputByte],
                    startOutputByteBit,
                    bitsTransferred);

                // If inputBits and bitsTransferred are equal, then we need to move
                // to the next byte in the input buffer.
                if (bitsTransferred == inputBits)
                {
                    startInputByte++;
                }

                // If outputBits and bitsTransfered are equal, then we need to move
                // to the next byte in the output buffer.
                if (bitsTransferred == outputBits)
                {
                    startOutputByte++;
                }

                // Bit positions wrap modulo 8, and the byte counters have already moved on above
                // when a byte was used up.
                startInputByteBit += bitsTransferred;
                startInputByteBit %= 8;

                startOutputByteBit += bitsTransferred;
                startOutputByteBit %= 8;

                bitsCopied += bitsTransferred;
            }
        }

        /// <summary>
        /// Works inside single bytes and never crosses a byte edge. The input is shifted so the
        /// run's first bit lines up with outputStartBit, then masked to the run. The run's
        /// positions in the output are cleared and the input is ORed in. Example: input 00111000,
        /// input bit 2, output bit 4, 3 bits. Shifting right by 2 gives 00001110, the mask is
        /// 00001110, and those three output bits become 111.
        /// </summary>
        public static void CopyBits(byte inputByte, int inputStartBit, ref byte outputByte, int outputStartBit, int bitsToCopy)
        {

            if (bitsToCopy < 1)
            {
                throw new ArgumentOutOfRangeException("bitsToCopy", bitsToCopy, "Invalid number of bits to copy");
            }

            if (inputStartBit < 0 || inputStartBit >= 8)
            {
                throw new ArgumentOutOfRangeException("inputStartBit", inputStartBit, "Bit is out of range.");
            }

            if (outputStartBit < 0 || outputStartBit >= 8)
            {
                throw new ArgumentOutOfRangeException("outputStartBit", outputStartBit, "Bit is out of range.");
            }

            if ((8 - inputStartBit) < bitsToCopy)
            {
                throw new ArgumentException("The selected bits to copy exceeds the range in the input byte.");
            }

            if ((8 - outputStartBit) < bitsToCopy)
            {
                throw new ArgumentException("The selected bits to copy exceeds the range in the output byte.");
            }

            // We shift off the source bits that aren't required
            if (inputStartBit < outputStartBit)
            {
                inputByte = (byte)(inputByte >> (outputStartBit - inputStartBit));
            }
            else if (inputStartBit > outputStartBit)
            {
                // And in the case where the input start bit is beyond the output bit, we need to shift left.
                inputByte = (byte)(inputByte << (inputStartBit - outputStartBit));

            }

            // We shift off the source bits that aren't required.
            // This gives us the data that we're trying to copy from
            // the source to the destination. But we also need to mask out
            // any ignorable bits
            byte inputMask = (byte)(MathUtil.Pow(2, bitsToCopy) - 1);
            // The left shift puts the low end of the mask at the output run's last bit. The checks
            // above keep this shift amount at zero or more.
            inputMask = (byte)(inputMask << ((8 - bitsToCopy) - outputStartBit));

            inputByte = (byte)(inputByte & inputMask);

            // Now we know which bits we want to slot into the output.
            // We place our bits in.
            // Our approach is to isolate the bits that we need to clear out and then clear them...
            byte outputMask = (byte)~inputMask;
            outputByte = (byte)(outputByte & outputMask);

            // Now we do a straight or - we know that inputBits has zeros in all the other bits based on the
            // initial mask we used to isolate the bits we want and our shifting.
            outputByte = (byte)(outputByte | inputByte);
        }

        /// <summary>
        /// Decodes exactly 4 big-endian bytes. Little-endian hosts decode a reversed copy, so the
        /// caller's array is left unchanged; big-endian hosts use the array as it is.
        /// </summary>
        public static int ConvertBigEndianBytesToInt32(byte[] bigEndianData)
        {
            if (bigEndianData.Length != BytesPerInt32)
            {
                throw new ArgumentException("Invalid number of bytes given", "bigEndianData");
            }

            byte[] data;
            if (BitConverter.IsLittleEndian)
            {
                data = new byte[BytesPerInt32];
                data[0] = bigEndianData[3];
                data[1] = bigEndianData[2];
                data[2] = bigEndianData[1];
                data[3] = bigEndianData[0];
            }
            else
            {
                data = bigEndianData;
            }

            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// The 8-byte form of the same conversion; little-endian hosts reverse all 8 bytes.
        /// </summary>
        public static long ConvertBigEndianBytesToInt64(byte[] bigEndianData)
        {
            if (bigEndianData.Length != BytesPerInt64)
            {
                throw new ArgumentException("Invalid number of bytes given", "bigEndianData");
            }

            byte[] data;
            if (BitConverter.IsLittleEndian)
            {
                data = new byte[BytesPerInt64];
                data[0] = bigEndianData[7];
                data[1] = bigEndianData[6];
                data[2] = bigEndianData[5];
                data[3] = bigEndianData[4];
                data[4] = bigEndianData[3];
                data[5] = bigEndianData[2];
                data[6] = bigEndianData[1];
                data[7] = bigEndianData[0];
            }
            else
            {
                data = bigEndianData;
            }

            return BitConverter.ToInt64(data, 0);
        }

        /// <summary>
        /// Decodes the 32 bits as signed and casts them. In the default unchecked context the cast
        /// keeps the bit pattern, so FF FF FF FF gives uint.MaxValue.
        /// </summary>
        public static uint ConvertBigEndianBytesToUInt32(byte[] bigEndianData)
        {
            return (uint)ConvertBigEndianBytesToInt32(bigEndianData);
        }

        public static ulong ConvertBigEndianBytesToUInt64(byte[] bigEndianData)
        {
            return (ulong)ConvertBigEndianBytesToInt64(bigEndianData);
        }

        /// <summary>
        /// BitConverter encodes in host order, and little-endian hosts reverse the bytes into a new
        /// array. Either way result[0] is the most significant byte; for example, 9 becomes 00 00
        /// 00 09.
        /// </summary>
        public static byte[] ConvertToBigEndianBytes(int number)
        {
            byte[] bytes = BitConverter.GetBytes(number);
            byte[] result;

            if (BitConverter.IsLittleEndian)
            {
                result = new byte[BytesPerInt32];

                result[0] = bytes[3];
                result[1] = bytes[2];
                result[2] = bytes[1];
                result[3] = bytes[0];
            }
            else
            {
                result = bytes;
            }

            return result;
        }

        /// <summary>
        /// 8-byte form; for example, 1 becomes seven zero bytes followed by 01.
        /// </summary>
        public static byte[] ConvertToBigEndianBytes(long number)
        {
            byte[] bytes = BitConverter.GetBytes(number);
            byte[] result;

            if (BitConverter.IsLittleEndian)
            {
                result = new byte[BytesPerInt64];

                result[0] = bytes[7];
                result[1] = bytes[6];
                result[2] = bytes[5];
                result[3] = bytes[4];
                result[4] = bytes[3];
                result[5] = bytes[2];
                result[6] = bytes[1];
                result[7] = bytes[0];
            }
            else
            {
                result = bytes;
            }

            return result;
        }

        /// <summary>
        /// In the default unchecked context the cast to int keeps the bit pattern, so the bytes
        /// match the unsigned value.
        /// </summary>
        public static byte[] ConvertToBigEndianBytes(uint number)
        {
            return ConvertToBigEndianBytes((int)number);
        }

        public static byte[] ConvertToBigEndianBytes(ulong number)
        {
            return ConvertToBigEndianBytes((long)number);
        }

        /// <summary>
        /// Encodes the char as its 2-byte UTF-16 code unit, high byte first.
        /// </summary>
        public static byte[] ConvertToBigEndianBytes(char c)
        {
            byte[] bytes = BitConverter.GetBytes(c);
            byte[] result;

            if (BitConverter.IsLittleEndian)
            {
                result = new byte[BytesPerChar];

                result[0] = bytes[1];
                result[1] = bytes[0];
            }
            else
            {
                result = bytes;
            }

            return result;
        }


        /// <summary>
        /// Requires exactly 2 bytes, with the high byte first.
        /// </summary>
        public static char ConvertBigEndianBytesToChar(byte[] bigEndianData)
        {
            if (bigEndianData.Length != BytesPerChar)
            {
                throw new ArgumentException("Invalid number of bytes given", "bigEndianData");
            }

            byte[] data;
            if (BitConverter.IsLittleEndian)
            {
                data = new byte[BytesPerChar];
                data[0] = bigEndianData[1];
                data[1] = bigEndianData[0];
            }
            else
            {
                data = bigEndianData;
            }

            return BitConverter.ToChar(data, 0);
        }

        /// <summary>
        /// Nothing outside the class can create an instance, so its members are only reached
        /// statically.
        /// </summary>
        private BitUtil() { }
    }
}
