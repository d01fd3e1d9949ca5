/*
 * Sends the user to setup and finishes when nothing is connected or pending; otherwise builds the
 * drawer and the page pager, restoring the pages whose flags were saved earlier. OnResume
 * subscribes to the remote-control logic and to the aid dispenser, and OnPause removes the same
 * handlers. Handlers that those objects raise move their work onto the UI thread.
 * MemoryWriteInProgress is set for the length of one memory write; while it is set, further drawer
 * choices are ignored and the memory list stays disabled.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using AndroidApp.Adapters;
using AndroidApp.Views;
using Coachmarks.Android;
using Coachmarks.Core;
using evlaLio.Common;
using evlaLio.Logic;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The main screen: the pager of the remote page, then the personalize and tinnitus pages once
	/// the aids are known to have them, and the drawer of memories. With no aid connected or about
	/// to be connected it hands over to setup. A memory chosen in the drawer is written to the aids;
	/// editing one opens the memory hub.
	/// </summary>
	[Activity(Label = "@string/ApplicationName", MainLauncher = true, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : BaseActivity, IRemoteScreen, IOnBackgroundWorkCompleteListener<bool>
	{
		/// <summary>
		/// The page to show, as an int extra; screens opened from here hand it back.
		/// </summary>
		public const string EXTRA_STARTTAB = "com.zenrovio.xf.android.mainactivity.starttab";

		/// <summary>
		/// Bundle key under which OnSaveInstanceState stores the page on display, read back in
		/// OnCreate after the activity is recreated.
		/// </summary>
		private const string CurrentTabState = "CurrentTab";

		private DrawerLayout _drawerLayout;
		private View _drawerContainer;
		private AppDrawer _appDrawer;
		private ViewPager _viewPager;
		private TabLayout _tabLayout;
		private MainPagerAdapter _pagerAdapter;
		private IRemoteControlView _manager;
		private IFittingDispenser _aidDispenser;
		/// <summary>
		/// Set by ShowPage and SetCurrentTabPage, saved with the instance state, and passed to the
		/// memory hub so that screen can return to the same page.
		/// </summary>
		private int _currentTab;

		public bool MemoryWriteInProgress { get; private set; }

		/// <summary>
		/// The page on display.
		/// </summary>
		public int CurrentTab
		{
			get { return _currentTab; }
		}

		public int ViewPagerOffset
		{
			// The pager lays its pages side by side, so the scroll equals the page index times the
			// page width; for example, page 2 on a 1080-pixel-wide pager gives 2160.
			get { return _viewPager == null ? 0 : _viewPager.CurrentItem * _viewPager.Width; }
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Chosen before base.OnCreate and SetupActionBar, which build the action bar from this
			// value.
			_showCustomActionBar = ActionBarVisibility.ShowCustomActionBar;
			base.OnCreate(savedInstanceState);
			RegisterCrashes();

			// Setup pairs the aids or starts demo mode, and comes back here with connections
			// pending.
			if (!ConnectionState.Instance.HasConnectionOrPending())
			{
				StartActivity(typeof(SetupActivity));
				Finish();
				// Returning here skips all the layout and pager setup below for an activity that
				// is already finishing.
				return;
			}

			SetContentView(Resource.Layout.activity_main);
			SetSupportActionBar(FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.main_activity_toolbar));
			SetupActionBar();
			HelpButtonClicked += HandleHelpButtonClicked;
			DrawerOpenerClicked += HandleDrawerOpenerClicked;

			_drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			_drawerContainer = FindViewById<FrameLayout>(Resource.Id.left_drawer);
			_appDrawer = new AppDrawer(this);
			((FrameLayout)_drawerContainer).AddView(_appDrawer);
			_appDrawer.MemorySelected += HandleMemorySelected;
			_appDrawer.MemoryEdit += HandleMemoryEdit;
			_appDrawer.SettingsSelected += HandleSettingsSelected;
			_appDrawer.MemorySummarySelected += HandleMemorySummarySelected;

			_viewPager = FindViewById<ViewPager>(Resource.Id.main_viewpager);
			_tabLayout = FindViewById<TabLayout>(Resource.Id.main_tablayout);
			_pagerAdapter = new MainPagerAdapter(SupportFragmentManager, _viewPager, this);

			// Pages the aids had before come back at once, before the aids report again.
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.ShowPersonalizeTabKey))
			{
				// Pages the aids offered in an earlier run are added from their stored flags, so
				// they appear before the aids report again.
				_pagerAdapter.AddPersonalizeDataToAdapter(NewPageData(Resource.String.personalize));
			}
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.ShowTinnitusTabKey))
			{
				_pagerAdapter.AddTinnitusDataToAdapter(NewPageData(Resource.String.tinnitus));
			}
			// Commits the pages added above; its result is ignored here because the tab layout is
			// bound on the next line in any case.
			_pagerAdapter.AddChangedPages();
			_tabLayout.SetupWithViewPager(_viewPager);

			// Saved state takes precedence over the launch extra, so after a rotation on page 2
			// the screen shows page 2 again even if it was started with extra 0.
			_currentTab = savedInstanceState != null
				? savedInstanceState.GetInt(CurrentTabState, 0)
				: Intent.GetIntExtra(EXTRA_STARTTAB, 0);
			ShowPage(_currentTab);
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			// Replaces the stored intent so that later reads of Intent see the newest extras.
			Intent = intent;
			// Only an intent that carries the extra changes the page; any other intent leaves the
			// current page as it is.
			if (intent.HasExtra(EXTRA_STARTTAB))
			{
				ShowPage(intent.GetIntExtra(EXTRA_STARTTAB, 0));
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Subscribed here and removed in OnPause, so the handlers do not run while the screen
			// is paused and are not added twice across resumes.
			_manager = ConnectionState.Instance.RemoteControlManager;
			_manager.DrawerOpenerClicked += HandleDrawerOpenerClicked;
			_manager.MemoriesListChanged += HandleMemoriesListChanged;

			_aidDispenser = ConnectionState.Instance.AidDispenser;
			_aidDispenser.MemoriesReadyEvent += HandleMemoriesReady;
			_aidDispenser.TinnitusMemoryEnableReceived += HandleTinnitusMemoryEnableReceived;
			_aidDispenser.NewAidDiscovered += HandleAidConnectionChanged;
			_aidDispenser.AidDisconnected += HandleAidConnectionChanged;

			// Catches up on memory and page changes that were missed while the screen was paused.
			UpdateDrawer();
			AddPersonalizePageIfAvailable();
			_pagerAdapter.SendAnalyticsEventForCurrentScreen();

			var application = Application as GlobalApplication;
			if (application != null && application.AppAlertHandler != null)
			{
				application.AppAlertHandler.ShowHelpPopupIfNeeded();
			}
		}

		protected override void OnPause()
		{
			base.OnPause();

			// Guards against fields that were never assigned.
			if (_manager != null)
			{
				_manager.DrawerOpenerClicked -= HandleDrawerOpenerClicked;
				_manager.MemoriesListChanged -= HandleMemoriesListChanged;
			}
			if (_aidDispenser != null)
			{
				_aidDispenser.MemoriesReadyEvent -= HandleMemoriesReady;
				_aidDispenser.TinnitusMemoryEnableReceived -= HandleTinnitusMemoryEnableReceived;
				_aidDispenser.NewAidDiscovered -= HandleAidConnectionChanged;
				_aidDispenser.AidDisconnected -= HandleAidConnectionChanged;
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutInt(CurrentTabState, _currentTab);
		}

		public override void OnBackPressed()
		{
			// Back closes an open drawer first and leaves the activity only when the drawer is
			// already closed.
			if (_drawerLayout != null && _drawerLayout.IsDrawerOpen(_drawerContainer))
			{
				_drawerLayout.CloseDrawer(_drawerContainer);
				return;
			}
			base.OnBackPressed();
		}

		/// <summary>
		/// Called by the pager when a page is shown.
		/// </summary>
		public void SetCurrentTabPage(int position)
		{
			_currentTab = position;
		}

		public Rectangle GetDrawerRectangle()
		{
			// With no custom action bar or no drawer opener, an empty rectangle at the origin is
			// returned.
			if (_customActionBar == null || _customActionBar.DrawerOpener == null)
			{
				return new Rectangle(0, 0, 0, 0);
			}
			return _customActionBar.DrawerOpener.GetViewRectangle();
		}

		/// <summary>
		/// The personalize page's noise management write has finished.
		/// </summary>
		public void OnBackgroundWorkComplete(bool result)
		{
			var personalize = _pagerAdapter.PersonalizeFrag();
			// If there is no personalize page, the result of the write is dropped.
			if (personalize != null)
			{
				personalize.HandleNoiseManagementWriteComplete(result);
			}
		}

		private void ShowPage(int position)
		{
			// Out-of-range positions are ignored; for example, position 3 with 2 pages leaves the
			// pager where it is.
			if (position >= 0 && position < _pagerAdapter.Count)
			{
				_viewPager.CurrentItem = position;
				_currentTab = position;
			}
		}

		private MainPagerAdapter.ViewPagerDataContainer NewPageData(int titleResource)
		{
			return new MainPagerAdapter.ViewPagerDataContainer
			{
				Title = Resources.GetString(titleResource),
				HelpButtonVisible = false
			};
		}

		private void AddPages()
		{
			// The tab layout is bound again only when the adapter reports a change, so new pages
			// get their tabs.
			if (_pagerAdapter.AddChangedPages())
			{
				_tabLayout.SetupWithViewPager(_viewPager);
			}
		}

		private void AddPersonalizePageIfAvailable()
		{
			// Does nothing if the page already exists, which makes repeated resumes and
			// MemoriesReady events harmless. With no dispenser or memory provider yet, it waits
			// for a later MemoriesReady event.
			if (_pagerAdapter.PersonalizeFrag() != null || _aidDispenser == null || _aidDispenser.GetMemoryProvider() == null)
			{
				return;
			}
			if (_aidDispenser.IsSoundspaceFeatureAvailable())
			{
				// Stored so that the next OnCreate adds the page straight away.
				PersistentApplicationDefaults.SetBoolForKey(true, Constants.ShowPersonalizeTabKey);
				_pagerAdapter.AddPersonalizeDataToAdapter(NewPageData(Resource.String.personalize));
				AddPages();
			}
		}

		private void HandleMemoriesReady(object sender, EventArgs e)
		{
			RunOnUiThread(() =>
			{
				AddPersonalizePageIfAvailable();
				UpdateDrawer();
			});
		}

		/// <summary>
		/// An aid with tinnitus-enabled memories brings the tinnitus page.
		/// </summary>
		private void HandleTinnitusMemoryEnableReceived(object sender, IntListEventArgs e)
		{
			// A null or empty list adds no page; this handler never removes the tinnitus page or
			// clears its flag.
			if (e.IntList == null || e.IntList.Count == 0)
			{
				return;
			}
			RunOnUiThread(() =>
			{
				PersistentApplicationDefaults.SetBoolForKey(true, Constants.ShowTinnitusTabKey);
				_pagerAdapter.AddTinnitusDataToAdapter(NewPageData(Resource.String.tinnitus));
				AddPages();
			});
		}

		private void HandleAidConnectionChanged(object sender, SideEventArgs e)
		{
			// These events can be raised off the UI thread, and drawer views may only be changed
			// on it.
			RunOnUiThread(UpdateDrawer);
		}

		private void HandleMemoriesListChanged(object sender, EventArgs e)
		{
			RunOnUiThread(UpdateDrawer);
		}

		/// <summary>
		/// Fills the drawer with the aids' memories; without a memory provider it is empty.
		/// </summary>
		private void UpdateDrawer()
		{
			var dispenser = ConnectionState.Instance.AidDispenser;
			var memoryProvider = dispenser == null ? null : dispenser.GetMemoryProvider();
			if (memoryProvider == null)
			{
				_appDrawer.ClearMemories();
				_appDrawer.SetMemoryListEnabled(false);
				_appDrawer.SetMemorySummaryEnabled(false);
				return;
			}

			// The memories are copied into lists before they are handed to the drawer.
			_appDrawer.SetStockMemories(memoryProvider.ProfessionalMemories.ToList());
			_appDrawer.SetCustomMemories(memoryProvider.CustomMemories.ToList());
			// Memories can be chosen only when no write is running and an aid side is active.
			_appDrawer.SetMemoryListEnabled(!MemoryWriteInProgress && dispenser.ActiveSide != FittingSide.None);
			_appDrawer.SetMemorySummaryEnabled(true);
		}

		private void HandleDrawerOpenerClicked(object sender, EventArgs e)
		{
			RunOnUiThread(() => _drawerLayout.OpenDrawer(_drawerContainer));
		}

		private void HandleHelpButtonClicked(object sender, EventArgs e)
		{
			_pagerAdapter.ShowRemoteCoachmarks();
		}

		/// <summary>
		/// Makes the chosen memory active on all aids; the pages keep their memory name until the
		/// write is over.
		/// </summary>
		private async void HandleMemorySelected(object sender, MemoryClickedEventArgs e)
		{
			// The drawer closes even when the selection is then ignored.
			_drawerLayout.CloseDrawer(_drawerContainer);
			// A second choice made while a write is running is dropped rather than queued.
			if (MemoryWriteInProgress)
			{
				return;
			}

			// Disabling the list here keeps it disabled until UpdateDrawer runs after the write.
			MemoryWriteInProgress = true;
			_appDrawer.SetMemoryListEnabled(false);
			var tinnitus = _pagerAdapter.TinnitusFrag();
			if (tinnitus != null)
			{
				// Tells the tinnitus page, if present, that a memory change has started.
				tinnitus.HandleMemoryChangeStarted();
			}

			try
			{
				await ConnectionState.Instance.AidDispenser.WriteActiveMemoryToAllPeripherals(e.MemoryIndex, true);
			}
			catch (Exception ex)
			{
				// A failed write is only logged; the finally block still clears the flag, so the
				// drawer is enabled again below.
				Logger.Error("Writing the active memory failed: " + ex.Message);
			}
			finally
			{
				MemoryWriteInProgress = false;
			}

			// Re-enables the memory list and asks the remote-control logic to refresh what the
			// pages show for the new active memory.
			UpdateDrawer();
			ConnectionState.Instance.RemoteControlManager.Update();
		}

		private void HandleMemoryEdit(object sender, MemoryClickedEventArgs e)
		{
			_drawerLayout.CloseDrawer(_drawerContainer);
			var intent = new Intent(this, typeof(XFMemoryHubActivity));
			// A user-created memory opens the hub as EditCustom (3); any other memory opens it as
			// EditProfessional (4).
			var startState = e.Memory.IsUserCreated ? MemoryHubStartState.EditCustom : MemoryHubStartState.EditProfessional;
			intent.PutExtra(XFMemoryHubActivity.EXTRA_STARTSTATE, (long)startState);
			intent.PutExtra(XFMemoryHubActivity.EXTRA_MEMORYINDEX, (long)e.MemoryIndex);
			// The page on display is passed so the hub can hand it back when it returns here.
			intent.PutExtra(EXTRA_STARTTAB, _currentTab);
			StartActivity(intent);
		}

		private void HandleSettingsSelected(object sender, EventArgs e)
		{
			_drawerLayout.CloseDrawer(_drawerContainer);
			StartActivity(typeof(SettingsActivity));
		}

		private void HandleMemorySummarySelected(object sender, EventArgs e)
		{
			_drawerLayout.CloseDrawer(_drawerContainer);
			StartActivity(typeof(MemorySummaryActivity));
		}
	}
}
