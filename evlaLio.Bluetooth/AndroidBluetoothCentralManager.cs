using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using ShipGatt = Com.Zenrovio.Bledevice.SHIPGattAttributes;
using Com.Zenrovio.Bledevice;
using Android.Runtime;
using System.Text;
using evlaLio.Common;
using System.Threading.Tasks;
using System.Threading;
using Zenrovio.Programming.Communication;

namespace evlaLio.Bluetooth
{

    public class AndroidBluetoothCentralManager : BroadcastReceiver
    {
        readonly Handler _handler;
        /// <summary>
        /// Connections keyed by device address. Entries are added in CreateConnection and are never
        /// removed here, so an address that was cleaned up keeps its object and is reused when it
        /// reconnects.
        /// </summary>
        Dictionary<string, AndroidDeviceConnection> _devices;
        BluetoothLeService _bleService;
        BLEServiceConnection _serviceConnection;
        /// <summary>
        /// Handler passed in by the caller. Device setup and the AidConnected events are posted to
        /// it instead of running on the receiver thread.
        /// </summary>
        global::Android.OS.Handler _connectHandler;
        const int TimeoutMs = 60 * 1000;

        public event EventHandler<PeripheralArgs> AidConnected;
        public event EventHandler<StringEventArgs> AidConnectedFailure;
        public event EventHandler<StringEventArgs> AidDisconnected;
        public event EventHandler<CharacteristicUpdatedEventArgs> CharacteristicUpdated;

        IEnumerable<string> _savedAddresses;

        /// <summary>
        /// Receives on a dedicated looper thread, so OnReceive, and the Refresh it may start, do
        /// not run on the main thread. The BLE service is not bound yet; binding waits for the
        /// first Connect.
        /// </summary>
        public AndroidBluetoothCentralManager(global::Android.OS.Handler communicationHandler)
        {
            _handler = CreateHandler("AndroidBluetoothCentralManagerhandler");
            Application.Context.RegisterReceiver(this, GattUpdateIntentFilter(), null, _handler);
            _devices = new Dictionary<string, AndroidDeviceConnection>();
            _connectHandler = communicationHandler;
        }

        /// <summary>
        /// Stops broadcasts first so no connect or update callback can arrive during teardown. Then
        /// disconnects every address without the 1.5 s pause, and releases each stored connection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing){
                Application.Context.UnregisterReceiver(this);
                CleanUpConnections(false);
                foreach (var device in _devices.Values) device.Release();
            }
        }

        public List<string> GetBondedAddresses()
        {
            // Reads the paired-device list from the system Bluetooth adapter. This does not depend
            // on the BLE service being bound.
            return ((BluetoothManager)global::Android.App.Application.Context.GetSystemService("bluetooth")).Adapter.BondedDevices.Select((device) => device.Address).ToList();
        }

        #region -= Public Methods =-
        /// <summary>
        /// Let caller disconnect
        /// </summary>
        public void Disconnect(string address)
        {
            // Does nothing until the service has been bound.
            if (_bleService != null)
            {
                _bleService.Disconnect(address);
            }
        }

        public void ReConnect(string address)
        {
            if (_bleService != null)
            {
                _bleService.Connect(address);
            }
        }

        /// <summary>
        /// Before the service is bound, the addresses are handed to the bind request, and
        /// OnServiceConnected calls Connect again with them. By then _bleService is set, so each
        /// address goes straight to the service.
        /// </summary>
        public void Connect(IEnumerable<string> bleDeviceAddresses)
        {
            
            if (_bleService != null)
            {
                foreach (var address in bleDeviceAddresses)
                {
                    _bleService.Connect(address);
                }
            }
            else
            {
                ConnectDeviceAndDiscoverServices(bleDeviceAddresses);
            }


        } 

        #endregion

        #region -= Private Methods =-

        /// <summary>
        /// Binds only once. While the first bind is still pending, a later call does nothing, and
        /// its addresses are not added to the pending list.
        /// </summary>
        void ConnectDeviceAndDiscoverServices(IEnumerable<string> bleDeviceAddresses)
		{
			//start the service for connections and discover services
			if(_serviceConnection == null){
				_serviceConnection = new BLEServiceConnection(this, bleDeviceAddresses);
				//Now create a service connection here.
				var serviceToStart = new Intent(Application.Context, typeof(BluetoothLeService));
				// AutoCreate starts the service if it is not running. The bind completes
				// asynchronously through BLEServiceConnection.OnServiceConnected.
				Application.Context.BindService(serviceToStart, _serviceConnection, Bind.AutoCreate);
			}
		}

        void HandleAidNotConnected(string address){
            if(AidConnectedFailure != null){
                AidConnectedFailure(this, new StringEventArgs(){Value = address});
            }
        }

		/// <summary>
        /// Cleans up connections. Recreation handled by the central manager in sync with android services.
        /// Pass false for sleep time if it is desired that no sleep time must be introduced.
        /// </summary>
        /// <param name="sleep">If set to <c>true</c> sleep for 1.5 second.</param>
        IEnumerable<string> CleanUpConnections(bool sleep = true)
        {
            // Copies the keys before disconnecting, so the caller gets a stable list of addresses
            // to reconnect later.
            var savedKeys = new List<string>(_devices.Keys);
            foreach (KeyValuePair<string, AndroidDeviceConnection> dPair in _devices)
            {
                // Cancels pending work on the connection before the disconnect request. The object
                // stays in _devices.
                _devices[dPair.Key].CancelTasks();
                Disconnect(dPair.Key);
            }


            //A disconnect might over write - Please don't remove
            if (sleep)
            {
                // Blocks the calling thread. When reached through Refresh, that is the broadcast
                // receiver thread, so no other broadcasts are handled for 1.5 s.
                Thread.Sleep(1500);
            }

            return savedKeys;
        }

        /// <summary>
        /// A null list is ignored. An empty list leads to a Connect call that connects nothing.
        /// </summary>
        void RestartConnections(IEnumerable<string> keys)
        {
            if (keys == null)
            {
                return;
            }

            Connect(keys);
        }

        /// <summary>
        /// Runs for both the GATT connected and the services discovered broadcasts, so one
        /// connection can pass through here twice.
        /// </summary>
        void CreateAndroidDeviceConnection(string address) 
        {
            //Check if the BLEDevice for a particular connection was created, if not, create one
            if (_devices.ContainsKey(address))
            {
				// A known address means a reconnect. The existing object gets its notifications
				// set up again, its SSI write characteristics set, and is announced again through
				// AidConnected.
				_connectHandler.Post(() =>
									 {
										 var keys = CharacteristicsThatNeedNotificationSet(address);
										 _devices[address].InitializeNotifications(keys);
										 _devices[address].SetSSIWriteCharacteristics();
										 AidConnected(this, new PeripheralArgs { Peripheral = _devices[address] });
									 });
				return;
            }
            // On a first connection, the device is accepted only if it offers the SHIP service.
            // The UUIDs are compared without regard to case.
            var serviceList = _bleService.GetSupportedGattServices(address);

            //Validate that the correct services are advertised before allowing this device to be used and have a valid connection
            if (serviceList != null)
            {
                if (serviceList.Any((service) => service.ToUpper() == ShipGatt.ShipService.ToString().ToUpper()))
                {
					// A device without that service, or with no service list yet, is silently
					// skipped. No failure event is raised for it.
					_connectHandler.Post(() =>{
					    CreateConnection(address); 
					});
                }
            }
        }

        void CreateConnection(string address)
        {
            if (_bleService != null)
            {
                // Builds the connection with the notification list for this address. A null result
                // means nothing is stored and AidConnected is not raised.
                var device = AndroidDeviceConnection.CreateConnection(_bleService, address, CharacteristicsThatNeedNotificationSet(address));
                // add the right and left devices to a private variable
                if (device != null)
                {
                    _devices[address] = device;

                    AidConnected(this, new PeripheralArgs { Peripheral = device });
                }
            }
            else
            {
                Logger.Error("AndroidBluetoothCentralManager createConnection bleService is null");
            }
        }

		List<string> CharacteristicsThatNeedNotificationSet(string address)
		{
            //A list of the gatt characteristics that need a notification to be set
            List<string> toSetListAsStrings = new List<string>
            {
				Constants.HaInfoUUID,
				Constants.AudioConfiguration,
				Constants.MemorySelection,
				Constants.BatteryLevelUUID
            };
			// Refers to the same list, not a copy. A new list is built on every call, so the
			// additions below never build up across calls.
			List<string> returnString = toSetListAsStrings;
            //Pico aids will have an encapsulated TX characteristic.
			var encapsulatedTXCharacteristic = _bleService.GetGattCharacteristic(address, ShipGatt.ShipService, Constants.Encapsulated_CPF_TX);
			//Check for PICO before adding this characteristic to the list and the tinnitus config
			if (encapsulatedTXCharacteristic != null)
			{
				//add the characteristic to the list of chars to set
				// add this string to the returned list of strings if it's a pico aid
				returnString.Add(Constants.Encapsulated_CPF_TX);
				// A device that has the encapsulated TX characteristic under the SHIP service gets
				// six entries in all. Any other device gets the first four.
				returnString.Add(Constants.TinnitusConfig);
			}

			return returnString;
		}
        Handler CreateHandler(string threadName)
        {
            HandlerThread t = new HandlerThread(threadName);
            // The thread must be started before its Looper is read, because the Looper exists only
            // once the thread is running.
            t.Start();
            var handler = new Handler(t.Looper);
            return handler;
        }

        #endregion

        #region -= BLE Actions and Receivers =-

        /// <summary>
        /// Used in the constructor registration, so only these broadcast actions reach OnReceive.
        /// </summary>
        public static IntentFilter GattUpdateIntentFilter()
        {
            IntentFilter intentFilter = new IntentFilter();
            intentFilter.AddAction(BluetoothLeService.ActionGattConnected);
			intentFilter.AddAction(BluetoothLeService.ActionGattServicesDiscovered);
            intentFilter.AddAction(BluetoothLeService.ActionActionGattConnectFailed);
            intentFilter.AddAction(BluetoothLeService.ActionGattDisconnected);
            intentFilter.AddAction(BluetoothAdapter.ActionStateChanged);
            intentFilter.AddAction(BluetoothLeService.ActionCharUpdated);
            intentFilter.AddAction(BluetoothDevice.ActionBondStateChanged);

            return intentFilter;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;
            // Read once for every action. For adapter state changes it is not used.
            var address = intent.GetStringExtra(BluetoothLeService.Address);

            if (action == BluetoothLeService.ActionGattConnected)
            {
                CreateAndroidDeviceConnection(address);
            }
            else if (action == BluetoothLeService.ActionActionGattConnectFailed)
            {
                Logger.Error("Gatt connect failed for " + address);
                // Only raises the failure event. Nothing is removed from _devices.
                HandleAidNotConnected(address);
            }
			else if (action == BluetoothLeService.ActionGattServicesDiscovered)
			{
				CreateAndroidDeviceConnection(address);
			}
            else if (action == BluetoothLeService.ActionGattDisconnected)
            {
                if(_devices.ContainsKey(address)){
                    // Cancels pending work on the connection but keeps the entry, so a later
                    // connect for this address takes the reuse path.
                    _devices[address].CancelTasks();
                }
                if (AidDisconnected != null)
                {
                    // Raised on a thread-pool thread, so subscribers do not block the receiver.
                    // They may also run at the same time as later broadcasts.
                    Task.Run(() =>
                    {
                        AidDisconnected(this, new StringEventArgs { Value = address });
                    });
                }

            }
            else if (action == BluetoothLeService.ActionCharUpdated) //data was returned
            {
                address = intent.GetStringExtra(BluetoothLeService.Address);
                string mChar = intent.GetStringExtra(BluetoothLeService.ExtraStringCharacteristic);
				byte[] hearingInfoArray = intent.GetByteArrayExtra(BluetoothLeService.ExtraByteData);

				// The raw bytes are passed through unparsed. The extension methods below decode
				// them.
				CharacteristicUpdated.SafeInvoke(this, new CharacteristicUpdatedEventArgs(mChar, hearingInfoArray, address));
				
            }
            else if (action == BluetoothAdapter.ActionStateChanged)
            {
                // int.MinValue is the fallback when the extra is missing. It matches neither case,
                // so nothing happens.
                int blue_state = intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
                switch (blue_state)
                {
                    case ((int)State.Off):
                        break;
                    case ((int)State.On):
                        // When Bluetooth is turned back on, every known address is dropped and
                        // reconnected. Turning it off takes no action.
                        Refresh();
                        break;
                }


            }
        }

        /// <summary>
        /// Reconnects only the addresses already in _devices. Addresses whose first connection
        /// never finished are not retried here.
        /// </summary>
        public void Refresh()
        {
            //Refresh will cancel all the current connections. Retrieve the addresses then call Connect();
            IEnumerable<string> connectedKeys = CleanUpConnections();

            RestartConnections(connectedKeys);
        }
        #endregion

        /// <summary>
        /// Carries the first batch of addresses across the asynchronous bind, until the service
        /// becomes available.
        /// </summary>
        class BLEServiceConnection : Java.Lang.Object, IServiceConnection
        {
            // use a weak reference so we don't keep the BluetoothCentralManager permanently in memory,
            // since IServiceConnection references can be delayed in become nullifyied after unregistering.
            WeakReference<AndroidBluetoothCentralManager> _parent;
            IEnumerable<string> _pendingConnections;

            public BLEServiceConnection(AndroidBluetoothCentralManager parent, IEnumerable<string> pendingConnections)
            {
                _parent = new WeakReference<AndroidBluetoothCentralManager>(parent);
                _pendingConnections = pendingConnections;
            }

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                AndroidBluetoothCentralManager parent;
                if (_parent.TryGetTarget(out parent))
                {
                    // The binder is expected to be the service's LocalBinder. Any other binder
                    // type makes this cast throw.
                    parent._bleService = ((BluetoothLeService.LocalBinder)service).Service;
                    if (parent._bleService != null)
                    {
                        // Runs once _bleService is set, so Connect sends each pending address
                        // directly to the service.
                        parent.Connect(_pendingConnections);
                    }
                }
            }

            /// <summary>
            /// Leaves the parent's _bleService as it is.
            /// </summary>
            public void OnServiceDisconnected(ComponentName name)
            {
            }

        }
    }
    public class BluetoothErrorArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class PeripheralWithErrorArgs : BluetoothErrorArgs
    {
        public Zenrovio.Programming.Communication.IBluetoothConnection Peripheral { get; set; }
        public Exception Error { get; set; }
    }

    public class PeripheralArgs : EventArgs
    {
        public Zenrovio.Programming.Communication.IBluetoothConnection Peripheral { get; set; }
    }

    public class PeripheralListArgs : EventArgs
    {
        public Zenrovio.Programming.Communication.IBluetoothConnection[] Peripherals { get; set; }
    }

	public class CharacteristicUpdatedEventArgs : EventArgs
    {
        public string Characteristic;
        public bool Error;
        public byte[] Data;
        public string Address;
        /// <summary>
        /// Data-carrying form: Error is false. Address gets the "Not Required" placeholder when no
        /// address is supplied.
        /// </summary>
        public CharacteristicUpdatedEventArgs(string characteristic, byte[] data, string address="Not Required")
        {
            Error = false;
            Characteristic = characteristic;
            Data = data;
            Address = address;
        }

      	/// <summary>
      	/// Error-only form: Data and Address stay null.
      	/// </summary>
      	public CharacteristicUpdatedEventArgs(string characteristic, bool error){
            Characteristic = characteristic;
            Error = error;
		}
    }

	static class CharacteristicHelper
	{
		public static bool IsAudioConfigurationCharacteristic(string characteristic)
		{
			// Exact, case-sensitive comparison. IsCharacteristic below, by contrast, ignores case.
			return characteristic == Constants.AudioConfiguration;
		}
	}


	public class RemoteInfoChangedArgs : EventArgs
	{
		public int LeftDeviceVolume { get; set; }

		public int RightDeviceVolume { get; set; }

		public IBasicMemory LeftMemory { get; set; }

		public IBasicMemory RightMemory { get; set; }
	}

	public class MemoryEventArgs : EventArgs
	{
		public List<IBasicMemory> RightMemories { get; set; }
		public List<IBasicMemory> LeftMemories { get; set; }
	}
    public class FirmwareVersionEventArgs : EventArgs
	{
        public string HearingAidFirmwareVersion { get; set; }
        public string[] SupportedFirmwareVersions { get; set; }
        public FirmwareVersionEventArgs(string hearingAidFirmwareVersion, string[] supportedFirmwareVersions){
            HearingAidFirmwareVersion = hearingAidFirmwareVersion;
            SupportedFirmwareVersions = supportedFirmwareVersions;
		}
	}

    public class NoAidsRetrievedEventArgs : BluetoothErrorArgs { 

    }

    public class ErrorMessageEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }

		/// <summary>
		/// Copies only the message. A null argument throws at e.ErrorMessage.
		/// </summary>
		public static explicit operator ErrorMessageEventArgs(BluetoothErrorArgs e) {
            return new ErrorMessageEventArgs { ErrorMessage = e.ErrorMessage };
		}
	}

	/*
     * Static methods that can be used anywhere in the program. These allow for the extraction of information
     * from manufacturer data or even extension of an existing methodology. There doesn't seem to be an easy
     * way to extend the CBCharacteristic class on iOS so extension methods like this are also practical
     * on iOS.
     */
	public static class Extensions
	{

		public static int GetIntValueFromByteArray(this byte[] data)

		{
			// Returns -1 as a sentinel for missing data. Otherwise returns the first byte as 0–255
			// and ignores the remaining bytes.
			if (data == null || data.Length == 0)
			{
				return -1;
			}

			return data[0];
		}

		/// <summary>
		/// A single default char, which is '\0'. Trimming with it strips trailing NUL padding from
		/// decoded strings.
		/// </summary>
		private static char[] Remove = new char[1];
		public static string GetStringValueFromByteArray(this byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return string.Empty;
			}

			// Decodes as UTF-8 and removes trailing NULs only. Example: the bytes for "AB"
			// followed by two zero bytes give a two-character string.
			return Encoding.UTF8.GetString(data).TrimEnd(Remove);
		}

		/// <summary>
		/// Plain static, not an extension method. Encoding.GetBytes throws for a null string.
		/// </summary>
		public static byte[] ToByteArray(string str)
		{
			return Encoding.UTF8.GetBytes(str);
		}


		/// <summary>
		/// Every bit in the Bytes indicies to Read is a possible memory (8 per byte) - go through each bit to see if that memory is actually on this device
		/// </summary>
		/// <returns>The memory indices from NS data.</returns>
		/// <param name="data">Bytes indicies to read</param>
		public static List<int> GetMemoryIndicesFromNSData(this byte[] data)
		{
            List<int> indices = new List<int>();

			// Reading the length here means a null array throws before any decoding.
			Logger.Debug("# of bytes in memBytes is " + data.GetLength(0));
			// Bit offset of the current byte. It grows by 8 per byte, so bit i of byte n maps to
			// index 8n + i.
			var byteIndex = 0;
			// Example: data {0x01, 0x80} sets bit 0 of byte 0 and bit 7 of byte 1, which gives
			// indices 0 and 15.
			foreach (var currentByte in data)
			{
				GetIndicesFromByte(indices, currentByte, byteIndex);
				//increase the byteIndex variable
				byteIndex += 8;
			}

            return indices;
		}

		public static List<int> GetTinnitusEnabledIndicesFromNSData(this byte[] returnedData, int maskIndex)
		{
			List<int> indices = new List<int>();

			Logger.Debug("# of bytes in returnedData is " + returnedData.GetLength(0));
			// Only the byte at maskIndex is read, and its bits map to indices 0–7 whatever
			// maskIndex is. An index outside the array throws.
			var currentByte = returnedData[maskIndex];
			var firstIndex = 0;

			GetIndicesFromByte(indices, currentByte, firstIndex);

			return indices;
		}

		/// <summary>
		/// Appends the index for each set bit, from least to most significant. Example: 0x05 with
		/// startIndex 8 adds 8 and 10.
		/// </summary>
		static void GetIndicesFromByte(List<int> indices, byte currentByte, int startIndex)
		{
			var memoryIndex = startIndex;
			for (var i = 0; i <= 7; i++)
			{
				int pos = 1 << i;
				// pos never goes past 128, so the masked result is never negative, and checking
				// for greater than zero is the same as checking that the bit is set.
				if ((currentByte & pos) > 0)
				{
					indices.Add(memoryIndex);
				}

				memoryIndex++;
			}
		}

		public static bool IsCharacteristic(this string returnedCharacteristic, string lookupCharacteristic)
		{
			// Case-insensitive equality, so UUIDs in upper and lower case match.
			return string.Compare(returnedCharacteristic, lookupCharacteristic, true) == 0;
		}

		public static void DoAction(this Side side, Action actionForLeft, Action actionForRight)
		{
			// Any side other than Left, including values outside the enum, runs the right-hand
			// action.
			if (side == Side.Left)
			{
				actionForLeft();
			}
			else
			{
				actionForRight();
			}
		}
      
	}

    /// <summary>
    /// Being a struct, copies share the same ConnectedSides list, because the list is a reference
    /// type.
    /// </summary>
    public struct BasicStatusInfo
	{
		public int RightBatteryLevel { get; set; }
		public int LeftBatteryLevel { get; set; }

		public int RightSignalStrength {get ; set; }
        public int LeftSignalStrength { get; set; }

        public List<Side> ConnectedSides { get; set; }
    }

	public class TinnitusConfigInfo
	{
		/// <summary>
		/// 1 bit mute state, Valid Values 0: amp* On, 1: amp Off
		/// </summary>
		public int MuteState { get; set; }
		public int StimulusLevel { get; set; }

		/// <summary>
		/// A new buffer is built on each read. Bytes other than the two indexed ones stay zero, and
		/// each value keeps only its low 8 bits.
		/// </summary>
		public byte[] GetBytesToWrite
		{
			get
			{
				var bytes = new byte[Constants.NumberOfBytesTinnitusConfig];
				bytes[Constants.IndexTinnitusMute] = (byte)MuteState;
				bytes[Constants.IndexDefaultTinnitusStimulusLevel] = (byte)StimulusLevel;
				return bytes;
			}
		}

		public void SetStateFromByteData(byte[] tinnitusConfigBytes)
		{
			// The array must reach both configured indices, or this throws. Each byte is read back
			// as 0–255.
			this.MuteState = tinnitusConfigBytes[Constants.IndexTinnitusMute];
			this.StimulusLevel = tinnitusConfigBytes[Constants.IndexDefaultTinnitusStimulusLevel];
		}
	}

}
