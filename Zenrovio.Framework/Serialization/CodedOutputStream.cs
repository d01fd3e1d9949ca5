/*
 * Encodes protocol buffer fields into an array the caller supplies, starting at index zero and
 * only moving forward. Each Write method has a static Compute method that counts the same bytes,
 * and the two must agree. WriteObjectWithoutTag writes an object's ComputeSize as its length
 * prefix and then its Serialize output, so a mismatch misaligns what CodedInputStream reads. When
 * a write goes past the end of the array, OutOfSpaceException is thrown.
 */
using System;
using System.Text;

namespace Zenrovio.Framework.Serialization
{
    /// <summary>
    /// Writes protocol buffer wire format into a fixed-size array. A tagged write puts the field
    /// number and wire type in front of the value; a WithoutTag write puts the bare value, which
    /// the reader reads back in the same order inside the field it belongs to.
    /// </summary>
    public sealed class CodedOutputStream
    {
        /// <summary>
        /// These wire type numbers fill the low three bits of each tag and tell the reader how to
        /// skip a field.
        /// </summary>
        internal const int WireTypeVarint = 0;
        internal const int WireTypeFixed64 = 1;
        internal const int WireTypeLengthDelimited = 2;
        internal const int WireTypeFixed32 = 5;
        /// <summary>
        /// A tag is the field number shifted left by this many bits, ORed with the wire type.
        /// Example: field 2 with wire type 2 gives (2 &lt;&lt; 3) | 2 = 18, one byte.
        /// </summary>
        internal const int TagTypeBits = 3;

        private readonly byte[] _buffer;
        /// <summary>
        /// Index of the next byte to write, which is also the count written so far.
        /// </summary>
        private int _position;

        public CodedOutputStream(byte[] buffer)
        {
            _buffer = buffer;
        }

        /// <summary>
        /// Number of bytes written so far.
        /// </summary>
        public int Position
        {
            get { return _position; }
        }

        /// <summary>
        /// Thrown when the data written does not fit the array sized by ComputeSize, for instance
        /// when the object changed between sizing and writing. ArrayData holds the bytes written
        /// up to that point.
        /// </summary>
        public sealed class OutOfSpaceException : System.IO.IOException
        {
            public OutOfSpaceException(byte[] arrayData)
                : base("CodedOutputStream was writing to a flat byte array and ran out of space.")
            {
                ArrayData = arrayData;
            }

            public byte[] ArrayData { get; private set; }
        }

        #region Write with tag

        public void WriteInt32(int fieldNumber, int value)
        {
            WriteTag(fieldNumber, WireTypeVarint);
            WriteInt32WithoutTag(value);
        }

        public void WriteUInt32(int fieldNumber, uint value)
        {
            WriteTag(fieldNumber, WireTypeVarint);
            // The unsigned value is written with no sign extension, so it takes at most five
            // bytes.
            WriteRawVarint64(value);
        }

        public void WriteSInt32(int fieldNumber, int value)
        {
            WriteTag(fieldNumber, WireTypeVarint);
            // Zigzag encoding keeps small negative numbers short: -1 becomes 1, 1 becomes 2 and -2
            // becomes 3.
            WriteRawVarint64(EncodeZigZag32(value));
        }

        public void WriteBool(int fieldNumber, bool value)
        {
            WriteTag(fieldNumber, WireTypeVarint);
            WriteBoolWithoutTag(value);
        }

        public void WriteDouble(int fieldNumber, double value)
        {
            WriteTag(fieldNumber, WireTypeFixed64);
            // The eight bytes go out least significant first, which is the order
            // CodedInputStream.ReadDouble uses to rebuild them.
            WriteDoubleWithoutTag(value);
        }

        public void WriteString(int fieldNumber, string value)
        {
            WriteTag(fieldNumber, WireTypeLengthDelimited);
            // A null string is written as an empty string, a single zero length byte.
            WriteStringwithoutTag(value);
        }

        public void WriteBytes(int fieldNumber, byte[] value)
        {
            WriteTag(fieldNumber, WireTypeLengthDelimited);
            WriteBytesWithoutTag(value);
        }

        /// <summary>
        /// Writes a nested object as a length-delimited field. A null object is not written.
        /// </summary>
        public void WriteObject(int fieldNumber, IGpbSerializable value)
        {
            // ComputeObjectSize also returns 0 for null, so sizing and writing stay in step.
            if (value == null)
                return;
            WriteTag(fieldNumber, WireTypeLengthDelimited);
            WriteObjectWithoutTag(value);
        }

        #endregion

        #region Write without tag

        public void WriteInt32WithoutTag(int value)
        {
            // Negative values are sign-extended to 64 bits, as protocol buffers do for int32.
            WriteRawVarint64((ulong)(long)value);
        }

        public void WriteBoolWithoutTag(bool value)
        {
            WriteRawByte(value ? (byte)1 : (byte)0);
        }

        public void WriteDoubleWithoutTag(double value)
        {
            ulong bits = (ulong)BitConverter.DoubleToInt64Bits(value);
            for (int i = 0; i < 8; i++)
                WriteRawByte((byte)(bits >> (8 * i)));
        }

        public void WriteStringwithoutTag(string value)
        {
            WriteBytesWithoutTag(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public void WriteBytesWithoutTag(byte[] value)
        {
            int length = value == null ? 0 : value.Length;
            // The length prefix is a varint, and a null array is written with length 0.
            WriteRawVarint64((uint)length);
            for (int i = 0; i < length; i++)
                WriteRawByte(value[i]);
        }

        public void WriteObjectWithoutTag(IGpbSerializable value)
        {
            // ComputeSize is called again here and must equal what Serialize then writes, because
            // the reader stops the nested object at this length.
            WriteRawVarint64((uint)value.ComputeSize());
            value.Serialize(this);
        }

        #endregion

        #region Size computation

        public static int ComputeInt32Size(int fieldNumber, int value)
        {
            return ComputeTagSize(fieldNumber) + ComputeInt32SizeWithoutTag(value);
        }

        public static int ComputeUInt32Size(int fieldNumber, uint value)
        {
            return ComputeTagSize(fieldNumber) + ComputeRawVarint64Size(value);
        }

        public static int ComputeSInt32Size(int fieldNumber, int value)
        {
            return ComputeTagSize(fieldNumber) + ComputeRawVarint64Size(EncodeZigZag32(value));
        }

        public static int ComputeBoolSize(int fieldNumber, bool value)
        {
            return ComputeTagSize(fieldNumber) + ComputeBoolSizeWithoutTag(value);
        }

        public static int ComputeDoubleSize(int fieldNumber, double value)
        {
            return ComputeTagSize(fieldNumber) + ComputeDoubleSizeWithoutTag(value);
        }

        public static int ComputeStringSize(int fieldNumber, string value)
        {
            return ComputeTagSize(fieldNumber) + ComputeStringSizeWithoutTag(value);
        }

        public static int ComputeBytesSize(int fieldNumber, byte[] value)
        {
            return ComputeTagSize(fieldNumber) + ComputeBytesSizeWithoutTag(value);
        }

        public static int ComputeObjectSize(int fieldNumber, IGpbSerializable value)
        {
            if (value == null)
                return 0;
            return ComputeTagSize(fieldNumber) + ComputeObjectSizeWithoutTag(value);
        }

        public static int ComputeInt32SizeWithoutTag(int value)
        {
            // This uses the same sign extension as the write, so a negative value counts as ten
            // bytes.
            return ComputeRawVarint64Size((ulong)(long)value);
        }

        public static int ComputeBoolSizeWithoutTag(bool value)
        {
            return 1;
        }

        public static int ComputeDoubleSizeWithoutTag(double value)
        {
            return 8;
        }

        public static int ComputeStringSizeWithoutTag(string value)
        {
            int length = Encoding.UTF8.GetByteCount(value ?? string.Empty);
            return ComputeRawVarint64Size((uint)length) + length;
        }

        public static int ComputeBytesSizeWithoutTag(byte[] value)
        {
            int length = value == null ? 0 : value.Length;
            return ComputeRawVarint64Size((uint)length) + length;
        }

        public static int ComputeObjectSizeWithoutTag(IGpbSerializable value)
        {
            // Nested objects are sized recursively, once here for the parent's total and once more
            // when WriteObjectWithoutTag writes the prefix.
            int size = value.ComputeSize();
            return ComputeRawVarint64Size((uint)size) + size;
        }

        #endregion

        #region Raw encoding

        internal static int ComputeTagSize(int fieldNumber)
        {
            // The wire type fits within the three bits the shift leaves, so it never changes the
            // length. Example: field 15 gives 120, one byte, and field 16 gives 128, two bytes.
            return ComputeRawVarint64Size((uint)(fieldNumber << TagTypeBits));
        }

        internal static int ComputeRawVarint64Size(ulong value)
        {
            // Each byte carries seven bits. Example: 300 >> 7 is 2, so the size becomes 2, and 2
            // >> 7 is 0, so the loop ends.
            int size = 1;
            while ((value >>= 7) != 0)
                size++;
            return size;
        }

        internal static ulong EncodeZigZag32(int value)
        {
            // value >> 31 is an arithmetic shift, giving all ones for a negative value. Example:
            // -1 gives -2 ^ -1 = 1. The cast to uint keeps the result from being sign-extended.
            return (uint)((value << 1) ^ (value >> 31));
        }

        private void WriteTag(int fieldNumber, int wireType)
        {
            WriteRawVarint64((uint)((fieldNumber << TagTypeBits) | wireType));
        }

        private void WriteRawVarint64(ulong value)
        {
            // The low seven bits go first, with the top bit set on every byte except the last.
            // Example: 300 is written as 0xAC 0x02.
            while (value > 0x7F)
            {
                WriteRawByte((byte)((value & 0x7F) | 0x80));
                value >>= 7;
            }
            WriteRawByte((byte)value);
        }

        private void WriteRawByte(byte value)
        {
            // The check runs before each byte, so the bytes already written stay in the array and
            // the exception carries a copy of it.
            if (_position == _buffer.Length)
                throw new OutOfSpaceException((byte[])_buffer.Clone());
            _buffer[_position++] = value;
        }

        #endregion
    }
}
