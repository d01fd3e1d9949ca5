/*
 * Links the app to connected hearing aids over Bluetooth GATT: it reads each aid's characteristics
 * on discovery, turns incoming characteristic updates into typed events per side, and writes
 * volume, tinnitus, noise-control and memory settings back. DiscoverServices leads into
 * ReadAndHandleAidInformation, which reads every characteristic first and then runs the handlers.
 * Later notifications arrive through HandleCharacteristicUpdated and are routed by characteristic.
 * Per-side audio and tinnitus state is cached in Pair objects; both device reads and app writes
 * change that cache in place. Memory work is delegated to an AndroidMemoryLiaison, and signal
 * strength is polled on a timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Zenrovio.Programming.Communication;
using evlaLio.Bluetooth.Android;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{
    /// <summary>
    /// Serves three interfaces from one object, so the same cached per-side state backs reads,
    /// writes and notification handling.
    /// </summary>
    class PeripheralDataExchange : IPeripheralDataExchange, IHandlePeripheralEvents, IAidCharacteristicSource
    {

        public event EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged;
        public event EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged;
        public event EventHandler<StringCharacteristicEventArgs> AidIDChanged;
        public event EventHandler<StringCharacteristicEventArgs> OtherHAIdChanged;
        public event EventHandler<IntCharacteristicEventArgs> VolumeChanged;
        public event EventHandler<TinnitusLevelEventArgs> TinnitusLevelChanged;
        public event EventHandler<SideEventArgs> NeedSideRetrieved;
        public event EventHandler<SideEventArgs> AidDiscovered;
        public event EventHandler<EventArgs> ConnectedToMoreThanTwoZenrovioHearingAids;
        /// <summary>
        /// Forwards subscriptions straight to the memory liaison, so handlers attach to the
        /// liaison's own event and this class never raises it.
        /// </summary>
        public event EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged
        {
            add { _memoryLiaison.ActiveMemoryIndexChanged += value; }
            remove { _memoryLiaison.ActiveMemoryIndexChanged -= value; }
        }

        /// <summary>
        /// Also passed through to the memory liaison; write failures come from there, not from this
        /// class.
        /// </summary>
        public event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed
        {
            add { _memoryLiaison.ActiveMemoryWriteFailed += value; }
            remove { _memoryLiaison.ActiveMemoryWriteFailed -= value; }
        }

        public event EventHandler<IntCharacteristicEventArgs> StreamingChanged;
        public event EventHandler<StringCharacteristicEventArgs> ManufacturerChanged;
        public event EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged;
        public event EventHandler<IntCharacteristicEventArgs> DefaultVolumeReceived;
        public event EventHandler<IntCharacteristicEventArgs> DefaultTinnitusLevelReceived;
        public event EventHandler<IntListEventArgs> TinnitusMemoryEnabled;

        # region Private fields
        /// <summary>
        /// Supplies the connected peripherals, the side of each one, and peripheral lookup by side;
        /// every read, write and event in this class goes through it.
        /// </summary>
        readonly IConnectPeripherals _peripheralConnector;
        private IMemoryLiaison _memoryLiaison;
        /// <summary>
        /// Null when polling is off; CreateTimer and DisableTimer keep at most one live timer in
        /// this field.
        /// </summary>
        System.Timers.Timer _rssiPollingTimer;

        /// <summary>
        /// Cached audio settings per fitting side. Writes change only one field and then send the
        /// whole cached state, so the other fields keep their last read or written values.
        /// </summary>
        readonly Pair<AudioConfigInfo> _audioConfigInfo;
        readonly Pair<TinnitusConfigInfo> _tinnitusConfigInfo;
        readonly HearingAidIdResolver _hearingAidIdResolver;

        /// <summary>
        /// Guards haInfoRequestedOnSide, because version reads for the two sides may run
        /// concurrently.
        /// </summary>
        readonly object haInfoRequestedOnSideLock;
        /// <summary>
        /// Records whether the HaInfo request was already sent for a side. Only Left and Right keys
        /// exist, so any other Side value throws KeyNotFoundException.
        /// </summary>
        readonly Dictionary<Side, bool> haInfoRequestedOnSide;

        readonly object haInfoBytesLock;
        /// <summary>
        /// Per-side buffer that gathers HaInfo bytes across several notifications until the length
        /// in the first byte is met.
        /// </summary>
        readonly Dictionary<Side, List<byte>> haInfoBytes;
        /// <summary>
        /// Holds the first firmware version byte. One field serves both sides, so it keeps the
        /// value from whichever aid was read most recently.
        /// </summary>
        private int _versionPlatform;

        #endregion

        /// <summary>
        /// Builds both per-side caches with fresh objects before any read, so handlers and writes
        /// never meet a missing entry for Left or Right.
        /// </summary>
        public PeripheralDataExchange(IConnectPeripherals peripheralConnector)
        {
            _audioConfigInfo = new Pair<AudioConfigInfo>();
            _tinnitusConfigInfo = new Pair<TinnitusConfigInfo>();

            haInfoRequestedOnSideLock = new object();
            haInfoRequestedOnSide = new Dictionary<Side, bool>()
            {
                { Side.Left, false },
                { Side.Right, false }
            };

            haInfoBytesLock = new object();
            haInfoBytes = new Dictionary<Side, List<byte>>()
            {
                { Side.Left, new List<byte>()},
                { Side.Right, new List<byte>()}
            };

            _peripheralConnector = peripheralConnector;
            // The liaison gets the same connector, so memory reads and writes reach the same
            // peripherals as the rest of this class.
            _memoryLiaison = new AndroidMemoryLiaison(_peripheralConnector);
            _audioConfigInfo[FittingSide.Right] = new AudioConfigInfo();
            _audioConfigInfo[FittingSide.Left] = new AudioConfigInfo();
            _tinnitusConfigInfo[FittingSide.Right] = new TinnitusConfigInfo();
            _tinnitusConfigInfo[FittingSide.Left] = new TinnitusConfigInfo();
            _hearingAidIdResolver = new HearingAidIdResolver();

        }
            
        #region Interface IPeripheralDataExchange		

        public System.Collections.ObjectModel.ReadOnlyCollection<Zenrovio.Programming.Communication.IBluetoothConnection> ConnectedPeripherals
        {
            get
            {
                // Wraps the connector's list in a new read-only view on each call, so callers
                // cannot add or remove peripherals through it.
                return new System.Collections.ObjectModel.ReadOnlyCollection<Zenrovio.Programming.Communication.IBluetoothConnection>(_peripheralConnector.ConnectedPeripherals);
            }
        }

        /// <summary>
        /// Returns false after disconnecting every peripheral when the connector reports an invalid
        /// number of aids. Otherwise it reads and handles all of this aid's characteristics and
        /// returns true. Exceptions are logged and passed on, including HearingAidNotPairException
        /// from the pair check.
        /// </summary>
        public bool DiscoverServices(Zenrovio.Programming.Communication.IBluetoothConnection peripheral)
        {
            var success = true;
            Logger.Debug("Inside DiscoverServices***");
            try
            {
                if (!_peripheralConnector.IsThereAValidNumberOfConnectedZenrovioHearingAids())
                {
                    Logger.Error("More than two zenrovio aids connected");
                    _peripheralConnector.DisconnectFromAllPeripherals();
                    success = false;
                    return success;
                }

                ReadAndHandleAidInformation(peripheral);
            }
            catch (HearingAidNotPairException hearingAidNotPairEx)
            {
                Logger.Error("Exception in PeripheralDataExchange.DiscoverServices " + hearingAidNotPairEx.Message + hearingAidNotPairEx.StackTrace);
                throw hearingAidNotPairEx;
            }
            catch (Exception exception)
            {
                Logger.Error("Exception in PeripheralDataExchange.DiscoverServices " + exception.Message + exception.StackTrace);
                throw exception;
            }

            return success;
        }

        /// <summary>
        /// Resets the displayed state for a side that dropped out: battery 0 and the empty signal
        /// strength constant.
        /// </summary>
        public void UpdateBasicInfoForDisconnect(Side side)
        {
            this.BatteryLevelChanged.SafeInvoke(this, new IntCharacteristicEventArgs(side, 0));
            this.SignalStrengthChanged.SafeInvoke(this, new IntCharacteristicEventArgs(side, Constants.EmptySignalStrength));

        }

        public void ClearPendingActions()
        {
            _memoryLiaison.ClearPendingTasks();
        }

        /// <summary>
        /// Takes one reading at once and then starts the repeating timer, so the first value does
        /// not wait a full interval.
        /// </summary>
        public void StartListeningForRSSI()
        {
            AlertRSSI();

            CreateTimer();
        }

        public void StopListeningForRSSI()
        {
            DisableTimer();
        }

        /// <summary>
        /// Stopping and disposing before nulling releases the timer, and the null check lets this
        /// run any number of times.
        /// </summary>
        private void DisableTimer()
        {
            if (_rssiPollingTimer != null)
            {
                _rssiPollingTimer.Stop();
                _rssiPollingTimer.Dispose();
                _rssiPollingTimer = null;
            }
        }

        /// <summary>
        /// Calls DisableTimer first, so calling start twice cannot leave two timers firing.
        /// </summary>
        private void CreateTimer()
        {
            DisableTimer();

            // Create Timer
            _rssiPollingTimer = new System.Timers.Timer(2220);
            _rssiPollingTimer.Elapsed += HandleRSSITimerElapsed;
            _rssiPollingTimer.Start();
        }

        void HandleRSSITimerElapsed(object sender, ElapsedEventArgs e)
        {
            AlertRSSI();
        }

        /// <summary>
        /// Starts one task per connected peripheral so a slow RSSI read on one aid does not hold up
        /// the other. SignalStrengthChanged is therefore raised on background threads, possibly for
        /// both sides at once.
        /// </summary>
        private void AlertRSSI()
        {

            foreach (var p in this.ConnectedPeripherals)
            {
                Task.Factory.StartNew(() =>
                {
                    var val = p.ReadRemoteRssi();

                    this.SignalStrengthChanged.SafeInvoke(this, new IntCharacteristicEventArgs(_peripheralConnector.GetPeripheralSide(p), val));

                });

            }

        }

        public void ListenForRSSI(Zenrovio.Programming.Communication.IBluetoothConnection peripheral)
        {
        }

        /// <summary>
        /// A value of 0 means mute: the stored volume becomes returnLevel and MuteState becomes 1.
        /// For example, value 0 with returnLevel 7 writes volume 7 muted, while value 5 writes
        /// volume 5 unmuted. The whole cached audio state for the side is then written to the aid.
        /// </summary>
        public void WriteDeviceVolume(int value, Side side, int returnLevel)
        {
            Logger.EnterMethod();
            Logger.Debug(string.Format("Write volume characteristic to: {0} for side: {1}", value, side.ToString()));
            Console.WriteLine(string.Format("Write volume characteristic to: {0} for side: {1}", value, side.ToString()));
            Console.WriteLine("Return Level is " + returnLevel);
            var audioInfo = _audioConfigInfo[side.ToFS()];
            audioInfo.Volume = (value == 0) ? returnLevel : value;
            audioInfo.MuteState = (value == 0) ? 1 : 0;

            _peripheralConnector.GetPeripheral(side).WriteCharacteristic(Constants.AudioConfiguration, audioInfo.GetBytesToWrite);
            Logger.ExitMethod();
        }

        /// <summary>
        /// When muteState is 1 the stimulus level written is returnLevel instead of level. For
        /// example, mute 1, level 3, returnLevel 6 stores level 6. Any other muteState stores level
        /// as given.
        /// </summary>
        public void WriteTinnitusLevel(int muteState, int level, int returnLevel, Side side)
        {
            Logger.EnterMethod();
            Logger.Debug(string.Format("Write tinnitus level to: {0} for side: {1}", level, side.ToString()));
            Logger.Debug("Return Level is " + returnLevel);
            Logger.Debug("Mute State is " + muteState);
            var tinnitusInfo = _tinnitusConfigInfo[side.ToFS()];
            tinnitusInfo.MuteState = muteState;
            tinnitusInfo.StimulusLevel = (muteState == 1) ? returnLevel : level;

            _peripheralConnector.GetPeripheral(side).WriteCharacteristic(Constants.TinnitusConfig, tinnitusInfo.GetBytesToWrite);
            Logger.ExitMethod();
        }

        public void ReadAudioCharacteristic(Side side)
        {
        }

        /// <summary>
        /// Updates each connected side's cached audio state and writes it, then raises
        /// NoiseControlChanged for that side at once without waiting for the aid to confirm.
        /// </summary>
        public void WriteNoiseControlToAllSides(bool isOn)
        {
            Logger.Debug("in PeripheralDataExchange.WriteNoiseControlToAllSides value is " + isOn);
            foreach (var peripheral in ConnectedPeripherals)
            {
                var side = _peripheralConnector.GetPeripheralSide(peripheral);
                var audioInfo = _audioConfigInfo[side.ToFS()];
                audioInfo.NoiseControl = isOn;
                peripheral.WriteCharacteristic(Constants.AudioConfiguration, audioInfo.GetBytesToWrite);
                this.NoiseControlChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(side, audioInfo.NoiseControl));
            }
        }

        public Task<bool> WriteActiveMemoryToAllPeripherals(int memoryID, bool raiseChangeEvents)
        {
            return _memoryLiaison.WriteActiveMemoryToAllPeripherals(memoryID, raiseChangeEvents);
        }

        public Task WriteCustomMemoryNameToAllPeripherals(string memoryName)
        {
            return _memoryLiaison.WriteCustomMemoryNameToAllPeripherals(memoryName);
        }

        /// <summary>
        /// Does nothing when no peripheral is connected on that side; otherwise the liaison reads
        /// the memories and reports through progress.
        /// </summary>
        public async Task GetAllMemories(Side side, IProgress<MemoryProgress> progress)
        {
            var peripheral = _peripheralConnector.GetPeripheral(side);
            if (peripheral != null)
            {
                await _memoryLiaison.GetAllMemories(peripheral, progress);
            }
        }

        /// <summary>
        /// Returns an empty string instead of failing when no peripheral is connected on that side.
        /// </summary>
        public async Task<string> GetSelectedProgramName(int memoryIndex, Side side)
        {
            var peripheral = _peripheralConnector.GetPeripheral(side);
            if (peripheral != null)
            {
                var name = await _memoryLiaison.GetSelectedProgramName(memoryIndex, peripheral);
                return name;
            }
            return string.Empty;
        }

        public void RaiseNeedSideRetrieved(Side side)
        {
            /* Android does not raise this */
        }

        public void ReadStreamingStatus()
        {
        }

        /// <summary>
        /// Dispatches an incoming notification by characteristic; each branch returns, so one
        /// update reaches at most one handler. Updates with a null connection are dropped.
        /// </summary>
        public void HandleCharacteristicUpdated(IBluetoothConnection connection,
            CharacteristicUpdatedEventArgs e)
        {
            if (null != connection)
            {
                // Tunnel traffic: data one aid sends on CPF_TX is written to the other aid's
                // CPF_RX. The target is the first connected peripheral whose ToString differs from
                // the sender address. Write failures are only logged, and with a single aid
                // connected the data is dropped.
                if (e.Characteristic.IsCharacteristic(Constants.Encapsulated_CPF_TX))
                {
                    var secondDevice = _peripheralConnector.ConnectedPeripherals.FirstOrDefault(x => x.ToString() != e.Address);
                    if (secondDevice != null)
                    {
                        Logger.Debug("EPE Tunnel sending data from address " + e.Address);
                        Logger.Debug(WriteBytes(e.Data));
                        try
                        {
                            secondDevice.WriteCharacteristic(Constants.Encapsulated_CPF_RX, e.Data);
                        }
                        catch (Exception)
                        {
                            Logger.Debug("Exception thrown when attempting to send data over EPE Tunnel.");
                        }

                    }
                    return;
                }
                if (e.Characteristic.IsCharacteristic(Constants.BatteryLevelUUID))
                {
                    HandleBatteryCharacteristicUpdated(connection, e.Data);
                    return;
                }
                if (e.Characteristic.IsCharacteristic(Constants.AudioConfiguration))
                {
                    HandleAudioConfigurationCharacteristicUpdated(connection, e.Data);
                    return;
                }
                // Platforms below TeslaPlatform get the new memory index relayed to the other aid.
                // Newer ones hand it to the liaison tagged with this aid's side. This depends on
                // _versionPlatform having been set by an earlier firmware read.
                if (e.Characteristic.IsCharacteristic(Constants.MemorySelection))
                {
                    if (this._versionPlatform < Constants.TeslaPlatform)
                    {
                        _memoryLiaison.RelayActiveMemoryUpdateToOtherPeripheral(connection, e.Data.GetIntValueFromByteArray());
                    }
                    else
                    {
                        _memoryLiaison.MemorySelectionCharacteristicUpdated(connection, new IntCharacteristicEventArgs(_peripheralConnector.GetPeripheralSide(connection), e.Data.GetIntValueFromByteArray()));
                    }

                    return;
                }
                if (e.Characteristic.IsCharacteristic(Constants.TinnitusConfig))
                {
                    HandleTinnitusConfigurationCharacteristicUpdated(connection, e.Data);
                    return;
                }

                // HaInfo replies can span several notifications, so bytes are appended per side
                // under the lock and the event is raised once the length prefix is met.
                if (e.Characteristic.IsCharacteristic(Constants.HaInfoUUID))
                {
                    lock (haInfoBytesLock)
                    {
                        var side = _peripheralConnector.GetPeripheralSide(connection);
                        var data = haInfoBytes[side];
                        data.AddRange(e.Data);

                        // Once we have all of the expected number of bytes, signal off.
                        if (data.Any() && data.Count == data[0] + 1) // First byte says how many bytes to expect
                        {
                            this.HaInfoChanged.SafeInvoke(this, new HaInfoEventArgs(side, data.Skip(1).ToList()));
                        }
                    }

                    Logger.Debug("HA Info characteristic read: ");
                    foreach (var b in e.Data)
                    {
                        Logger.Debug(Convert.ToString(b));
                    }
                }
            }
        }

        /// <summary>
        /// Formats bytes as lowercase two-digit hex inside braces for logging. For example, 0x0A
        /// and 0xFF give "{ 0a ff }"; null gives an empty string.
        /// </summary>
        private string WriteBytes(byte[] bytesIn)
        {
            if (bytesIn == null)
            {
                return string.Empty;
            }

            var sb = string.Empty;
            sb += "{ ";
            foreach (var b in bytesIn)
            {
                sb += b.ToString("x2");
                sb += " ";
            }
            sb += "}";

            return sb.ToString();
        }

        #endregion

        #region private API

        /// <summary>
        /// Reads every characteristic before handling any, so each handler works from the same
        /// snapshot. Side handling runs first, and the aid's own id is stored before
        /// HandleOtherHearingAidIdRead checks the pair. If that check throws, the handlers after it
        /// do not run. This memory selection goes straight to the liaison whatever the platform
        /// version.
        /// </summary>
        private void ReadAndHandleAidInformation(Zenrovio.Programming.Communication.IBluetoothConnection peripheral)
        {
            var sideBytes = peripheral.ReadCharacteristic(Constants.Side);
            var hearingAidIdBytes = peripheral.ReadCharacteristic(Constants.HearingAidIdUUID);
            var otherHAIdBytes = peripheral.ReadCharacteristic(Constants.OtherHearingAidIdUUID);
            var audioConfigurationBytes = peripheral.ReadCharacteristic(Constants.AudioConfiguration);
            var tinnitusConfigBytes = peripheral.ReadCharacteristic(Constants.TinnitusConfig);
            var haConfigBytes = peripheral.ReadCharacteristic(Constants.HAConfiguration);
            var memorySelectionBytes = peripheral.ReadCharacteristic(Constants.MemorySelection);
            var batteryLevelBytes = peripheral.ReadCharacteristic(Constants.BatteryLevelUUID);
            var versionBytes = peripheral.ReadCharacteristic(Constants.FirmwareVersionNumber);
            // The manufacturer name is read from the Device Information service, which is given
            // explicitly here, unlike the other reads.
            var manufacturerNameBytes = peripheral.ReadCharacteristic(Constants.ManufacturerNameCharacteristic, Constants.DeviceInformationService);

            HandleSideRead(peripheral, sideBytes);
            HandleHearingAidIdRead(peripheral, hearingAidIdBytes);
            HandleOtherHearingAidIdRead(peripheral, otherHAIdBytes);
            HandleAudioConfigurationCharacteristicUpdated(peripheral, audioConfigurationBytes);
            HandleTinnitusConfigurationCharacteristicUpdated(peripheral, tinnitusConfigBytes);
            HandleHAConfigurationCharacteristicUpdated(peripheral, haConfigBytes);
            _memoryLiaison.MemorySelectionCharacteristicUpdated(peripheral, new IntCharacteristicEventArgs(_peripheralConnector.GetPeripheralSide(peripheral), memorySelectionBytes.GetIntValueFromByteArray()));
            HandleBatteryCharacteristicUpdated(peripheral, batteryLevelBytes);
            HandleFirmwareVersionChanged(peripheral, versionBytes);
            HandleManufacturerNameRead(peripheral, manufacturerNameBytes);

        }

        private void HandleSideRead(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] data)
        {
            // Enum.ToObject does not validate, so a byte with no matching Side member still
            // produces a Side value.
            var side = (Side)System.Enum.ToObject(typeof(Side), data.GetIntValueFromByteArray());
            Logger.Debug("Inside HandleSideRead: Side - " + side.ToString());

            // Registers this connection under the side it reported; AidDiscovered is raised from
            // the callback the connector runs.
            _peripheralConnector.AddSide(connection, side, () =>
            {
                this.AidDiscovered(this, new SideEventArgs(side));
            });
        }

        private void HandleManufacturerNameRead(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] data)
        {
            Logger.Debug("ManufacturerNameCharacteristic value is " + data.GetStringValueFromByteArray());

            this.ManufacturerChanged.SafeInvoke(this,
                new StringCharacteristicEventArgs(_peripheralConnector.GetPeripheralSide(connection), data.GetStringValueFromByteArray()));
        }

        private void HandleBatteryCharacteristicUpdated(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] data)
        {
            Logger.Debug("In BatteryCharacteristicUpdated, value is " + data.GetIntValueFromByteArray());
            var side = _peripheralConnector.GetPeripheralSide(connection);
             
            this.BatteryLevelChanged.SafeInvoke(this, new IntCharacteristicEventArgs(side, data.GetIntValueFromByteArray()));
        }

        /// <summary>
        /// Returns without raising anything when the read gave no data. Otherwise it takes the
        /// default mic volume and default tinnitus level from fixed byte positions, and turns the
        /// tinnitus enable bitmask into a list of memory indices.
        /// </summary>
        private void HandleHAConfigurationCharacteristicUpdated(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] haConfigBytes)
        {
            if (haConfigBytes == null)
            {
                return;
            }
            var side = _peripheralConnector.GetPeripheralSide(connection);
            this.DefaultVolumeReceived.Invoke(this,
                new IntCharacteristicEventArgs(side, haConfigBytes[Constants.IndexDefaultMicVolume]));

            this.DefaultTinnitusLevelReceived.Invoke(this,
                new IntCharacteristicEventArgs(side, haConfigBytes[Constants.IndexDefaultTinnitusStimulusLevel]));

            var enabledMemoryIndices = haConfigBytes.GetTinnitusEnabledIndicesFromNSData(Constants.IndexTinnitusEnableBitMask);
            this.TinnitusMemoryEnabled.SafeInvoke(this,
                new IntListEventArgs(side, enabledMemoryIndices));

        }

        private void HandleTinnitusConfigurationCharacteristicUpdated(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] tinnitusConfigBytes)
        {
            if (tinnitusConfigBytes == null)
            {
                Logger.Debug("in TinnitusConfigurationCharacteristicUpdated. tinnitusConfigBytes are null");
                return;
            }
            var side = _peripheralConnector.GetPeripheralSide(connection);
            var tinnitusInfo = _tinnitusConfigInfo[side.ToFS()];
            // The side's cached tinnitus state is overwritten from the device, so the next
            // WriteTinnitusLevel starts from these values.
            tinnitusInfo.SetStateFromByteData(tinnitusConfigBytes);
            Logger.Debug(String.Format("in TinnitusConfigurationCharacteristicUpdated. Mute State is {0}, stimulus level is {1},  side is {2}", tinnitusInfo.MuteState, tinnitusInfo.StimulusLevel, side.ToString()));

            TinnitusLevelChanged.Invoke(this, new TinnitusLevelEventArgs(side, tinnitusInfo.StimulusLevel, tinnitusInfo.MuteState));
        }

        /// <summary>
        /// Refreshes the side's cached audio state from the device bytes before raising events, so
        /// later writes start from what the aid reported.
        /// </summary>
        private void HandleAudioConfigurationCharacteristicUpdated(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] audioConfigBytes)
        {
            var side = _peripheralConnector.GetPeripheralSide(connection);
            var audioInfo = _audioConfigInfo[side.ToFS()];
            audioInfo.SetStateFromByteData(audioConfigBytes);
            Logger.Debug(String.Format("in AudioConfigurationCharacteristicUpdated. Mute State is {0}, mic volume is {1}, side is {2}, noiseControl is {3}", audioInfo.MuteState, audioInfo.Volume, side.ToString(), audioInfo.NoiseControl));

            // When muted, listeners get a volume of 0 in MuteReceivedEventArgs, with the stored
            // volume carried along so it can be restored on unmute.
            if (audioInfo.MuteState == 1)
            {
                VolumeChanged.Invoke(this, new MuteReceivedEventArgs(side, 0, audioInfo.Volume));
            }
            else
            {
                VolumeChanged.Invoke(this, new IntCharacteristicEventArgs(side, audioInfo.Volume));
            }

            // Noise control is reported only when AudioConfigInfo says it is supported; this is a
            // static flag, so it applies to both sides alike.
            if (AudioConfigInfo.SupportsNoiseControl)
            {
                NoiseControlChanged.Invoke(this, new BoolCharacteristicEventArgs(side, audioInfo.NoiseControl));
            }
        }

        private void HandleHearingAidIdRead(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] data)
        {
            var side = _peripheralConnector.GetPeripheralSide(connection);

            var aidID = data.GetStringValueFromByteArray();
            // Stores this aid's own id in the resolver, which later compares it with the other-aid
            // ids to decide whether the two aids form a pair.
            _hearingAidIdResolver.SetHearingAidId(side.ToFS(), aidID);

            Logger.Debug("Inside HandleHearingAidIdRead: string - " + aidID);
            this.AidIDChanged.Invoke(this, new StringCharacteristicEventArgs(side, aidID));
        }

        private void HandleOtherHearingAidIdRead(Zenrovio.Programming.Communication.IBluetoothConnection connection, byte[] data)
        {
            var side = _peripheralConnector.GetPeripheralSide(connection);
            var aidID = data.GetStringValueFromByteArray();

            _hearingAidIdResolver.SetOtherHearingAidId(side.ToFS(), aidID);

            // Throwing here stops ReadAndHandleAidInformation, and DiscoverServices logs the
            // exception and passes it on, so an aid that fails the pair check is not fully set up.
            if (!_hearingAidIdResolver.IsAPair())
            {
                /*Applications should no longer allow hearing aids that are not a pair*/

                throw new HearingAidNotPairException("Hearing Aids Are not a Pair. Please take your hearing aids back to your provider");
            }

            Logger.Debug("Inside HandleOtherHearingAidIdRead: side - " + side.ToString());
            this.OtherHAIdChanged.Invoke(this, new StringCharacteristicEventArgs(side, aidID));
        }

        private void HandleFirmwareVersionChanged(IBluetoothConnection connection, byte[] data)
        {
            foreach (var b in data)
            {
                Logger.Debug(Convert.ToString(b));
            }
            var side = _peripheralConnector.GetPeripheralSide(connection);
            // Only the first version byte is kept, as the platform number that later picks the
            // memory selection path in HandleCharacteristicUpdated.
            _versionPlatform = data[0];

            Logger.Debug($"Version info is {_versionPlatform}");

            this.VersionChanged.SafeInvoke(this, new CharacteristicEventArgs<byte[]>(_peripheralConnector.GetPeripheralSide(connection), data));
            // The flag is set inside the lock before the request, so concurrent version reads for
            // one side send at most one HaInfo request per side for the life of this object.
            lock (haInfoRequestedOnSideLock)
            {
                if (!haInfoRequestedOnSide[side])
                {
                    haInfoRequestedOnSide[side] = true; // Set this to happen only once per side per app run
                    RequestHaInfoCharacteristic(connection);
                }
            }
        }

        /// <summary>
        /// Sends a single byte 1 to the HaInfo characteristic, unless the persisted HaveReadTierKey
        /// flag is already true. HaInfo bytes that arrive afterwards are gathered in
        /// HandleCharacteristicUpdated.
        /// </summary>
        private void RequestHaInfoCharacteristic(IBluetoothConnection peripheral)
        {
            /* Ensures only do this if read tier has not been read must request in certain section */
            if (!PersistentApplicationDefaults.GetBoolForKey(evlaLio.Common.Constants.HaveReadTierKey))
            {
                var bytes = new byte[] {1};
                peripheral.WriteCharacteristic(Constants.HaInfoUUID, bytes);
            }
        }

        /// <summary>
        /// True only when exactly one retrieved peripheral is connected and the given other-aid id
        /// is non-empty.
        /// </summary>
        private bool AreWeConnectedToOneAidThatHasAnOtherAidIdSet(string otherAidId)
        {
            return _peripheralConnector.NumberOfRetrievedConnectedPeripherals == 1
                   && !string.IsNullOrEmpty(otherAidId);
        }

        /// <summary>
        /// True only when exactly one retrieved peripheral is connected and the given other-aid id
        /// is null or empty.
        /// </summary>
        private bool AreWeConnectedToOneUnpairedAid(string otherAidId)
        {
            return _peripheralConnector.NumberOfRetrievedConnectedPeripherals == 1
                   && string.IsNullOrEmpty(otherAidId);
        }


        #endregion

        #region Interface IAidCharacteristicSource
        /// <summary>
        /// Raised with the full firmware version bytes each time a version is read, before the
        /// HaInfo request is considered.
        /// </summary>
        public event EventHandler<CharacteristicEventArgs<byte[]>> VersionChanged;
        /// <summary>
        /// Raised once a side's HaInfo buffer reaches its declared length; the payload excludes the
        /// length byte.
        /// </summary>
        public event EventHandler<HaInfoEventArgs> HaInfoChanged;
        #endregion
    }
}
