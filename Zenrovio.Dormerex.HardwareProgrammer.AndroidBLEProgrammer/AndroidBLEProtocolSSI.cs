/*
 * Implements the SSI protocol driver over a Bluetooth LE connection that it fetches through a
 * delegate on every call, so it always talks to the aid the owner currently treats as active. The
 * write-with-read, write-with-status, real-time-data and status requests put a one-byte command
 * header (0xC2 to 0xC5) in front of the payload. Each is sent with ExchangeData as a regular
 * command, and the reply is copied into the caller's buffer at a given offset. Write and the
 * public ExchangeData send bytes without a header. Send failures surface as ProgrammerException,
 * and characteristic read failures as ProgrammerCommunicationException.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Android.Bluetooth;
    using Android.Content;

    using Com.Zenrovio.Bledevice;

    using Zenrovio.Framework.Logging;
    using Zenrovio.Programming.Communication;


    /// <summary>
    /// SSI_Ext over bluetooth from the bm6 android programmer
    /// </summary>
    public sealed class AndroidBLEProtocolSSI : IProtocolDriver, IBluetoothGattAccess, ICustomReadRealTimeDataBuffer
    {
        /// <summary>
        /// MaximumMessageLength always reports this value.
        /// </summary>
        public const uint DEFAULT_MAX_MSG_LENGTH = 630;
        /// <summary>
        /// Supplied by the owner; for AndroidBLEProgrammer it returns the SSI_AppID read from the
        /// channel's version characteristic, or 0.
        /// </summary>
        private Func<ulong, int> identifyAidStrategy;
        /// <summary>
        /// Called on every request instead of caching a connection, so a change of active channel
        /// takes effect on the next call. For AndroidBLEProgrammer it throws when the active
        /// channel has no connection.
        /// </summary>
        private Func<IBluetoothConnection> activeAidConnectionAccessor;

        private IBasicLog _logger = BasicLogManager.GetLogger("CBProgrammer");

        internal AndroidBLEProtocolSSI(
            Func<IBluetoothConnection> activeAidConnectionAccessor,
            Func<ulong, int> identifyAidStrategy)
        {
            this.identifyAidStrategy = identifyAidStrategy;
            this.activeAidConnectionAccessor = activeAidConnectionAccessor;
        }

        /// <summary>
        /// This method will not be used with BLE devices
        /// </summary>
        /// <returns></returns>
        public bool Initialize() {
            return true;
        }

        /// <summary>
        /// This method will be called after the programmer is created and will confirm which app is running on the hearing aid
        /// </summary>
        /// <returns></returns>
        public int Identify(ulong programmerChannel)
        {
            // Unlike the other operations, this one uses the channel passed in rather than the
            // active one.
            return identifyAidStrategy(programmerChannel);
        }

        public bool IsModeSupported(SSI_Modes mode) {
            return false;
        }

        public uint MaximumMessageLength {
            get {
                return DEFAULT_MAX_MSG_LENGTH;
            }
        }

        public bool Read(int address, int length, int destOffset, byte[] data) {
            throw new NotImplementedException();
        }

        public bool ReadMore(int length, int destOffset, byte[] data) {
            throw new NotImplementedException();
        }

        public bool SendCommand(int CommandType) {
            // Command 0x4 runs SendStatusCommandWithRead and discards the two returned bytes; a
            // failure there surfaces as ProgrammerException rather than as false.
            if (CommandType == 0x4)
            {
                this.SendStatusCommandWithRead();
                return true;
            }
            // Left or Right Initialization  this just indicates successful connection for BLE devices, addressed at connection time.
            if (CommandType == 0x2)
            {
                return true;
            }

            throw new NotImplementedException();
        }

        public bool Write(int address, int length, int sourceOffset, byte[] data) {
            // Sends the selected slice with no header using the RegularCommandResponse subcommand,
            // ignores any reply, and does not send the address. Skip and Take clamp at the array
            // end, so an oversized length sends fewer bytes instead of throwing.
            IBluetoothConnection btAid = activeAidConnectionAccessor();
            try {
                btAid.ExchangeData(data.Skip(sourceOffset).Take(length).ToArray(), WirelessWriteSubcommands.RegularCommandResponse);
            }
            catch (Exception ex) {
                throw new ProgrammerException(ex.Message);
            }
            
            return true;
        }

        public bool WriteData(byte[] data) {
            throw new NotImplementedException();
        }

        public void SetDeviceAddress(int address) {
        }

        public bool IsWirelessSSIExtSupported() {
            return true;
        }

        private void EchoBuffer(byte[] buffer, byte[] header, byte[] result, bool WithResponse)
        {
            IBluetoothConnection btAid = activeAidConnectionAccessor();
        }

        /// <summary>
        /// Sends header then buffer in one exchange and copies the whole reply into result starting
        /// at resultBufferOffset. A reply longer than the space left, e.g. 17 bytes into a 20-byte
        /// array at offset 4, makes CopyTo throw, and that is rethrown as ProgrammerException with
        /// the cause attached. A shorter reply leaves the remaining bytes untouched.
        /// </summary>
        private void TransmitBuffer(byte[] buffer, byte[] header, byte[] result, int resultBufferOffset = 0)
        {
            IBluetoothConnection btAid = activeAidConnectionAccessor();
            try
            {
                var respData = btAid.ExchangeData(header.Concat(buffer).ToArray(), WirelessWriteSubcommands.RegularCommand);
                _logger.Info(String.Format("Result buffer offset is {0}", resultBufferOffset));
                respData.CopyTo(result, resultBufferOffset);
            }
            catch (Exception ex)
            {
                throw new ProgrammerException(String.Format("Exception sending data to device", Array.Empty<object>()), ex);
            }
        }

        /// <summary>
        /// Commands take a command byte that specifies what type of command it is.
        /// </summary>
        /// <param name="WriteAddress"></param>
        /// <param name="ReqLength"></param>
        /// <param name="ReqDataOffset"></param>
        /// <param name="ReqData"></param>
        /// <param name="ReadAddress"></param>
        /// <param name="RespLength"></param>
        /// <param name="RespDataOffset"></param>
        /// <param name="RespData"></param>
        /// <returns></returns>
        public bool WriteWithRead(int WriteAddress, int ReqLength, int ReqDataOffset, byte[] ReqData,
            int ReadAddress, int RespLength, int RespDataOffset, byte[] RespData)
        {
            throw new NotImplementedException();
        }

        public bool WriteWithRead(int WriteAddress, int ReqLength, int ReqDataOffset, byte[] ReqData,
            int RespLength, int RespDataOffset, byte[] RespData)
        {
            
            // Header byte 0xC2 is followed by ReqLength bytes of ReqData starting at
            // ReqDataOffset. For example, offset 2 and length 5 of a 10-byte array send indexes 2
            // to 6, which makes a 6-byte frame.
            var header = new[] { this.WriteWithRespCommand };

            TransmitBuffer(
                ReqData.Skip(ReqDataOffset).Take(ReqLength).ToArray(),
                header,
                RespData,
                RespDataOffset);

            _logger.Info(String.Format("WriteWithRead returning {0} bytes", RespData.Length));
            return true;
        }

        public bool WriteWithStatus(int WriteAddress, int ReqLength, int ReqDataOffset, byte[] ReqData, int RespDataOffset, byte[] RespData)
        {
            // Same framing as WriteWithRead but with header 0xC3; the reply lands in RespData at
            // RespDataOffset.
            var header = new[] { this.WriteWithStatusCommand };

            TransmitBuffer(
                ReqData.Skip(ReqDataOffset).Take(ReqLength).ToArray(),
                header,
                RespData,
                RespDataOffset);

            return true;
        }

        public void TransmitBuffer(byte[] buffer, byte[] result, int resultBufferOffset, bool WaitForResponse) {
            IBluetoothConnection btAid = activeAidConnectionAccessor();
        }

        public byte[] ReadRealTimeDataBuffer(int bufferSize, bool sendBufferSizeData = false)
        {
            // The reply is copied into a buffer of exactly bufferSize bytes, so a longer reply
            // fails and a shorter one leaves trailing zeros.
            var respData = new byte[bufferSize];
            var header = new[] { this.ReadRTDCommand };

            TransmitBuffer(
                new byte[0],
                header,
                respData,
                0);

            return respData;
        }

        public byte[] SendStatusCommandWithRead() {
            // Two bytes are reserved for the status reply; a longer reply turns into a
            // ProgrammerException from TransmitBuffer.
            var respData = new byte[2];
            var header = new[] { this.SendStatusCommand };

            TransmitBuffer(
                new byte[0],
                header,
                respData,
                0);

            return respData;
        }

        /// <summary>
        /// Sends an echo command with the request length in the header.
        /// </summary>
        /// <param name="ReqLength"></param>
        /// <param name="ReqData"></param>
        /// <param name="RespData"></param>
        /// <param name="WithResponse"></param>
        /// <returns></returns>
        public bool WriteWithEcho(int ReqLength, byte[] ReqData, byte[] RespData, bool WithResponse = true) {
            var respLengthBytes = BitConverter.GetBytes(ReqLength);
            // The length goes high byte first: on a little-endian host BitConverter puts the low
            // byte first, so ReqLength 300 (0x012C) becomes header C0 00 01 2C. Only the low 16
            // bits of ReqLength are carried.
            var header = new byte[] { this.EchoCommand, 0x00, respLengthBytes[1], respLengthBytes[0] };
            EchoBuffer(ReqData.Take(ReqLength).ToArray(), header, RespData, WithResponse);
            _logger.Info(String.Format("WriteWithEcho returning {0} bytes", RespData.Length));
            return true;
        }

        /// <summary>
        /// These command bytes become the first byte of each framed request.
        /// </summary>
        private byte WriteWithRespCommand
        {
            get { return 0xC2;}
        }

        private byte WriteWithStatusCommand
        {
            get { return 0xC3;}
        }

        private byte ReadRTDCommand
        {
            get { return 0xC4;}
        }

        private byte SendStatusCommand
        {
            get { return 0xC5;}
        }

        private byte EchoCommand
        {
            get { return 0xC0;}
        }

        public byte[] SendCommandWithRead(int CommandType, int expectedBytes) {
            throw new NotImplementedException();
        }

        public byte[] SendSlaveCommandWithResponse(byte[] slaveCommand, int expectedBytes) {
            throw new NotImplementedException();
        }

        
        public T ReadCharacteristic<T>(String uuid) {
            try
            {
                // Because of the cast through object, T must match the runtime type the read
                // returns. A mismatch throws InvalidCastException, which is wrapped the same way
                // as a read failure.
                return (T)(object)activeAidConnectionAccessor().ReadCharacteristic(uuid, null);
            }
            catch(Exception ex)
            {
                throw new ProgrammerCommunicationException("Error Reading Characterisitc for UUID: " + uuid + ex.Message);
            }
        }

        public void WriteCharacteristic<T>(String uuid, T data) {
            throw new NotImplementedException();
           }

        /// <summary>
        /// Taken from the shared GATT attribute definitions, independently of MaximumMessageLength.
        /// </summary>
        public int TransferLength {
            get {
                return (int)(SHIPGattAttributes.BleTransferSize);
            }
        }

        public int HeaderSize {
            get {
                return 11;
            }
        }

        /// <summary>
        /// Raw exchange with no command header: dataOut is sent unchanged as a regular command, and
        /// the reply array is returned as received.
        /// </summary>
        public byte[] ExchangeData(byte[] dataOut)
        {
            IBluetoothConnection btAid = this.activeAidConnectionAccessor();
            byte[] respData = null;
            try
            {
                    respData = btAid.ExchangeData(dataOut, WirelessWriteSubcommands.RegularCommand);
                    _logger.Info(String.Format("Result buffer offset is {0}", respData));
            }
            catch (Exception ex)
            {
                throw new ProgrammerException(String.Format("Exception sending data to device", Array.Empty<object>()), ex);
            }

            return respData;
        }
    }
}
