/*
 * Shows and edits tinnitus settings for the left and right hearing aids: volume through two
 * sliders and a shared slide pad, and speed through two radio groups, each paired with an HTML
 * wave animation. OnCreateView wires the controls and fetches the remote control manager. OnResume
 * subscribes to dispenser and manager events, and OnPause removes them again. Most events funnel
 * into the same sequence: CheckIfTinnitusShouldBeEnabledForMemory picks the usable side, EnableUi
 * applies it, UpdateUiFromDispenser loads values, and FragmentIsSelected toggles the disabled
 * overlay. The flags _updatingUi and _ignoreEnable, plus the _expectedFittingSides list,
 * coordinate programmatic UI updates with asynchronous speed writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidApp.Activities;
using AndroidApp.Adapters;
using AndroidApp.CustomEventArgs;
using AndroidApp.Views;
using evlaLio.Common;
using evlaLio.Logic;

namespace AndroidApp.Fragments
{
	/// <summary>
	/// Both radio groups share this fragment as their checked-change listener and are told apart by
	/// group Id. The IMainPage page callbacks do nothing here.
	/// </summary>
	public class TinnitusFragment : BaseFragment, RadioGroup.IOnCheckedChangeListener, MainPagerAdapter.IMainPage
	{
		/// <summary>
		/// Read once, when the instance is constructed. When true, speed reads and writes go to
		/// DemoModeValueHolder instead of the aids.
		/// </summary>
		private readonly bool _isDemoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
		/// <summary>
		/// Last known speed index per side, matched against radio options 0 to 3 (none, slow,
		/// medium, fast). The value -1 means no aid, or a speed that has not been read.
		/// UpdateUiFromDispenser resets both to -1 before reading.
		/// </summary>
		int _tinnitusSpeedLeft = -1;
		int _tinnitusSpeedRight = -1;


		private const string LogTag = "TinnitusFragment";
		private const string TinnitusSideSwitchState = "TinnitusSideSwitch";

		/// <summary>
		/// Upper end of both sliders' range. Raw 0 to 255 levels are divided by 255f elsewhere, so
		/// a default level of 128 gives a fraction of about 0.502.
		/// </summary>
		public const int Scale = 0xFF;

		private DemoModeValueHolder _demoModeValueHolder;

		/// <summary>
		/// Holds each aid's level as captured by SlidePadOnTouchDown. SetDeviceTinnitusLevel reads
		/// this with the indexer when a level of 0 is written, so an entry for that side must exist
		/// by then or a KeyNotFoundException is thrown.
		/// </summary>
		private readonly IDictionary<Side, int> _lastTinnitusValue = new Dictionary<Side, int>();

		private IFittingDispenser _aidDispenser;
		private IDisplaySide _displaySide;
		private IRemoteControlView _manager;
		private IRemoteScreen _parent;
		private CustomVolumeSlider _rightVolumeSlider;
		private CustomVolumeSlider _leftVolumeSlider;
		private SlidePad _slidePad;
		private Spinner _tinnitusChoicesSpinner;
		private ViewSwitcher _tinnitusViewSwitcher;
		private Switch _tinnitusSideSwitch;
		private RadioGroup _tinnitusSideLayout1;
		private RadioGroup _tinnitusSideLayout2;
		private WebView _tinnitusSideWebViewLayout1;
		private WebView _tinnitusSideWebViewLayout2;
		private TextView _activeMemoryText;
		private ProgressBar _tinnitusProgressBar;
		private TextView _tinnitusRightLabel;
		private TextView _tinnitusLeftLabel;
		private TextView _showBothLabel;
		private TextView _tinnitusDisabledView;
		/// <summary>
		/// Switch state taken from the saved bundle or from OnPause. UpdateShowTinnitusSpeed
		/// applies it only when called with setCheckedState true and both speeds are equal.
		/// </summary>
		private bool? _savedCheckedState;
		/// <summary>
		/// True while code itself checks radio buttons or flips the switch. SetSpeedOnCheck returns
		/// early during that time, so loading values into the UI does not write them back to the
		/// aids.
		/// </summary>
		private bool _updatingUi;
		/// <summary>
		/// Set for the duration of an asynchronous speed write. EnableUi returns immediately while
		/// it is set, so events arriving mid-write cannot re-enable the locked controls.
		/// </summary>
		private bool _ignoreEnable;
		/// <summary>
		/// Makes the side analytics event fire at most once per fragment instance.
		/// </summary>
		private bool _sideHasBeenLogged;
		/// <summary>
		/// Tracks which ViewSwitcher child is showing, with true meaning the volume view. ShowNext
		/// only toggles, so the navigate methods rely on this flag to avoid flipping to the wrong
		/// view.
		/// </summary>
		private bool _volumeViewShown;
		/// <summary>
		/// Sides whose ActiveMemoryChanged event is still awaited. Null or empty means nothing is
		/// pending, and every such event then refreshes the UI.
		/// </summary>
		private List<FittingSide> _expectedFittingSides;

		public static TinnitusFragment NewInstance()
		{
			return new TinnitusFragment();
		}
		public override void OnAttach(Activity activity)
		{
			base.OnAttach(activity);
			// The as cast yields null when the activity does not implement IRemoteScreen.
			// SetMemoryNameFromDispenser dereferences _parent without a check.
			_parent = activity as IRemoteScreen;
		}


		public override void OnResume()
		{
			Log.Debug(LogTag, "Fragment OnResume");
			base.OnResume();

			// A fresh holder is created on every resume, so demo speeds restart at 1 on both
			// sides, which maps to the slow option.
			if (_isDemoMode)
				_demoModeValueHolder = new DemoModeValueHolder(1,1);
			

			// The dispenser is fetched anew on every resume and released in OnPause. Each handler
			// added here has a matching removal there.
			_aidDispenser = ConnectionState.Instance.AidDispenser;
			_displaySide = ConnectionState.Instance;
			_aidDispenser.MemoriesReadyEvent += AidDispenserOnMemoriesReadyEvent;
			_aidDispenser.DefaultTinnituslevelReceived += DefaultTinnitusLevelReceived;
			_aidDispenser.TinnitusLevelUpdated += TinnitusLevelUpdated;
			_aidDispenser.ActiveMemoryChanged += AidDispenserOnActiveMemoryChanged;
			_aidDispenser.AidDisconnected += AidDispenserOnAidDisconnected;

			// EnableUi sets enabled state and visibility first. UpdateUiFromDispenser then loads
			// values, with _updatingUi suppressing writes. The memory name and the disabled
			// overlay follow.
			EnableUi(CheckIfTinnitusShouldBeEnabledForMemory());
			UpdateUiFromDispenser();
			SetMemoryNameFromDispenser();
			FragmentIsSelected();

			// _manager is assigned in OnCreateView, so the view must be created before this runs.
			_manager.SetActiveMemoryName += SetMemoryNameFromDispenser;
			_manager.StopShowingActiveNameChange += StopShowingActiveNameChange;
			_manager.AllAidsMemoryChanged += HandleAllAidsMemoryChange;
		}

		public override void OnPause()
		{
			Log.Debug(LogTag, "Fragment OnPause");
			base.OnPause();
			_aidDispenser.MemoriesReadyEvent -= AidDispenserOnMemoriesReadyEvent;
			_aidDispenser.DefaultTinnituslevelReceived -= DefaultTinnitusLevelReceived;
			_aidDispenser.TinnitusLevelUpdated -= TinnitusLevelUpdated;
			_aidDispenser.ActiveMemoryChanged -= AidDispenserOnActiveMemoryChanged;
			_aidDispenser.AidDisconnected -= AidDispenserOnAidDisconnected;
			// Cleared after all unsubscriptions. TinnitusLevelUpdated checks for null, but most
			// other handlers assume the dispenser is set.
			_aidDispenser = null;
			_displaySide = null;
			// Kept so the switch position can be restored by UpdateShowTinnitusSpeed.
			_savedCheckedState = _tinnitusSideSwitch.Checked;

			_manager.SetActiveMemoryName -= SetMemoryNameFromDispenser;
			_manager.StopShowingActiveNameChange -= StopShowingActiveNameChange;
			_manager.AllAidsMemoryChanged -= HandleAllAidsMemoryChange;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// Read back in OnCreate when the fragment is recreated.
			outState.PutBoolean(TinnitusSideSwitchState, _tinnitusSideSwitch.Checked);
		}


		/// <summary>
		/// Registers which sides must report ActiveMemoryChanged, then locks every speed and volume
		/// control and shows the overlay. AidDispenserOnActiveMemoryChanged unlocks them once all
		/// the expected sides have reported.
		/// </summary>
		public void HandleMemoryChangedUI()
		{
			UpdateFittingSideListForActiveMemoryChanged(_aidDispenser.ActiveSide);
			_tinnitusDisabledView.Visibility = ViewStates.Visible;
			SetViewGroupEnabledState(_tinnitusSideLayout1, false);
			SetViewGroupEnabledState(_tinnitusSideLayout2, false);
			_tinnitusSideSwitch.Enabled = false;
			_rightVolumeSlider.Enabled = false;
			_leftVolumeSlider.Enabled = false;
			_slidePad.Enabled = false;

		}

		/// <summary>
		/// Same expectation bookkeeping as HandleMemoryChangedUI, but the locking goes through
		/// EnableUi(Unknown). That call is skipped while _ignoreEnable is set.
		/// </summary>
		public void HandleMemoryChangeStarted()
		{
			UpdateFittingSideListForActiveMemoryChanged(_aidDispenser.ActiveSide);
			EnableUi(FittingSide.Unknown);
		}


		private void AidDispenserOnAidDisconnected(object sender, SideEventArgs sideEventArgs)
		{
			EnableUi(CheckIfTinnitusShouldBeEnabledForMemory());
			FragmentIsSelected();
		}


		private void AidDispenserOnMemoriesReadyEvent(object sender, EventArgs eventArgs)
		{
			EnableUi(CheckIfTinnitusShouldBeEnabledForMemory());
			UpdateUiFromDispenser();
			FragmentIsSelected();
		}

		private void AidDispenserOnActiveMemoryChanged(object sender, SideEventArgs sideEventArgs)
		{
			Log.Debug(LogTag, $"Memory changed event for side: {sideEventArgs.Side}");
			// Example: after a Both write, the list is {Left, Right}. A Left event leaves {Right}
			// and returns early. The Right event empties the list and the refresh below runs.
			_expectedFittingSides?.Remove(sideEventArgs.Side.ToFS());

			if (!_expectedFittingSides.IsListNullOrEmpty()) return;

			EnableUi(CheckIfTinnitusShouldBeEnabledForMemory());
			UpdateUiFromDispenser();
			UpdateShowTinnitusSpeed();
			FragmentIsSelected();
		}


		/// <summary>
		/// Reflects a level reported by the aid on the matching slider. The null checks let this
		/// run safely around pause, when _aidDispenser has been cleared.
		/// </summary>
		private void TinnitusLevelUpdated(object sender, SideEventArgs e)
		{
			if (e.Side == Side.Left && _aidDispenser != null && _aidDispenser.LeftAid != null && _leftVolumeSlider != null)
			{
				_leftVolumeSlider.SetProgress(_aidDispenser.LeftAid.TinnitusLevel);
			}
			else if (e.Side == Side.Right && _aidDispenser != null && _aidDispenser.RightAid != null && _rightVolumeSlider != null)
			{
				_rightVolumeSlider.SetProgress(_aidDispenser.RightAid.TinnitusLevel);
			}
		}


		/// <summary>
		/// The default level arrives as 0 to 255 and is turned into a fraction for the slider's
		/// power-on gain marker. For example, a value of 255 becomes 1.0.
		/// </summary>
		private void DefaultTinnitusLevelReceived(object sender, IntCharacteristicEventArgs e)
		{
			if (e.Side == Side.Left)
			{
				_leftVolumeSlider.SetPowerOnGainPercentage((e.Value / 255f), Side.Left);
			}
			else if (e.Side == Side.Right)
			{
				_rightVolumeSlider.SetPowerOnGainPercentage((e.Value / 255f), Side.Right);
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Present only when the fragment is recreated. The default of false applies when the
			// key is missing.
			if (savedInstanceState != null)
			{
				_savedCheckedState = savedInstanceState.GetBoolean(TinnitusSideSwitchState, false);
			}

		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Log.Debug(LogTag, "Starting to create view");
			// Cached for OnResume and OnPause, which add and remove manager event handlers.
			_manager = ConnectionState.Instance.RemoteControlManager;
			var view = inflater.Inflate(Resource.Layout.TinnitusFragment, container, false);
			_rightVolumeSlider = view.FindViewById<CustomVolumeSlider>(Resource.Id.fitting_speed_right_slider);
			_leftVolumeSlider = view.FindViewById<CustomVolumeSlider>(Resource.Id.fitting_speed_left_slider);
			// Both sliders span 0 to Scale. The right slider is drawn blue and the left one red.
			_rightVolumeSlider.Setup(Scale, Resource.Color.blue_vol);
			_leftVolumeSlider.Setup(Scale, Resource.Color.red);

			_slidePad = view.FindViewById<SlidePad>(Resource.Id.tinnitus_slider);
			_slidePad.DoubleTapped += HandleDoubleTapped;
			_slidePad.Dragged += HandleDragged;
			// Touch-down snapshots the current levels before a drag, so that a drag down to 0 can
			// later restore the previous level.
			_slidePad.TouchDown += SlidePadOnTouchDown;


			_leftVolumeSlider.ProgressChanged += HandleLeftProgressChanged;
			_rightVolumeSlider.ProgressChanged += HandleRightProgressChanged;

			//memory name
			_activeMemoryText = view.FindViewById<TextView>(Resource.Id.lblCurrentMemory);
			_activeMemoryText.Click += HandleMemoryNameClicked;

			//speed spinner
			_tinnitusChoicesSpinner = view.FindViewById<Spinner>(Resource.Id.tinnitusChoicesSpinner);
			// SpinnerSelectedListener compares the selected item's text against the volume and
			// speed choice strings, so these array entries must match those strings.
			var choiceAdapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.tinnitus_fragment_choices, Resource.Layout.color_spinner_layout);
			choiceAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			_tinnitusChoicesSpinner.Adapter = choiceAdapter;
			_tinnitusChoicesSpinner.OnItemSelectedListener = new SpinnerSelectedListener(this);

			_tinnitusProgressBar = view.FindViewById<ProgressBar>(Resource.Id.tinnitus_progressBar);
			_tinnitusViewSwitcher = view.FindViewById<ViewSwitcher>(Resource.Id.tinnitus_viewswitcher);
			// The flag starts true, treating the switcher's first child as the volume view.
			_volumeViewShown = true;
			_tinnitusSideSwitch = view.FindViewById<Switch>(Resource.Id.tinnitusSideSwitch);
			_tinnitusSideSwitch.Enabled = false;
			_tinnitusSideLayout1 = view.FindViewById<RadioGroup>(Resource.Id.tinnitus_side_layout_1);
			_tinnitusSideLayout2 = view.FindViewById<RadioGroup>(Resource.Id.tinnitus_side_layout_2);

			// Cleared before the listener is attached, so clearing does not trigger a speed write.
			_tinnitusSideLayout1.ClearCheck();
			_tinnitusSideLayout2.ClearCheck();

			// Layout 1 carries the right speed and layout 2 the left speed, as mapped in
			// OnCheckedChanged and UpdateUiFromDispenser.
			_tinnitusSideLayout1.SetOnCheckedChangeListener(this);
			_tinnitusSideLayout2.SetOnCheckedChangeListener(this);

			_tinnitusSideWebViewLayout1 = view.FindViewById<WebView>(Resource.Id.tinnitus_side_webview_layout_1);
			// JavaScript is enabled because LoadAnimation injects the wave HTML pages into these
			// views.
			_tinnitusSideWebViewLayout1.Settings.JavaScriptEnabled = true;
			_tinnitusSideWebViewLayout1.Settings.SetAppCachePath(Application.Context.CacheDir.AbsolutePath);
			_tinnitusSideWebViewLayout1.Settings.SetAppCacheEnabled(true);

			_tinnitusSideWebViewLayout2 = view.FindViewById<WebView>(Resource.Id.tinnitus_side_webview_layout_2);
			_tinnitusSideWebViewLayout2.Settings.JavaScriptEnabled = true;
			_tinnitusSideWebViewLayout2.Settings.SetAppCachePath(Application.Context.CacheDir.AbsolutePath);
			_tinnitusSideWebViewLayout2.Settings.SetAppCacheEnabled(true);

			_tinnitusLeftLabel = view.FindViewById<TextView>(Resource.Id.tinnitush_current_tinnitus_left_textView);
			_tinnitusRightLabel = view.FindViewById<TextView>(Resource.Id.tinnitus_current_tinnitus_right_textView);

			_showBothLabel = view.FindViewById<TextView>(Resource.Id.tinnituh_show_both);
			_showBothLabel.Visibility = ViewStates.Invisible;


			// Hidden until NavigateToSpeedView shows the speed page with both sides usable.
			_tinnitusSideSwitch.Visibility = ViewStates.Invisible;
			_tinnitusSideSwitch.CheckedChange += TinnitusSideSwitchOnCheckedChange;

			// Shown or hidden by FragmentIsSelected, depending on whether any side can use
			// tinnitus.
			_tinnitusDisabledView = view.FindViewById<TextView>(Resource.Id.tinnitus_disabled_view);

			return view;
		}


		public void HandleAllAidsMemoryChange(object sender, EventArgs e)
		{
			// Change the name of the current memory
			SetMemoryNameFromDispenser();
		}

		/// <summary>
		/// Handles manager name updates. An empty name falls back to reading the name straight from
		/// the aid. When the sides are on different memories, a fixed string is shown instead of
		/// either name.
		/// </summary>
		public void SetMemoryNameFromDispenser(object sender, ActiveMemoryNameEventArgs e)
		{

			if (ConnectionState.Instance.AidDispenser != null && ConnectionState.Instance.AidDispenser.ActiveSide != FittingSide.Unknown)
			{

				if (string.Equals(e.Name, string.Empty))
				{
					SetMemoryNameFromDispenser();
					return;
				}

				if (ConnectionState.Instance.AidDispenser.IsTheCurrentMemoryDifferentPerSide())
				{
					_activeMemoryText.Text = Resources.GetString(Resource.String.memory_text_different_mb);
					return;
				}
				if (_activeMemoryText != null) _activeMemoryText.Text = e.Name;
			}
			else
			{
				if (_activeMemoryText != null) _activeMemoryText.Text = Resources.GetString(Resource.String.no_active_memory);
			}
		}

		/// <summary>
		/// While a memory write is in progress the label is left unchanged. Otherwise it shows the
		/// active memory name, the different-memories text, or the no-memory text.
		/// </summary>
		public void SetMemoryNameFromDispenser()
		{
			if (_parent.MemoryWriteInProgress) return;

			if (ConnectionState.Instance.AidDispenser != null && ConnectionState.Instance.AidDispenser.ActiveSide != FittingSide.Unknown)
			{
				// The left aid's memory name is used whenever a left aid exists. The right aid is
				// used only when there is no left aid.
				var fittingSide = ConnectionState.Instance.AidDispenser.LeftAid != null ? FittingSide.Left : FittingSide.Right;

				if (ConnectionState.Instance.AidDispenser.IsTheCurrentMemoryDifferentPerSide())
				{
					_activeMemoryText.Text = Resources.GetString(Resource.String.memory_text_different_mb);
					return;
				}

				if (_activeMemoryText != null) _activeMemoryText.Text = ConnectionState.Instance.AidDispenser.GetAid(fittingSide).ActiveMemory.Name;
			}
			else
			{
				if (_activeMemoryText != null) _activeMemoryText.Text = Resources.GetString(Resource.String.no_active_memory);
			}
		}

		/// <summary>
		/// Restores full opacity on the memory name label.
		/// </summary>
		public void StopShowingActiveNameChange(object sender, EventArgs e)
		{
			if (_activeMemoryText != null)
				_activeMemoryText.SetAlpha(1f);

		}

		/// <summary>
		/// Loads slider levels and the selected speeds from the aids. Speeds are read only when
		/// CustomMemoriesReadyToWrite is set; otherwise they stay -1 and the spinner is disabled. A
		/// user-created memory is addressed as Constants.CustomMemoryIndex, and any other memory by
		/// its own MemoryIndex. Speeds 0 to 3 check the matching radio option and load the matching
		/// animation; any other value leaves the radio group untouched.
		/// </summary>
		private void UpdateUiFromDispenser()
		{

			_tinnitusSpeedLeft = -1;
			_tinnitusSpeedRight = -1;

			Log.Debug(LogTag, "Updating UI from dispenser.");
			// Every radio Check call below would otherwise reach SetSpeedOnCheck and write the
			// same speed back.
			_updatingUi = true;

			if (_aidDispenser != null && !_aidDispenser.CustomMemoriesReadyToWrite)
				_tinnitusChoicesSpinner.Enabled = false;


			if (_aidDispenser != null && _aidDispenser.LeftAid != null)
			{
				_leftVolumeSlider.SetPowerOnGainPercentage((_aidDispenser.LeftAid.TinnitusDefaultLevel / 255f), Side.Left);
				_leftVolumeSlider.SetProgress(_aidDispenser.LeftAid.TinnitusLevel);
				_leftVolumeSlider.SetContentDescription(Side.Left);

				if (_aidDispenser.CustomMemoriesReadyToWrite)
				{

					int leftMemoryIndex = _aidDispenser.GetMemoryProvider().ActiveMemory.IsUserCreated ? Constants.CustomMemoryIndex : _aidDispenser.GetMemoryProvider().ActiveMemory.MemoryIndex;
					// Demo mode takes the holder's value and skips the dispenser read.
					_tinnitusSpeedLeft = _isDemoMode ? _demoModeValueHolder.TinnitusSpeedLeft : _aidDispenser.GetTinnitusSelectedSpeed(FittingSide.Left, leftMemoryIndex);
					Log.Debug(LogTag, $"Getting tinnitus speed for left memory {leftMemoryIndex}: {_tinnitusSpeedLeft}");


					// The left speed drives layout 2 and its web view.
					switch (_tinnitusSpeedLeft)
					{
						case 0:
							_tinnitusSideLayout2.Check(Resource.Id.tinnitus_side_layout_2_option_none);
							LoadAnimation("wave2-none.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout2);
							break;
						case 1:
							_tinnitusSideLayout2.Check(Resource.Id.tinnitus_side_layout_2_option_slow);
							LoadAnimation("wave2-slow.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout2);
							break;
						case 2:
							_tinnitusSideLayout2.Check(Resource.Id.tinnitus_side_layout_2_option_medium);
							LoadAnimation("wave2-medium.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout2);
							break;
						case 3:
							_tinnitusSideLayout2.Check(Resource.Id.tinnitus_side_layout_2_option_fast);
							LoadAnimation("wave2-fast.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout2);
							break;
					}
				}
			}
			else
				_tinnitusSpeedLeft = -1;

			if (_aidDispenser != null && _aidDispenser.RightAid != null)
			{
				int rightMemoryIndex = _aidDispenser.GetMemoryProvider().ActiveMemory.IsUserCreated ? Constants.CustomMemoryIndex : _aidDispenser.GetMemoryProvider().ActiveMemory.MemoryIndex;
				_rightVolumeSlider.SetPowerOnGainPercentage((_aidDispenser.RightAid.TinnitusDefaultLevel / 255f), Side.Right);
				_rightVolumeSlider.SetProgress(_aidDispenser.RightAid.TinnitusLevel);
				_rightVolumeSlider.SetContentDescription(Side.Right);

				if (_aidDispenser.CustomMemoriesReadyToWrite)
				{
					_tinnitusSpeedRight = _isDemoMode ? _demoModeValueHolder.TinnitusSpeedRight : _aidDispenser.GetTinnitusSelectedSpeed(FittingSide.Right, rightMemoryIndex);
					Log.Debug(LogTag, $"Getting tinnitus speed for right memory {rightMemoryIndex}: {_tinnitusSpeedRight}");

					// The right speed drives layout 1 and its web view.
					switch (_tinnitusSpeedRight)
					{
						case 0:
							_tinnitusSideLayout1.Check(Resource.Id.tinnitus_side_layout_1_option_none);
							LoadAnimation("wave2-none.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout1);
							break;
						case 1:
							_tinnitusSideLayout1.Check(Resource.Id.tinnitus_side_layout_1_option_slow);
							LoadAnimation("wave2-slow.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout1);
							break;
						case 2:
							_tinnitusSideLayout1.Check(Resource.Id.tinnitus_side_layout_1_option_medium);
							LoadAnimation("wave2-medium.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout1);
							break;
						case 3:
							_tinnitusSideLayout1.Check(Resource.Id.tinnitus_side_layout_1_option_fast);
							LoadAnimation("wave2-fast.html", "LocalHtml/TinnitusAnimation", _tinnitusSideWebViewLayout1);
							break;
					}
				}
			}
			else
				_tinnitusSpeedRight = -1;

			// Differing speeds force the per-side view. Example: no left aid gives -1, and a right
			// speed of 2 differs, so the switch turns on. When both are -1 the switch is left as
			// it was.
			if (_tinnitusSpeedLeft != _tinnitusSpeedRight)
				_tinnitusSideSwitch.Checked = true;


			_updatingUi = false;
			Log.Debug(LogTag, "UI update complete.");
		}

		/// <summary>
		/// Reads an HTML file from relativeBaseUrl under the app's personal folder and loads it
		/// into the given web view, using that folder as the base URL so relative references in the
		/// page resolve. FileMode.Open throws when the file is missing.
		/// </summary>
		private void LoadAnimation(string htmlFileName, string relativeBaseUrl, WebView view)
		{
			var baseUrl = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), relativeBaseUrl);
			var animationPath = Path.Combine(baseUrl, htmlFileName);
			WebView.SetWebContentsDebuggingEnabled(true);
			string animationSource;
			using (var reader = new FileStream(animationPath, FileMode.Open))
			using (var streamReader = new StreamReader(reader))
				animationSource = streamReader.ReadToEnd();
			baseUrl += "/"; //This slash HAS to be here for the webview to go into the content

			// The load is posted to the UI thread. The page is given as data, and about:blank is
			// used as the history URL.
			Activity.RunOnUiThread(() => { view.LoadDataWithBaseURL(baseUrl, animationSource, "text/html", "UTF-8", "about:blank"); });

		}

		/// <summary>
		/// Before a slide-pad gesture, saves each present aid's level into _lastTinnitusValue and
		/// into the aid's return level. This is the snapshot SetDeviceTinnitusLevel restores after
		/// a drag to 0.
		/// </summary>
		private void SlidePadOnTouchDown(object sender, EventArgs eventArgs)
		{
			if (_aidDispenser.LeftAid != null)
			{
				_lastTinnitusValue[Side.Left] = _aidDispenser.LeftAid.TinnitusLevel;
				_aidDispenser.LeftAid.TinnitusReturnLevel = _aidDispenser.LeftAid.TinnitusLevel;
			}
			if (_aidDispenser.RightAid != null)
			{
				_lastTinnitusValue[Side.Right] = _aidDispenser.RightAid.TinnitusLevel;
				_aidDispenser.RightAid.TinnitusReturnLevel = _aidDispenser.RightAid.TinnitusLevel;
			}
		}


		#region Tinnitus Memory Tinnitus Fragment Memories
		/// <summary>
		/// Decides which side may use tinnitus, checking in order. Unknown or differing per-side
		/// memories give Unknown. A user-created memory is judged by each aid's active memory
		/// TinnitusSpeed, where -1 means not enabled; for example, left -1 and right 3 gives Right.
		/// With both aids active, each aid's TinnitusEnabledMemories must contain its active index.
		/// A single active side is checked the same way.
		/// </summary>
		private FittingSide CheckIfTinnitusShouldBeEnabledForMemory()
		{
			if (_aidDispenser != null && (_aidDispenser.ActiveSide == FittingSide.Unknown || _aidDispenser.IsTheCurrentMemoryDifferentPerSide()))
				return FittingSide.Unknown;

			if (_aidDispenser != null && _aidDispenser.GetMemoryProvider().ActiveMemory != null && _aidDispenser.GetMemoryProvider().ActiveMemory.IsUserCreated)
			{
				//Not all aids will be loaded with TE memories. See if the current memory is enabled and what sides
				int leftTinnitusSpeed = _aidDispenser.LeftAid != null ? _aidDispenser.LeftAid.ActiveMemory.TinnitusSpeed : -1;
				int rightTinnitusSpeed = _aidDispenser.RightAid != null ? _aidDispenser.RightAid.ActiveMemory.TinnitusSpeed : -1;

				if (leftTinnitusSpeed == -1 && rightTinnitusSpeed == -1)
					return FittingSide.Unknown;
				if (leftTinnitusSpeed != -1 && rightTinnitusSpeed != -1)
					return FittingSide.Both;
				if (leftTinnitusSpeed == -1)
					return FittingSide.Right;

				return FittingSide.Left;
			}

			if (_aidDispenser != null && _aidDispenser.ActiveSide == FittingSide.Both && _aidDispenser.LeftAid != null && _aidDispenser.RightAid != null)
			{
				if (_aidDispenser.LeftAid.TinnitusEnabledMemories != null && _aidDispenser.RightAid.TinnitusEnabledMemories != null && _aidDispenser.LeftAid.TinnitusEnabledMemories.Contains(_aidDispenser.LeftAid.ActiveMemory.MemoryIndex) && _aidDispenser.RightAid.TinnitusEnabledMemories.Contains(_aidDispenser.RightAid.ActiveMemory.MemoryIndex))
					return FittingSide.Both;
				if (_aidDispenser.LeftAid.TinnitusEnabledMemories != null && _aidDispenser.LeftAid.TinnitusEnabledMemories.Contains(_aidDispenser.LeftAid.ActiveMemory.MemoryIndex))
					return FittingSide.Left;
				if (_aidDispenser.RightAid.TinnitusEnabledMemories != null && _aidDispenser.RightAid.TinnitusEnabledMemories.Contains(_aidDispenser.RightAid.ActiveMemory.MemoryIndex))
					return FittingSide.Right;
				return FittingSide.Unknown;
			}
			// Single-side case: the active side's aid must list its active memory index as
			// tinnitus enabled.
			if (_aidDispenser != null && !_aidDispenser.GetAid(_aidDispenser.ActiveSide).TinnitusEnabledMemories.IsListNullOrEmpty() && _aidDispenser.GetAid(_aidDispenser.ActiveSide).TinnitusEnabledMemories.Contains(_aidDispenser.GetAid(_aidDispenser.ActiveSide).ActiveMemory.MemoryIndex))
				return _aidDispenser.ActiveSide;
			return FittingSide.Unknown;
		}
		#endregion

		/// <summary>
		/// Applies a side to the controls. Right enables the right slider, layout 1 and web view 1;
		/// Left enables the left slider, layout 2 and web view 2; Both enables all; Unknown
		/// disables all. Setting the switch's Checked raises CheckedChange only when the value
		/// actually changes, and that handler calls EnableUi again.
		/// </summary>
		private void EnableUi(FittingSide side)
		{
			// Skipped while a speed write holds the UI in its busy state.
			if (_ignoreEnable) return;

			Log.Debug(LogTag, $"Enable UI for side: {side}");

			#region Analytics
			LogSideForAnalytics(side);
			#endregion

			switch (side)
			{
				case FittingSide.Unknown:
					_rightVolumeSlider.Enabled = false;
					_leftVolumeSlider.Enabled = false;
					_slidePad.Enabled = false;
					SetViewGroupEnabledState(_tinnitusSideLayout1, false);
					SetViewGroupEnabledState(_tinnitusSideLayout2, false);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout1, false);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout2, false);
					_tinnitusSideWebViewLayout1.Visibility = ViewStates.Invisible;
					_tinnitusSideWebViewLayout2.Visibility = ViewStates.Invisible;
					_tinnitusSideSwitch.Enabled = false;
					_tinnitusChoicesSpinner.Enabled = false;
					_tinnitusProgressBar.Visibility = ViewStates.Gone;
					break;
				case FittingSide.Right:
					_rightVolumeSlider.Enabled = true;
					if (_aidDispenser != null && _aidDispenser.RightAid != null)
						_rightVolumeSlider.SetProgress(_aidDispenser.RightAid.TinnitusLevel);
					_leftVolumeSlider.Enabled = false;
					_slidePad.Enabled = true;
					SetViewGroupEnabledState(_tinnitusSideLayout1, true);
					SetViewGroupEnabledState(_tinnitusSideLayout2, false);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout1, true);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout2, false);
					_tinnitusSideWebViewLayout1.Visibility = ViewStates.Visible;
					_tinnitusSideWebViewLayout2.Visibility = ViewStates.Invisible;
					_tinnitusSideSwitch.Checked = true;
					_tinnitusSideSwitch.Enabled = false;
					_tinnitusChoicesSpinner.Enabled = _aidDispenser.CustomMemoriesReadyToWrite;
					_tinnitusProgressBar.Visibility = _aidDispenser.CustomMemoriesReadyToWrite ? ViewStates.Gone : ViewStates.Visible;
					// When the phone is showing only this side, the other side's slider, radio
					// group and animation, plus the slide pad, are removed from layout entirely.
					if (_displaySide.DisplaySide == FittingSide.Right)
					{
						_leftVolumeSlider.Visibility = ViewStates.Gone;
						_slidePad.Visibility = ViewStates.Gone;
						_slidePad.Enabled = false;
						_tinnitusSideLayout2.Visibility = ViewStates.Gone;
						_tinnitusSideWebViewLayout2.Visibility = ViewStates.Gone;
						_tinnitusSideSwitch.Visibility = ViewStates.Invisible;
						_tinnitusLeftLabel.Visibility = ViewStates.Invisible;
						_showBothLabel.Visibility = ViewStates.Invisible;
					}
					else
					{
						// Nothing special
					}
					break;
				case FittingSide.Left:
					_leftVolumeSlider.Enabled = true;
					if (_aidDispenser != null && _aidDispenser.LeftAid != null)
						_leftVolumeSlider.SetProgress(_aidDispenser.LeftAid.TinnitusLevel);
					_rightVolumeSlider.Enabled = false;
					_slidePad.Enabled = true;
					SetViewGroupEnabledState(_tinnitusSideLayout1, false);
					SetViewGroupEnabledState(_tinnitusSideLayout2, true);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout1, false);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout2, true);
					_tinnitusSideWebViewLayout1.Visibility = ViewStates.Invisible;
					_tinnitusSideWebViewLayout2.Visibility = ViewStates.Visible;
					_tinnitusSideSwitch.Checked = true;
					_tinnitusSideSwitch.Enabled = false;
					_tinnitusChoicesSpinner.Enabled = _aidDispenser.CustomMemoriesReadyToWrite;
					_tinnitusProgressBar.Visibility = _aidDispenser.CustomMemoriesReadyToWrite ? ViewStates.Gone : ViewStates.Visible;
					// Mirror of the right-side case, hiding every right-side control.
					if (_displaySide.DisplaySide == FittingSide.Left)
					{
						_rightVolumeSlider.Visibility = ViewStates.Gone;
						_slidePad.Visibility = ViewStates.Gone;
						_slidePad.Enabled = false;
						_tinnitusSideLayout1.Visibility = ViewStates.Gone;
						_tinnitusSideWebViewLayout1.Visibility = ViewStates.Gone;
						_tinnitusSideSwitch.Visibility = ViewStates.Invisible;
						_tinnitusRightLabel.Visibility = ViewStates.Invisible;
						_showBothLabel.Visibility = ViewStates.Invisible;
					}
					else
					{
						// Nothing special
					}
					break;
				case FittingSide.Both:
					_rightVolumeSlider.Enabled = true;
					_leftVolumeSlider.Enabled = true;
					_slidePad.Enabled = true;
					SetViewGroupEnabledState(_tinnitusSideLayout1, true);
					SetViewGroupEnabledState(_tinnitusSideLayout2, true);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout1, true);
					SetViewGroupEnabledState(_tinnitusSideWebViewLayout2, true);

					// With the switch off, only web view 1 is shown, because layout 1 then sets
					// the speed for both sides.
					if (_tinnitusSideSwitch.Checked)
					{
						_tinnitusSideWebViewLayout1.Visibility = ViewStates.Visible;
						_tinnitusSideWebViewLayout2.Visibility = ViewStates.Visible;
					}
					else {
						_tinnitusSideWebViewLayout1.Visibility = ViewStates.Visible;
					}
					// Decides whether the switch may be changed, based on whether the stored
					// speeds match.
					UpdateShowTinnitusSpeed();
					_tinnitusChoicesSpinner.Enabled = _aidDispenser.CustomMemoriesReadyToWrite;
					_tinnitusProgressBar.Visibility = _aidDispenser.CustomMemoriesReadyToWrite ? ViewStates.Gone : ViewStates.Visible;
					break;

			}
			Log.Debug(LogTag, $"Enable UI for side: {side} Complete.");
		}

		/// <summary>
		/// Shows the overlay when no side can use tinnitus for the current memory, and hides it
		/// otherwise.
		/// </summary>
		public void FragmentIsSelected()
		{
			if (CheckIfTinnitusShouldBeEnabledForMemory() == FittingSide.Unknown)
				_tinnitusDisabledView.Visibility = ViewStates.Visible;
			else
				_tinnitusDisabledView.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Only the first side passed in after creation is reported, because the flag is never
		/// reset.
		/// </summary>
		private void LogSideForAnalytics(FittingSide side)
		{
			if (_sideHasBeenLogged) return;

			const string eventName = "TinnitusEvent";
			Dictionary<string, string> data = new Dictionary<string, string> { { "Sides", side.ToString() } };
			Logger.AnalyticsEvent(eventName, data);
			_sideHasBeenLogged = true;

		}

		/// <summary>
		/// Changes only direct children, so nested descendants keep their own state. Web views are
		/// passed here as ViewGroups too.
		/// </summary>
		private static void SetViewGroupEnabledState(ViewGroup viewGroup, bool enabledState)
		{
			for (var i = 0; i < viewGroup.ChildCount; i++)
				viewGroup.GetChildAt(i).Enabled = enabledState;
		}

		/// <summary>
		/// Switch on shows both radio groups, both animations and the side labels. Switch off hides
		/// layout 2 and its animation, leaving layout 1 to set both sides at once. EnableUi then
		/// re-applies the enabled state for the current memory.
		/// </summary>
		private void TinnitusSideSwitchOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
		{
			Log.Debug(LogTag, "Start Tinnitus Side Switch - check state: " + checkedChangeEventArgs.IsChecked);
			if (checkedChangeEventArgs.IsChecked)
			{
				_tinnitusSideLayout1.Visibility = ViewStates.Visible;
				_tinnitusSideLayout2.Visibility = ViewStates.Visible;
				_tinnitusSideWebViewLayout1.Visibility = ViewStates.Visible;
				_tinnitusSideWebViewLayout2.Visibility = ViewStates.Visible;

				_tinnitusLeftLabel.Visibility = ViewStates.Visible;
				_tinnitusRightLabel.Visibility = ViewStates.Visible;
			}
			else
			{
				_tinnitusSideLayout2.Visibility = ViewStates.Invisible;
				_tinnitusSideWebViewLayout2.Visibility = ViewStates.Invisible;
				_tinnitusLeftLabel.Visibility = ViewStates.Invisible;
				_tinnitusRightLabel.Visibility = ViewStates.Invisible;
			}
			EnableUi(CheckIfTinnitusShouldBeEnabledForMemory());
			Log.Debug(LogTag, "End Tinnitus Side Switch - check state: " + checkedChangeEventArgs.IsChecked);
		}

		private void HandleMemoryNameClicked(object sender, EventArgs e)
		{
			_manager.OpenDrawer();
		}

		/// <summary>
		/// A double tap jumps both sliders to their power-on gain scaled by Constants.MaxVolume.
		/// forceToLevel makes SlidpadChanged use SetProgress instead of AdjustProgress.
		/// </summary>
		private void HandleDoubleTapped(object sender, EventArgs e)
		{
			var leftVolume = (int)(_leftVolumeSlider.PowerOnGain * Constants.MaxVolume);
			var rightVolume = (int)(_rightVolumeSlider.PowerOnGain * Constants.MaxVolume);
			SlidpadChanged(leftVolume, rightVolume, true);
		}

		/// <summary>
		/// The same drag value is passed to both sliders.
		/// </summary>
		private void HandleDragged(object sender, SlideProgressFloatChangedEventArgs e)
		{
			SlidpadChanged((int)e.Value, (int)e.Value);
		}

		/// <summary>
		/// Moves the sliders on the UI thread, then writes the resulting progress, with throttling,
		/// to each side whose slider is enabled.
		/// </summary>
		private void SlidpadChanged(int leftVolume, int rightVolume, bool forceToLevel = false)
		{
			RunOnUiSafe(() =>
			{
				Logger.Debug($"trying to Adjusting slidepad to: {_leftVolumeSlider.Progress}");

				if (forceToLevel)
				{
					_leftVolumeSlider.SetProgress(leftVolume);
					_rightVolumeSlider.SetProgress(rightVolume);
				}
				else
				{
					_leftVolumeSlider.AdjustProgress(leftVolume);
					_rightVolumeSlider.AdjustProgress(rightVolume);
				}

				if (_leftVolumeSlider.Enabled)
				{
					SetDeviceTinnitusLevel(Side.Left, _leftVolumeSlider.Progress, true);
				}
				if (_rightVolumeSlider.Enabled)
				{
					SetDeviceTinnitusLevel(Side.Right, _rightVolumeSlider.Progress, true);
				}
			});

		}

		/// <summary>
		/// Updates the aid's return level and mute flag, then writes the level. A level above 0
		/// stores itself as the return level; a level of 0 restores the return level from the
		/// touch-down snapshot. Analytics fire only when TinnitusMuteState actually flips, so a
		/// long drag logs at most once per transition.
		/// </summary>
		private void SetDeviceTinnitusLevel(Side side, int level, bool useThrotting)
		{
			if (_aidDispenser.GetAid(side.ToFS()) == null)
				return;

			HearingAid hearingAid = _aidDispenser.GetAid(side.ToFS());
			if (level > 0)
			{
				// Store in return level
				hearingAid.TinnitusReturnLevel = level;
				if (hearingAid.TinnitusMuteState == 0)
				{
					var eventName = "TinnitusEvent";
					Dictionary<string, string> data = new Dictionary<string, string> { { "Volume", "Mute" } };
					Logger.AnalyticsEvent(eventName, data);
					hearingAid.TinnitusMuteState = 1;
				}
			}
			else
			{
				// Restore whatever volume it was at before
				hearingAid.TinnitusReturnLevel = _lastTinnitusValue[side];
				if (hearingAid.TinnitusMuteState == 1)
				{
					var eventName = "TinnitusEvent";
					Dictionary<string, string> data = new Dictionary<string, string> { { "Volume", "Unmute" } };
					Logger.AnalyticsEvent(eventName, data);
					hearingAid.TinnitusMuteState = 0;
				}
			}

			_aidDispenser.WriteTinnitusLevel(level, side, useThrotting);
		}

		/// <summary>
		/// Each right slider change is written straight to the right aid, with throttling.
		/// </summary>
		private void HandleRightProgressChanged(object sender, SlideProgressChangedEventArgs e)
		{
			RunOnUiSafe(() =>
			{
				Logger.Debug($"trying to Adjusting right volume tinnitus slider to: {_rightVolumeSlider.Progress}");
				_aidDispenser.WriteTinnitusLevel(e.Value, Side.Right, true);
			});
		}

		/// <summary>
		/// Each left slider change is written straight to the left aid, with throttling.
		/// </summary>
		private void HandleLeftProgressChanged(object sender, SlideProgressChangedEventArgs e)
		{
			RunOnUiSafe(() =>
			{
				Logger.Debug($"trying to Adjusting left volume tinnitus slider to: {_leftVolumeSlider.Progress}");
				_aidDispenser.WriteTinnitusLevel(e.Value, Side.Left, true);
			});
		}

		/// <summary>
		/// Does nothing when the volume view is already showing. Otherwise it flips the switcher
		/// back and hides the speed-only label and switch.
		/// </summary>
		private void NavigateToVolumeView()
		{
			if (_volumeViewShown)
				return;

			_tinnitusViewSwitcher.ShowNext();
			_showBothLabel.Visibility = ViewStates.Invisible;
			_tinnitusSideSwitch.Visibility = ViewStates.Invisible;
			_volumeViewShown = true;
		}

		/// <summary>
		/// Reloads values on every call, even when the speed view is already showing. The label and
		/// switch appear only when both sides are usable. The switch handler is then called
		/// directly so the radio groups' visibility matches the current switch state.
		/// </summary>
		private void NavigateToSpeedView()
		{
			UpdateUiFromDispenser();
			if (!_volumeViewShown)
				return;

			_tinnitusViewSwitcher.ShowNext();
			if (CheckIfTinnitusShouldBeEnabledForMemory() == FittingSide.Both)
			{
				_showBothLabel.Visibility = ViewStates.Visible;
				_tinnitusSideSwitch.Visibility = ViewStates.Visible;
			}
			UpdateShowTinnitusSpeed();
			TinnitusSideSwitchOnCheckedChange(null, new CompoundButton.CheckedChangeEventArgs(_tinnitusSideSwitch.Checked));
			_volumeViewShown = false;
		}

		/// <summary>
		/// The position of the checked button among the group's children is used as the speed
		/// value, so child order in the layout defines the speed mapping. The other side's argument
		/// is -1, meaning no change for that side.
		/// </summary>
		public void OnCheckedChanged(RadioGroup group, int checkedId)
		{
			Log.Debug(LogTag, "Tinnitus speed changed in UI.");
			//work out which radio button is now selected
			int checkIndex = group.IndexOfChild(group.FindViewById(checkedId));

			switch (group.Id)
			{
				case Resource.Id.tinnitus_side_layout_1:
					SetSpeedOnCheck(checkIndex, -1);   //right speed
					break;
				case Resource.Id.tinnitus_side_layout_2:
					SetSpeedOnCheck(-1, checkIndex);   //left speed
					break;
			}
		}

		/// <summary>
		/// Writes a newly chosen speed. It returns when tinnitus is unusable or the UI itself is
		/// setting the buttons. With the switch off, one group sets both sides: for example, a
		/// right choice of 2 with stored speeds right 2 and left 1 still writes Both, since the two
		/// sides are not both 2. With the switch on, each side is written separately and only when
		/// its value changes.
		/// </summary>
		private async void SetSpeedOnCheck(int rightSpeed, int leftSpeed)
		{
			if (CheckIfTinnitusShouldBeEnabledForMemory() == FittingSide.Unknown || _updatingUi)
				return;

			// Addressed the same way as in UpdateUiFromDispenser, using CustomMemoryIndex for
			// user-created memories.
			int memoryIndex = _aidDispenser.GetMemoryProvider().ActiveMemory.IsUserCreated ? Constants.CustomMemoryIndex : _aidDispenser.GetMemoryProvider().ActiveMemory.MemoryIndex;

			if (!_tinnitusSideSwitch.Checked)
			{
				if (rightSpeed == -1 || _tinnitusSpeedRight == rightSpeed && _tinnitusSpeedLeft == rightSpeed)
					return;
				Log.Debug(LogTag, $"Setting memory speed for both memories {memoryIndex}: {rightSpeed}");
				await UseBusyUiToWriteTinnitusSpeed(rightSpeed, memoryIndex, FittingSide.Both);
				_tinnitusSpeedRight = rightSpeed;
				_tinnitusSpeedLeft = rightSpeed;

				const string eventName = "TinnitusEvent";
				Dictionary<string, string> data = new Dictionary<string, string> { { "BothSpeed", $"{rightSpeed}" } };
				Logger.AnalyticsEvent(eventName, data);
			}
			else
			{

				if (rightSpeed != -1)
				{
					if (_tinnitusSpeedRight == rightSpeed)
						return;
					Log.Debug(LogTag, $"Setting memory speed for right memory {memoryIndex}: {rightSpeed}");
					await UseBusyUiToWriteTinnitusSpeed(rightSpeed, memoryIndex, FittingSide.Right);
					_tinnitusSpeedRight = rightSpeed;
					const string eventName = "TinnitusEvent";
					Dictionary<string, string> data = new Dictionary<string, string> { { "RightSpeed", $"{rightSpeed}" } };
					Logger.AnalyticsEvent(eventName, data);
				}

				if (leftSpeed != -1)
				{
					if (_tinnitusSpeedLeft == leftSpeed)
						return;
					Log.Debug(LogTag, $"Setting memory speed for left memory {memoryIndex}: {leftSpeed}");
					await UseBusyUiToWriteTinnitusSpeed(leftSpeed, memoryIndex, FittingSide.Left);
					const string eventName = "TinnitusEvent";
					Dictionary<string, string> data = new Dictionary<string, string> { { "LeftSpeed", $"{leftSpeed}" } };
					Logger.AnalyticsEvent(eventName, data);
				}

				UpdateShowTinnitusSpeed();
			}

		}

		/// <summary>
		/// Locks the speed controls and shows progress, registers the sides expected to report a
		/// memory change, then runs the write on the thread pool. Task.Run unwraps the returned
		/// task, so the await lasts until the write completes, and its bool result is ignored.
		/// Afterwards the UI reloads from the aids and is re-enabled.
		/// </summary>
		private async Task UseBusyUiToWriteTinnitusSpeed(int rightSpeed, int memoryIndex, FittingSide side)
		{
			_ignoreEnable = true;
			if (_tinnitusSideLayout1 != null)
				SetViewGroupEnabledState(_tinnitusSideLayout1, false);
			if (_tinnitusSideLayout2 != null)
				SetViewGroupEnabledState(_tinnitusSideLayout2, false);
			_tinnitusChoicesSpinner.Enabled = false;
			_tinnitusSideSwitch.Enabled = false;
			_tinnitusProgressBar.Visibility = ViewStates.Visible;
			// Set before the write, so the ActiveMemoryChanged events it causes are counted down
			// in AidDispenserOnActiveMemoryChanged.
			UpdateFittingSideListForActiveMemoryChanged(side);

			var _ = await Task.Run(() => _isDemoMode ? _demoModeValueHolder.SetTinnitusSelectedSpeed(side, rightSpeed) : _aidDispenser.SetTinnitusSelectedSpeed(side, memoryIndex, rightSpeed));

			_ignoreEnable = false;
			UpdateUiFromDispenser();
			EnableUi(CheckIfTinnitusShouldBeEnabledForMemory());
		}

		private void UpdateFittingSideListForActiveMemoryChanged(FittingSide side)
		{
			// Both expands to two entries, so two events are needed before the UI refreshes.
			_expectedFittingSides = side == FittingSide.Both ? new List<FittingSide> { FittingSide.Left, FittingSide.Right } : new List<FittingSide> { side };
		}

		#region Tinnitus Session

		/// <summary>
		/// The switch can be changed only when both speeds are known and equal; for example, 2 and
		/// 2 enable it, while 2 and 3 disable it. With setCheckedState, equal speeds restore the
		/// saved position and unequal speeds force per-side mode.
		/// </summary>
		private void UpdateShowTinnitusSpeed(bool setCheckedState = false)
		{
			_updatingUi = true;
			Log.Debug(LogTag, "Updating tinnitus speed switch - new checked state: " + setCheckedState);

			//if the saved settings are not the same the select box should be disable
			if (_tinnitusSpeedRight != -1 && _tinnitusSpeedRight == _tinnitusSpeedLeft)
			{
				_tinnitusSideSwitch.Enabled = true;
				if (setCheckedState && _savedCheckedState != null) _tinnitusSideSwitch.Checked = _savedCheckedState.Value;
			}
			else
			{
				_tinnitusSideSwitch.Enabled = false;
				if (setCheckedState)
					_tinnitusSideSwitch.Checked = true;
			}
			Log.Debug(LogTag, "Tinnitus side switch enabled state: " + _tinnitusSideSwitch.Enabled);
			_updatingUi = false;
		}


		#endregion

		/// <summary>
		/// Page changes need no work, because state is driven by resume and by events.
		/// </summary>
		public void OnPageSelected()
		{
		}
		public void OnPageNotSelected()
		{
		}

		/// <summary>
		/// Routes spinner choices by comparing the item's text with the volume and speed choice
		/// strings. Any other item is ignored.
		/// </summary>
		public class SpinnerSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
		{

			private readonly TinnitusFragment _tinnitusFragment;

			public SpinnerSelectedListener(TinnitusFragment fragment)
			{
				_tinnitusFragment = fragment;
			}

			public void OnItemSelected(AdapterView parent, View view, int position, long id)
			{
				string item = parent.GetItemAtPosition(position).ToString();
				if (item.Equals(Application.Context.Resources.GetString(Resource.String.fitting_tinnitus_volume_choice)))
					_tinnitusFragment.NavigateToVolumeView();
				else if (item.Equals(Application.Context.Resources.GetString(Resource.String.fitting_tinnitus_speed_choice)))
					_tinnitusFragment.NavigateToSpeedView();
			}


			public void OnNothingSelected(AdapterView parent)
			{
				// Do nothing.
			}

		}

		#region DEMO MODE
		/// <summary>
		/// Keeps demo speeds in memory in place of the aids. Its setter always reports success.
		/// </summary>
		private class DemoModeValueHolder
		{
			public DemoModeValueHolder(int tinnitusSpeedLeft, int tinnitusSpeedRight)
			{
				TinnitusSpeedLeft = tinnitusSpeedLeft;
				TinnitusSpeedRight = tinnitusSpeedRight;
			}
			public int TinnitusSpeedLeft;
			public int TinnitusSpeedRight;

			public async Task<bool> SetTinnitusSelectedSpeed(FittingSide side, int rightSpeed)
			{
				await Task.Run(() =>
				{
					switch (side)
					{
						case FittingSide.Right:
							TinnitusSpeedRight = rightSpeed;
							break;
						case FittingSide.Left:
							TinnitusSpeedLeft = rightSpeed;
							break;
						case FittingSide.Both:
							// Both assigns the same speed to both sides, as a real Both write is
							// expected to do.
							TinnitusSpeedRight = TinnitusSpeedLeft = rightSpeed;
							break;
					}
				});
				return true;
			}
		}
		#endregion


	}


}
