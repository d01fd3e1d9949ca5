namespace Zenrovio.Framework.IO
{
    /// <summary>
    /// A field of bits inside a byte buffer. The bytes are read as one stream, most significant
    /// bit first: the field starts bitOffset bits after the most significant bit of startByte and
    /// runs for bitLength bits, possibly across byte boundaries.
    /// </summary>
    public class BitMaskField
    {
        private readonly string _name;
        private readonly int _startByte;
        private readonly int _bitOffset;
        private readonly int _bitLength;
        private readonly bool _allowWrite;
        private readonly IByteBuffer _byteBuffer;

        public BitMaskField(string name, int startByte, int bitOffset, int bitLength, bool allowWrite, IByteBuffer byteBuffer)
        {
            _name = name;
            _startByte = startByte;
            _bitOffset = bitOffset;
            _bitLength = bitLength;
            _allowWrite = allowWrite;
            _byteBuffer = byteBuffer;
        }

        /// <summary>
        /// The field's bits as an unsigned number, the first bit of the field being the most
        /// significant.
        /// </summary>
        public uint ValueAsUInt
        {
            get
            {
                int byteCount = (_bitOffset + _bitLength + 7) / 8;
                byte[] bytes = _byteBuffer.Read(_startByte, byteCount);
                uint value = 0;
                for (int bit = _bitOffset; bit < _bitOffset + _bitLength; bit++)
                {
                    int bitValue = (bytes[bit / 8] >> (7 - bit % 8)) & 1;
                    value = (value << 1) | (uint)bitValue;
                }
                return value;
            }
        }
    }
}
