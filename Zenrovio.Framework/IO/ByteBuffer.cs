using System;

namespace Zenrovio.Framework.IO
{
    /// <summary>
    /// An IByteBuffer over a byte array; reads copy out of the array and writes copy into it.
    /// </summary>
    public class ByteBuffer : IByteBuffer
    {
        private readonly byte[] _data;

        public ByteBuffer(byte[] data)
        {
            _data = data;
        }

        public int Length { get { return _data.Length; } }

        public byte[] Read(int startByte, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(_data, startByte, result, 0, length);
            return result;
        }

        public void Write(byte[] sourceData, int destinationStartByte)
        {
            Array.Copy(sourceData, 0, _data, destinationStartByte, sourceData.Length);
        }
    }
}
