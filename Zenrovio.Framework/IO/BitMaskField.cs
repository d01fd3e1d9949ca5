using System;

namespace Zenrovio.Framework.IO
{
    /// <summary>
    /// A field of bits inside an IByteBuffer, read and written in place. Bits are counted in
    /// big-endian order as in BitUtil: bit 0 of a byte is its most significant bit, a field runs
    /// on into the following bytes, and its first bit is the most significant bit of its value.
    /// </summary>
    public class BitMaskField
    {
        private readonly IByteBuffer _byteBuffer;
        private readonly int _firstByte;
        private readonly int _bitOffset;
        private readonly int _byteCount;

        /// <summary>
        /// The field starts at bit startBit of byte startByte, counted from the byte's most
        /// significant bit, and is bitLength bits long. When allowWrite is false the field is read
        /// only.
        /// </summary>
        public BitMaskField(string name, int startByte, int startBit, int bitLength, bool allowWrite, IByteBuffer byteBuffer)
        {
            Name = name;
            BitLength = bitLength;
            AllowWrite = allowWrite;
            _byteBuffer = byteBuffer;
            int absoluteStartBit = startByte * BitUtil.BitsPerByte + startBit;
            _firstByte = absoluteStartBit / BitUtil.BitsPerByte;
            _bitOffset = absoluteStartBit % BitUtil.BitsPerByte;
            _byteCount = (_bitOffset + bitLength + BitUtil.BitsPerByte - 1) / BitUtil.BitsPerByte;
        }

        /// <summary>
        /// A writable field at the place a definition gives, whose MostSignificantBitIndex counts
        /// from the least significant bit of the start byte (7 is the top bit).
        /// </summary>
        public BitMaskField(BitMaskFieldDefinition definition, IByteBuffer byteBuffer)
            : this(definition.Name, definition.StartByte, BitUtil.BitsPerByte - 1 - definition.MostSignificantBitIndex,
                    definition.BitLength, true, byteBuffer)
        {
        }

        public string Name { get; private set; }

        public int BitLength { get; private set; }

        public bool AllowWrite { get; private set; }

        public uint ValueAsUInt
        {
            get { return BitUtil.GetUInt32FromBigEndianBits(ReadBytes(), _bitOffset, BitLength); }
            set
            {
                byte[] bytes = ReadBytesForWrite();
                BitUtil.CopyIntegerToBigEndianBits(value, bytes, _bitOffset, BitLength);
                _byteBuffer.Write(bytes, _firstByte);
            }
        }

        public ulong ValueAsUInt64
        {
            get { return BitUtil.GetUInt64FromBigEndianBits(ReadBytes(), _bitOffset, BitLength); }
            set
            {
                byte[] bytes = ReadBytesForWrite();
                BitUtil.CopyIntegerToBigEndianBits(value, bytes, _bitOffset, BitLength);
                _byteBuffer.Write(bytes, _firstByte);
            }
        }

        public bool ValueAsBool
        {
            get { return ValueAsUInt64 != 0; }
            set { ValueAsUInt64 = value ? 1UL : 0UL; }
        }

        /// <summary>
        /// The field's bits from its first bit on, packed into whole bytes; bits past the end of
        /// a field whose length is not a whole number of bytes are zero. A shorter array written
        /// leaves the rest of the field zero.
        /// </summary>
        public byte[] ValueAsByteArray
        {
            get
            {
                byte[] value = new byte[(BitLength + BitUtil.BitsPerByte - 1) / BitUtil.BitsPerByte];
                BitUtil.CopyBits(ReadBytes(), _bitOffset, value, 0, BitLength);
                return value;
            }
            set
            {
                byte[] fieldBytes = new byte[(BitLength + BitUtil.BitsPerByte - 1) / BitUtil.BitsPerByte];
                if (value.Length > fieldBytes.Length)
                    throw new ArgumentException("The data given is longer than the field " + Name + ".", "value");
                Array.Copy(value, fieldBytes, value.Length);
                byte[] bytes = ReadBytesForWrite();
                BitUtil.CopyBits(fieldBytes, 0, bytes, _bitOffset, BitLength);
                _byteBuffer.Write(bytes, _firstByte);
            }
        }

        private byte[] ReadBytes()
        {
            return _byteBuffer.Read(_firstByte, _byteCount);
        }

        private byte[] ReadBytesForWrite()
        {
            if (!AllowWrite)
                throw new InvalidOperationException("The field " + Name + " is read only.");
            return ReadBytes();
        }
    }
}
