/*
 * Stands in for a two-sided hearing-aid Bluetooth link by raising the same events a real manager
 * would, filled with fixed or random values instead of data read from a device.
 * ConnectToRetrievedPeripherals calls Start, which replays a scripted connection for both sides:
 * discovery, IDs, levels, five memories with names, the active memory and device info. Most write
 * methods echo what they were given back through the matching Changed event, so listeners see each
 * write take effect at once. A System.Timers timer supplies random signal strength, and
 * StartSearchingForDevices feeds a fixed device list from a background task. Instance state
 * between calls is limited to the cached custom memory name, the timer and the connect flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using Android.Bluetooth;
using evlaLio.Common;
using evlaLio.Bluetooth.Android;
using System.Collections.ObjectModel;

namespace evlaLio.Bluetooth
{
    public class AndroidMockBluetoothDataManager : IAidCharacteristicSource, IBluetooth, IConnect
    {
		public event EventHandler<ErrorMessageEventArgs> BluetoothErrorOccurred;

		public event EventHandler<ErrorMessageEventArgs> BluetoothIsNotWorkingErrorOccurred;

		public event EventHandler<EventArgs> BluetoothPoweredOn;

		public event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed;

		public event EventHandler<EventArgs> ConnectedToNonZenrovioHearingAid;

		public event EventHandler<EventArgs> ConnectedToMoreThanTwoZenrovioHearingAids;

		public event EventHandler<FirmwareVersionEventArgs> FirmwareVersionErrorOccurred;

		public event EventHandler<NoAidsRetrievedEventArgs> NeedAllAidsRetrieved;

		public event EventHandler<SideEventArgs> NeedSideRetrieved;

		public event EventHandler<StringEventArgs> AidConnectFailure;

		public event EventHandler<StringEventArgs> AidsAreNotAPairError;

		public event EventHandler<CharacteristicEventArgs<byte[]>> VersionChanged;

		/// <summary>
		/// Holds the last name passed to WriteCustomMemoryNameToAllPeripherals, and
		/// GetSelectedProgramName returns it, so it stays null until a name has been written.
		/// </summary>
		private string _cachedCustomMemoryName;

		public AndroidMockBluetoothDataManager()
        {
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, so every handler has run by the time it
        /// returns. Subscribers must be attached before the call or they miss this one-time replay.
        /// Each side is announced through AidDiscovered before any of its characteristics are
        /// raised.
        /// </summary>
        public void Start()
        {
            Logger.Debug("Starting MOCK BLUETOOTH ROUND");

			// The sleeps in this method add up to 2200 ms (1500 here plus seven 100 ms pauses),
			// which is how long the calling thread stays blocked.
			System.Threading.Thread.Sleep(1500);

			AidDiscovered.SafeInvoke(this, new SideEventArgs(Side.Right));

			System.Threading.Thread.Sleep(100);

			AidDiscovered.SafeInvoke(this, new SideEventArgs(Side.Left));

			AidIDChanged.SafeInvoke(this, new StringCharacteristicEventArgs(Side.Left, Constants.MockLeftAid));
			AidIDChanged.SafeInvoke(this, new StringCharacteristicEventArgs(Side.Right, Constants.MockRightAid));

			// Each side's partner ID is set to the other side's own ID, so the two aids report
			// each other and appear as a matched pair.
			OtherHAIdChanged.SafeInvoke(this, new StringCharacteristicEventArgs(Side.Left, Constants.MockRightAid));
			OtherHAIdChanged.SafeInvoke(this, new StringCharacteristicEventArgs(Side.Right, Constants.MockLeftAid));

			// These are fixed starting strengths. Once StartListeningForRSSI runs, its timer
			// overwrites them with one random value shared by both sides.
			SignalStrengthChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, -89));
			SignalStrengthChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, -83));

			BatteryLevelChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 8));
			BatteryLevelChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 8));

			ManufacturerChanged.SafeInvoke(this, new StringCharacteristicEventArgs(Side.Left, "Zenrovio"));

			VersionChanged.SafeInvoke(this, new CharacteristicEventArgs<byte[]>(Side.Left, new byte[12]));
			VersionChanged.SafeInvoke(this, new CharacteristicEventArgs<byte[]>(Side.Right, new byte[12]));

			VolumeChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 104));
			VolumeChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 104));

			NoiseControlChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(Side.Left, false));
			NoiseControlChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(Side.Right, false));

			TinnitusLevelChanged.SafeInvoke(this, new TinnitusLevelEventArgs(Side.Left, 104, 0));
			TinnitusLevelChanged.SafeInvoke(this, new TinnitusLevelEventArgs(Side.Right, 104, 0));

			DefaultTinnitusLevelReceived.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 104));
			DefaultTinnitusLevelReceived.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 104));

			// Indices 0 through 4 are announced per side, five memories in all. MemoriesLoaded
			// follows with the value 4 before any memory name is sent, so handlers see loading
			// finish while names are still pending.
			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 0));
			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 0));

			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 1));
			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 1));

			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 2));
			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 2));

			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 3));
			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 3));

			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 4));
			MemoryDiscovered.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 4));

			MemoriesLoaded.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 4));
			MemoriesLoaded.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 4));

			System.Threading.Thread.Sleep(100);

			// Names come in pairs per index with 100 ms between pairs. Index 4 uses
			// Constants.MockCustomMemoryName, the same name GetAllMemories puts in its slot 4.
			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Left, 0, "Home"));
			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Right, 0, "Home"));

			System.Threading.Thread.Sleep(100);

			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Left, 1, "Crowd"));
			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Right, 1, "Crowd"));

			System.Threading.Thread.Sleep(100);

			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Left, 2, "Office"));
			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Right, 2, "Office"));

			System.Threading.Thread.Sleep(100);

			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Left, 3, "Playground"));
			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Right, 3, "Playground"));

			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Left, 4, Constants.MockCustomMemoryName));
			MemoryNameChanged.SafeInvoke(this, new MemoryCharacteristicEventArgs(Side.Right, 4, Constants.MockCustomMemoryName));

			System.Threading.Thread.Sleep(100);

			// Memory 0 starts active on both sides, and WriteActiveMemoryToAllPeripherals is the
			// only method here that changes it afterwards.
			ActiveMemoryIndexChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 0));
			ActiveMemoryIndexChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 0));

			System.Threading.Thread.Sleep(100);

			TinnitusMemoryEnabled.SafeInvoke(this, new IntListEventArgs(Side.Left, new List<int>() { 0 }));
			TinnitusMemoryEnabled.SafeInvoke(this, new IntListEventArgs(Side.Right, new List<int>() { 0 }));

            // Both sides receive the same read-only byte collection instance, so a handler cannot
            // alter what the other side sees through it.
            HaInfoChanged.SafeInvoke(this, new HaInfoEventArgs(Side.Right, MockHaInfoBytes));
            HaInfoChanged.SafeInvoke(this, new HaInfoEventArgs(Side.Left, MockHaInfoBytes));
		}

        public List<string> RetrieveConnectedPeripherals()
        {
            return null;
        }

		public void PrepareToStartAgain()
		{
			
		}

		public void Refresh()
		{
			
		}

		/// <summary>
		/// Null when no RSSI polling is running. ResetTimer stops it and sets it back to null.
		/// </summary>
		private Timer _rssiTimer;
        /// <summary>
        /// Calling this again replaces the running timer instead of adding a second one, because
        /// any existing timer is stopped and disposed first.
        /// </summary>
        public void StartListeningForRSSI()
        {
            if (_rssiTimer != null)
			{
				ResetTimer();
			}

			// Creating and starting the timer happen inside the callback handed to
			// MainThreadProvider.InvokeOnMainThread, not directly in this method.
			MainThreadProvider.InvokeOnMainThread(() =>
			{
				_rssiTimer = new Timer(2200);
				// With no SynchronizingObject set, System.Timers raises Elapsed on a thread-pool
				// thread every 2200 ms, so SignalStrengthChanged handlers run off the main thread.
				// Each tick draws one level and reports it for both sides.
				_rssiTimer.Elapsed += (sender, e) =>
				{
					int level = GetRandomRSSIValue();
					SignalStrengthChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, level));
					SignalStrengthChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, level));
				};
				_rssiTimer.AutoReset = true;
				_rssiTimer.Start();
			});
        }


        public void StopListeningForRSSI()
        {
			ResetTimer();
        }

		/// <summary>
		/// Does nothing when no timer exists. Clearing the field lets StartListeningForRSSI tell
		/// that there is nothing to replace.
		/// </summary>
		private void ResetTimer()
		{
			if (_rssiTimer != null)
			{
				_rssiTimer.Stop();
				_rssiTimer.Dispose();
				_rssiTimer = null;
			}
		}

		/// <summary>
		/// Draws a fraction in [0, 1) and scales it over the 52-unit span starting at -92. The int
		/// cast truncates toward zero, so 0.5 gives -92 + 26 = -66, and 0.99 gives -40.52, which
		/// becomes -40. Each call seeds a new Random from the current tick count.
		/// </summary>
		private int GetRandomRSSIValue()
		{
			int minNum = -92;
			int maxNum = -40;

			Random rnd = new Random((int)DateTime.Now.Ticks);
			return (int)(minNum + (rnd.NextDouble() * (maxNum - minNum)));
		}

		/// <summary>
		/// Raises Left, then Right, but only when at least one handler is attached.
		/// </summary>
		public void DisconnectFromAllPeripherals()
        {
            if (AidDisconnected != null)
            {
				AidDisconnected(this, new SideEventArgs(Side.Left));
				AidDisconnected(this, new SideEventArgs(Side.Right));
            }
        }

        public event EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged;

        public event EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged;

        public event EventHandler<StringCharacteristicEventArgs> AidIDChanged;

        public event EventHandler<StringCharacteristicEventArgs> OtherHAIdChanged;

        public event EventHandler<IntCharacteristicEventArgs> VolumeChanged;

        public event EventHandler<TinnitusLevelEventArgs> TinnitusLevelChanged;

        public event EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged;

        public event EventHandler<MemoryCharacteristicEventArgs> MemoryNameChanged;

        public event EventHandler<IntCharacteristicEventArgs> MemoryDiscovered;

        public event EventHandler<SideEventArgs> AidDiscovered;

        public event EventHandler<IntCharacteristicEventArgs> MemoriesLoaded;

        public event EventHandler<SideEventArgs> AidDisconnected;

        public event EventHandler<IntCharacteristicEventArgs> StreamingChanged;

        public event EventHandler<StringCharacteristicEventArgs> ManufacturerChanged;

        public event EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged;

        public event EventHandler<IntCharacteristicEventArgs> DefaultVolumeReceived;

        public event EventHandler<IntCharacteristicEventArgs> DefaultTinnitusLevelReceived;

        public event EventHandler<IntListEventArgs> TinnitusMemoryEnabled;

		/// <summary>
		/// Reports the requested value straight back for the given side, so listeners see the new
		/// volume as if the device had confirmed it.
		/// </summary>
		public void WriteDeviceVolume(int value, Side side, int returnLevel)
		{
			VolumeChanged.SafeInvoke(this, new IntCharacteristicEventArgs(side, value));
		}

		/// <summary>
		/// With muteState 1 the reported level is returnLevel, otherwise it is level. For example,
		/// muteState 1 with level 80 and returnLevel 104 reports 104 with mute state 1, while
		/// muteState 0 with the same numbers reports 80.
		/// </summary>
		public void WriteTinnitusLevel(int muteState, int level, int returnLevel, Side side)
		{
			if (muteState == 1)
			{
				TinnitusLevelChanged.Invoke(this, new TinnitusLevelEventArgs(side, returnLevel, muteState));
			}
			else
			{
				TinnitusLevelChanged.Invoke(this, new TinnitusLevelEventArgs(side, level, muteState));
			}
		}

		public void WriteNoiseControlToAllSides(bool isOn)
		{
			NoiseControlChanged.Invoke(this, new BoolCharacteristicEventArgs(Side.Left, isOn));
			NoiseControlChanged.Invoke(this, new BoolCharacteristicEventArgs(Side.Right, isOn));
		}

		/// <summary>
		/// Raises Left, blocks the caller for 100 ms, then raises Right. It returns a task already
		/// completed with true, so awaiting it adds no further delay.
		/// </summary>
		public Task<bool> WriteActiveMemoryToAllPeripherals(int memoryID, bool raiseChangeEvents)
		{
			ActiveMemoryIndexChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, memoryID));
			System.Threading.Thread.Sleep(100);
			ActiveMemoryIndexChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, memoryID));

			return Task.FromResult(true);
		}

		public void ReadConnectedDeviceMemoryAndVolumeCharacteristics()
		{
		}

		/// <summary>
		/// Only stores the name and raises no event, so the name is visible only through
		/// GetSelectedProgramName.
		/// </summary>
		public Task WriteCustomMemoryNameToAllPeripherals(string memoryName)
		{
			_cachedCustomMemoryName = memoryName;

			return Task.FromResult(true);
		}

		/// <summary>
		/// Reports a single MemoryProgress holding all five memories at once, with index 0 the only
		/// entry built with true. It then waits 100 ms before completing, so the report always
		/// arrives before the returned task finishes.
		/// </summary>
		public async Task GetAllMemories(Side side, IProgress<MemoryProgress> progress)
		{
			MemoryProgress progVals = new MemoryProgress(side);
			progVals.Memories.AddRange(new List<BluetoothMemoryInfo>
			{
				new BluetoothMemoryInfo(0, "Normal", true),
				new BluetoothMemoryInfo(1, "Car", false),
				new BluetoothMemoryInfo(2, "Auditorium", false),
				new BluetoothMemoryInfo(3, "Office", false),
				new BluetoothMemoryInfo(4, Constants.MockCustomMemoryName, false),
			});
			progress.Report(progVals);

			await Task.Delay(100).ConfigureAwait(false); ;
		}

		/// <summary>
		/// Waits 100 ms and resumes on the captured context because of ConfigureAwait(true). It
		/// then returns the cached custom name, or null if none has been written.
		/// </summary>
		public async Task<string> GetSelectedProgramName(int memoryIndex, Side side)
		{
			await Task.Delay(100).ConfigureAwait(true);

			return _cachedCustomMemoryName;
		}

		/// <summary>
		/// Reports streaming value 1 for both sides, Right first, without reading anything.
		/// </summary>
		public void ReadStreamingStatus()
		{
			StreamingChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Right, 1));
            StreamingChanged.SafeInvoke(this, new IntCharacteristicEventArgs(Side.Left, 1));
		}

		public event EventHandler<AndroidDeviceFoundEventArgs> DeviceFound;

		public event EventHandler<AndroidPairedDevicesFoundEventArgs> PairedAidsFound;

		public event EventHandler<PeripheralArgs> DeviceConnected;

		/// <summary>
		/// Five fixed entries. Some share a display name but differ in address, so search results
		/// can show the same name more than once.
		/// </summary>
		private static List<AndroidDeviceFound> MockSearch = new List<AndroidDeviceFound>()
		{
			new AndroidDeviceFound {Address = "12:34:56:MOCK", Name = "Alex's Hearing Aid"},
			new AndroidDeviceFound {Address = "12:34:57:MOCK", Name = "Alex's Hearing Aid"},
			new AndroidDeviceFound {Address = "12:34:58:MOCK", Name = "Sam's Hearing Aid"},
			new AndroidDeviceFound {Address = "12:34:59:MOCK", Name = "Robin's Hearing Aid"},
			new AndroidDeviceFound {Address = "12:34:50:MOCK", Name = "Robin's Hearing Aid"},
		};

		/// <summary>
		/// Runs on a background task, so the caller returns at once and DeviceFound handlers run
		/// off the calling thread. After a 500 ms start delay, each entry is raised with a 500 ms
		/// pause after it, so the five results span about 3000 ms.
		/// </summary>
		public void StartSearchingForDevices()
		{
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);

				foreach (var dev in MockSearch)
				{
					DeviceFound(this, new AndroidDeviceFoundEventArgs(dev.Name, dev.Address));
					System.Threading.Thread.Sleep(500);
				}
			});
		}

		public void StopSearchingForDevices()
		{
			
		}

		/// <summary>
		/// Set on the first connect call and never cleared in this class, so Start's scripted
		/// replay happens at most once per instance no matter how often
		/// ConnectToRetrievedPeripherals is called.
		/// </summary>
		private bool connectingAlready;
		public void ConnectToRetrievedPeripherals(IEnumerable<string> address)
		{
			if (connectingAlready == false)
			{
				connectingAlready = true;
				Start();
			}
		}

		public void ReadAudioCharacteristic(Side side)
		{
		}

		public void ResetConnectionSpeed(ConnectionSpeed speed)
		{
			
		}

		public event EventHandler<StringEventArgs> UnBondedDeviceFound;

        public event EventHandler<HaInfoEventArgs> HaInfoChanged;

        public void BondToDevice(string address)
		{
			
		}

        /// <summary>
        /// Sent unchanged to both sides through HaInfoChanged in Start. The read-only wrapper keeps
        /// handlers from changing the shared static list through it.
        /// </summary>
        private static readonly ReadOnlyCollection<byte> MockHaInfoBytes = new List<byte>
        {
            0x06,
            0x03,

            0x84,
            0x3f,
            0x99,
            0x73,
            0x32,
            0x07,
            0xb3,
            0x48,
            0x00,
            0x4c,
            0x4d,
            0x35,
            0x50,
            0x91,
            0x40,

            0x03,
            0x10,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x20,
            0x00,
            0x00,

            0x31,
            0x36,
            0x30,
            0x30,
            0x31,
            0x36,
            0x30,
            0x34,
            0x32,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x31,
            0x36,
            0x30,
            0x30,
            0x31,
            0x36,
            0x30,
            0x34,
            0x36,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
        }.AsReadOnly();
    }
}
