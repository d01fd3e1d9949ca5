using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.StandIn;
using AndroidApp;
using Xunit;

namespace Tests
{
	// Jobs that rest on the phone's position, played as the host does: the position is the host's,
	// the rest is the user's taps on the demo aids' app.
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

			// The map follows the phone; the pin goes where the map is centred, and Save keeps it.
			StartTests.WaitFor("moveToLocationButton");
			Device.Tap("moveToLocationButton");
			Device.Tap("layersImageButton");
			Device.Tap("topbar_save");
			Assert.Equal("AndroidApp.Activities.XFMemoryHubActivity", StartTests.WaitFor("Location set"));
			var memory = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetAllMemories().Single(m => m.MemoryIndex == 1);
			Assert.Equal(47.3769, memory.Location.Latitude, 4);
			Assert.Equal(8.5417, memory.Location.Longitude, 4);
		}
	}
}
