/*
 * Reads and writes byte ranges by offset within a buffer of known Length.
 */
namespace Zenrovio.Framework.IO
{
    public interface IByteBuffer
    {
        int Length { get; }
        byte[] Read(int startByte, int length);
        void Write(byte[] sourceData, int destinationStartByte);
    }
}
