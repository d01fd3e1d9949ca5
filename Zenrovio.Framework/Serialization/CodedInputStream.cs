using System;
using System.IO;
using System.Text;

namespace Zenrovio.Framework.Serialization
{
    /// <summary>
    /// Reads protocol buffer wire format written by CodedOutputStream. BeginDeserialize reads the
    /// tags of the current message and hands each field number to the handler, which reads the
    /// value (and any untagged values written after it). A field the handler leaves unread is
    /// skipped by its wire type.
    /// </summary>
    public sealed class CodedInputStream
    {
        private readonly byte[] _buffer;
        private int _position;
        private int _limit;

        public CodedInputStream(byte[] buffer)
        {
            _buffer = buffer ?? new byte[0];
            _limit = _buffer.Length;
        }

        /// <summary>
        /// Reads every field of the current message (up to the end of the data, or of the nested
        /// object being read) and calls the handler for each.
        /// </summary>
        public void BeginDeserialize(DeserializeFieldHandler handler)
        {
            while (_position < _limit)
            {
                uint tag = (uint)ReadRawVarint64();
                int fieldNumber = (int)(tag >> CodedOutputStream.TagTypeBits);
                int wireType = (int)(tag & 0x7);
                if (fieldNumber == 0)
                    throw new InvalidDataException("Protocol message contained an invalid tag (zero).");

                int valueStart = _position;
                handler(fieldNumber, this);
                if (_position == valueStart)
                    SkipField(wireType);
            }
        }

        #region Read values

        public int ReadInt32()
        {
            return (int)ReadRawVarint64();
        }

        public uint ReadUInt32()
        {
            return (uint)ReadRawVarint64();
        }

        public int ReadSInt32()
        {
            uint n = (uint)ReadRawVarint64();
            return (int)(n >> 1) ^ -(int)(n & 1);
        }

        public bool ReadBool()
        {
            return ReadRawVarint64() != 0;
        }

        public double ReadDouble()
        {
            ulong bits = 0;
            for (int i = 0; i < 8; i++)
                bits |= (ulong)ReadRawByte() << (8 * i);
            return BitConverter.Int64BitsToDouble((long)bits);
        }

        public string ReadString()
        {
            int length = ReadLength();
            string value = Encoding.UTF8.GetString(_buffer, _position, length);
            _position += length;
            return value;
        }

        public byte[] ReadBytes()
        {
            int length = ReadLength();
            byte[] value = new byte[length];
            Array.Copy(_buffer, _position, value, 0, length);
            _position += length;
            return value;
        }

        /// <summary>
        /// Reads a length-delimited nested object into the given instance and returns it.
        /// </summary>
        public T ReadObject<T>(T value) where T : IGpbSerializable
        {
            int length = ReadLength();
            int oldLimit = _limit;
            _limit = _position + length;
            value.BeginDeserialize(this);
            value.EndDeserialize();
            // A handler that stops early must not let the outer message read the rest of this one.
            _position = _limit;
            _limit = oldLimit;
            return value;
        }

        #endregion

        #region Raw decoding

        private int ReadLength()
        {
            int length = (int)ReadRawVarint64();
            if (length < 0 || length > _limit - _position)
                throw new InvalidDataException("While parsing a protocol message, the input ended unexpectedly in the middle of a field.");
            return length;
        }

        private void SkipField(int wireType)
        {
            switch (wireType)
            {
                case CodedOutputStream.WireTypeVarint:
                    ReadRawVarint64();
                    break;
                case CodedOutputStream.WireTypeFixed64:
                    Skip(8);
                    break;
                case CodedOutputStream.WireTypeLengthDelimited:
                    Skip(ReadLength());
                    break;
                case CodedOutputStream.WireTypeFixed32:
                    Skip(4);
                    break;
                default:
                    throw new InvalidDataException("Protocol message tag had invalid wire type " + wireType + ".");
            }
        }

        private void Skip(int count)
        {
            if (count > _limit - _position)
                throw new InvalidDataException("While parsing a protocol message, the input ended unexpectedly in the middle of a field.");
            _position += count;
        }

        private ulong ReadRawVarint64()
        {
            ulong result = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = ReadRawByte();
                result |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return result;
            }
            throw new InvalidDataException("CodedInputStream encountered a malformed varint.");
        }

        private byte ReadRawByte()
        {
            if (_position >= _limit)
                throw new InvalidDataException("While parsing a protocol message, the input ended unexpectedly in the middle of a field.");
            return _buffer[_position++];
        }

        #endregion
    }
}
