/*
 * Defines a parameter that is a fixed-length run of bytes at a byte offset, words × wordByteSize
 * long, with a fixed target endianness. Decoding reads that byte range from a random-access buffer
 * and wraps it as an EndiannessAwareByteArray. Encoding checks the length, converts the value to
 * the target endianness when it is tagged with some other concrete endianness, and returns one
 * buffer segment at the offset. Cast turns raw byte arrays and byte sequences into values tagged
 * with the current platform's endianness.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace evlaLio.Logic
{
    public class ArrayParameterDefinition : ParameterDefinition<EndiannessAwareByteArray>
    {
        private readonly int _byteSize;
        private readonly int _wordByteSize;
        private readonly int _byteOffset;
        private readonly Endianness _targetEndianess;

        public ArrayParameterDefinition(int byteOffset, int words, int wordByteSize, Endianness targetEndianness)
        {
            // The target must be a concrete byte order, because EncodeValue converts values to it.
            if(targetEndianness == Endianness.TargetPlatform ||
               targetEndianness == Endianness.Unknown)
            {
                throw new InvalidOperationException("targetEndianness may not be a wildcard.");
            }

            _byteOffset = byteOffset;
            // The size in bytes is the word count times the word width; for example, 4 words of 2
            // bytes give 8 bytes.
            _byteSize = words*wordByteSize;
            _wordByteSize = wordByteSize;
            _targetEndianess = targetEndianness;
        }

        public override int ByteOffset { get { return _byteOffset; } }
        public override int ByteSize { get { return _byteSize; } }
        public override int WordByteSize { get { return _wordByteSize; } }
        /// <summary>
        /// MinValue is all zero bytes and MaxValue is all 0xFF, each ByteSize bytes long and tagged
        /// with the target endianness.
        /// </summary>
        public override EndiannessAwareByteArray MinValue { get { return new EndiannessAwareByteArray(new byte[ByteSize], WordByteSize, _targetEndianess); } }
        public override EndiannessAwareByteArray MaxValue { get { return new EndiannessAwareByteArray(Enumerable.Repeat<byte>(255, ByteSize).ToArray(), WordByteSize, _targetEndianess); } }
        public override EndiannessAwareByteArray DefaultValue { get { return MinValue; } }

        /// <summary>
        /// The element count is the number of bytes, not words.
        /// </summary>
        public override int ElementCount { get { return ByteSize; } }

        public override EndiannessAwareByteArray DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            return new EndiannessAwareByteArray(memory.Read(new AddressRange(ByteOffset, ByteSize, AddressUnit.Byte)), WordByteSize, _targetEndianess);
        }

        public override IBufferSegment[] EncodeValue(EndiannessAwareByteArray value, OutOfRangeCallback outOfRange)
        {
            // The value's length must equal ByteSize exactly; anything shorter or longer is
            // rejected.
            if (value.Length != ByteSize)
            {
                throw new InvalidOperationException();
            }

            // Values tagged TargetPlatform, or already in the target order, are written unchanged;
            // any other tag is converted to _targetEndianess first.
            if(value.EffectiveEndianness != Endianness.TargetPlatform && value.EffectiveEndianness != _targetEndianess)
            {
                value = value.ConvertTo(_targetEndianess);
            }

            var encoded = CreateBufferSegment(value.ToArray());

            return new [] { encoded };
        }

        private IBufferSegment CreateBufferSegment(byte[] newBytes)
        {
            return new BufferSegment(ByteOffset, newBytes);
        }

        protected internal override EndiannessAwareByteArray Cast(object obj)
        {
            var asArray = obj as EndiannessAwareByteArray;
            if(asArray != null)
            {
                return asArray;
            }

            var byteArray = obj as byte[];
            if(byteArray != null)
            {
                // Raw bytes are assumed to be in the current platform's order, so EncodeValue
                // converts them when that order differs from the target.
                return new EndiannessAwareByteArray(byteArray, WordByteSize, Endianness.CurrentPlatform);
            }

            var enumerable = obj as IEnumerable<byte>;

            if(enumerable != null)
            {
                return new EndiannessAwareByteArray(enumerable, WordByteSize, Endianness.CurrentPlatform);
            }

            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, 
                "Unable to coerce {0} into an EndiannessAwareByteArray", obj.GetType()));
        }
    }
}
