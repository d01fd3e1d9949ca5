/*
 * Gives the app a single object for Bluetooth hearing-aid work by wrapping an
 * AndroidPeripheralConnector and the data exchange it exposes. The constructor builds the
 * connector from an Android Handler and captures its PeripheralDataExchange once. Every method
 * except ResetConnectionSpeed forwards to one of those two objects. Most events use custom
 * accessors that attach or detach subscribers directly on the connector or the exchange, so this
 * object keeps no handler list for them. Connection-level calls and events go to the connector;
 * characteristic reads, writes and their events go to the exchange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.OS;
using evlaLio.Common;
using Zenrovio.Programming.Communication;

namespace evlaLio.Bluetooth
{
    /// <summary>
    /// Implements four interfaces at once, so callers that hold any one of them reach the same
    /// connector and exchange pair.
    /// </summary>
    public class BluetoothDataManager : IAidCharacteristicSource, IBluetooth, IConnect, IPeripheralProvider
    {
        /// <summary>
        /// Created by the constructor and owned here; source of connection state, peripheral lookup
        /// and connection events.
        /// </summary>
        private IConnectPeripherals _peripheralConnector;
        /// <summary>
        /// Captured once from the connector in the constructor; every subscription and call made
        /// through this field goes to that same instance.
        /// </summary>
        private IPeripheralDataExchange _peripheralDataExchange;

        /// <summary>
        /// Add and remove go straight to the exchange's event. Unsubscribing therefore needs the
        /// same delegate instance, and the sender that handlers receive is whatever the exchange
        /// passes, which need not be this manager.
        /// </summary>
        public event EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged
        {
            add
            {
                _peripheralDataExchange.BatteryLevelChanged += value;
            }
            remove
            {
                _peripheralDataExchange.BatteryLevelChanged -= value;
            }
        }

        /// <summary>
        /// Same forwarding pattern as BatteryLevelChanged; nothing is stored on this object.
        /// </summary>
        public event EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged
        {
            add
            {
                _peripheralDataExchange.SignalStrengthChanged += value;
            }
            remove
            {
                _peripheralDataExchange.SignalStrengthChanged -= value;
            }
        }

        public event EventHandler<StringCharacteristicEventArgs> AidIDChanged
        {
            add
            {
                _peripheralDataExchange.AidIDChanged += value;
            }
            remove
            {
                _peripheralDataExchange.AidIDChanged -= value;
            }
        }

        public event EventHandler<StringCharacteristicEventArgs> OtherHAIdChanged
        {
            add
            {
                _peripheralDataExchange.OtherHAIdChanged += value;
            }
            remove
            {
                _peripheralDataExchange.OtherHAIdChanged -= value;
            }
        }

        public event EventHandler<IntCharacteristicEventArgs> VolumeChanged
        {
            add
            {
                _peripheralDataExchange.VolumeChanged += value;
            }
            remove
            {
                _peripheralDataExchange.VolumeChanged -= value;
            }
        }

        /// <summary>
        /// Forwards like its neighbours, but with TinnitusLevelEventArgs rather than the shared
        /// characteristic argument types.
        /// </summary>
        public event EventHandler<TinnitusLevelEventArgs> TinnitusLevelChanged
        {
            add
            {
                _peripheralDataExchange.TinnitusLevelChanged += value;
            }
            remove
            {
                _peripheralDataExchange.TinnitusLevelChanged -= value;
            }
        }

        public event EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged
        {
            add
            {
                _peripheralDataExchange.NoiseControlChanged += value;
            }
            remove
            {
                _peripheralDataExchange.NoiseControlChanged -= value;
            }
        }

        public event EventHandler<SideEventArgs> AidDiscovered
        {
            add
            {
                _peripheralDataExchange.AidDiscovered += value;
            }
            remove
            {
                _peripheralDataExchange.AidDiscovered -= value;
            }
        }

        /// <summary>
        /// Handlers are attached to the exchange's ActiveMemoryIndexChanged; which changes reach
        /// them is decided there.
        /// </summary>
        public event EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged
        {
            add
            {
                _peripheralDataExchange.ActiveMemoryIndexChanged += value;
            }
            remove
            {
                _peripheralDataExchange.ActiveMemoryIndexChanged -= value;
            }
        }

        /// <summary>
        /// Forwarded as is; no count of connected aids is checked in this class.
        /// </summary>
        public event EventHandler<EventArgs> ConnectedToMoreThanTwoZenrovioHearingAids
        {
            add
            {
                _peripheralDataExchange.ConnectedToMoreThanTwoZenrovioHearingAids += value;
            }
            remove
            {
                _peripheralDataExchange.ConnectedToMoreThanTwoZenrovioHearingAids -= value;
            }
        }

        /// <summary>
        /// A field-like event, unlike the others: its subscriber list lives on this object instead
        /// of being handed to the connector or the exchange.
        /// </summary>
        public event EventHandler<FirmwareVersionEventArgs> FirmwareVersionErrorOccurred;

        public event EventHandler<HaInfoEventArgs> HaInfoChanged
        {
            add
            {
                _peripheralDataExchange.HaInfoChanged += value;
            }
            remove
            {
                _peripheralDataExchange.HaInfoChanged -= value;
            }
        }

        public event EventHandler<SideEventArgs> NeedSideRetrieved
        {
            add
            {
                _peripheralDataExchange.NeedSideRetrieved += value;
            }
            remove
            {
                _peripheralDataExchange.NeedSideRetrieved -= value;
            }
        }

        public event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed
        {
            add
            {
                _peripheralDataExchange.ActiveMemoryWriteFailed += value;
            }
            remove
            {
                _peripheralDataExchange.ActiveMemoryWriteFailed -= value;
            }
        }

        /// <summary>
        /// From here, connection-related events attach to the connector rather than the exchange.
        /// Each remove targets the same object as its add, so a handler never ends up detached from
        /// the wrong source.
        /// </summary>
        public event EventHandler<SideEventArgs> AidDisconnected
        {
            add
            {
                _peripheralConnector.AidDisconnected += value;
            }
            remove
            {
                _peripheralConnector.AidDisconnected -= value;
            }
        }

        public event EventHandler<ErrorMessageEventArgs> BluetoothErrorOccurred
        {
            add
            {
                _peripheralConnector.BluetoothErrorOccurred += value;
            }
            remove
            {
                _peripheralConnector.BluetoothErrorOccurred -= value;
            }
        }

        public event EventHandler<EventArgs> BluetoothPoweredOn
        {
            add
            {
                _peripheralConnector.BluetoothPoweredOn += value;
            }
            remove
            {
                _peripheralConnector.BluetoothPoweredOn -= value;
            }
        }

        public event EventHandler<ErrorMessageEventArgs> BluetoothIsNotWorkingErrorOccurred
        {
            add
            {
                _peripheralConnector.BluetoothIsNotWorkingErrorOccurred += value;
            }
            remove
            {
                _peripheralConnector.BluetoothIsNotWorkingErrorOccurred -= value;
            }
        }

        /// <summary>
        /// Forwarded to the connector, even though characteristic failures seen elsewhere can also
        /// lead to this request.
        /// </summary>
        public event EventHandler<NoAidsRetrievedEventArgs> NeedAllAidsRetrieved
        {
            add
            {
                _peripheralConnector.NeedAllAidsRetrieved += value;
            }
            remove
            {
                _peripheralConnector.NeedAllAidsRetrieved -= value;
            }
        }

        /// <summary>
        /// Back to the exchange: streaming status comes from characteristic data, not from the
        /// connection layer.
        /// </summary>
        public event EventHandler<IntCharacteristicEventArgs> StreamingChanged
        {
            add
            {
                _peripheralDataExchange.StreamingChanged += value;
            }
            remove
            {
                _peripheralDataExchange.StreamingChanged -= value;
            }
        }

        public event EventHandler<StringCharacteristicEventArgs> ManufacturerChanged
        {
            add
            {
                _peripheralDataExchange.ManufacturerChanged += value;
            }
            remove
            {
                _peripheralDataExchange.ManufacturerChanged -= value;
            }
        }

        public event EventHandler<IntCharacteristicEventArgs> DefaultVolumeReceived
        {
            add
            {
                _peripheralDataExchange.DefaultVolumeReceived += value;
            }
            remove
            {
                _peripheralDataExchange.DefaultVolumeReceived -= value;
            }
        }

        public event EventHandler<IntCharacteristicEventArgs> DefaultTinnitusLevelReceived
        {
            add
            {
                _peripheralDataExchange.DefaultTinnitusLevelReceived += value;
            }
            remove
            {
                _peripheralDataExchange.DefaultTinnitusLevelReceived -= value;
            }
        }

        public event EventHandler<IntListEventArgs> TinnitusMemoryEnabled
        {
            add
            {
                _peripheralDataExchange.TinnitusMemoryEnabled += value;
            }
            remove
            {
                _peripheralDataExchange.TinnitusMemoryEnabled -= value;
            }
        }

        public event EventHandler<CharacteristicEventArgs<byte[]>> VersionChanged
        {
            add
            {
                _peripheralDataExchange.VersionChanged += value;
            }
            remove
            {
                _peripheralDataExchange.VersionChanged -= value;
            }
        }

        /// <summary>
        /// Connector event again, as are AidsAreNotAPairError and DeviceConnected below.
        /// </summary>
        public event EventHandler<StringEventArgs> AidConnectFailure
        {
            add
            {
                _peripheralConnector.AidConnectFailure += value;
            }
            remove
            {
                _peripheralConnector.AidConnectFailure -= value;
            }
        }

        public event EventHandler<StringEventArgs> AidsAreNotAPairError
        {
            add
            {
                _peripheralConnector.AidsAreNotAPairError += value;
            }
            remove
            {
                _peripheralConnector.AidsAreNotAPairError -= value;
            }
        }

        /// <summary>
        /// Order matters: the connector must exist before its PeripheralDataExchange can be read.
        /// Both fields must be set before any event accessor runs, or the add would dereference
        /// null and throw a NullReferenceException.
        /// </summary>
        public BluetoothDataManager(Handler communicationHandler)
        {
            _peripheralConnector = new AndroidPeripheralConnector(communicationHandler);
            _peripheralDataExchange = _peripheralConnector.PeripheralDataExchange;
        }

        /// <summary>
        /// Only forwards; this class does not track whether Start has run or run twice.
        /// </summary>
        public void Start()
        {
            _peripheralConnector.Start();
        }

        /// <summary>
        /// Returns the connector's list as is, with no copy made here.
        /// </summary>
        public List<string> RetrieveConnectedPeripherals()
        {
            return _peripheralConnector.RetrieveConnectedPeripherals();
        }

        public void PrepareToStartAgain()
        {
            _peripheralConnector.PrepareToStartAgain();
        }

        public void Refresh()
        {
            _peripheralConnector.Refresh();
        }

        public void DisconnectFromAllPeripherals()
        {
            _peripheralConnector.DisconnectFromAllPeripherals();
        }

        /// <summary>
        /// Arguments pass through unchanged. Note that side comes second here but last in
        /// WriteTinnitusLevel.
        /// </summary>
        public void WriteDeviceVolume(int volume, Side side, int returnLevel)
        {
            _peripheralDataExchange.WriteDeviceVolume(volume, side, returnLevel);
        }

        public void WriteTinnitusLevel(int muteState, int level, int returnLevel, Side side)
        {
            _peripheralDataExchange.WriteTinnitusLevel(muteState, level, returnLevel, side);
        }

        /// <summary>
        /// Returns the exchange's task unchanged, so callers get its true/false outcome and any
        /// fault it carries.
        /// </summary>
        public Task<bool> WriteActiveMemoryToAllPeripherals(int activeMemoryIndex, bool raiseChangeEvents)
        {
            return _peripheralDataExchange.WriteActiveMemoryToAllPeripherals(activeMemoryIndex, raiseChangeEvents);
        }

        public Task WriteCustomMemoryNameToAllPeripherals(string memoryName)
        {
            return _peripheralDataExchange.WriteCustomMemoryNameToAllPeripherals(memoryName);
        }

        /// <summary>
        /// Awaits rather than returning the task, so an exception from the exchange surfaces when
        /// the caller awaits this task.
        /// </summary>
        public async Task GetAllMemories(Side side, IProgress<MemoryProgress> progress)
        {
            await _peripheralDataExchange.GetAllMemories(side, progress);
        }

        /// <summary>
        /// Whatever the exchange returns, including an empty string, is passed on as is.
        /// </summary>
        public async Task<string> GetSelectedProgramName(int memoryIndex, Side side)
        {
            return await _peripheralDataExchange.GetSelectedProgramName(memoryIndex, side);
        }

        public void ReadStreamingStatus()
        {
            _peripheralDataExchange.ReadStreamingStatus();
        }

        /// <summary>
        /// Pairs with StopListeningForRSSI; no state on this object records whether listening is
        /// on.
        /// </summary>
        public void StartListeningForRSSI()
        {
            _peripheralDataExchange.StartListeningForRSSI();
        }

        public void StopListeningForRSSI()
        {
            _peripheralDataExchange.StopListeningForRSSI();
        }

        public void WriteNoiseControlToAllSides(bool isOn)
        {
            _peripheralDataExchange.WriteNoiseControlToAllSides(isOn);
        }

        public void ReadAudioCharacteristic(Side side)
        {
            _peripheralDataExchange.ReadAudioCharacteristic(side);
        }

        /// <summary>
        /// The result for a side with no connected aid is whatever the connector returns.
        /// </summary>
        public IBluetoothConnection GetPeripheral(Side side)
        {
            return _peripheralConnector.GetPeripheral(side);
        }

        public Side GetPeripheralSide(IBluetoothConnection peripheral)
        {
            return _peripheralConnector.GetPeripheralSide(peripheral);
        }

        /// <summary>
        /// Evaluated on each access, so every read reaches the connector's current collection.
        /// </summary>
        public ReadOnlyCollection<IBluetoothConnection> ConnectedPeripherals => _peripheralConnector.ConnectedPeripherals;

        public void ResetConnectionSpeed(ConnectionSpeed speed)
        {
            // Copied into a new list first, so the loop runs over a snapshot. Peripherals that
            // connect or disconnect during the loop are not picked up, and the loop is not
            // iterating the connector's live collection.
            var connectedPeripherals = new List<IBluetoothConnection>(ConnectedPeripherals);
            foreach (var peripheral in connectedPeripherals)
            {
                // Only High enables; every other ConnectionSpeed value disables. An exception from
                // one peripheral ends the loop and reaches the caller, leaving later peripherals
                // unchanged.
                if (speed == ConnectionSpeed.High)
                {
                    peripheral.EnableLudicrousSpeed();
                }
                else
                {
                    peripheral.DisableLudicrousSpeed();
                }
            }
        }

        /// <summary>
        /// The address strings go to the connector untouched; no filtering or deduplication happens
        /// here.
        /// </summary>
        public void ConnectToRetrievedPeripherals(IEnumerable<string> address)
        {
            _peripheralConnector.ConnectToRetrievedPeripherals(address);
        }

        /// <summary>
        /// Sits after the methods but follows the same connector-forwarding pattern as
        /// AidDisconnected.
        /// </summary>
        public event EventHandler<PeripheralArgs> DeviceConnected
        {
            add
            {
                _peripheralConnector.DeviceConnected += value;
            }
            remove
            {
                _peripheralConnector.DeviceConnected -= value;
            }
        }
    }
}
