/*
 * Exposes one bit as a boolean parameter by wrapping a 1-bit unsigned bit-indexed definition at
 * the given byte offset and most significant bit index. Decoding maps any nonzero value to true,
 * and encoding writes 1 for true and 0 for false. Offsets, address ranges and read-only state come
 * from the wrapped definition, while ByteSize and ElementCount are fixed at 1.
 */
using System.Collections.Generic;

namespace evlaLio.Logic
{
    public class BitIndexedBooleanParameterDefinition : ParameterDefinition<bool>
    {
        private readonly UnsignedIntegerBitIndexedDefinition _wrappedDef;

        public BitIndexedBooleanParameterDefinition(int byteOffset, byte mostSignificantBitIndex, bool isReadOnly = false, uint min = 0, uint max = 1)
        {
            // The width is 1 bit; min and max are passed through to the wrapped definition.
            _wrappedDef = new UnsignedIntegerBitIndexedDefinition(byteOffset, mostSignificantBitIndex, 1, isReadOnly, min, max);
        }

        public override bool MinValue { get { return false; } }
        public override bool MaxValue { get { return true; } }
        /// <summary>
        /// The default is true exactly when the wrapped definition's default is nonzero.
        /// </summary>
        public override bool DefaultValue { get { return _wrappedDef.DefaultValue != 0; } }
        public override int ByteOffset { get { return _wrappedDef.ByteOffset; } }
        public override bool IsReadOnly { get { return _wrappedDef.IsReadOnly; } }
        public override int ByteSize { get { return 1; } }
        public override int WordByteSize { get { return _wrappedDef.WordByteSize; } }
        public override int ElementCount { get { return 1; } }

        public override IEnumerable<AddressRange> GetAddressRanges()
        {
            return _wrappedDef.GetAddressRanges();
        }

        public override bool DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            return _wrappedDef.DecodeValue(memory, outOfRange) != 0;
        }

        public override IBufferSegment[] EncodeValue(bool value, OutOfRangeCallback outOfRange)
        {
            return _wrappedDef.EncodeValue(value ? (uint)1 : 0, outOfRange);
        }

        protected internal override bool Cast(object obj)
        {
            // This is a direct unboxing cast, so any object that is not a boxed bool throws
            // InvalidCastException.
            return (bool)obj;
        }
    }
}
