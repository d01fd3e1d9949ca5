using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;
using Xunit;

namespace Tests
{
	// The app's logic: which automatic memory change wins, and how the dispenser tracks the aids it
	// is told about and what it writes back to them. The processor and the app's data folder are
	// process-wide, so these run one after another with the other tests of that folder.
	[Collection("App data folder")]
	public class AppLogicTests
	{
		// The app data folder of the test process (the app keeps one per process).
		static void FreshAppData()
		{
			Android.StandIn.Device.Configure(null, null, AppCommonTests.DataFolder, null);
		}

		// The dispenser raises its events on the main looper; work posted before this runs first.
		static void Drain()
		{
			using (var done = new ManualResetEventSlim())
			{
				MainThreadProvider.InvokeOnMainThread(() => done.Set());
				Assert.True(done.Wait(5000));
			}
		}

		class Change : IChangeMemoriesAutomatically
		{
			public readonly List<string> Log;
			readonly string _name;

			public Change(string name, int priority, List<string> log)
			{
				_name = name;
				MemoryChangePriority = priority;
				Log = log;
				ChangeAction = () => { Log.Add("apply " + _name); return true; };
				RevertAction = apply => Log.Add("revert " + _name + " " + apply);
			}

			public int MemoryChangePriority { get; }
			public bool IsActive { get; set; }
			public Func<bool> ChangeAction { get; }
			public Action<bool> RevertAction { get; }
		}

		[Fact]
		public void AutomaticMemoryChangesRunByPriorityAndHandOverOnRevert()
		{
			var log = new List<string>();
			var geofence = new Change("geo", AutomaticMemoryChangePriority.GeofencePriority, log);
			var beacon = new Change("beacon", AutomaticMemoryChangePriority.BeaconPriority, log);
			var otherBeacon = new Change("beacon2", AutomaticMemoryChangePriority.BeaconPriority, log);
			var car = new Change("car", AutomaticMemoryChangePriority.CarMemoryPriority, log);
			AutomaticMemoryChangeProcessor.ClearAutomaticMemoryChanges();

			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(geofence);
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(beacon);
			// A second beacon does not replace the active one; a lower priority waits inactive.
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(otherBeacon);
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(car);
			Assert.Equal(new[] { "apply geo", "apply beacon" }, log);
			Assert.True(beacon.IsActive);
			Assert.False(geofence.IsActive);
			Assert.False(car.IsActive);

			// Reverting the active change tells it another change takes over, then applies the
			// highest one still held.
			AutomaticMemoryChangeProcessor.RevertMemoryChange(beacon);
			Assert.Equal(new[] { "apply geo", "apply beacon", "revert beacon False", "apply car" }, log);
			Assert.True(car.IsActive);

			// An inactive change only leaves the queue; the last one reverts to the normal memory.
			AutomaticMemoryChangeProcessor.RevertMemoryChange(geofence);
			AutomaticMemoryChangeProcessor.RevertMemoryChange(car);
			Assert.Equal("revert car True", log[log.Count - 1]);
			Assert.Equal(5, log.Count);
		}

		[Fact]
		public void LeavingARegionReplacedByANewerOneOfItsKindKeepsTheNewerActive()
		{
			var log = new List<string>();
			var home = new Change("home", AutomaticMemoryChangePriority.GeofencePriority, log);
			var work = new Change("work", AutomaticMemoryChangePriority.GeofencePriority, log);
			AutomaticMemoryChangeProcessor.ClearAutomaticMemoryChanges();

			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(home);
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(work);
			AutomaticMemoryChangeProcessor.RevertMemoryChange(home);
			// A beacon passing by hands back to the geofence still entered.
			var beacon = new Change("beacon", AutomaticMemoryChangePriority.BeaconPriority, log);
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(beacon);
			AutomaticMemoryChangeProcessor.RevertMemoryChange(beacon);
			Assert.Equal(new[] { "apply home", "apply work", "apply beacon", "revert beacon False", "apply work" }, log);
		}

		class Link : IBluetooth
		{
			public readonly List<string> Writes = new List<string>();

			public event EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged;
			public event EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged;
			public event EventHandler<StringCharacteristicEventArgs> AidIDChanged;
			public event EventHandler<StringCharacteristicEventArgs> OtherHAIdChanged;
			public event EventHandler<IntCharacteristicEventArgs> VolumeChanged;
			public event EventHandler<TinnitusLevelEventArgs> TinnitusLevelChanged;
			public event EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged;
			public event EventHandler<SideEventArgs> AidDiscovered;
			public event EventHandler<IntCharacteristicEventArgs> StreamingChanged;
			public event EventHandler<StringCharacteristicEventArgs> ManufacturerChanged;
			public event EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged;
			public event EventHandler<CharacteristicEventArgs<byte[]>> VersionChanged;
			public event EventHandler<IntCharacteristicEventArgs> DefaultVolumeReceived;
			public event EventHandler<IntCharacteristicEventArgs> DefaultTinnitusLevelReceived;
			public event EventHandler<IntListEventArgs> TinnitusMemoryEnabled;
			public event EventHandler<HaInfoEventArgs> HaInfoChanged;
			public event EventHandler<ErrorMessageEventArgs> BluetoothErrorOccurred;
			public event EventHandler<ErrorMessageEventArgs> BluetoothIsNotWorkingErrorOccurred;
			public event EventHandler<EventArgs> BluetoothPoweredOn;
			public event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed;
			public event EventHandler<FirmwareVersionEventArgs> FirmwareVersionErrorOccurred;
			public event EventHandler<NoAidsRetrievedEventArgs> NeedAllAidsRetrieved;
			public event EventHandler<SideEventArgs> NeedSideRetrieved;
			public event EventHandler<SideEventArgs> AidDisconnected;
			public event EventHandler<EventArgs> ConnectedToMoreThanTwoZenrovioHearingAids;
			public event EventHandler<StringEventArgs> AidConnectFailure;
			public event EventHandler<StringEventArgs> AidsAreNotAPairError;
			public event EventHandler<PeripheralArgs> DeviceConnected;

			public void Connect(Side side, string id, string otherId)
			{
				AidDiscovered(this, new SideEventArgs(side));
				AidIDChanged(this, new StringCharacteristicEventArgs(side, id));
				OtherHAIdChanged(this, new StringCharacteristicEventArgs(side, otherId));
			}
			public void Discover(Side side) => AidDiscovered(this, new SideEventArgs(side));
			public void Ids(Side side, string id, string otherId)
			{
				AidIDChanged(this, new StringCharacteristicEventArgs(side, id));
				OtherHAIdChanged(this, new StringCharacteristicEventArgs(side, otherId));
			}
			public void NoiseControl(Side side, bool on) => NoiseControlChanged(this, new BoolCharacteristicEventArgs(side, on));
			public void Disconnect(Side side) => AidDisconnected(this, new SideEventArgs(side));
			public void Volume(Side side, int value) => VolumeChanged(this, new IntCharacteristicEventArgs(side, value));
			public void Streaming(Side side, int value) => StreamingChanged(this, new IntCharacteristicEventArgs(side, value));
			public void Battery(Side side, int value) => BatteryLevelChanged(this, new IntCharacteristicEventArgs(side, value));
			public void Tinnitus(Side side, int value, int muteState) => TinnitusLevelChanged(this, new TinnitusLevelEventArgs(side, value, muteState));

			public void WriteDeviceVolume(int value, Side side, int returnLevel) => Writes.Add($"volume {side} {value} {returnLevel}");
			public void WriteTinnitusLevel(int muteState, int level, int returnLevel, Side side) => Writes.Add($"tinnitus {side} {muteState} {level} {returnLevel}");
			public void ReadAudioCharacteristic(Side side) { }
			public Task<bool> WriteActiveMemoryToAllPeripherals(int memoryID, bool raiseChangeEvents) { Writes.Add("memory " + memoryID); return Task.FromResult(true); }
			public Task WriteCustomMemoryNameToAllPeripherals(string memoryName) => Task.CompletedTask;
			public Task GetAllMemories(Side side, IProgress<MemoryProgress> progress) => Task.CompletedTask;
			public void StartListeningForRSSI() { }
			public void StopListeningForRSSI() { }
			public Task<string> GetSelectedProgramName(int memoryIndex, Side side) => Task.FromResult("");
			public void ReadStreamingStatus() { }
			public void WriteNoiseControlToAllSides(bool isOn) => Writes.Add("noise " + isOn);
			public void ResetConnectionSpeed(ConnectionSpeed speed) { }
			public void Start() { }
			public List<string> RetrieveConnectedPeripherals() => new List<string>();
			public void PrepareToStartAgain() { }
			public void DisconnectFromAllPeripherals() { }
			public void Refresh() { }
			public void ConnectToRetrievedPeripherals(IEnumerable<string> address) { }
		}

		class Dispenser : HearingAidDispenser
		{
			public Dispenser(Link link) : base(link, link) { }
			public Dispenser(AndroidMockBluetoothDataManager demo) : base(demo, demo) { }
			protected override void UpdateModelObjectsWithActiveMemory(Side side, int memoryIndex) { }
			public override Task<bool> WriteActiveStreamingMemoryToAllPeripherals(int memoryID, FittingSide side, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default(CancellationToken)) => Task.FromResult(false);
		}

		class Memories : IMemoryProvider
		{
			public IGeoMemory Active = new GeoMemory { MemoryIndex = 0 };
			public IGeoMemory ActiveProfessionalMemory => Active;
			public IGeoMemory ActiveCustomMemory => null;
			public IGeoMemory CustomOnAid => null;
			public IGeoMemory GetMemory(int memoryIndex) => null;
			public IGeoMemory ActiveMemory => Active;
			public List<IGeoMemory> ProfessionalMemories => new List<IGeoMemory>();
			public List<IGeoMemory> CustomMemories => new List<IGeoMemory>();
			public IMemoryStore GetMemoryStore() => null;
			public bool AreAllMemoryNamesLoaded => true;
			public int AllMemoriesCount => 0;
			public List<IGeoMemory> GetAllMemories() => new List<IGeoMemory>();
			public void RefreshActiveCustomMemoryIfNeeded() { }
			public void RefreshProfessionalMemoryNoiseEnvInModel(IGeoMemory memory) { }
			public void SetCustomMemoryOnHearingAid(int memoryIndex) { }
		}

		class GeoDispenser : Dispenser
		{
			public readonly Memories Memories = new Memories();
			public GeoDispenser(Link link) : base(link) { }
			public override IMemoryProvider GetMemoryProvider() => Memories;
			public override bool AreMemoriesLoadedForConnectedAids => true;
		}

		[Fact]
		public void GeofenceAndBeaconRegionsChooseTheirMemoryAndHandBackOnLeaving()
		{
			FreshAppData();
			AutomaticMemoryChangeProcessor.ClearAutomaticMemoryChanges();
			var link = new Link();
			var dispenser = new GeoDispenser(link);
			link.Connect(Side.Left, "L3", "R3");
			link.Connect(Side.Right, "R3", "L3");

			// Entering a region switches to the memory named by its id, unless that one is on.
			var geofence = new MemoryFencingStrategy(dispenser);
			geofence.RegionEntered("0");
			Assert.Empty(link.Writes);
			geofence.RegionLeft("0");
			geofence.RegionEntered("2");
			Assert.Equal(new[] { "memory 2" }, link.Writes);
			dispenser.Memories.Active = new GeoMemory { MemoryIndex = 2 };

			// A beacon outranks the geofence; leaving it hands back to the geofence's memory
			// without writing the normal memory in between.
			var beacon = new MemoryFencingForBeaconStrategy(dispenser, i => { });
			beacon.RegionEntered("3");
			Assert.False(geofence.IsActive);
			dispenser.Memories.Active = new GeoMemory { MemoryIndex = 3 };
			beacon.RegionLeft("3");
			Assert.True(geofence.IsActive);
			Assert.Equal(new[] { "memory 2", "memory 3", "memory 2" }, link.Writes);

			// Leaving the last region goes back to the normal memory.
			dispenser.Memories.Active = new GeoMemory { MemoryIndex = 2 };
			geofence.RegionLeft("2");
			Assert.Equal("memory 0", link.Writes[link.Writes.Count - 1]);
			Assert.Equal(4, link.Writes.Count);
		}

		[Fact]
		public void DemoAidsInfoDecodesUpToBothAddresses()
		{
			FreshAppData();
			var demo = new AndroidMockBluetoothDataManager();
			var info = new List<HaInfoEventArgs>();
			demo.HaInfoChanged += (s, e) => info.Add(e);
			demo.Start();
			Drain();

			// Each aid's own and its partner's wireless address follow the patient name.
			var fields = new VendorDataFieldDecoder().DecodeVendorData(info[0].Bytes);
			Assert.Equal(900u, fields["Product Family ID"]);
			Assert.Equal("160016042", fields["Wireless Address"]);
			Assert.Equal((ulong?)160016046, fields["Paired Aid Address"]);
		}

		[Fact]
		public void AVersion1AidShowingAutoPathNamesNoPairedAid()
		{
			// Version 1 data, the auto path flag (byte 57, bit 5) set and no paired aid's address.
			var data = new byte[61];
			data[0] = 1;
			data[57] = 0x20;
			var fields = new VendorDataFieldDecoder().DecodeVendorData(data);
			Assert.Equal(true, fields["Show Auto Path UI"]);
			Assert.Null(fields["Paired Aid Address"]);
		}

		[Fact]
		public void DispenserTracksAidsAsTheyConnectAndDisconnect()
		{
			FreshAppData();
			var link = new Link();
			var dispenser = new Dispenser(link);
			var discovered = new List<Side>();
			dispenser.NewAidDiscovered += (s, e) => discovered.Add(e.Side);

			// An aid counts only once both its own and its partner's IDs are read.
			link.Discover(Side.Right);
			Assert.Equal(FittingSide.None, dispenser.ActiveSide);
			link.Connect(Side.Right, "R1", "L1");
			Assert.Equal(FittingSide.Right, dispenser.ActiveSide);
			Assert.False(dispenser.IsMonaural());
			link.Connect(Side.Left, "L1", "R1");
			Assert.Equal(FittingSide.Both, dispenser.ActiveSide);
			Assert.True(dispenser.AllAidsConnected);
			Drain();
			Assert.Equal(new[] { Side.Right, Side.Left }, discovered);

			// Battery levels outside 0..10 are stored as 0.
			link.Battery(Side.Left, 12);
			link.Battery(Side.Right, 7);
			Assert.Equal(0, dispenser.LeftAid.BatteryLevel);
			Assert.Equal(7, dispenser.RightAid.BatteryLevel);

			// A lost side leaves the other active; its return is a reconnect.
			link.Disconnect(Side.Left);
			Assert.Equal(FittingSide.Right, dispenser.ActiveSide);
			Assert.Null(dispenser.LeftAid);
			link.Connect(Side.Left, "L1", "R1");
			Assert.True(dispenser.LeftAid.IsReconnecting);
			Assert.False(dispenser.RightAid.IsReconnecting);

			// With no aid left, held automatic memory changes are dropped, so a geofence change
			// applies at once instead of waiting behind the beacon.
			var log = new List<string>();
			AutomaticMemoryChangeProcessor.ClearAutomaticMemoryChanges();
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(new Change("beacon", AutomaticMemoryChangePriority.BeaconPriority, log));
			link.Disconnect(Side.Left);
			link.Disconnect(Side.Right);
			Assert.Equal(FittingSide.None, dispenser.ActiveSide);
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(new Change("geo", AutomaticMemoryChangePriority.GeofencePriority, log));
			Assert.Equal(new[] { "apply beacon", "apply geo" }, log);
		}

		[Fact]
		public void AReturningAidIsHiddenUntilItsIdsAreReadAndKeepsTheNoiseControlItReportsMeanwhile()
		{
			FreshAppData();
			var link = new Link();
			var dispenser = new Dispenser(link);
			link.Connect(Side.Left, "L1", "R1");
			// A returning aid counts again once its IDs are read; what it reports before is kept.
			link.Disconnect(Side.Left);
			link.Discover(Side.Left);
			Assert.Null(dispenser.LeftAid);
			link.NoiseControl(Side.Left, true);
			link.Ids(Side.Left, "L1", "R1");
			Assert.Equal(FeatureState.On, dispenser.LeftAid.NoiseControl);
		}

		[Fact]
		public void DemoAidsReportNoiseControlSoTheMainScreensToggleIsWritten()
		{
			FreshAppData();
			var demo = new AndroidMockBluetoothDataManager();
			var dispenser = new Dispenser(demo);
			demo.Start();
			Drain();
			Assert.Equal(FeatureState.Off, dispenser.LeftAid.NoiseControl);

			dispenser.SetNoiseControl(true);
			Assert.Equal(new[] { FeatureState.On, FeatureState.On }, new[] { dispenser.LeftAid.NoiseControl, dispenser.RightAid.NoiseControl });
		}

		[Fact]
		public void DispenserVolumeTinnitusAndStreamingRules()
		{
			FreshAppData();
			var link = new Link();
			var dispenser = new Dispenser(link);
			link.Connect(Side.Left, "L2", "R2");
			link.Connect(Side.Right, "R2", "L2");
			var volumeEvents = 0;
			dispenser.VolumeUpdated += (s, e) => volumeEvents++;

			// A repeated volume report raises no second update.
			link.Volume(Side.Left, 100);
			link.Volume(Side.Left, 100);
			link.Volume(Side.Right, 80);
			Drain();
			Assert.Equal(2, volumeEvents);
			Assert.Equal(100, dispenser.LeftAid.Volume);

			// Writes are clamped to 0..255 and carry the aid's return level.
			dispenser.LeftAid.ReturnLevel = 90;
			dispenser.WriteDeviceVolume(300, Side.Left, false);
			dispenser.WriteDeviceVolume(-4, Side.Right, false);
			Assert.Equal(new[] { "volume Left 255 90", "volume Right 0 0" }, link.Writes);

			// Tinnitus levels are clamped to 0..255 and 0 or below mutes.
			link.Writes.Clear();
			dispenser.WriteTinnitusLevel(-5, Side.Left, false);
			dispenser.WriteTinnitusLevel(300, Side.Right, false);
			Assert.Equal(new[] { "tinnitus Left 1 0 0", "tinnitus Right 0 255 0" }, link.Writes);
			// A muted report carries the level to return to.
			link.Tinnitus(Side.Right, 70, (int)MuteState.Mute);
			Assert.Equal(0, dispenser.RightAid.TinnitusLevel);
			Assert.Equal(70, dispenser.RightAid.TinnitusReturnLevel);

			// Streaming values 1 and 3 are on, 0 and 2 off; going on disables noise control and
			// keeps the volume from before streaming.
			var noiseEnabled = new List<bool>();
			dispenser.NoiseControlEnablementToggled += (s, e) => noiseEnabled.Add(e.Value);
			link.Volume(Side.Left, 120);
			link.Streaming(Side.Left, 3);
			Assert.True(dispenser.AreHAStreaming());
			Assert.Equal(FeatureState.On, dispenser.LeftAid.StreamingStatus);
			Assert.Equal(120, dispenser.LeftAid.PreStreamingVolume);
			link.Streaming(Side.Left, 2);
			Assert.False(dispenser.AreHAStreaming());
			Drain();
			Assert.Equal(new[] { false, true }, noiseEnabled);
		}
	}
}
