using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace evlaLio.Logic
{
    /// <summary>
    /// Describes a parameter in memory, and provides methods for extracting and formatting its value,
    /// and for packing a new value into a byte array.
    /// </summary>
    public abstract class ParameterDefinition
    {
        private readonly Boolean _isReadOnly;

        #region Value Extraction

        /// <summary>
        /// Reads the value from the given memory buffer.
        /// </summary>
        internal abstract Object DecodeValueAsObject(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange);

        #endregion

        /// <summary>
        /// Provides a mechanism for reporting out of range events to the encompassing caller.
        /// <see cref="DiscardOutOfRangeEvent"/> can be used as a default implementation.
        /// </summary>
        public delegate void OutOfRangeCallback(ParameterDefinition sender, OutOfRangeOperation operation, Object value, Object minValue, Object maxValue);

        /// <summary>
        /// Tells the callback whether the clamp happened while setting a value or while reading
        /// one.
        /// </summary>
        public enum OutOfRangeOperation
        {
            Set, Read
        }

        #region configuration

        public abstract Int32 ByteOffset { get; }
        public abstract Int32 ByteSize { get; }
        public abstract Int32 WordByteSize { get; }

        internal abstract Object RawMinValue { get; }
        internal abstract Object RawMaxValue { get; }
        internal abstract Object RawDefaultValue { get; }

        public abstract Int32 ElementCount { get; }

        #endregion
        protected ParameterDefinition()
            : this(false)
        {
        }

        protected ParameterDefinition(Boolean isReadOnly)
        {
            _isReadOnly = isReadOnly;
        }

        #region Value Packing

        /// <summary>
        /// Packs a new value into a byte[] and returns it. If <see cref="IsReadOnly"/> is true, 
        /// then the given parameter has no backing bytes, so an empty array will be returned.
        /// </summary>
        /// <param name="outOfRange">An action to perform if the value is out of range for the given parameter.
        /// Use <see cref="DiscardOutOfRangeEvent"/> as a default implementation.</param>
        internal abstract IBufferSegment[] EncodeValue(Object value, OutOfRangeCallback outOfRange);

        #endregion

        /// <summary>
        /// Indicates whether a parameter should be considered read-only. The backing memory regions of 
        /// read-only parameters will not be set by actions which take parameters. By default, 
        /// parameters are considered writable.
        /// </summary>
        public virtual Boolean IsReadOnly
        {
            get { return _isReadOnly; }
        }

        /// <summary>
        /// Provides a basic implementation of an <see cref="OutOfRangeCallback"/> which discards the event,
        /// reporting no information about the event outside the this class. Default value in some parameter
        /// definitions.
        /// </summary>
        public static void DiscardOutOfRangeEvent(ParameterDefinition sender, OutOfRangeOperation operation, Object value, Object minValue, Object maxValue)
        {
        }

        public virtual IEnumerable<AddressRange> GetAddressRanges()
        {
            // The default covers at least one whole word even when the value uses fewer bytes.
            yield return new AddressRange(ByteOffset, Math.Max(WordByteSize, ByteSize), AddressUnit.Byte);
        }
    }

    /// <summary>
    /// Describes a parameter of type <typeparamref name="T"/> in memory, and provides methods for extracting and 
    /// formatting its value, and for packing a new value into a byte array.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "There is a backing non-generic version.")]
    public abstract class ParameterDefinition<T> : ParameterDefinition
    {
        public abstract T MinValue { get; }
        public abstract T MaxValue { get; }
        public abstract T DefaultValue { get; }


        #region Value Extraction

        /// <summary>
        /// Reads the value from the given memory buffer.
        /// </summary>
        public abstract T DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange);

        /// <summary>
        /// Reads the value from the given memory buffer, discarding out-of-range events.
        /// </summary>
        public T DecodeValue(IRandomAccessBuffer memory)
        {
            return DecodeValue(memory, DiscardOutOfRangeEvent);
        }

        #endregion

        #region Value Packing

        /// <summary>
        /// Packs the given value into a byte array. The existing values in the array outside of this
        /// parameter's bytes will be left unchanged.
        /// </summary>
        /// <param name="outOfRange">An action to perform if the value is out of range for the given parameter.</param>
        public abstract IBufferSegment[] EncodeValue(T value, OutOfRangeCallback outOfRange);

        #endregion

        #region Other members

        /// <summary>
        /// Reverses a value packed, then unpacked, to account for precision discrepancies. E.g., if this
        /// parameter stores values in a fixed point byte format, an original value of .11 may need to be 
        /// converted to .109375 to preserve precision.
        /// </summary>
        public T AdjustToDefinitionPrecision(T input)
        {
            // The buffer is sized by ByteSize and is offset-free, so encoded segments can be
            // written and read back without knowing the real address.
            var buffer = new OffsetIndependentRandomAccessBuffer(ByteSize);
            // Out-of-range input is silently clamped, so the result may also differ by clamping,
            // not only by precision.
            var encoded = EncodeValue(input, DiscardOutOfRangeEvent);
            buffer.SetData(encoded);
            return DecodeValue(buffer, DiscardOutOfRangeEvent);
        }

        /// <summary>
        /// Casts the given value to an instance of <typeparamref name="T"/>. The given value may be a string or
        /// some other convertible type.
        /// </summary>
        protected internal abstract T Cast(Object obj);

        #endregion

        protected ParameterDefinition()
            : this(false)
        {
        }

        protected ParameterDefinition(Boolean isReadOnly)
            : base(isReadOnly)
        {
        }

        internal override Object RawMinValue
        {
            get { return MinValue; }
        }

        internal override Object RawMaxValue
        {
            get { return MaxValue; }
        }

        internal override Object RawDefaultValue
        {
            get { return DefaultValue; }
        }

        #region Non-generic API

        /// <summary>
        /// Reads the value from the given memory buffer.
        /// </summary>
        internal override Object DecodeValueAsObject(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            // Only the non-generic path checks memory for null. The typed DecodeValue overrides do
            // not.
            if (memory == null)
            {
                throw new ArgumentNullException("memory");
            }

            return DecodeValue(memory, outOfRange);
        }

        /// <summary>
        /// Packs the given value into a byte array. The existing values in the array outside of this
        /// parameter's bytes will be left unchanged.
        /// </summary>
        /// <param name="outOfRange">An action to perform if the value is out of range for the given parameter.</param>
        internal override IBufferSegment[] EncodeValue(Object value, OutOfRangeCallback outOfRange)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // This is checked before Cast, so a read-only parameter returns empty even for an
            // unconvertible value.
            if (IsReadOnly)
            {
                return new IBufferSegment[] { };
            }

            // Cast may throw for values that cannot be converted, such as strings that don't
            // parse.
            return EncodeValue(Cast(value), outOfRange);
        }

        #endregion
    }
}
