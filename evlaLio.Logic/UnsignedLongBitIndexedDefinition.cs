/*
 * Converts between a clamped UInt64 and a run of bits that starts at a given bit of one byte and
 * continues into the following bytes. The constructor cuts the bit count into chunks of at most
 * one byte each. For each chunk it records a bit range, a byte mask and a placement shift in three
 * lists that share indices. DecodeValue reads one byte per chunk, masks and shifts each one into
 * place, sums them and clamps the result. EncodeValue clamps and produces one single-byte segment
 * per chunk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace evlaLio.Logic
{
    public class UnsignedLongBitIndexedDefinition : ParameterDefinition<UInt64>
    {
        private readonly Int32 _byteOffset;
        private readonly UInt64 _minValue;
        private readonly UInt64 _maxValue;
        /// <summary>
        /// A positive entry moves the chunk left into the result; zero or a negative entry moves it
        /// right by the magnitude.
        /// </summary>
        private readonly List<Int32> _leftShifts = new List<Int32>();
        private readonly List<Byte> _masks = new List<Byte>();
        private readonly List<AddressRange> _bitRanges = new List<AddressRange>();
        /// <summary>
        /// Created from _bitRanges the first time it is needed, then reused.
        /// </summary>
        private AddressRangeCollection _consolidatedBitRanges;

        public UnsignedLongBitIndexedDefinition(Int32 byteOffset,
                                                Byte mostSignificantBitIndex,
                                                Byte integerBits,
                                                Boolean isReadOnly = false,
                                                UInt64 minValue = UInt64.MinValue,
                                                UInt64 maxValue = UInt64.MaxValue)
            : base(isReadOnly)
        {
            // Bit 7 is the most significant bit of the byte; the subtraction then counts positions
            // downward from it.
            if (mostSignificantBitIndex > 7)
            {
                throw new ArgumentOutOfRangeException("mostSignificantBitIndex", mostSignificantBitIndex,
                                                      "Value must not be greater than 7");
            }
            mostSignificantBitIndex = (Byte)(7 - mostSignificantBitIndex);
            _byteOffset = byteOffset;
            var previousBits = 0;
            var bitsRemaining = integerBits;
            var offset = 0;
            // Example: bit index 7 and 12 bits. The first chunk is the whole first byte, with mask
            // 0xFF, a range starting at byteOffset*8 and shift 12 - 8 = 4. The second chunk is the
            // top 4 bits of the next byte, with mask 0xF0, a range starting at bit 4 of that byte
            // and shift 12 - 16 = -4.
            while (bitsRemaining > 0)
            {
                Byte currentMostSignificantIndex = mostSignificantBitIndex;
                previousBits += 8 - currentMostSignificantIndex;
                var leastSignificant = currentMostSignificantIndex + Math.Min(8 - currentMostSignificantIndex, bitsRemaining);
                _leftShifts.Add(integerBits - previousBits);
                _bitRanges.Add(new AddressRange((_byteOffset + offset) * 8 + 8 - leastSignificant, leastSignificant - currentMostSignificantIndex, AddressUnit.Bit));
                _masks.Add((Byte)((0xFF >> currentMostSignificantIndex) & (0xFF << 8 - leastSignificant)));
                bitsRemaining -= (Byte)(leastSignificant - currentMostSignificantIndex);
                // After the first byte, every chunk begins at the top bit of its byte.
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

        public override UInt64 MinValue
        {
            get { return _minValue; }
        }

        public override UInt64 MaxValue
        {
            get { return _maxValue; }
        }

        public override UInt64 DefaultValue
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

        public override UInt64 DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            outOfRange = outOfRange ?? DiscardOutOfRangeEvent;
            var result = 0UL;
            // Bytes are matched to chunks by position, so the read must return one byte per range,
            // in the order the constructor built them.
            var bitValues = memory.Read(ConsolidatedBitRanges);
            for (var i = 0; i < _masks.Count; i++)
            {
                if (_leftShifts[i] > 0)
                {
                    // The byte is widened to UInt64 before shifting, so chunks placed above bit 31
                    // keep their bits.
                    result += (UInt64)(bitValues[i] & _masks[i]) << _leftShifts[i];
                }
                else
                {
                    // Continuing the example, bytes 0xAB and 0xC0 give (0xAB << 4) + (0xC0 >> 4) =
                    // 0xAB0 + 0xC = 0xABC.
                    result += (UInt64)(bitValues[i] & _masks[i]) >> Math.Abs(_leftShifts[i]);
                }
            }
            // Results outside the bounds are reported, then replaced by the nearest bound.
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

        public override IBufferSegment[] EncodeValue(UInt64 value, OutOfRangeCallback outOfRange)
        {
            // A read-only definition returns no segments before clamping, so the callback never
            // fires for it.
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

            // Produces one segment per chunk from the raw range list, not from the consolidated
            // collection.
            return _bitRanges.Select((range, i) => CreateBufferSegment(range, i, value)).ToArray();
        }

        private IBufferSegment CreateBufferSegment(AddressRange range, Int32 index, UInt64 value)
        {
            // Undoes the decode shift and keeps the low byte: 0xABC >> 4 gives 0xAB, and 0xABC <<
            // 4 = 0xABC0 keeps 0xC0.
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
            // One byte per chunk, so 12 bits starting at bit 7 span 2 bytes.
            get { return _masks.Count; }
        }

        public override Int32 WordByteSize
        {
            // Each chunk lies within a single byte.
            get { return 1; }
        }

        protected internal override UInt64 Cast(Object obj)
        {
            // The invariant culture keeps string conversion independent of the current culture.
            return Convert.ToUInt64(obj, CultureInfo.InvariantCulture);
        }
    }
}
