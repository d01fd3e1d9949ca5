using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.StandIn;
using AndroidApp;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location.Android;
using evlaLio.Logic;
using Xunit;

namespace Tests
{
	// Jobs that rest on the phone's position, played as the host does: the position and beacons are
	// the host's, the rest is the user's taps on the demo aids' app (on real aids where they are paired).
	[Collection("App data folder")]
	public class LocationTests
	{
		[Fact]
		public void AMemoryIsGeotaggedWhereThePhoneIs()
		{
			Device.PairDevice(null, null);
			StartTests.Launch();
			var clock = Stopwatch.StartNew();
			while (!StartTests.Shown("leftVolumeSlider"))
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "the remote page never came:\n" + Device.Screen());
				if (StartTests.Shown("No hearing aids found"))
					Device.Tap("Demo mode");
				Thread.Sleep(50);
			}
			Device.Locate(47.3769, 8.5417);

			// The memory hub offers the map once the position is known and the aids are ready.
			Device.Tap("drawer_handler_button");
			StartTests.WaitFor("memoryListEditButton#2");
			Device.Tap("memoryListEditButton#2");
			Assert.Equal("AndroidApp.Activities.XFMemoryHubActivity", StartTests.WaitFor("Location"));
			clock.Restart();
			while (!(Device.CurrentActivity is AndroidApp.Activities.LocationActivity))
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "the map never opened:\n" + Device.Screen());
				Device.Tap("Location");
				Thread.Sleep(200);
			}

			// Without a network the map says so and stays off once ready: no pin can be dropped.
			StartTests.WaitFor("No internet");
			Device.WaitIdle();
			Assert.False(StartTests.Shown("moveToLocationButton"), Device.Screen());
			Device.Tap("OK");
			Device.Back();
			Device.Network(true);
			Assert.Equal("AndroidApp.Activities.XFMemoryHubActivity", StartTests.WaitFor("Location"));
			Device.Tap("Location");

			// The map follows the phone; the pin goes where the map is centred, and Save keeps it.
			StartTests.WaitFor("moveToLocationButton");
			Device.Tap("moveToLocationButton");
			Device.Tap("layersImageButton");
			Device.Tap("topbar_save");
			Device.Network(false);
			Assert.Equal("AndroidApp.Activities.XFMemoryHubActivity", StartTests.WaitFor("Location set"));
			var memory = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetAllMemories().Single(m => m.MemoryIndex == 1);
			Assert.Equal(47.3769, memory.Location.Latitude, 4);
			Assert.Equal(8.5417, memory.Location.Longitude, 4);

			// The memory summary's map shows its pin, and once only when the user comes back to it
			// from the settings.
			Device.Network(true);
			Device.Back();
			StartTests.WaitFor("drawer_handler_button");
			Device.Tap("drawer_handler_button");
			Device.Tap("appdrawer_memory_summary");
			StartTests.WaitFor("Map");
			Device.Tap("Map");
			Func<int> pins = () => { Device.WaitIdle(); return Device.Screen().Split("marker 47.3769,8.5417").Length - 1; };
			Assert.Equal(1, pins());
			Device.StartActivity(typeof(AndroidApp.Activities.SettingsActivity));
			StartTests.WaitFor("Feedback");
			Device.Back();
			Assert.Equal("AndroidApp.Activities.MemorySummaryActivity", StartTests.WaitFor("Map"));
			Assert.Equal(1, pins());
			Device.Network(false);
		}

		[Fact]
		public void AMemoryTakesTheBeaconChosenFromThoseInRange()
		{
			AppJobTests.DemoMode();
			Device.Locate(47.3769, 8.5417);
			// The beacon option of the settings.
			ConnectionState.Instance.ShowBeacons = true;
			Device.Beacon(BeaconLocationCoordinator.ZENROVIO_PROXIMITY_UUID, 1, 2, 1.5);

			Device.Tap("drawer_handler_button");
			StartTests.WaitFor("memoryListEditButton#3");
			Device.Tap("memoryListEditButton#3");
			StartTests.WaitFor("Location");
			var clock = Stopwatch.StartNew();
			while (!(Device.CurrentActivity is AndroidApp.Activities.LocationActivity))
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "the location screen never opened:\n" + Device.Screen());
				Device.Tap("Location");
				Thread.Sleep(200);
			}

			// The beacon list ranges what is in range; the one tapped is the memory's once saved.
			// The app's own search at the aids' start may cut the list's search short: the user
			// looks again.
			Device.Tap("Beacon");
			clock.Restart();
			while (!StartTests.Shown("beaconId"))
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "no beacon was listed:\n" + Device.Screen());
				if (StartTests.Shown("No beacons were found nearby."))
				{
					Device.Tap("android:button1");
					Device.Tap("Beacon");
				}
				Thread.Sleep(100);
			}
			Device.Tap("beaconId");
			Device.Tap("topbar_save");
			Assert.Equal("AndroidApp.Activities.XFMemoryHubActivity", StartTests.WaitFor("Beacon set"));
			var beacon = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetAllMemories().Single(m => m.MemoryIndex == 2).BeaconRegion;
			Assert.Equal((BeaconLocationCoordinator.ZENROVIO_PROXIMITY_UUID, 1, 2), (beacon.ProximityUUID, (int)beacon.Major, (int)beacon.Minor));
		}

		[Fact]
		public void AnAidLostApartFromTheOtherIsMarkedBesideItOnTheMap()
		{
			// Real aids: the left one goes at one place, the phone moves on with the right one.
			StartTests.StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" });
			StartTests.WaitFor("Normal");
			Device.Locate(47.375, 8.5);
			Device.TakeAway("00:11:22:33:44:01");
			StartTests.WaitUntil(() => HALocationDataAccess.RetreieveHALocation(Side.Left)?.Latitude == "47.375", "the left aid's place was never kept");
			Device.Locate(47.39, 8.55);

			// Find my hearing aid's Map page (past its notice) marks both.
			Device.StartActivity(typeof(AndroidApp.Activities.FindHearingAidActivity));
			StartTests.WaitFor("OK");
			Device.Tap("OK");
			Device.Tap("Map");
			StartTests.WaitUntil(() => Device.Screen().Contains("marker 47.375,8.5 marker 47.39,8.55"), "the map never marked both aids");
			StartTests.ForgetAids();
		}

		[Fact]
		public void ALoneAidNeverLocatedIsToldOfOnTheMap()
		{
			// Setup lists a lone aid for the user to choose.
			StartTests.StartWithAids(new[] { "00:11:22:33:44:01" });
			StartTests.WaitFor("Aid 01");
			Device.Tap("checkbox");
			Device.Tap("Connect");
			StartTests.WaitFor("Normal");
			// The phone has no fix yet and no place was ever kept for the aid.
			GeoLocationCoordinator.Instance.MostRecentLocation = null;
			HALocationDataAccess.RemoveHALocation(Side.Left);

			Device.StartActivity(typeof(AndroidApp.Activities.FindHearingAidActivity));
			StartTests.WaitFor("No locations");
			StartTests.ForgetAids();
		}

		sealed class MapReady : Java.Lang.Object, Android.Gms.Maps.IOnMapReadyCallback
		{
			public Android.Gms.Maps.GoogleMap Map;
			public void OnMapReady(Android.Gms.Maps.GoogleMap googleMap) { Map = googleMap; }
		}

		[Fact]
		public void TheMapZoomsToTheRightAidWhenTheLeftHasNoPlace()
		{
			// The left aid goes and no place is kept for it (as when the phone had no fix); the right
			// one stays with the phone.
			StartTests.StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" });
			StartTests.WaitFor("Normal");
			Device.Locate(47.38, 8.52);
			Device.TakeAway("00:11:22:33:44:01");
			StartTests.WaitUntil(() => HALocationDataAccess.RetreieveHALocation(Side.Left)?.Latitude == "47.38", "the left aid's place was never kept");
			HALocationDataAccess.RemoveHALocation(Side.Left);
			Device.Locate(47.39, 8.55);

			Device.StartActivity(typeof(AndroidApp.Activities.FindHearingAidActivity));
			StartTests.WaitFor("OK");
			Device.Tap("OK");
			Device.Tap("Map");
			StartTests.WaitUntil(() => Device.Screen().Contains("marker 47.39,8.55"), "the map never marked the right aid");
			var ready = new MapReady();
			Device.Run(() => ((Android.Gms.Maps.MapView)((Android.Views.ViewGroup)Device.FindView("mapFragmentContainer")).GetChildAt(0)).GetMapAsync(ready));
			StartTests.WaitUntil(() => Math.Round(ready.Map.CameraPosition.Target.Latitude, 3) == 47.393, "the map never zoomed to the right aid");
			StartTests.ForgetAids();
		}

		[Fact]
		public void ABeaconsMemoryIsTakenInItsRangeAndLeftWhenTheBeaconGoes()
		{
			StartTests.StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" });
			StartTests.WaitFor("Normal");
			// As the location screen saves a beacon chosen for Music (memory 2), near it.
			// Each aid's memories are read in turn: the name is shown once the first side's are.
			var memories = ConnectionState.Instance.AidDispenser.GetMemoryProvider();
			StartTests.WaitUntil(() => memories.GetMemory(2) is BinauralGeoMemory both && both.Left != null && both.Right != null, "the right aid's memories were never read");
			var music = memories.GetMemory(2);
			music.BeaconRegion = new BeaconRegion { ProximityUUID = BeaconLocationCoordinator.ZENROVIO_PROXIMITY_UUID, Major = 3, Minor = 4, ProximityChoice = (int)BeaconProximityType.Near, Identifier = "2", MemoryId = 2 };
			BeaconLocationCoordinator.Instance.RegisterLocation(music.BeaconRegion, 2);
			memories.GetMemoryStore().SaveMemory(music);

			Func<string, bool> shown = name => Device.Run(() => ((Android.Widget.TextView)Device.FindView("memoryName")).Text == name);
			Device.Beacon(BeaconLocationCoordinator.ZENROVIO_PROXIMITY_UUID, 3, 4, 1.5);
			StartTests.WaitUntil(() => shown("Music"), "the beacon's memory was never taken");
			// Out of range, its region is left: the aids go back to their first memory, which the
			// remote page names once it is back from the settings that covered it meanwhile.
			Device.StartActivity(typeof(AndroidApp.Activities.SettingsActivity));
			StartTests.WaitFor("Feedback");
			Device.Beacon(BeaconLocationCoordinator.ZENROVIO_PROXIMITY_UUID, 3, 4, null);
			StartTests.WaitUntil(() => ConnectionState.Instance.AidDispenser.LeftAid.ActiveMemory.Name == "Normal", "the beacon's memory was never left");
			Device.Back();
			StartTests.WaitFor("leftVolumeSlider");
			Assert.True(shown("Normal"), Device.Screen());
			StartTests.ForgetAids();
		}

		[Fact]
		public void AProviderDisposedBeforeItConnectsStartsNoTimer()
		{
			Device.Run(() => LocationFactory.GetLocationProvider(Android.App.Application.Context, null, null, 30).DisconnectAndDispose());
			Assert.Empty(Device.TakeCrashes());
		}

		class Regions : ICommonLocationStrategy
		{
			public readonly List<string> Crossed = new List<string>();
			public void RegionEntered(string regionID) { Crossed.Add("entered " + regionID); }
			public void RegionLeft(string regionID) { Crossed.Add("left " + regionID); }
			public void RegionMonitoringFailed() { }
			public void Dispose() { }
		}

		[Fact]
		public void AMemorysPlaceIsEnteredAndLeftOnceAsThePhoneMoves()
		{
			StartTests.Launch();
			var regions = new Regions();
			GeoLocationCoordinator.Instance.InjectStrategy(regions);
			Device.Locate(47.0, 8.0);
			GeoLocationCoordinator.Instance.RegisterLocation(new Android.Locations.Location(Android.Locations.LocationManager.GpsProvider) { Latitude = 47.3769, Longitude = 8.5417 }, 7, false);

			// The position updates the app asked for and the place's geofence both tell of each
			// crossing; it is handled once.
			Device.Locate(47.3769, 8.5418);
			Device.Locate(47.3770, 8.5418);
			Assert.Equal(47.3770, GeoLocationCoordinator.Instance.MostRecentLocation.Latitude, 4);
			Device.Locate(47.4, 8.6);
			Device.WaitIdle();
			Assert.Equal(new[] { "entered 7", "left 7" }, regions.Crossed.Where(c => c.EndsWith(" 7")));
		}
	}
}
