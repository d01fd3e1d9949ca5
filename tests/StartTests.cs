using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.StandIn;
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
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "001_AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			// The host's path: the app's assembly, its Resource class and its application class by name.
			var app = typeof(AndroidApp.Resource).Assembly;
			Device.Configure(app.GetType("AndroidApp.Resource"), Path.Combine(folder, "001_AndroidApp", "Resources"),
				AppCommonTests.DataFolder, "androidapp");
			var application = app.GetType("AndroidApp.GlobalApplication");
			Assert.NotNull(application);
			Device.Launch(application);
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
			Device.PairDevice("00:11:22:33:44:55", "Left aid");
			Device.PairDevice("00:11:22:33:44:66", "Right aid");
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
	}
}
