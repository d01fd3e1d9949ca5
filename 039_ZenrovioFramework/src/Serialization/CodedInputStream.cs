using System;
using System.Text;

namespace Zenrovio.Framework.Serialization
{
    /// <summary>
    /// Reads protocol buffer wire format. BeginDeserialize reads each tag up to the end of the
    /// current message and hands its field number to the handler, which reads the value itself.
    /// </summary>
    public sealed class CodedInputStream
    {
        private readonly byte[] _buffer;
        private int _position;
        // End of the message being read; ReadObject narrows it to the nested message's length.
        private int _limit;

        public CodedInputStream(byte[] buffer)
        {
            _buffer = buffer ?? new byte[0];
            _limit = _buffer.Length;
        }

        /// <summary>
        /// Calls the handler once for every field up to the end of the current message.
        /// </summary>
        public void BeginDeserialize(DeserializeFieldHandler handler)
        {
            while (_position < _limit)
            {
                uint tag = (uint)ReadRawVarint64();
                int fieldNumber = (int)(tag >> CodedOutputStream.TagTypeBits);
                if (fieldNumber == 0)
                    throw new InvalidOperationException("CodedInputStream: invalid tag (field number 0).");
                handler(fieldNumber, this);
            }
        }

        public int ReadInt32()
        {
            return (int)ReadRawVarint64();
        }

        public uint ReadUInt32()
        {
            return (uint)ReadRawVarint64();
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
            return Encoding.UTF8.GetString(ReadBytes());
        }

        public byte[] ReadBytes()
        {
            int length = (int)ReadRawVarint64();
            if (length < 0 || _position + length > _limit)
                throw new InvalidOperationException("CodedInputStream: length runs past the end of the message.");
            byte[] result = new byte[length];
            Array.Copy(_buffer, _position, result, 0, length);
            _position += length;
            return result;
        }

        /// <summary>
        /// Reads a length-delimited nested message into the given instance and returns it.
        /// </summary>
        public T ReadObject<T>(T value) where T : IGpbSerializable
        {
            int length = (int)ReadRawVarint64();
            int end = _position + length;
            if (length < 0 || end > _limit)
                throw new InvalidOperationException("CodedInputStream: nested message runs past the end of the message.");
            int outerLimit = _limit;
            _limit = end;
            value.BeginDeserialize(this);
            value.EndDeserialize();
            // A nested reader that stops early still leaves the stream after its message.
            _position = end;
            _limit = outerLimit;
            return value;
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
            throw new InvalidOperationException("CodedInputStream: malformed varint.");
        }

        private byte ReadRawByte()
        {
            if (_position >= _limit)
                throw new InvalidOperationException("CodedInputStream: read past the end of the message.");
            return _buffer[_position++];
        }
    }
}
