namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// Interface for programmers that accept the buffer size in the call
    /// for reading data, and return the number of bytes read in the return
    /// data. Used for tru-link block transmission of data.
    /// </summary>
    public interface ICustomReadRealTimeDataBuffer
    {
        /// <summary>
        /// When sendBufferSizeData is true, the buffer size is also sent to the device. The
        /// returned data includes the number of bytes read.
        /// </summary>
        byte[] ReadRealTimeDataBuffer(int bufferSize, bool sendBufferSizeData = false);
    }
}
