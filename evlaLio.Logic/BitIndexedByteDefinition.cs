/*
 * Exposes an 8-bit field that may start at any bit as a byte parameter, by wrapping an 8-bit
 * unsigned bit-indexed definition whose limits are the full uint range. Decoding and encoding go
 * through the wrapped definition, with the decoded uint narrowed to a byte. The offset, size, word
 * width and address ranges all come from the wrapped definition, and ElementCount is fixed at 1.
 */
using System;
using System.Globalization;

namespace evlaLio.Logic
{
    public class BitIndexedByteDefinition : ParameterDefinition<byte>
    {
        private readonly UnsignedIntegerBitIndexedDefinition _wrappedDefinition;

        public BitIndexedByteDefinition(int byteOffset, byte mostSignificantBitIndex, bool isReadOnly = false) : base(isReadOnly)
        {
            // The width is 8 bits, and the uint limits are left wide open, so the byte type itself
            // limits values to 0..255.
            _wrappedDefinition = new UnsignedIntegerBitIndexedDefinition(byteOffset, mostSignificantBitIndex, 8,
                isReadOnly, uint.MinValue, uint.MaxValue);
        }

        public override byte MinValue { get { return byte.MinValue; } }
        public override byte MaxValue { get { return byte.MaxValue; } }
        public override byte DefaultValue { get { return 0; } }

        public override byte DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            // The cast keeps only the low 8 bits of the decoded uint.
            return (byte)_wrappedDefinition.DecodeValue(memory, outOfRange);
        }

        public override IBufferSegment[] EncodeValue(byte value, OutOfRangeCallback outOfRange)
        {
            return _wrappedDefinition.EncodeValue(value, outOfRange);
        }

        public override int ByteOffset { get { return _wrappedDefinition.ByteOffset; } }
        public override int ByteSize { get { return _wrappedDefinition.ByteSize; } }

        public override int WordByteSize { get { return _wrappedDefinition.WordByteSize; } }

        public override int ElementCount { get { return 1; } }

        public override System.Collections.Generic.IEnumerable<AddressRange> GetAddressRanges()
        {
            return _wrappedDefinition.GetAddressRanges();
        }

        protected internal override byte Cast(object obj)
        {
            // Convert.ToByte parses strings with the invariant culture and throws
            // OverflowException for values outside 0..255.
            return Convert.ToByte(obj, CultureInfo.InvariantCulture);
        }
    }
}
