using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.StandIn;
using AndroidApp;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location.Android;
using Xunit;

namespace Tests
{
	// Jobs of the app in demo mode, started as the host starts it: finding a lost hearing aid, a
	// custom memory written to the aids, and SoundSpace's new memories.
	[Collection("App data folder")]
	public class AppJobTests
	{
		internal static void DemoMode()
		{
			Device.PairDevice(null, null);
			StartTests.Launch();
			var clock = Stopwatch.StartNew();
			// A first start offers demo mode once its scan finds no aids; a later one goes straight
			// to the remote page.
			while (!StartTests.Shown("leftVolumeSlider"))
			{
				if (StartTests.Shown("No hearing aids found"))
				{
					Device.Tap("Demo mode");
				}
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), Device.Screen());
				Thread.Sleep(50);
			}
			// The demo aids' start ends with their memories, the active one and last their tinnitus
			// memories: after it, only the app changes memories. Their instruments are built in the
			// background, from the catalog.
			var aids = ConnectionState.Instance.AidDispenser;
			while (aids.LeftAid?.TinnitusEnabledMemories == null || aids.RightAid?.TinnitusEnabledMemories == null || !aids.CustomMemoriesReadyToWrite)
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30));
				Thread.Sleep(50);
			}
			Device.WaitIdle();
		}

		[Fact]
		public void FindMyHearingAidShowsEachAidsSignalAndKeepsWhereItWasLost()
		{
			DemoMode();

			// The signal page (the settings' entry opens it) waits for each aid; the aids' signal
			// readings mark both bars connected.
			Device.StartActivity(typeof(AndroidApp.Activities.FindHearingAidActivity));
			StartTests.WaitFor("fragmentTopInclude");
			Assert.Equal(2, Count("connection_indicator_pb"));
			var clock = Stopwatch.StartNew();
			while (Count("connection_indicator_image") < 2)
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), Device.Screen());
				Thread.Sleep(100);
			}
			Assert.Equal(0, Count("connection_indicator_pb"));

			// Past the map's notice that its locations need the internet, back to the remote page.
			Device.Tap("OK");
			Device.Back();
			Assert.Equal("AndroidApp.Activities.MainActivity", StartTests.WaitFor("leftVolumeSlider"));

			// The aids drop out where the phone is: that place is kept for each side.
			Device.Locate(47.375, 8.5);
			ConnectionState.Instance.Bluetooth.DisconnectFromAllPeripherals();
			Device.WaitIdle();
			foreach (var side in new[] { Side.Left, Side.Right })
			{
				var lost = HALocationDataAccess.RetreieveHALocation(side);
				Assert.Equal(("47.375", "8.5", LocationKey.Last), (lost.Latitude, lost.Longitude, lost.KeyLocation));
			}
			Assert.Empty(Device.TakeCrashes());
		}

		[Fact]
		public void ACustomMemoryMadeFromAnotherIsWrittenToTheAids()
		{
			DemoMode();
			var aids = ConnectionState.Instance.AidDispenser;

			// As the naming prompt does: a copy of the aids' memory 1, with its settings read from
			// the aids, under the user's name.
			aids.CreateNewCustomMemoryFromAnotherMemory(1, "Cafe");
			// The demo's two aids keep a footprint each.
			var cafe = (evlaLio.Logic.BinauralGeoMemory)aids.GetMemoryProvider().CustomMemories.Single(m => m.Name == "Cafe");
			Assert.True(cafe.IsUserCreated);
			Assert.Equal((1, 1), (cafe.Left.ParentIndex, cafe.Right.ParentIndex));
			Assert.NotEmpty(cafe.Left.Footprint);
			Assert.NotEmpty(cafe.Right.Footprint);

			// Choosing it in the drawer writes its settings into the aids' custom memory and switches
			// the aids to that memory, which the remote page then names (not the aids' memory 4).
			Assert.True(aids.WriteActiveMemoryToAllPeripherals(cafe.MemoryIndex, true).Result);
			Device.WaitIdle();
			Assert.Equal(cafe.MemoryIndex, aids.GetMemoryProvider().ActiveMemory.MemoryIndex);
			Assert.Equal("Cafe", Device.Run(() => ((Android.Widget.TextView)Device.FindView("memoryName")).Text));

			// As a streaming memory it is loaded into one side's RAM-active memory; with no side
			// nothing is written.
			Assert.True(aids.WriteActiveStreamingMemoryToAllPeripherals(cafe.MemoryIndex, FittingSide.Left).Result);
			Assert.False(aids.WriteActiveStreamingMemoryToAllPeripherals(cafe.MemoryIndex, FittingSide.None).Result);
			Assert.Empty(Device.TakeCrashes());
		}

		[Fact]
		public void SoundSpaceSavesANewMemoryFromEachAidMemoryWhichKeepsItsParent()
		{
			DemoMode();
			var aids = ConnectionState.Instance.AidDispenser;
			evlaLio.Logic.BinauralGeoMemory saved = null;
			foreach (var parent in aids.GetMemoryProvider().ProfessionalMemories.Where(m => m.MemoryIndex != Constants.CustomMemoryIndex).Select(m => m.MemoryIndex).ToList())
			{
				// As the drawer does, then Personalize's SoundSpace card: a fitted memory is first
				// copied into a new memory under a name of the user's, which SoundSpace changes.
				Assert.True(aids.WriteActiveMemoryToAllPeripherals(parent, true).Result);
				Device.WaitIdle();
				StartSoundSpace();
				Until(() => StartTests.Shown("EditText"));
				Device.Type("EditText", "From " + parent);
				Device.Tap("Continue");

				// A place on the map; the first save goes into that new memory.
				SaveSoundSpace(200, 150, "Yes");
				Device.Tap("back_button");
				Until(() => StartTests.Shown("leftVolumeSlider"));
				Device.WaitIdle();

				// It is on the aids, made from its parent, whose environment decides SoundSpace for it.
				saved = (evlaLio.Logic.BinauralGeoMemory)aids.GetMemoryProvider().ActiveMemory;
				Assert.Equal("From " + parent, saved.Name);
				Assert.Equal((parent, parent), (saved.Left.ParentIndex, saved.Right.ParentIndex));
				Assert.NotEqual("{}", saved.Left.Footprint);
				Assert.True(aids.IsSoundspaceFeatureAvailable());
			}

			// SoundSpace on a custom memory: No changes it, Create new saves a new memory.
			var (customs, footprint) = (aids.GetMemoryProvider().CustomMemories.Count, saved.Left.Footprint);
			StartSoundSpace();
			var changed = SaveSoundSpace(400, 300, "No");
			Assert.Equal((saved.MemoryIndex, saved.Name), (changed.MemoryIndex, changed.Name));
			Assert.NotEqual(footprint, changed.Left.Footprint);
			Device.Tap("back_button");
			Until(() => StartTests.Shown("leftVolumeSlider"));
			Assert.Equal(customs, aids.GetMemoryProvider().CustomMemories.Count);
			StartSoundSpace();
			SaveSoundSpace(100, 100, "Create new");
			Device.Type("map_name_box", "Copy");
			Device.Tap("back_button");
			Until(() => StartTests.Shown("leftVolumeSlider"));
			Device.WaitIdle();
			var copy = (evlaLio.Logic.BinauralGeoMemory)aids.GetMemoryProvider().ActiveMemory;
			Assert.Equal(("Copy", customs + 1), (copy.Name, aids.GetMemoryProvider().CustomMemories.Count));
			Assert.Equal((saved.Left.ParentIndex, saved.Right.ParentIndex), (copy.Left.ParentIndex, copy.Right.ParentIndex));
			Assert.Empty(Device.TakeCrashes());
		}

		static void StartSoundSpace()
		{
			Until(() => StartTests.Shown("Personalize"));
			Device.Tap("Personalize");
			Until(() => Enabled("soundspaceStartButton"));
			Device.Tap("soundspaceStartButton");
		}

		/// <summary>Touches the ready map at a point, saves by the prompt's button and returns the
		/// memory the memory hub then shows.</summary>
		static evlaLio.Logic.BinauralGeoMemory SaveSoundSpace(int x, int y, string button)
		{
			Until(() => Enabled("doneButton"));
			// The first session's hints come on once the map is ready.
			Device.WaitIdle();
			Until(() => Enabled("doneButton"));
			Device.Tap("soundSpaceContainer", x, y);
			Device.WaitIdle();
			Device.Tap("doneButton");
			Until(() => StartTests.Shown(button));
			Device.Tap(button);
			Until(() => StartTests.Shown("map_name_box"));
			return (evlaLio.Logic.BinauralGeoMemory)Device.Run(() => ((AndroidApp.Activities.XFMemoryHubActivity)Device.CurrentActivity).Memory);
		}

		/// <summary>Waits for what the user waits for, tapping away a first start's What's new and
		/// hints on the way.</summary>
		[Fact]
		public void DemoAidsPostTheOngoingNotification()
		{
			DemoMode();
			var clock = Stopwatch.StartNew();
			while (!Device.Screen().Contains("notification 997"))
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), Device.Screen());
				Thread.Sleep(100);
			}
			Assert.Empty(Device.TakeCrashes());
		}

		[Fact]
		public void TheOverlayLeadsBackToSetupAfterTheBluetoothCoachmarks()
		{
			DemoMode();
			// Out of demo mode, setup scans again.
			Device.Run(() => ((GlobalApplication)Android.App.Application.Context).SetDemoModeState(false));
			Device.StartActivity(typeof(AndroidApp.Activities.SetupActivity));
			StartTests.WaitFor("No hearing aids found");
			Device.Tap("Continue");
			StartTests.WaitFor("Bluetooth settings");
			Device.Tap("Bluetooth settings");
			StartTests.WaitFor("Open the phone Bluetooth settings.");
			// The three pages, the last one's tap dismisses them.
			for (int i = 0; i < 3; i++)
			{
				Device.Tap("pager");
			}
			StartTests.WaitFor("Back to Hearing Aid Remote");
			Device.Tap("Back to Hearing Aid Remote");
			Device.WaitIdle();
			Assert.False(StartTests.Shown("Back to Hearing Aid Remote"));
			Assert.Equal("AndroidApp.Activities.SetupActivity", Device.CurrentActivity.GetType().FullName);
		}

		[Fact]
		public void ConnectionHelpOpensTheAppAndBluetoothSettingsAndTheOverlayLeadsBack()
		{
			DemoMode();
			Device.StartActivity(typeof(AndroidApp.Activities.SwipeableHelpActivity));
			StartTests.WaitFor("Open the app settings");
			Device.TakeSentOut();
			Device.Tap("Open the app settings");
			Assert.Equal(new[] { "android.settings.APPLICATION_DETAILS_SETTINGS data=package:com.zenrovio.xf.android" }, Device.TakeSentOut());

			// The force-stop hints over the app settings; once they are dismissed the overlay leads
			// back to the help.
			StartTests.WaitFor("pager");
			while (!StartTests.Shown("Back to Hearing Aid Remote"))
			{
				Device.Tap("pager");
				Device.WaitIdle();
			}
			Device.Tap("Back to Hearing Aid Remote");
			StartTests.WaitFor("Open the app settings");
			Assert.Equal("AndroidApp.Activities.SwipeableHelpActivity", Device.CurrentActivity.GetType().FullName);

			// Two pages on, the Bluetooth settings.
			Device.Tap("next");
			Device.Tap("next");
			StartTests.WaitFor("Bluetooth settings");
			Device.Tap("Bluetooth settings");
			Assert.Equal(new[] { "android.settings.BLUETOOTH_SETTINGS" }, Device.TakeSentOut());
		}

		[Fact]
		public void BackClosesTheSettingsFeedbackQuestionAndOnceItIsAnsweredTheSettings()
		{
			DemoMode();
			Device.StartActivity(typeof(AndroidApp.Activities.SettingsActivity));
			// Back closes the feedback question over the settings, not the settings.
			StartTests.WaitFor("Feedback");
			Device.Tap("Feedback");
			StartTests.WaitFor("Do you like Hearing Aid Remote?");
			Device.Back();
			Assert.Equal("AndroidApp.Activities.SettingsActivity", StartTests.WaitFor("Feedback"));
			Assert.False(StartTests.Shown("Do you like Hearing Aid Remote?"));

			// Answered (the store opens), the question is gone and back leaves the settings.
			Device.Tap("Feedback");
			StartTests.WaitFor("Yes");
			Device.Tap("Yes");
			Device.Back();
			Assert.Equal("AndroidApp.Activities.MainActivity", StartTests.WaitFor("leftVolumeSlider"));
		}

		[Fact]
		public void ACustomMemoryIsKeptByCancelAndDeletedByDelete()
		{
			DemoMode();
			var aids = ConnectionState.Instance.AidDispenser;
			var provider = aids.GetMemoryProvider();
			// The memory hub deletes once the aids' instruments are read.
			Until(() => aids.CanSoundpoint());
			// As SoundSpace saves its settings as a new memory and opens it in the memory hub.
			var memory = Device.Run(() => GeoMemoryUtilities.CreateNewUserMemory(provider.GetMemoryStore()));
			Device.Run(() =>
			{
				var hub = new Android.Content.Intent(Device.CurrentActivity, typeof(AndroidApp.Activities.XFMemoryHubActivity));
				hub.PutExtra(AndroidApp.Activities.XFMemoryHubActivity.EXTRA_STARTSTATE, (long)AndroidApp.Activities.MemoryHubStartState.EditCustom);
				hub.PutExtra(AndroidApp.Activities.XFMemoryHubActivity.EXTRA_MEMORYINDEX, (long)memory.MemoryIndex);
				Device.CurrentActivity.StartActivity(hub);
			});
			StartTests.WaitFor("Delete");
			Device.Tap("Delete");
			StartTests.WaitFor("Delete this memory for good?");
			Device.Tap("Cancel");
			Device.WaitIdle();
			Assert.Contains(provider.CustomMemories, m => m.MemoryIndex == memory.MemoryIndex);

			Device.Tap("Delete");
			StartTests.WaitFor("Delete this memory for good?");
			Device.Tap("android:button1");
			StartTests.WaitFor("leftVolumeSlider");
			Assert.DoesNotContain(provider.CustomMemories, m => m.MemoryIndex == memory.MemoryIndex);
		}

		[Fact]
		public void TinnitusControlFollowsAMemoryChosenInTheDrawerAndItsPadLeavesTheVolumeToComeBack()
		{
			DemoMode();
			// The drawer's memory change ends with the tinnitus page on the chosen memory: memory 0
			// of the demo aids has tinnitus control, Car not (the first change's hints out of the way).
			Until(() => StartTests.Shown("stereoPad"));
			foreach (var (memory, enabled) in new[] { ("Car", false), ("Normal", true), ("Car", false), ("Normal", true) })
			{
				Device.Tap("memoryName");
				Device.Tap(memory);
				Until(() => Device.Run(() => (Device.CurrentActivity as AndroidApp.Activities.MainActivity)?.MemoryWriteInProgress == false && (Device.FindView("memoryName") as Android.Widget.TextView)?.Text == memory));
				Device.WaitIdle();
				Device.Tap("Tinnitus");
				Assert.True(enabled == Enabled("tinnitus_slider"), Device.Screen());
				Device.Tap("Remote");
			}

			// Left volume 150, muted; the tinnitus pad's double tap sets the tinnitus level, so
			// unmuting brings the volume back to 150. The remote takes them once both aids are back
			// from the last memory change.
			Until(() => Enabled("mute_button") && Enabled("leftVolumeSlider") && Enabled("rightVolumeSlider"));
			Device.Seek("leftVolumeSlider", 150);
			// The slider's write reaches the aid through the volume throttler, off the UI thread.
			Until(() => ConnectionState.Instance.AidDispenser.LeftAid.Volume == 150);
			Device.Tap("mute_button");
			Device.Tap("Tinnitus");
			Device.Tap("tinnitus_slider");
			Device.Tap("tinnitus_slider");
			Device.Tap("Remote");
			Device.Tap("mute_button");
			Device.WaitIdle();
			Assert.Equal(150, Device.Run(() => ((AndroidApp.Views.CustomVolumeSlider)Device.FindView("leftVolumeSlider")).Progress));
		}

		[Fact]
		public void ThePersonalizePageOfTheStartStaysWhenTheTinnitusPageComesAfterIt()
		{
			// Aids seen before had SoundSpace but no tinnitus control: the next start shows the
			// personalize page at once, and the tinnitus page once the demo aids report theirs.
			DemoMode();
			PersistentApplicationDefaults.SetBoolForKey(true, Constants.ShowPersonalizeTabKey);
			PersistentApplicationDefaults.SetBoolForKey(false, Constants.ShowTinnitusTabKey);
			DemoMode();
			Until(() => StartTests.Shown("Tinnitus"));
			Device.WaitIdle();

			// The pager finds its pages' fragments under their item ids: one personalize page, the
			// one the start made, attached (not a second one beside it).
			var personalize = Device.Run(() =>
			{
				var main = (AndroidApp.Activities.MainActivity)Device.CurrentActivity;
				var pager = main.FindViewById(Resource.Id.main_viewpager).Id;
				return Enumerable.Range(0, 8).Select(id => main.SupportFragmentManager.FindFragmentByTag("android:switcher:" + pager + ":" + id)).OfType<AndroidApp.Fragments.PersonalizeFragment>().ToList();
			});
			Assert.False(Assert.Single(personalize).IsDetached);
			Assert.Empty(Device.TakeCrashes());
		}

		[Fact]
		public void TheMemorySummaryListKeepsTheNoLocationPromptWhileLocationIsOn()
		{
			DemoMode();
			Device.Locate(47.3769, 8.5417);

			// The list shows no prompt with location on, so the map may still show it if location
			// goes off later.
			Device.StartActivity(typeof(AndroidApp.Activities.MemorySummaryActivity));
			StartTests.WaitFor("summaryList");
			Assert.False(Device.Run(() => ((AndroidApp.Activities.IHaveShownMapErrorPrompt)Device.CurrentActivity).HaveShownNoLocationPrompt));
		}

		static void Until(Func<bool> shown)
		{
			var clock = Stopwatch.StartNew();
			while (!shown())
			{
				if (StartTests.Shown("whats_new_layout"))
					Device.Tap("whats_new_layout");
				else if (StartTests.Shown("pager"))
					Device.Tap("pager");
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60), Device.Screen() + string.Join("\n", Device.TakeCrashes().Select(e => e.ToString())));
				Thread.Sleep(50);
			}
		}

		static bool Enabled(string view)
		{
			return Device.Run(() => Device.FindView(view)?.Enabled ?? false);
		}

		static int Count(string view)
		{
			return Device.Screen().Split('\n').Count(line => line.Contains("#" + view));
		}
	}
}
