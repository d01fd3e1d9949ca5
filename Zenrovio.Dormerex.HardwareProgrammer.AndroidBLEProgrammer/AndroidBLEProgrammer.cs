/*
 * Adapts a pair of Bluetooth LE hearing-aid connections to the programmer interface used by the
 * rest of the framework. ConnectAidsToProgrammer hands the left and right connections to an
 * AidManager, which keys them by channel 0 and 1. Channel lookups, active-channel listing and
 * session teardown all go through that map. InitializeProtocol builds an AndroidBLEProtocolSSI
 * driver whose delegates find the active channel's connection at call time and read a version
 * characteristic to identify the aid. Configure must run before Open, and ConnectAidsToProgrammer
 * must run before any method that touches the channel map, because the AidManager is only created
 * there.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Xml;

    using Zenrovio.Framework.Logging;
    using Zenrovio.Programming.Communication;
    using Zenrovio.Dormerex;

    public class AndroidBLEProgrammer : ProgrammerBase, IProgrammer, IWirelessProgrammer
    {
        private AndroidBLEProgrammerHandle _programmerHandle;
        private AidManager _aidManager;
        private int _errorCode; // Obtained from configuration file

        /// <summary>
        /// Handle stored by Configure and returned by the Handle property; Open checks it for null.
        /// </summary>
        private ProgrammerHandle _cbProgrammerHandle;

        public AndroidBLEProgrammer()
            : base(ProgrammerType.AndroidBLEProgrammer)
        {
        }

        public void ConnectAidsToProgrammer(IBluetoothConnection leftAid, IBluetoothConnection rightAid, CancellationToken cancellationToken)
        {
            // The AidManager is created lazily on the first call, so IsProgrammerConnected stays
            // false until this runs. Later calls reuse the same map and only replace the left or
            // right entry.
            if (this._aidManager == null)
            {
                this._aidManager = new AidManager();
            }

            this._aidManager.ConnectAidsToChannels(leftAid, rightAid, cancellationToken);
        }

        #region Old Code From ObjCProgrammer
        #region Implementation of IProgrammer
        #region Properties

        public override int ErrorCode

        {
            get { return _errorCode; }
        }
        #endregion //Properties

        #region Methods

        public override int GetError() {
            return ErrorCode;
        }

        public override ProgrammerHandle Handle
        {
            get
            {
                return _cbProgrammerHandle;
            }
        }

        /// <summary>
        /// Disposes every aid connection and empties the channel map but keeps the AidManager
        /// object, so IsProgrammerConnected still returns true afterwards.
        /// </summary>
        public override void Close()
        {
            if (_aidManager != null)
            {
                _aidManager.Clear();
            }
        }

        #endregion //Methods
        #endregion //Implementation of IProgrammer
        #endregion
        /// <summary>
        /// Returns the keys currently in the channel map, e.g. 0 and 1 when both aids were passed
        /// or only 1 when just the right one was, and an empty array after Close or StopSession.
        /// </summary>
        public override ulong[] GetActiveChannels() {
            return _aidManager.GetActiveChannels();
        }

        /// <summary>
        /// Only the SSI protocol is accepted; any other identifier throws before the base class is
        /// reached.
        /// </summary>
        public override void InitializeProtocol(ProtocolIdentifier protocol)
        {
            if (protocol != ProtocolIdentifier.Protocol_SSI)
            {
                throw new NotImplementedException();
            }
            else {
               // The first delegate looks up ActiveChannel on each call rather than capturing a
               // connection, so a later SetActiveChannel redirects the driver without rebuilding
               // it. The second reads the version characteristic of the given channel and yields
               // its SSI_AppID, or 0 when nothing could be read.
               m_ProtocolDriver = new AndroidBLEProtocolSSI(
                    () => GetConnectionOnChannel(this.ActiveChannel),
                    channel => {
                        // GetConnectionOnChannel throws ProgrammerException for an unassigned
                        // channel, so identifying an empty channel fails instead of returning 0.
                        VersionNumbers vN = ReadVersionNumbers(GetConnectionOnChannel(channel));
                        return vN != null ? vN.SSI_AppID : 0;
                    });
            }

            // The driver is assigned before this call, so it is already in m_ProtocolDriver when
            // the base method runs.
            base.InitializeProtocol(protocol);
        }

        /// <summary>
        /// Configure the programmer for communication.
        /// </summary>
        /// <param name="handle"></param>
        public override void Configure(ProgrammerHandle handle) {
            // Only stores the handle; nothing is opened or validated here, and Open performs the
            // null check.
            _cbProgrammerHandle = handle;
        }

        /// <summary>
        /// True only when the channel is a key in the map, which after ConnectAidsToChannels means
        /// 0 for the left aid or 1 for the right aid.
        /// </summary>
        public override bool IsInstrumentConnected(ulong channel) {
            IBluetoothConnection unused;
            return _aidManager.TryGetValue(channel, out unused);
        }

        /// <summary>
        /// Reports whether ConnectAidsToProgrammer has ever created the manager, not whether any
        /// aid is currently in the map.
        /// </summary>
        public override bool IsProgrammerConnected() {
            return _aidManager != null;
        }

        /// <summary>
        /// Open a programmer.
        /// </summary>
        public override void Open() {
            // Open does no connection work of its own; it only enforces that Configure supplied a
            // handle first.
            if (Handle == null) {
                throw new ProgrammerInitializationException("CBProgrammer.Open : Handle is null");
            }
        }

        public void OpenAndConnect()
        {
        }

        public Dictionary<string, AidDiscoveryData> DiscoverAids(bool flush = false)
        {
            Dictionary <string, AidDiscoveryData> discoveryResults = new Dictionary<string, AidDiscoveryData>();

            return discoveryResults;
        }

        public void SetProgrammerChannel(ProgrammerChannel Channel, string Address)
        {
        }

        public ProgrammerChannel GetAssignedChannel(string Address)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared lookup for the protocol delegates: a missing channel becomes a
        /// ProgrammerException instead of a null connection.
        /// </summary>
        private IBluetoothConnection GetConnectionOnChannel(ulong channel)
        {
            IBluetoothConnection connection;
            if (!_aidManager.TryGetValue(channel, out connection))
            {
                throw new ProgrammerException("Channel not assigned in the channel map");
            }
            return connection;
        }

        public void SetFrequency(byte FrequencyBandID)
        {
        }

        public byte GetFrequency()
        {
            return 0;
        }

        public void SetTemporaryFrequencyBand(byte FrequencyBandID)
        {
        }

        public byte GetTemporaryFrequencyBand()
        {
            return 0;
        }

        public void StopSession()
        {
            var exceptions = new List<Exception>();
            // Locks the AidManager instance itself while its connections are disposed and the map
            // is emptied. Locking fails with ArgumentNullException if ConnectAidsToProgrammer
            // never created it.
            lock (this._aidManager)
            {
                this._aidManager.Clear();
            }
            // Passes a value that is neither of the channel keys 0 and 1 that the AidManager
            // assigns.
            this.SetActiveChannel((ProgrammerChannel)0xFFFFFFFF);

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions.ToArray());
            }
        }

        public void SetActiveChannel(ProgrammerChannel channel)
        {
           // Converts the ProgrammerChannel enum to the ulong form the base method takes, which is
           // also the key type of the AidManager map.
           base.SetActiveChannel((ulong)channel);
        }

        // No BLE equivalent
        public void StopOneConnection(string Address)
        {
            throw new NotImplementedException();
        }

        public void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent) {
            throw new NotImplementedException();
        }

        public void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent, out ushort WirelessChannel)
        {
            throw new NotImplementedException();
        }

        public void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent, out ushort WirelessChannel, out byte Antenna)
        {
            throw new NotImplementedException();
        }

        public void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent, out ushort WirelessChannel, out ushort AlternateChannelID, out ushort BestDiscChannelID, out ushort LastTimeHeardFrom, out byte Antenna)
        {
            throw new NotImplementedException();
        }

        public XmlDocument GetProgrammerWirelessStats() {
            return new XmlDocument2();
        }

        public XmlDocument GetProgrammerChannelData() {
            return new XmlDocument2();
        }

        public XmlDocument GetProgrammerChannelDataByChannel(ushort channel) {
            return new XmlDocument2();
        }

        public ushort[] GetAvailableProgrammingChannels() {
            return new ushort[] { };
        }

        public ushort[] GetAvailableDiscoveryChannels() {
            return new ushort[] { };
        }

        public void ResetProgrammerWirelessStats() {
        }

        public string GetWirelessProtocolAddressFromChannel(ulong channel)
        {
            IBluetoothConnection btConnection;

            // Rejects unassigned channels in the same way as GetConnectionOnChannel.
            if (!_aidManager.TryGetValue(channel, out btConnection)) {
                throw new ProgrammerException("Channel not assigned in the channel map");
            }

            return "Implement Name";
        }

        //SSI-EXT Wireless Commands
        public uint GetHearingAidResponseWaitTime() {
            throw new NotImplementedException();
        }

        public void SetHearingAidResponseWaitTime(uint HARespWaitTime) {
            throw new NotImplementedException();
        }

        public void SetDiscoveryMode(DiscoveryMode discoveryMode) {
        }

        public DiscoveryMode GetDiscoveryMode() {
            return DiscoveryMode.Long;
        }

        public void EnableDiscoveryAgeOut(bool enableAgeOut) {
        }

        public bool IsDiscoveryAgeOutEnabled() {
            return false;
        }

        public bool AreOtherSharcsDetected() {
            throw new ProgrammerException("This method is not supported by the BLE programmer.");
        }

        public void StartRemoteControlAddressCollection() {
            throw new ProgrammerException("This method is not supported by the BLE programmer.");
        }

        public uint StopAndRetrieveRemoteControlAddresses(out bool IsWellKnownAddress) {
            throw new ProgrammerException("This method is not supported by the BLE programmer.");
        }

        /// <summary>
        /// The programmer is its own IWirelessProgrammer implementation, so callers get this same
        /// instance back.
        /// </summary>
        public override IWirelessProgrammer GetWirelessCommands() {
            return this;
        }

        /// <summary>
        /// Returns null both for a null connection and when the characteristic read yields null, so
        /// the identify delegate treats both cases as an unidentified aid (0).
        /// </summary>
        private VersionNumbers ReadVersionNumbers(IBluetoothConnection connection)
        {
            if (connection == null)
            { return null; }

            VersionNumbers versions = null;
            // The returned bytes are parsed by position in VersionNumbers, which needs at least 12
            // of them.
            var readVersionData = connection.ReadCharacteristic(Com.Zenrovio.Bledevice.SHIPGattAttributes.VersionNumbers, null);
            if (readVersionData != null)
            {
                versions = new VersionNumbers(readVersionData);
            }
            return versions;
        }

        private BatteryLevel ReadBatteryLevel(IBluetoothConnection connection)
        {
            return null;
        }

        # region wirelessCommandHelperFunctions

        /// <summary>
        /// Builds a new array holding the discovery bytes followed by 8 version bytes, or returns
        /// null when either input is null; the input array is left unchanged. For 20 discovery
        /// bytes the result is 28 bytes, with the version fields at indexes 20 to 27.
        /// </summary>
        private byte[] AppendVersionNumbers(byte[] wirelessDiscoveryData, VersionNumbers versionNumbers)
        {
            byte[] discoveryDataWithVersionNumbers = null;
            if (wirelessDiscoveryData != null && versionNumbers != null)
            {
                discoveryDataWithVersionNumbers = new byte[wirelessDiscoveryData.Length + 8];

                Array.Copy(wirelessDiscoveryData, discoveryDataWithVersionNumbers, wirelessDiscoveryData.Length);

                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 0] = versionNumbers.FirmwareVersionNumberDigit1;
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 1] = versionNumbers.FirmwareVersionNumberDigit2;
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 2] = versionNumbers.FirmwareVersionNumberDigit3;
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 3] = versionNumbers.FirmwareVersionNumberDigit4;
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 4] = versionNumbers.FirmwareConfigurationVersion_PlatformID;
                // Packs two fields into one byte, with PlatformVersion shifted above the low five
                // bits and FirmwareID OR-ed in below. For example, PlatformVersion 2 and
                // FirmwareID 5 give (2 << 5) | 5 = 69 (0x45). The cast keeps only the low 8 bits.
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 5] = (byte)((versionNumbers.FirmwareConfigurationVersion_PlatformVersion << 5) | versionNumbers.FirmwareConfigurationVersion_FirmwareID);
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 6] = versionNumbers.FirmwareConfigurationVersion_FittingBreakingVersion;
                discoveryDataWithVersionNumbers[wirelessDiscoveryData.Length + 7] = versionNumbers.FirmwareConfigurationVersion_FittingCompatibleVersion;
            }
            return discoveryDataWithVersionNumbers;
        }


        /// <summary>
        /// View of the version characteristic in which each field is copied from a fixed byte index
        /// of the buffer given to the constructor.
        /// </summary>
        public class VersionNumbers
        {
            //little endian
            public byte FirmwareVersionNumberDigit1;
            public byte FirmwareVersionNumberDigit2;
            public byte FirmwareVersionNumberDigit3;
            public byte FirmwareVersionNumberDigit4;
            //reserved
            public UInt16 FirmwareVersionNumberDigit5;
            public byte FirmwareConfigurationVersion_PlatformID;
            public byte FirmwareConfigurationVersion_PlatformVersion;
            public byte FirmwareConfigurationVersion_FirmwareID;
            public byte FirmwareConfigurationVersion_FittingBreakingVersion;
            public byte FirmwareConfigurationVersion_FittingCompatibleVersion;
            public byte SSI_AppID;

            /// <summary>
            /// Reads indexes 0 to 11 directly, so a buffer shorter than 12 bytes throws
            /// IndexOutOfRangeException; any extra bytes are ignored.
            /// </summary>
            public VersionNumbers(byte[] data)
            {
                FirmwareVersionNumberDigit1 = data[0];
                FirmwareVersionNumberDigit2 = data[1];
                FirmwareVersionNumberDigit3 = data[2];
                FirmwareVersionNumberDigit4 = data[3];
                // Bytes 4 and 5 are combined with data[4] as the high byte: 0x01 and 0x02 give
                // 0x0102 = 258.
                FirmwareVersionNumberDigit5 = (UInt16)((data[4] << 8) | (data[5]));
                FirmwareConfigurationVersion_PlatformID = data[6];
                FirmwareConfigurationVersion_PlatformVersion = data[7];
                FirmwareConfigurationVersion_FirmwareID = data[8];
                FirmwareConfigurationVersion_FittingBreakingVersion = data[9];
                FirmwareConfigurationVersion_FittingCompatibleVersion = data[10];
                SSI_AppID = data[11];
            }
        }

        /// <summary>
        /// Single-field view in which byte 0 of the buffer is the battery percentage; an empty
        /// buffer throws.
        /// </summary>
        public class BatteryLevel
        {
            public byte BatteryPercent;

            public BatteryLevel(byte[] data)
            {
                BatteryPercent = data[0];
            }
        }

        #endregion

    }

    /// <summary>
    /// AidManager Class that holds the Aids and helps manage the 
    /// sending and receiving packets to and from the programmer
    /// </summary>
    public class AidManager : IDisposable
    {
        /// <summary>
        /// Fixed channel keys: the left aid always goes to channel 0 and the right aid to channel
        /// 1.
        /// </summary>
        private const ulong Left = 0;
        private const ulong Right = 1;
        /// <summary>
        /// Channel-to-connection map owned by this class; Clear and Dispose dispose every
        /// connection stored in it.
        /// </summary>
        private Dictionary<ulong, IBluetoothConnection> _connectedAidsByChannel;

        /// <summary>
        /// Constructor
        /// </summary>
        public AidManager() {
            _connectedAidsByChannel = new Dictionary<ulong, IBluetoothConnection>();
        }

        /// <summary>
        /// Same effect as Clear: each stored connection is disposed before the map is emptied, and
        /// the empty map can still be filled again.
        /// </summary>
        public void Dispose() {
            foreach (var connection in _connectedAidsByChannel.Values) {
                connection.Dispose();
            }
            _connectedAidsByChannel.Clear();
        }

        /// <summary>
        /// Called with two devices that have already been connected to this  programmer, in order to set them
        /// up in the channel map.
        ///  - The pairing service should be doing the connecting.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void ConnectAidsToChannels(IBluetoothConnection left, IBluetoothConnection right, CancellationToken cancellationToken)
        {
            // A default token can never be cancelled, so the check is skipped for it. A cancelled
            // token throws OperationCanceledException before either aid is stored.
            if (cancellationToken != default(CancellationToken)) {
                cancellationToken.ThrowIfCancellationRequested();
            }
            
            // A null side is skipped and any connection already stored on that channel stays in
            // place, so passing only the left aid keeps a previously connected right aid.
            if (left != null)
            {
                Add(Left, left);
            }
            if (right != null)
            {
                Add(Right, right);
            }
        }

        public ulong[] GetActiveChannels()
        {
            return _connectedAidsByChannel.Keys.ToArray();
        }



        /// <summary>
        /// Attempts to retrieve a device on a given channel
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool TryGetValue(ulong channel, out IBluetoothConnection result)
        {
            result = null;
            // Result is set to null first, so the out parameter is defined even when the map is
            // null and no lookup is attempted.
            return this._connectedAidsByChannel != null && this._connectedAidsByChannel.TryGetValue(channel, out result);
        }

        /// <summary>
        /// Clears the object, disconnecting it from the aids and clearing the channel map
        /// </summary>
        public void Clear()
        {
            // Disposal has to come before Clear, because the connections can no longer be reached
            // once the map is empty.
            foreach (var connection in _connectedAidsByChannel.Values) {
                connection.Dispose();
            }

            _connectedAidsByChannel.Clear();
        }

        /// <summary>
        /// Adds device connection information to the channel map
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="aid"></param>
        private void Add(ulong channel, IBluetoothConnection aid)
        {
            IBluetoothConnection exists;
            // Dictionary.Add throws on a duplicate key, so an existing entry for the channel is
            // removed first and the new connection takes its place.
            if (_connectedAidsByChannel.TryGetValue(channel, out exists))
            {
                _connectedAidsByChannel.Remove(channel);
            }

            _connectedAidsByChannel.Add(channel, aid);

        }
     }
}
