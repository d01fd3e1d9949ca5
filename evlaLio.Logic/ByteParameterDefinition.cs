/*
 * Exposes a single byte-valued parameter by handing encoding, decoding, range limits, offsets and
 * address ranges to an unsigned integer definition built from the same arguments. It casts that
 * definition's results down to byte. Only the byte size is worked out here, from the mask, and the
 * element count is fixed at one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace evlaLio.Logic
{
    public class ByteParameterDefinition : ParameterDefinition<byte>
    {
        private readonly IntegerParameterDefinition _wrappedDefinition;
        /// <summary>
        /// Derived from the mask alone, not from integerBits or wordByteSize, and reported by
        /// ByteSize.
        /// </summary>
        private readonly int _byteSize;

        public ByteParameterDefinition(int byteOffset, byte minValue = byte.MinValue, byte maxValue = byte.MaxValue,
            byte defaultValue = default(byte), int wordByteSize = 4,
            uint mask = 255u, bool reverseEndianness = false, bool isReadOnly = false,
            int integerBits = 8)
            : base(isReadOnly)
        {
            // A byte holds at most 8 integer bits and needs at least one.
            if (integerBits > 8 || integerBits <= 0)
                throw new ArgumentOutOfRangeException("integerBits");

            // All encoding, decoding and range checking goes to an unsigned integer definition;
            // this class narrows the results to byte.
            _wrappedDefinition = new IntegerParameterDefinition(
                byteOffset,
                minValue,
                maxValue,
                signed:false,
                defaultValue: defaultValue,
                wordByteSize: wordByteSize,
                mask: mask,
                reverseEndianness: reverseEndianness,
                isReadOnly: isReadOnly,
                integerBits: integerBits);

            // determine how many bytes this definition encompasses
            _byteSize = 1;
            // Smallest number of bytes that can hold the mask: 255 needs 1 byte, 256 or 0xFFFF
            // needs 2.
            while ((1L << (8*_byteSize)) <= mask)
            {
                // The loop always ends, because mask is a uint: 0xFFFFFFFF stops it at 4 bytes,
                // since 1L << 32 is larger than the mask.
                _byteSize += 1;
            }
        }

        public override byte MinValue
        {
            get { return (byte) _wrappedDefinition.MinValue; }
        }

        public override byte MaxValue
        {
            get { return (byte) _wrappedDefinition.MaxValue; }
        }

        public override byte DefaultValue
        {
            get { return (byte) _wrappedDefinition.DefaultValue; }
        }

        public override byte DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            // The decoded integer is narrowed to byte here, and range violations are reported
            // through the same callback the wrapped definition uses.
            return (byte)_wrappedDefinition.DecodeValue(memory, outOfRange);
        }

        public override IBufferSegment[] EncodeValue(byte value, OutOfRangeCallback outOfRange)
        {
            // The byte widens to the wrapped definition's value type, and its segments are
            // returned as they are.
            return _wrappedDefinition.EncodeValue(value, outOfRange);
        }

        public override int ByteOffset
        {
            get { return _wrappedDefinition.ByteOffset; }
        }

        public override int ByteSize
        {
            get { return _byteSize; }
        }

        public override int WordByteSize
        {
            get { return _wrappedDefinition.WordByteSize; }
        }

        public override int ElementCount
        {
            get
            {
                return 1;
            }
        }

        public override IEnumerable<AddressRange> GetAddressRanges()
        {
            return _wrappedDefinition.GetAddressRanges();
        }

        /// <summary>
        /// Convert.ToByte parses strings with invariant culture and throws OverflowException for
        /// values outside 0 to 255.
        /// </summary>
        protected internal override byte Cast(object obj)
        {
            return Convert.ToByte(obj, CultureInfo.InvariantCulture);
        }
    }
}
