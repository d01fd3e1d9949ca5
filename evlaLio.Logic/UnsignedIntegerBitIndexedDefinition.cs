/*
 * Describes an unsigned integer whose bits start at a chosen bit of one byte and continue through
 * as many following bytes as needed, and converts between those bits and a clamped UInt32. The
 * constructor splits the bit count into per-byte chunks. For each chunk it stores a bit range, a
 * byte mask and the shift that places the chunk in the result, and the three lists share indices.
 * DecodeValue masks, shifts and sums the bytes it reads, then clamps the total. EncodeValue clamps
 * the value and shifts it back into one byte per chunk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace evlaLio.Logic
{
    public class UnsignedIntegerBitIndexedDefinition : ParameterDefinition<UInt32>
    {
        private readonly Int32 _byteOffset;
        private readonly UInt32 _minValue;
        private readonly UInt32 _maxValue;
        /// <summary>
        /// For each chunk, a positive entry shifts the masked byte left into the result, and a zero
        /// or negative entry shifts it right by its magnitude.
        /// </summary>
        private readonly List<Int32> _leftShifts = new List<Int32>();
        private readonly List<Byte> _masks = new List<Byte>();
        private readonly List<AddressRange> _bitRanges = new List<AddressRange>();
        /// <summary>
        /// Built from _bitRanges on first use and cached after that.
        /// </summary>
        private AddressRangeCollection _consolidatedBitRanges;

        public UnsignedIntegerBitIndexedDefinition(Int32 byteOffset,
                                                   Byte mostSignificantBitIndex,
                                                   Byte integerBits,
                                                   Boolean isReadOnly = false,
                                                   UInt32 minValue = UInt32.MinValue,
                                                   UInt32 maxValue = UInt32.MaxValue)
            : base(isReadOnly)
        {
            // Index 7 is the top bit of the byte; the subtraction turns the index into a count
            // from the top, so 7 becomes 0.
            if (mostSignificantBitIndex > 7)
            {
                throw new ArgumentOutOfRangeException("mostSignificantBitIndex", mostSignificantBitIndex, "Value must not be greater than 7");
            }
            mostSignificantBitIndex = (Byte)(7 - mostSignificantBitIndex);
            _byteOffset = byteOffset;
            var previousBits = 0;
            var bitsRemaining = integerBits;
            var offset = 0;
            // Example: bit index 3 and 6 bits. The first chunk is the low 4 bits of the first
            // byte, with mask 0x0F, a range starting at byteOffset*8 and shift 6 - 4 = 2. The
            // second chunk is the top 2 bits of the next byte, with mask 0xC0, a range starting at
            // bit 6 of that byte and shift 6 - 12 = -6.
            while (bitsRemaining > 0)
            {
                Byte currentMostSignificantIndex = mostSignificantBitIndex;
                previousBits += 8 - currentMostSignificantIndex;
                var leastSignificant = currentMostSignificantIndex + Math.Min(8 - currentMostSignificantIndex, bitsRemaining);
                _leftShifts.Add(integerBits - previousBits);
                _bitRanges.Add(new AddressRange((_byteOffset + offset) * 8 + 8 - leastSignificant, leastSignificant - currentMostSignificantIndex, AddressUnit.Bit));
                _masks.Add((Byte)((0xFF >> currentMostSignificantIndex) & (0xFF << 8 - leastSignificant)));
                bitsRemaining -= (Byte)(leastSignificant - currentMostSignificantIndex);
                // Every chunk after the first starts at the top bit of its byte.
                mostSignificantBitIndex = 0;
                offset += 1;
            }
            _minValue = minValue;
            _maxValue = maxValue;
        }

        private AddressRangeCollection ConsolidatedBitRanges
        {
            get
            {
                return _consolidatedBitRanges ?? (_consolidatedBitRanges = new AddressRangeCollection(_bitRanges));
            }
        }

        public override UInt32 MinValue
        {
            get { return _minValue; }
        }

        public override UInt32 MaxValue
        {
            get { return _maxValue; }
        }

        public override UInt32 DefaultValue
        {
            // The default equals the minimum, which is 0 unless another minimum is passed in.
            get { return MinValue; }
        }

        public override Int32 ElementCount
        {
            get { return 1; }
        }

        public override IEnumerable<AddressRange> GetAddressRanges()
        {
            return ConsolidatedBitRanges;
        }

        public override UInt32 DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            outOfRange = outOfRange ?? DiscardOutOfRangeEvent;
            UInt32 result = 0;
            // The loop indexes the returned bytes by chunk position, so it expects one byte per
            // range, in constructor order.
            var bitValues = memory.Read(ConsolidatedBitRanges);
            for (int i = 0; i < _masks.Count; i++)
            {
                if (_leftShifts[i] > 0)
                {
                    result += (UInt32)(bitValues[i] & _masks[i]) << _leftShifts[i];
                }
                else
                {
                    // Continuing the example, bytes 0x0A and 0x80 give (0x0A << 2) + (0x80 >> 6) =
                    // 40 + 2 = 42.
                    Int32 unsa = (bitValues[i] & _masks[i]);
                    result += unsa.ToMobileCompliantUInt() >> Math.Abs(_leftShifts[i]);
                }
            }
            // Out-of-range results are reported first and then clamped to the nearest bound.
            if (result > MaxValue)
            {
                outOfRange(this, OutOfRangeOperation.Read, result, MinValue, MaxValue);
                result = MaxValue;
            }
            else if (result < MinValue)
            {
                outOfRange(this, OutOfRangeOperation.Read, result, MinValue, MaxValue);
                result = MinValue;
            }
            return result;
        }

        public override IBufferSegment[] EncodeValue(UInt32 value, OutOfRangeCallback outOfRange)
        {
            // Read-only parameters return no segments before clamping, so the callback is never
            // called for them.
            if (IsReadOnly)
            {
                return new IBufferSegment[] { };
            }

            outOfRange = outOfRange ?? DiscardOutOfRangeEvent;

            if (value > MaxValue)
            {
                outOfRange(this, OutOfRangeOperation.Set, value, MinValue, MaxValue);
                value = MaxValue;
            }
            else if (value < MinValue)
            {
                outOfRange(this, OutOfRangeOperation.Set, value, MinValue, MaxValue);
                value = MinValue;
            }

            // One segment per chunk, built from the raw range list rather than the consolidated
            // collection.
            return _bitRanges.Select((range, i) => CreateBufferSegment(range, i, value)).ToArray();
        }

        private IBufferSegment CreateBufferSegment(AddressRange range, Int32 index, UInt32 value)
        {
            // Reverses the decode shift and keeps the low byte: 42 >> 2 gives 0x0A, and 42 << 6 =
            // 2688 keeps 0x80, which are the bytes from the example.
            return new BufferSegment(range, new[]
                {
                    (Byte)(_leftShifts[index] > 0 ? value >> _leftShifts[index] : value << Math.Abs(_leftShifts[index]))
                });
        }

        public override Int32 ByteOffset
        {
            get { return _byteOffset; }
        }

        public override Int32 ByteSize
        {
            // One byte per chunk, so 6 bits starting at bit 3 span 2 bytes.
            get { return _masks.Count; }
        }

        public override Int32 WordByteSize
        {
            // Each chunk lies within a single byte.
            get { return 1; }
        }

        protected internal override UInt32 Cast(Object obj)
        {
            // The invariant culture keeps string conversion independent of the current culture.
            return Convert.ToUInt32(obj, CultureInfo.InvariantCulture);
        }
    }
}
