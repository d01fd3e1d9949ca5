using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;
using evlaLio.Common;
using Xunit;

namespace Tests
{
	// The app's start as the host (stubs/AndroidHost) plays it: GlobalApplication is made and
	// created, the launcher activity starts, and the user taps what is on screen. One process is one
	// phone, so the start's branches run in order on it.
	[Collection("App data folder")]
	public class StartTests
	{
		internal static void Launch()
		{
			Configure();
			// The host's path: the app's assembly, its Resource class and its application class by name.
			var application = typeof(AndroidApp.Resource).Assembly.GetType("AndroidApp.GlobalApplication");
			Assert.NotNull(application);
			// The app started before ends with its process: its alerts no longer hear the aids. Its
			// process would also end its threads; the new app's start shuts SQLite down and up again,
			// which must not happen while the demo aids' instruments are still read from the catalog.
			(Android.App.Application.Context as AndroidApp.GlobalApplication)?.AppAlertHandler?.UnhookEvents();
			if (AndroidApp.ConnectionState.Instance.AidDispenser is evlaLio.Logic.FittingBackedHearingAidDispenser<evlaLio.Audiology.SimulatedFitting> demo && demo.ActiveSide != FittingSide.None)
				WaitUntil(() => demo.CustomMemoriesReadyToWrite, "the demo aids' instruments were never built");
			// Aids found again (the launcher started once more) have their instruments built anew
			// while their sides already count as made, and a catalog read that the shutdown meets
			// never ends, so the catalog must also have been left alone a while.
			WaitUntil(() => CatalogConnections.IsEmpty && DateTime.UtcNow.Ticks - Interlocked.Read(ref _catalogChanged) > TimeSpan.FromMilliseconds(500).Ticks, "the catalog was still being read");
			Device.Launch(application);
		}

		/// <summary>The catalog's connections (System.Data.SQLite) now open, and when one last opened
		/// or closed.</summary>
		static readonly System.Collections.Concurrent.ConcurrentDictionary<System.Data.SQLite.SQLiteConnection, bool> CatalogConnections = new System.Collections.Concurrent.ConcurrentDictionary<System.Data.SQLite.SQLiteConnection, bool>();
		static long _catalogChanged;

		static StartTests()
		{
			System.Data.SQLite.SQLiteConnection.Changed += (sender, e) =>
			{
				if (e.EventType == System.Data.SQLite.SQLiteConnectionEventType.Opened)
					CatalogConnections[(System.Data.SQLite.SQLiteConnection)sender] = true;
				else if (e.EventType == System.Data.SQLite.SQLiteConnectionEventType.Closed)
					CatalogConnections.TryRemove((System.Data.SQLite.SQLiteConnection)sender, out _);
				else
					return;
				Interlocked.Exchange(ref _catalogChanged, DateTime.UtcNow.Ticks);
			};
		}

		static void Configure()
		{
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			var app = typeof(AndroidApp.Resource).Assembly;
			Device.Configure(app.GetType("AndroidApp.Resource"), Path.Combine(folder, "AndroidApp", "Resources"),
				AppCommonTests.DataFolder, "androidapp");
		}

		internal static bool Shown(string view)
		{
			return Device.Run(() => Device.FindView(view)) != null;
		}

		/// <summary>Waits (the app copies its data files and scans in the background) until the
		/// screen holds the view, and returns the activity on screen.</summary>
		internal static string WaitFor(string view)
		{
			var clock = Stopwatch.StartNew();
			while (!Shown(view))
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "'" + view + "' never came on screen:\n" + Device.Screen() + string.Join("\n", Array.ConvertAll(Device.TakeCrashes(), e => e.ToString())));
				Thread.Sleep(50);
			}
			Assert.Empty(Device.TakeCrashes());
			return Device.CurrentActivity.GetType().FullName;
		}

		static int Volume(string slider)
		{
			return Device.Run(() => ((AndroidApp.Views.CustomVolumeSlider)Device.FindView(slider)).Progress);
		}

		[Fact]
		public void SetupListsPairedAidsToConfirmAndOffersDemoModeWhenNoneArePaired()
		{
			// Aids paired with the phone (out of range) are listed to choose from, not reported
			// missing.
			Device.PairDevice(null, null);
			Device.PairDevice("00:11:22:33:44:55", "Left aid");
			Device.PairDevice("00:11:22:33:44:66", "Right aid");
			Device.TakeAway("00:11:22:33:44:55");
			Device.TakeAway("00:11:22:33:44:66");
			Launch();
			Assert.Equal("AndroidApp.Activities.SetupActivity", WaitFor("Left aid"));
			Assert.True(Shown("Right aid"));
			Assert.False(Shown("No hearing aids found"));
			Device.Back();

			// With none paired, the next start's scan ends with the offer of demo mode.
			Device.PairDevice(null, null);
			Device.StartActivity(Device.LauncherActivity);
			Assert.Equal("AndroidApp.Activities.SetupActivity", WaitFor("No hearing aids found"));
			Assert.True(Shown("Demo mode"));
			Assert.False(Shown("Left aid"));
		}

		[Fact]
		public void DemoModeReachesTheRemotePageWithItsHintsAndPadAndTheNextStartGoesStraightThere()
		{
			Device.PairDevice(null, null);
			Launch();
			WaitFor("Demo mode");
			Device.Tap("Demo mode");
			Assert.Equal("AndroidApp.Activities.MainActivity", WaitFor("leftVolumeSlider"));
			Assert.True(Shown("rightVolumeSlider"));
			Assert.True(Shown("mute_button"));

			// The first start's What's new, once tapped away, leads to the remote page's hints, a tap
			// each, and back to the page.
			WaitFor("whats_new_layout");
			Device.Tap("whats_new_layout");
			for (int hint = 0; hint < 3; hint++)
			{
				Assert.Equal("Coachmarks.Android.CoachmarkActivity", WaitFor("pager"));
				Device.Tap("pager");
			}
			Assert.Equal("AndroidApp.Activities.MainActivity", WaitFor("stereoPad"));

			// A drag up the pad raises both sides a step per dp.
			int left = Volume("leftVolumeSlider"), right = Volume("rightVolumeSlider");
			Device.Drag("stereoPad", 0, -20 * Android.App.Application.Context.Resources.DisplayMetrics.Density);
			var clock = Stopwatch.StartNew();
			while ((Volume("leftVolumeSlider") != left + 20 || Volume("rightVolumeSlider") != right + 20) && clock.Elapsed < TimeSpan.FromSeconds(10))
				Thread.Sleep(50);
			Assert.Equal(new[] { left + 20, right + 20 }, new[] { Volume("leftVolumeSlider"), Volume("rightVolumeSlider") });

			Device.Back();
			Device.StartActivity(Device.LauncherActivity);
			Assert.Equal("AndroidApp.Activities.MainActivity", WaitFor("leftVolumeSlider"));
			Assert.False(Shown("No hearing aids found"));
		}

		/// <summary>A fresh real-mode start (no saved addresses, no demo mode, no connection asked for by
		/// an earlier start in this process) with the given aids paired: a pair in twos (the first of two
		/// is a left aid, the second its right partner), then those taken out of range.</summary>
		internal static void StartWithAids(string[] paired, params string[] away)
		{
			Configure();
			ForgetAids();
			foreach (var address in paired)
				Device.PairDevice(address, "Aid " + address.Substring(15));
			foreach (var address in away)
				Device.TakeAway(address);
			Launch();
		}

		/// <summary>Unpairs every aid and clears the app's settings (saved aids, demo mode), but for the
		/// store its memories are in.</summary>
		internal static void ForgetAids()
		{
			bool documentStore = PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions);
			PersistentApplicationDefaults.Clear();
			PersistentApplicationDefaults.SetBoolForKey(documentStore, Constants.UseCouchbaseOptions);
			AndroidApp.ConnectionState.Instance.PendingConnections = null;
			Device.PairDevice(null, null);
		}

		/// <summary>A value an aid holds, read through the app's own link to it.</summary>
		static byte[] AidValue(Side side, string characteristic)
		{
			var link = (evlaLio.Bluetooth.IPeripheralProvider)AndroidApp.ConnectionState.Instance.Bluetooth;
			return link.GetPeripheral(side).ReadCharacteristic(characteristic);
		}

		/// <summary>The phone's log while it is caught. The app's threads write it under the
		/// synchronized writer's lock, so it is read and cleared under that lock too.</summary>
		sealed class CaughtLog : IDisposable
		{
			readonly StringWriter _log = new StringWriter();
			readonly TextWriter _synchronized;
			readonly TextWriter _phoneLog = Device.LogWriter;

			public CaughtLog()
			{
				_synchronized = TextWriter.Synchronized(_log);
				Device.LogWriter = _synchronized;
			}

			public override string ToString() { lock (_synchronized) return _log.ToString(); }
			public void Clear() { lock (_synchronized) _log.GetStringBuilder().Clear(); }
			public void Dispose() { Device.LogWriter = _phoneLog; }
		}

		internal static void WaitUntil(Func<bool> done, string what)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), what);
				Thread.Sleep(50);
			}
		}

		[Fact]
		public void PairedAidsConnectShowTheirMemoryAndVolumeTakeTheUsersChangesAndReconnectOnTheNextStart()
		{
			// Setup's scan finds the two bonded aids and connects them; the remote shows the memory
			// and volume they hold.
			StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" });
			Assert.Equal("AndroidApp.Activities.MainActivity", WaitFor("Normal"));
			Assert.Equal(104, Volume("rightVolumeSlider"));

			// The left slider's volume and a memory chosen in the drawer are written to the aids.
			Device.Seek("leftVolumeSlider", 150);
			WaitUntil(() => AidValue(Side.Left, Constants.AudioConfiguration)[1] == 150, "the left aid never took the volume");
			Assert.Equal(104, AidValue(Side.Right, Constants.AudioConfiguration)[1]);
			Device.Tap("memoryName");
			Device.Tap("Music");
			WaitFor("Music");
			Assert.Equal(new byte[] { 2 }, AidValue(Side.Left, Constants.MemorySelection));
			Assert.Equal(new byte[] { 2 }, AidValue(Side.Right, Constants.MemorySelection));

			// The connected pair is kept: the next start connects it at once, though a third aid is
			// in range (a scan would list the three to choose from).
			Device.PairDevice("00:11:22:33:44:03", "Spare aid");
			Launch();
			Assert.Equal("AndroidApp.Activities.MainActivity", WaitFor("Music"));
			ForgetAids();
		}

		[Fact]
		public void AidsTakenAwayFailToConnectWithOnePopupAndAidsOfTwoPairsAreNotAPair()
		{
			// Both aids are out of range: setup lists them (bonded) to choose from, and their two
			// connection failures show one popup.
			StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" }, "00:11:22:33:44:01", "00:11:22:33:44:02");
			WaitFor("Aid 01");
			Device.Tap("Aid 01");
			Device.Tap("Aid 02");
			Device.Tap("Connect");
			Assert.Equal("AndroidApp.Activities.ConnectionFailurePopupActivity", WaitFor("Could not connect"));
			Device.Back();
			Assert.False(Shown("Could not connect"));

			// The left aid of one pair and the right aid of another do not belong together.
			StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02", "00:11:22:33:44:03", "00:11:22:33:44:04" });
			WaitFor("Aid 04");
			Device.Tap("Aid 01");
			Device.Tap("Aid 04");
			Device.Tap("Connect");
			Assert.Equal("AndroidApp.HearingAidsNotPairActivity", WaitFor("Hearing aids are not a pair"));
			ForgetAids();
		}

		[Fact]
		public void MuteAnswersAtOnceTheNotificationsButtonsAndTheWatchFollowTheAidsAndTheirBatteryShows()
		{
			StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" });
			WaitFor("Normal");
			WaitUntil(() => Device.Screen().Contains("notification 997"), "the aids' notification was never posted");

			// Mute and unmute write both aids while the screen answers (a write's reply that waited
			// for the main thread took 10 s a side).
			foreach (byte muted in new byte[] { 1, 0 })
			{
				var clock = Stopwatch.StartNew();
				Device.Tap("mute_button");
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(3), "mute took " + clock.Elapsed);
				Assert.Equal(new byte[] { muted, muted }, new[] { AidValue(Side.Left, Constants.AudioConfiguration)[0], AidValue(Side.Right, Constants.AudioConfiguration)[0] });
			}

			// The notification's buttons, its mute button rebuilt after each change, and the watch
			// sent the aids' state after each.
			using (var log = new CaughtLog())
			{
				foreach (var (button, volume) in new[] { ("volume_up", 129), ("volume_up", 154), ("volume_down", 129), ("bottom_left", 0), ("bottom_left", 129) })
				{
					log.Clear();
					Device.Notification("notification_" + button);
					var watch = $"\"volValueLeft\":{volume},\"volValueRight\":{volume},\"volValueAvg\":{volume},\"mute\":{(volume == 0 ? "true" : "false")}";
					WaitUntil(() => log.ToString().Contains(watch), "the watch was never sent " + watch);
					var held = new[] { AidValue(Side.Left, Constants.AudioConfiguration), AidValue(Side.Right, Constants.AudioConfiguration) };
					Assert.All(held, value => Assert.Equal(volume == 0 ? new byte[] { 1, 129 } : new byte[] { 0, (byte)volume }, value.Take(2)));
				}
			}

			// The left aid's battery level reaches its indicator.
			foreach (var level in new[] { 1, 2 })
			{
				Device.Battery("00:11:22:33:44:01", level);
				WaitUntil(() => Device.Run(() => Device.FindView("left_connection_status").ContentDescription) == "Left battery " + level * 10 + " percent", "the left indicator never showed " + level);
			}
			ForgetAids();
		}

		[Fact]
		public void ConnectedAidsPostTheNotificationAndWhenBothGoItAndTheWatchsAreTakenOff()
		{
			StartWithAids(new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" });
			WaitFor("Normal");
			WaitUntil(() => Device.Screen().Contains("notification 997"), "the aids' notification was never posted");

			// With no aid left (both unpaired, so no help popup is timed for a later test), the watch
			// is sent the aids' state (no memory list) and told to stop.
			var log = new CaughtLog();
			using (log)
			{
				ForgetAids();
				WaitUntil(() => log.ToString().Contains("Sending remove notification msg to wearable."), "the watch was never told to stop");
			}
			Assert.DoesNotContain("E/WearService", log.ToString());
			Assert.DoesNotContain("notification 997", Device.Screen());
		}
	}
}
