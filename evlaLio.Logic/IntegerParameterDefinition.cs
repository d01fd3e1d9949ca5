/*
 * Describes a signed or unsigned integer stored under a bit mask inside a memory word, and
 * converts between that stored form and a clamped Int32. The constructor turns the mask into
 * ranges relative to the word, and a copy of them shifted to the parameter's byte offset. It also
 * records the bit shifts these ranges imply. DecodeValue reads the masked word, sign-extends it,
 * applies the optional translator and clamps the result. EncodeValue clamps, translates, shifts
 * and splits the value into one buffer segment per range. When CreateFromBitMask returns null,
 * both range fields stay null and both directions throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace evlaLio.Logic
{
    public class IntegerParameterDefinition : ParameterDefinition<Int32>
    {
        private readonly Int32 _defaultValue;
        private readonly Int32 _minValue;
        private readonly Int32 _maxValue;
        private readonly Int32 _byteOffset;
        private readonly Int32 _byteSize;
        private readonly Boolean _reverseEndianness;
        /// <summary>
        /// Mask ranges relative to the start of the word, in reversed byte order when endianness is
        /// reversed; reads and encoded segments are built from these.
        /// </summary>
        private readonly AddressRangeCollection _normalizedAddressRanges;
        /// <summary>
        /// The same ranges moved by the byte offset and returned by GetAddressRanges; null when the
        /// mask gives no range.
        /// </summary>
        private readonly AddressRangeCollection _addressRanges;
        private readonly Int32 _wordByteSize;

        private readonly Boolean _signed;
        /// <summary>
        /// Position of the sign bit: when this bit is set and the parameter is signed, the value is
        /// negative, and sign extension fills every bit from here upward.
        /// </summary>
        private readonly Int32 _integerBits;
        private readonly ITranslator _translator;

        /// <summary>
        /// ReadWord is given the byte-normalized shift, while encoding shifts the value by the
        /// word-level shift before splitting it into bytes.
        /// </summary>
        private readonly Int32 _bitShiftWithinByte;
        private readonly Int32 _bitShiftWithinWord;

        public IntegerParameterDefinition(Int32 byteOffset, Int32 minValue, Int32 maxValue, Boolean signed = true, Int32 defaultValue = 0, Int32 wordByteSize = 4, UInt32 mask = UInt32.MaxValue, Boolean reverseEndianness = false, Boolean isReadOnly = false, Int32 integerBits = 31, ITranslator translator = null) : base(isReadOnly)
        {
            // Equal bounds are allowed; only a minimum above the maximum is rejected.
            if (minValue > maxValue)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "min value {0} must be less than max value {1}", minValue, maxValue));
            }
            _defaultValue = defaultValue;
            _minValue = minValue;
            _maxValue = maxValue;
            _byteOffset = byteOffset;
            _reverseEndianness = reverseEndianness;
            _wordByteSize = wordByteSize;
            _signed = signed;
            _integerBits = integerBits;
            _translator = translator;

            var normalMaskRange = AddressRange.CreateFromBitMask(mask, _wordByteSize);
            if (normalMaskRange != null)
            {
                // With reversed endianness the single mask range may map to several ranges;
                // otherwise it is wrapped as the only range.
                _normalizedAddressRanges = _reverseEndianness ? normalMaskRange.ReverseEndianness(_wordByteSize) : new AddressRangeCollection(new[] { normalMaskRange });
                _bitShiftWithinWord = normalMaskRange.BitIndex;
                _bitShiftWithinByte = normalMaskRange.Normalize().BitIndex;

                _addressRanges = new AddressRangeCollection(_normalizedAddressRanges.Select(r => r.OffsetByBytes(_byteOffset)));
            }

            // The result is the fewest bytes that hold the mask. For 0xFFFF the loop stops at 2,
            // since 0xFFFF < 1 << 16, and the default UInt32.MaxValue gives 4. The shift is done
            // on a long so 1L << 32 does not wrap, and a zero mask still gives 1.
            _byteSize = 1;
            while (mask >= 1L << 8 * _byteSize)
            {
                _byteSize += 1;
            }
        }

        public override Int32 MinValue
        {
            get { return _minValue; }
        }

        public override Int32 MaxValue
        {
            get { return _maxValue; }
        }

        public override Int32 DefaultValue
        {
            get { return _defaultValue; }
        }

        public override Int32 ByteOffset
        {
            get { return _byteOffset; }
        }

        public override Int32 ByteSize
        {
            get { return _byteSize; }
        }

        public override Int32 WordByteSize
        {
            get { return _wordByteSize; }
        }

        public override Int32 ElementCount
        {
            get { return 1; }
        }

        public override IEnumerable<AddressRange> GetAddressRanges()
        {
            return _addressRanges;
        }

        public override Int32 DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            // A null callback is replaced, so out-of-range reads are clamped without any report.
            outOfRange = outOfRange ?? DiscardOutOfRangeEvent;
            Boolean negate;
            var unsignedResult = ReadSignedValue(memory, out negate);

            // Sign extension: with 15 integer bits, a raw 0x8001 has bit 15 set, so ORing in
            // 0xFFFF8000 gives 0xFFFF8001, which is -32767 as an Int32.
            if (negate)
            {
                unsignedResult |= UInt32.MaxValue << (_integerBits);
            }

            Int32 result;
            // The translator runs before clamping, so the bounds apply to the translated parameter
            // value rather than to the stored value.
            if (_translator != null)
            {
                result = (Int32)_translator.DspToParam((Int32)unsignedResult);
            }
            else
            {
                result = (Int32)unsignedResult;
            }

            // Out-of-range reads are reported first and then replaced by the nearest bound.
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

        private UInt32 ReadSignedValue(IRandomAccessBuffer memory, out Boolean negate)
        {
            if (_normalizedAddressRanges == null)
            {
                throw new InvalidOperationException("Cannot read value of parameter with an empty mask.");
            }
            negate = false;
            var unsignedResult = memory.ReadWord(_normalizedAddressRanges, _byteOffset, _bitShiftWithinByte, _reverseEndianness);

            // With the default of 31 integer bits, 1 << 31 is Int32.MinValue, which
            // ToMobileCompliantUInt turns into 0x80000000, the top bit.
            var maxValue = 1 << (_integerBits);
            // A translator with ImpliedNegative forces sign extension even when the parameter is
            // unsigned.
            if ((_translator != null && _translator.ImpliedNegative) || (_signed && (unsignedResult & maxValue.ToMobileCompliantUInt()) != 0))
            {
                negate = true;
            }
            return unsignedResult;
        }

        public override IBufferSegment[] EncodeValue(Int32 value, OutOfRangeCallback outOfRange)
        {
            // This check comes before the read-only check, so a read-only parameter with no mask
            // still throws.
            if (_normalizedAddressRanges == null)
            {
                throw new InvalidOperationException("Cannot set value for parameter with an empty mask.");
            }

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

            // Clamping happens in parameter units before ParamToDsp converts the value, which is
            // the reverse of the order in DecodeValue.
            if (_translator != null)
            {
                value = (Int32)_translator.ParamToDsp(value);
            }

            // Example: value 5 with a mask starting at bit 8 becomes 0x500. GetBytes returns four
            // bytes in the platform's byte order, and Take keeps at most WordByteSize of them.
            var newBytes = BitConverter.GetBytes(value << _bitShiftWithinWord).Take(_wordByteSize).ToArray();
            if (_reverseEndianness)
            {
                Array.Reverse(newBytes);
            }

            return _normalizedAddressRanges.Select(range => CreateBufferSegment(range, newBytes)).ToArray();
        }

        private IBufferSegment CreateBufferSegment(AddressRange range, Byte[] newBytes)
        {
            // The range is moved to the parameter's byte offset, while its data is sliced from the
            // word bytes at the range's own byte index; for example, a range at byte 1 with two
            // bytes takes word bytes 1 and 2.
            return new BufferSegment(range.OffsetByBytes(_byteOffset), newBytes.Skip(range.ByteIndex).Take(range.ByteCount).ToArray());
        }

        protected internal override Int32 Cast(Object obj)
        {
            // The invariant culture makes string input such as "42" convert the same way whatever
            // the current culture is.
            return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
        }
    }
}
