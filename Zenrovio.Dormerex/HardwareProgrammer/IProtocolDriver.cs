/*
 * Low-level message driver returned by IProgrammer.GetActiveProtocolDriver, with reads, writes and
 * commands addressed by integer address and byte buffers with offsets.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public interface IProtocolDriver
    {
        bool Initialize();

        int Identify(ulong programmerChannel);

        bool IsModeSupported(SSI_Modes mode);


        // This property is a Choke Point for programmer dependent features being specfic about programmer (HiPro)
        // limitations / specifications. Don't call this using programmer type switching!
        uint MaximumMessageLength { get; }

        bool Read(int address, int length, int destOffset, byte[] data);
        bool ReadMore(int length, int destOffset, byte[] data);
        /// <summary>
        /// Commands come as plain ints here, while SendSlaveCommandWithResponse takes raw command
        /// bytes; the WithRead and WithResponse forms return the reply bytes, sized by
        /// expectedBytes.
        /// </summary>
        bool SendCommand(int CommandType);
        byte[] SendCommandWithRead(int CommandType, int expectedBytes);
        byte[] SendSlaveCommandWithResponse(byte[] slaveCommand, int expectedBytes);
        bool Write(int address, int length, int sourceOffset, byte[] data);
        bool WriteData(byte[] data);
        void SetDeviceAddress(int address);
        bool IsWirelessSSIExtSupported();
        /// <summary>
        /// The three combined calls below differ in what the response is tied to: this one names a
        /// separate ReadAddress, the next omits it, and WriteWithStatus also omits the response
        /// length.
        /// </summary>
        bool WriteWithRead(int WriteAddress,
                int ReqLength,
                int ReqDataOffset,
                byte[] ReqData,
                int ReadAddress,
                int RespLength,
                int RespDataOffset,
                byte[] RespData);
        bool WriteWithRead(int WriteAddress,
                int ReqLength,
                int ReqDataOffset,
                byte[] ReqData,
                int RespLength,
                int RespDataOffset,
                byte[] RespData);
        bool WriteWithStatus(int WriteAddress,
                int ReqLength,
                int ReqDataOffset,
                byte[] ReqData,
                int RespDataOffset,
                byte[] RespData);

        byte[] SendStatusCommandWithRead();
    }
}
