/*
 * Builds the noise-management screen, a start panel and the pages shown in its pager.
 * NoiseManagement inflates a pager with left and right arrow buttons and hands its data, the pager
 * and two callbacks to NoiseManagementPagerAdapter. The adapter reports page changes and arrow
 * requests back through those callbacks, and the host's foreground, background and data-update
 * notifications are forwarded to it. Each NoiseManagementVideoPage plays a looping video, places
 * level buttons on a circle and broadcasts an intent when the user changes a level. Its controls
 * stay locked until a data update reports that the settings can be modified.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Graphics;
using Android.Util;
using AndroidApp.Adapters;
using AndroidApp.Fragments;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Logic;

namespace AndroidApp.Views
{
    /// <summary>
    /// Hosts the noise-management pager and its two arrow buttons; page content, navigation and
    /// lifecycle handling are delegated to the pager adapter created on the first
    /// InitializeNoiseManagementUI call.
    /// </summary>
    public class NoiseManagement : RelativeLayout
    {
        private NoiseManagementData _data;
        private CustomViewPager _pager;
        private NoiseManagementPagerAdapter _pagerAdapter;
        private Context _context;
        private ImageButton _leftArrow;
        private ImageButton _rightArrow;

        /// <summary>
        /// Kept as fields so the same delegate instances are handed to the adapter; the adapter
        /// invokes them when the page changes or arrow visibility must be updated.
        /// </summary>
        private Action<int> pageSelected;
        private Action<bool> updateArrows;

        /// <summary>
        /// Set once the adapter exists, so later InitializeNoiseManagementUI calls refresh the
        /// existing adapter instead of building a second one.
        /// </summary>
        private bool initialized = false;
        private bool _inForeground;

        public NoiseManagement(Context context) : base(context)
        {
            _context = context;
            Initialize();
        }

        public NoiseManagement(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            Initialize();
        }

        public NoiseManagement(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _context = context;
            Initialize();
        }

        /// <summary>
        /// All three constructors end here, so the arrow handlers and callback delegates are wired
        /// before any adapter is created.
        /// </summary>
        private void Initialize()
        {
            Inflate(Context, Resource.Layout.noisemanagementview, this);
            _pager = FindViewById<CustomViewPager>(Resource.Id.noiseManagementViewPager);
            _leftArrow = FindViewById<ImageButton>(Resource.Id.leftArrow);
            _rightArrow = FindViewById<ImageButton>(Resource.Id.rightArrow);
            _leftArrow.Click += HandleLeftArrowClicked;
            _rightArrow.Click += HandleRightArrowClicked;

            pageSelected = PageChanged;
            updateArrows = UpdateArrowVisibility;
        }

        /// <summary>
        /// Must be called before HandleDataUpdated, HandleForegrounded or HandleBackgrounded,
        /// because those dereference _pagerAdapter, which only this call creates. The first call
        /// builds the adapter with the given data and foreground state; later calls store the new
        /// data here but only ask the adapter to refresh.
        /// </summary>
        public void InitializeNoiseManagementUI(NoiseManagementData data, bool inForeground)
        {
            _data = data;
            _inForeground = inForeground;
            if (!initialized)
            {
                InitializeViewPager();
            }
            else
            {
                _pagerAdapter.HandleDataUpdated();
            }
        }

        public void HandleDataUpdated()
        {
            _pagerAdapter.HandleDataUpdated();
        }

        public void HandleForegrounded()
        {
            _pagerAdapter.HandleForegrounded();            
        }

        public void HandleBackgrounded()
        {
            _pagerAdapter.HandleBackgrounded();
        }

        /// <summary>
        /// The adapter receives the pager itself plus both callbacks, so it drives paging and
        /// reports back through PageChanged and UpdateArrowVisibility.
        /// </summary>
        private void InitializeViewPager()
        {
            _pagerAdapter = new NoiseManagementPagerAdapter(_context, _data, _pager, pageSelected, updateArrows, _inForeground);
            initialized = true;
        }

        /// <summary>
        /// Only hides arrows at the ends of a four-page range: page 0 drops the left arrow, page 3
        /// drops the right one, and pages 1 and 2 change nothing. Showing arrows again is left to
        /// UpdateArrowVisibility.
        /// </summary>
        private void PageChanged(int page)
        {
            switch (page)
            {
                case 0:
                    _leftArrow.Visibility = ViewStates.Gone;
                    break;
                case 1:
                case 2:
                    break;
                case 3:
                    _rightArrow.Visibility = ViewStates.Gone;
                    break;
            }
        }

        private void HandleLeftArrowClicked(object sender, EventArgs eventArgs)
        {
            _pagerAdapter.NavigateToPreviousPage();   
        }

        private void HandleRightArrowClicked(object sender, EventArgs eventArgs)
        {
            _pagerAdapter.NavigateToNextPage();
        }

        /// <summary>
        /// With hideAll true both arrows are hidden regardless of page. Otherwise arrows are only
        /// made visible: on the last page (Count - 1) the left arrow, on page 0 the right arrow,
        /// and on any middle page both. Example: with Count 4 and CurrentItem 2, both arrows become
        /// visible.
        /// </summary>
        private void UpdateArrowVisibility(bool hideAll)
        {
            if (hideAll)
            {
                _rightArrow.Visibility = ViewStates.Gone;
                _leftArrow.Visibility = ViewStates.Gone;   
                return;
            }
            // The adapter can call back while it is still being constructed, before _pagerAdapter
            // has been assigned, so the null check guards that window.
            if (_pagerAdapter != null)
            {
                if (_pager.CurrentItem == _pagerAdapter.Count - 1)
                {
                    _leftArrow.Visibility = ViewStates.Visible;
                }
                else if (_pager.CurrentItem == 0)
                {
                    _rightArrow.Visibility = ViewStates.Visible;
                }
                else
                {
                    _leftArrow.Visibility = ViewStates.Visible;
                    _rightArrow.Visibility = ViewStates.Visible;
                    
                }
            }
        }
    }

    /// <summary>
    /// Panel with a start button whose click is only broadcast as an intent; the button is enabled
    /// or disabled and dimmed according to SoundspaceData.CanSoundspace.
    /// </summary>
    public class SoundspaceStart : RelativeLayout
    {
        private SoundspaceData _data;
        private Button _startButton;
        private ProgressBar _progress;

        public SoundspaceStart(Context context) : base(context)
        {
            Initialize();
        }

        public SoundspaceStart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SoundspaceStart(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            Android.Views.View.Inflate(Context, Resource.Layout.soundspacestart, this);
            _startButton = FindViewById<Button>(Resource.Id.soundspaceStartButton);
            _startButton.Click += StartButtonOnClick;
            _progress = FindViewById<ProgressBar>(Resource.Id.soundspaceStartProgress);
        }

        /// <summary>
        /// Sends a broadcast with no extras; whatever receives it handles the start.
        /// </summary>
        private void StartButtonOnClick(object sender, EventArgs eventArgs)
        {
            var intent = new Intent("com.zenrovio.personalize.startpressed");
            Context.SendBroadcast(intent);
        }

        /// <summary>
        /// Must run before HandleDataUpdated, which dereferences _data.
        /// </summary>
        public void InitializeSoundspaceStartUI(SoundspaceData data)
        {
            _data = data;
            HandleDataUpdated();
        }

        /// <summary>
        /// When starting is possible the button is enabled at full opacity and the progress
        /// indicator is hidden; otherwise the button is disabled, drawn at 40% opacity and the
        /// progress indicator is shown.
        /// </summary>
        public void HandleDataUpdated()
        {
            if (_data.CanSoundspace)
            {
                _startButton.Enabled = true;
                _startButton.Alpha = 1f;
                _progress.SetInvisibleStay();
            }
            else
            {
                _startButton.Enabled = false;
                _startButton.Alpha = 0.4f;
                _progress.SetVisible();
            }
        }
    }

    /// <summary>
    /// One pager page for a single noise-management type: a looping video over a placeholder image,
    /// an on/off switch, up to four level buttons laid out on a circle, an info toggle and a
    /// background circle scaled to the current level.
    /// </summary>
    public class NoiseManagementVideoPage : RelativeLayout, MediaPlayer.IOnPreparedListener, Adapters.INoiseManagementPage
    {
        private ImageView _gear;
        private VideoView _videoView;
        private ImageView _placeholder;
        private TextView _title;
        private TextView _infoText;
        private TextView _infoTextLower;
        private Button _button1;
        private Button _button2;
        private Button _button3;
        private Button _button4;
        private Switch _switch;
        private ImageButton _infoButton;
        private ImageView _circleView;
        private ImageView _backgroundCircleView;

        private NoiseManagementViewPagerDataContainer _data;
        /// <summary>
        /// Called with true to hide the pager arrows and with false to let them show again.
        /// </summary>
        private Action<bool> _arrowsShouldBeHidden;
        /// <summary>
        /// Called with false when a level write starts and with true once updated data arrives.
        /// </summary>
        private Action<bool> _viewPagerCallback;
        private ProgressBar _progress;
        /// <summary>
        /// Inflated view whose parent is used as the scene root for the info-text transition.
        /// </summary>
        private View root;


        public NoiseManagementVideoPage(Context context) : base(context)
        {
            Initialize();
        }

        public NoiseManagementVideoPage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public NoiseManagementVideoPage(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }


        /// <summary>
        /// Buttons are positioned after every layout pass because their coordinates depend on the
        /// measured sizes of the circle and the buttons. _data must already be set by Instantiate,
        /// since it is read here.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            SetButtonLayout(_data.NumPositions);
        }

        private void Initialize()
        {
            root = Android.Views.View.Inflate(Context, Resource.Layout.noisemanagementpage, this);
            _circleView = FindViewById<ImageView>(Resource.Id.levelCircle);
            _backgroundCircleView = FindViewById<ImageView>(Resource.Id.levelCircleBackground);
            _videoView = FindViewById<VideoView>(Resource.Id.noiseVideoView);
            _placeholder = FindViewById<ImageView>(Resource.Id.noisePlaceholder);
            _title = FindViewById<TextView>(Resource.Id.noiseManageTitle);
            _infoText = FindViewById<TextView>(Resource.Id.noiseManageInfo);
            _infoTextLower = FindViewById<TextView>(Resource.Id.noiseManageInfoLower);
            _infoButton = FindViewById<ImageButton>(Resource.Id.noiseInfoButton);
            _infoButton.Click += HandleInfoButtonClicked;
            _progress = FindViewById<ProgressBar>(Resource.Id.noiseProgress);
            _switch = FindViewById<Switch>(Resource.Id.noiseSettingsSwitch);
            _button1 = FindViewById<Button>(Resource.Id.noiseLevel1);
            _button2 = FindViewById<Button>(Resource.Id.noiseLevel2);
            _button3 = FindViewById<Button>(Resource.Id.noiseLevel3);
            _button4 = FindViewById<Button>(Resource.Id.noiseLevel4);

            _switch.CheckedChange += SwitchOnCheckedChange;
            _button1.Click += (a, b) => HandleLevelButtonClicked(1);
            _button2.Click += (a, b) => HandleLevelButtonClicked(2);
            _button3.Click += (a, b) => HandleLevelButtonClicked(3);
            _button4.Click += (a, b) => HandleLevelButtonClicked(4);
        }

        /// <summary>
        /// Binds the page to its data and callbacks and fills texts and accessibility descriptions
        /// for the Noise, Restaurant and Wind types; any other type, such as Tv, keeps the texts
        /// from the layout. The switch and all four buttons start disabled and stay so until
        /// HandleDataUpdated runs with CanModify true.
        /// </summary>
        public void Instantiate(NoiseManagementViewPagerDataContainer data, Action<bool> arrowCallback, Action<bool> viewPagerCallback)
        {
            _arrowsShouldBeHidden = arrowCallback;
            _data = data;
            _viewPagerCallback = viewPagerCallback;
            _title.Text = _data.Title;

            switch (_data.Type)
            {
                case NoiseManagementType.Noise:
                    _infoText.Text = Resources.GetString(Resource.String.NoiseSetting);
                    _infoTextLower.Text = Resources.GetString(Resource.String.NoiseSettingLower);
                    _switch.ContentDescription = Resources.GetString(Resource.String.NoiseDescription);
                    // The button number is appended to the level label, so button N is described
                    // as that label plus " N".
                    _button1.ContentDescription = Resources.GetString(Resource.String.NoiseLevel) + " 1";
                    _button2.ContentDescription = Resources.GetString(Resource.String.NoiseLevel) + " 2";
                    _button3.ContentDescription = Resources.GetString(Resource.String.NoiseLevel) + " 3";
                    _button4.ContentDescription = Resources.GetString(Resource.String.NoiseLevel) + " 4";
                    break;
                case NoiseManagementType.Restaurant:
                    _infoText.Text = Resources.GetString(Resource.String.RestaurantSetting);
                    _infoTextLower.Text = Resources.GetString(Resource.String.RestaurantSettingLower);
                    _switch.ContentDescription = Resources.GetString(Resource.String.RestaurantDescription);
                    _button1.ContentDescription = Resources.GetString(Resource.String.RestaurantLevel) + " 1";
                    _button2.ContentDescription = Resources.GetString(Resource.String.RestaurantLevel) + " 2";
                    _button3.ContentDescription = Resources.GetString(Resource.String.RestaurantLevel) + " 3";
                    _button4.ContentDescription = Resources.GetString(Resource.String.RestaurantLevel) + " 4";
                    break;
                case NoiseManagementType.Wind:
                    _infoText.Text = Resources.GetString(Resource.String.WindSetting);
                    _infoTextLower.Text = Resources.GetString(Resource.String.WindSettingLower);
                    _switch.ContentDescription = Resources.GetString(Resource.String.WindDescription);
                    _button1.ContentDescription = Resources.GetString(Resource.String.WindLevel) + " 1";
                    _button2.ContentDescription = Resources.GetString(Resource.String.WindLevel) + " 2";
                    _button3.ContentDescription = Resources.GetString(Resource.String.WindLevel) + " 3";
                    _button4.ContentDescription = Resources.GetString(Resource.String.WindLevel) + " 4";
                    break;
            }

            Tag = _data.Title;
            // The placeholder image covers the video area until OnPrepared fades it out.
            _placeholder.Background = Context.Resources.GetDrawable(_data.ImageID);
            SetInitialCircleSize();

            _switch.Enabled = false;
            _button1.Enabled = false;
            _button2.Enabled = false;
            _button3.Enabled = false;
            _button4.Enabled = false;
        }

        /// <summary>
        /// Turning the switch on writes the level returned by ReturnLevel, and turning it off
        /// writes level 0. The analytics event is named per type, and Tv logs nothing.
        /// </summary>
        private void SwitchOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            if (checkedChangeEventArgs.IsChecked)
            {
                HandleLevelButtonClicked(ReturnLevel());
            }
            else
            {
                HandleLevelButtonClicked(0);
            }

            switch(_data.Type)
            {
                case NoiseManagementType.Wind:
                    Logger.AnalyticsEvent("NoiseManagerWindToggleEvent", checkedChangeEventArgs.IsChecked ? "True" : "False");
                    return;
                case NoiseManagementType.Noise:
                    Logger.AnalyticsEvent("NoiseManagerNoiseToggleEvent", checkedChangeEventArgs.IsChecked ? "True" : "False");
                    return;
                case NoiseManagementType.Restaurant:
                    Logger.AnalyticsEvent("NoiseManagerCrowdToggleEvent", checkedChangeEventArgs.IsChecked ? "True" : "False");
                    return;
            }
        }

        /// <summary>
        /// Returns the level to restore when the switch is turned on. It loads the memory at
        /// _data.MemoryIndex, takes its parent index (from the left side for a BinauralGeoMemory)
        /// and reads that parent memory's field for this page's type.
        /// </summary>
        private int ReturnLevel()
        {
            var aidDispenser = ConnectionState.Instance.AidDispenser;

            var memory = aidDispenser.GetMemoryProvider().GetMemory(_data.MemoryIndex);
            var professionalIndex = memory is BinauralGeoMemory ? (memory as BinauralGeoMemory).Left.ParentIndex : memory.ParentIndex;
            var professionalMemory = aidDispenser.GetMemoryProvider().GetMemory(professionalIndex);
            var level = 0;

            switch (_data.Type)
            {
                case NoiseManagementType.Tv:
                    level = professionalMemory.Directionality;
                    // A stored value of -1 is resolved by asking the aid dispenser for the level.
                    // The answer is saved and the model refreshed only when it differs from the
                    // stored value. The same pattern repeats for every type below.
                    if (level == -1)
                    {
                        level = aidDispenser.GetNoiseManagementLevel(NoiseManagementType.Tv, professionalMemory.MemoryIndex);
                        if (professionalMemory.Directionality != level)
                        {
                            professionalMemory.Directionality = level;
                            aidDispenser.GetMemoryProvider().GetMemoryStore().SaveMemory(professionalMemory);
                            aidDispenser.GetMemoryProvider().RefreshProfessionalMemoryNoiseEnvInModel(professionalMemory);
                        }
                    }
                    break;
                case NoiseManagementType.Noise:
                    level = professionalMemory.MachineNoiseLevel;
                    if (level == -1)
                    {
                        level = aidDispenser.GetNoiseManagementLevel(NoiseManagementType.Noise, professionalMemory.MemoryIndex);
                        if (professionalMemory.MachineNoiseLevel != level)
                        {
                            professionalMemory.MachineNoiseLevel = level;
                            aidDispenser.GetMemoryProvider().GetMemoryStore().SaveMemory(professionalMemory);
                            aidDispenser.GetMemoryProvider().RefreshProfessionalMemoryNoiseEnvInModel(professionalMemory);
                        }
                    }
                    break;
                case NoiseManagementType.Restaurant:
                    level = professionalMemory.SpeechAndNoiseLevel;
                    if (level == -1)
                    {
                        level = aidDispenser.GetNoiseManagementLevel(NoiseManagementType.Restaurant, professionalMemory.MemoryIndex);
                        if (professionalMemory.SpeechAndNoiseLevel != level)
                        {
                            professionalMemory.SpeechAndNoiseLevel = level;
                            aidDispenser.GetMemoryProvider().GetMemoryStore().SaveMemory(professionalMemory);
                            aidDispenser.GetMemoryProvider().RefreshProfessionalMemoryNoiseEnvInModel(professionalMemory);
                        }
                    }
                    break;
                case NoiseManagementType.Wind:
                    level = professionalMemory.WindNoiseLevel;
                    if (level == -1)
                    {
                        level = aidDispenser.GetNoiseManagementLevel(NoiseManagementType.Wind, professionalMemory.MemoryIndex);
                        if (professionalMemory.WindNoiseLevel != level)
                        {
                            professionalMemory.WindNoiseLevel = level;
                            aidDispenser.GetMemoryProvider().GetMemoryStore().SaveMemory(professionalMemory);
                            aidDispenser.GetMemoryProvider().RefreshProfessionalMemoryNoiseEnvInModel(professionalMemory);
                        }
                    }
                    break;
            }

            // Level 0 is what turning the switch off writes, so a zero result is raised to 1 for
            // switching on. Example: stored WindNoiseLevel -1 and dispenser reports 0, so 0 is
            // saved and 1 is returned; if it reports 3, 3 is saved and returned.
            if (level == 0)
            {
                level = 1;
            }

            return level;
        }

        /// <summary>
        /// Starts a write of the given level, where 0 means off. Arrows and pager callback are
        /// turned off, all buttons are deselected and disabled, the switch is locked and the
        /// progress indicator is shown. HandleDataUpdated later restores all of this when the new
        /// data arrives.
        /// </summary>
        private void HandleLevelButtonClicked(int value)
        {
            _arrowsShouldBeHidden(true);
            _viewPagerCallback(false);

            _button1.Enabled = false;
            _button2.Enabled = false;
            _button3.Enabled = false;
            _button4.Enabled = false;

            _button1.Selected = false;
            _button2.Selected = false;
            _button3.Selected = false;
            _button4.Selected = false;

            _switch.Enabled = false;

            _progress.Visibility = ViewStates.Visible;

            var type = _data.Type;

            var intent = new Intent("com.zenrovio.personalize.writenoisemangement");

            // The extras carry the memory index, the requested level and the type name as text
            // from Convert.ToString on the enum.
            var bundle = new Bundle();
            bundle.PutInt("com.zenrovio.personalize.extranoisemanagementindex", _data.MemoryIndex);
            bundle.PutInt("com.zenrovio.personalize.extranoisemanagementlevel", value);
            bundle.PutString("com.zenrovio.personalize.extranoisemanagementtype", Convert.ToString(type));

            intent.PutExtras(bundle);
            Context.SendBroadcast(intent);

            // Level 0 only comes from switching off, which SwitchOnCheckedChange already logs as a
            // toggle event, so no setting event is sent for it. Tv sends none either.
            if (value != 0)
            {
                switch (_data.Type)
                {
                    case NoiseManagementType.Wind:
                        Logger.AnalyticsEvent("NoiseManagerWindSettingEvent", value.ToString());
                        return;
                    case NoiseManagementType.Noise:
                        Logger.AnalyticsEvent("NoiseManagerNoiseSettingEvent", value.ToString());
                        return;
                    case NoiseManagementType.Restaurant:
                        Logger.AnalyticsEvent("NoiseManagerCrowdSettingEvent", value.ToString());
                        return;
                }
            }
        }


        /// <summary>
        /// Toggles both info texts together, animating the change on the parent of the inflated
        /// view. Showing them hides the arrows and logs a per-type help event; hiding them lets the
        /// arrows return.
        /// </summary>
        private void HandleInfoButtonClicked(object sender, EventArgs eventArgs)
        {
            var autoTransition = new Android.Transitions.AutoTransition();

            Android.Transitions.TransitionManager.BeginDelayedTransition((ViewGroup)root.Parent, autoTransition);

            if (_infoText.Visibility == ViewStates.Gone)
            {
                _arrowsShouldBeHidden(true);
                _infoText.Visibility = ViewStates.Visible;
                _infoTextLower.Visibility = ViewStates.Visible;

                switch (_data.Type)
                {
                    case NoiseManagementType.Wind:
                        Logger.AnalyticsEvent("NoiseManagerWindHelpEvent");
                        return;
                    case NoiseManagementType.Noise:
                        Logger.AnalyticsEvent("NoiseManagerNoiseHelpEvent");
                        return;
                    case NoiseManagementType.Restaurant:
                        Logger.AnalyticsEvent("NoiseManagerCrowdHelpEvent");
                        return;
                }
            }
            else
            {
                _infoText.Visibility = ViewStates.Gone;
                _infoTextLower.Visibility = ViewStates.Gone;
                _arrowsShouldBeHidden(false);
            }
        }

        /// <summary>
        /// Angles are in degrees, measured from the positive x axis. Because screen y grows
        /// downward, angles between 180 and 360 land on the upper half of the circle: 225 and 315
        /// give upper-left and upper-right for two positions, and 200 to 340 spread four buttons
        /// across the top. Any other count is only logged and leaves the buttons as they are.
        /// </summary>
        private void SetButtonLayout(int numPositions)
        {
            if (numPositions == 2)
            {
                _button1.Visibility = ViewStates.Visible;
                PositionButtonOnCircle(_button1, 225);
                _button2.Visibility = ViewStates.Visible;
                PositionButtonOnCircle(_button2, 315);
            }
            else if (numPositions == 4)
            {
                _button1.Visibility = ViewStates.Visible;
                _button2.Visibility = ViewStates.Visible;
                _button3.Visibility = ViewStates.Visible;
                _button4.Visibility = ViewStates.Visible;
                PositionButtonOnCircle(_button1, 200);
                PositionButtonOnCircle(_button2, 245);
                PositionButtonOnCircle(_button3, 295);
                PositionButtonOnCircle(_button4, 340);
            }
            else Logger.Debug("Invalid number of positions " + numPositions);
        }

        /// <summary>
        /// Places the button's center on a circle whose radius is 70% of half the circle view's
        /// height, centered on that view. Example: a 400x400 circle at Left 100, Top 50 has center
        /// (300, 250) and radius 140. At 315 degrees the point is about (399, 151), so an 80x40
        /// button gets X of about 359 and Y of about 131.
        /// </summary>
        private void PositionButtonOnCircle(Button button, double angle)
        {
            var radius = 0.7f * _circleView.Height / 2f;
            var buttonCenterX = button.Width / 2f;
            var buttonCenterY = button.Height / 2f;
            
            var circleCenterX = _circleView.Left + _circleView.Width / 2f;
            var circleCenterY = _circleView.Top + _circleView.Height / 2f;

            button.SetX(radius * (float)Math.Cos(Math.PI * angle / 180) + circleCenterX - buttonCenterX);
            button.SetY(radius * (float)Math.Sin(Math.PI * angle / 180) + circleCenterY - buttonCenterY);
        }

        /// <summary>
        /// Applies the scale immediately with no animation, for the first display after
        /// Instantiate.
        /// </summary>
        private void SetInitialCircleSize()
        {
            _backgroundCircleView.ScaleX = circleScaleValue();
            _backgroundCircleView.ScaleY = circleScaleValue();
        }

        /// <summary>
        /// Animates the background circle over 500 ms to the scale for the current position.
        /// </summary>
        private void AnimateCircle()
        {
            _backgroundCircleView.Animate().SetDuration(500).ScaleX(circleScaleValue()).ScaleY(circleScaleValue());
        }

        /// <summary>
        /// Scale grows linearly from 1 at position 0 to 2 at the top position. The float cast
        /// avoids integer division: with position 2 of 4 the result is 1.5, where integer
        /// arithmetic would give 1.
        /// </summary>
        private float circleScaleValue()
        {
            return 1 + ((float) _data.CurrentPosition / _data.NumPositions);
        }

        /// <summary>
        /// Starts the video only if it is not already playing, so repeated foreground calls do not
        /// restart it.
        /// </summary>
        public void HandlePageInForeground()
        {
            if (!_videoView.IsPlaying)
            {
                StartVideo();
            }
        }

        /// <summary>
        /// Stops playback, puts the placeholder back and collapses the info texts so the page
        /// returns without them expanded.
        /// </summary>
        public void HandlePageInBackground()
        {
            _videoView.StopPlayback();
            _placeholder.Visibility = ViewStates.Visible;
            _infoText.Visibility = ViewStates.Gone;
            _infoTextLower.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Without CanModify the page stays locked with progress showing and nothing selected.
        /// Otherwise the switch and buttons are set from CurrentPosition: 0 means switch off and
        /// all buttons enabled; 1 to 4 means switch on, that button selected and disabled so the
        /// current level cannot be re-sent, and the others enabled.
        /// </summary>
        public void HandleDataUpdated()
        {
            if(!_data.CanModify)
            {
                _progress.Visibility = ViewStates.Visible;

                _button1.Selected = false;
                _button2.Selected = false;
                _button3.Selected = false;
                _button4.Selected = false;

                _button1.Enabled = false;
                _button2.Enabled = false;
                _button3.Enabled = false;
                _button4.Enabled = false;

                _switch.Enabled = false;

                return;
            }

            // The handler is detached while Checked is set, so this programmatic change does not
            // trigger SwitchOnCheckedChange and broadcast another write.
            _switch.CheckedChange -= SwitchOnCheckedChange;
            // A position above 4 matches no case and leaves the previous switch and button states
            // unchanged.
            switch (_data.CurrentPosition)
            {
                case 0:
                    _switch.Checked = false;
                    _button1.Selected = false;
                    _button2.Selected = false;
                    _button3.Selected = false;
                    _button4.Selected = false;

                    _button1.Enabled = true;
                    _button2.Enabled = true;
                    _button3.Enabled = true;
                    _button4.Enabled = true;
                    break;
                case 1:
                    _switch.Checked = true;
                    _button1.Selected = true;
                    _button2.Selected = false;
                    _button3.Selected = false;
                    _button4.Selected = false;

                    _button1.Enabled = false;
                    _button2.Enabled = true;
                    _button3.Enabled = true;
                    _button4.Enabled = true;
                    break;
                case 2:
                    _switch.Checked = true;
                    _button1.Selected = false;
                    _button2.Selected = true;
                    _button3.Selected = false;
                    _button4.Selected = false;

                    _button1.Enabled = true;
                    _button2.Enabled = false;
                    _button3.Enabled = true;
                    _button4.Enabled = true;
                    break;
                case 3:
                    _switch.Checked = true;
                    _button1.Selected = false;
                    _button2.Selected = false;
                    _button3.Selected = true;
                    _button4.Selected = false;

                    _button1.Enabled = true;
                    _button2.Enabled = true;
                    _button3.Enabled = false;
                    _button4.Enabled = true;
                    break;
                case 4:
                    _switch.Checked = true;
                    _button1.Selected = false;
                    _button2.Selected = false;
                    _button3.Selected = false;
                    _button4.Selected = true;

                    _button1.Enabled = true;
                    _button2.Enabled = true;
                    _button3.Enabled = true;
                    _button4.Enabled = false;
                    break;
            }
            _switch.CheckedChange += SwitchOnCheckedChange;
            SetButtonLayout(_data.NumPositions);
            // Re-allows the pager after a write. The arrows return only if the info texts are
            // collapsed, matching HandleInfoButtonClicked, which keeps them hidden while info is
            // shown.
            _viewPagerCallback(true);

            if (_infoText.Visibility != ViewStates.Visible)
            {
                _arrowsShouldBeHidden(false);
            }

            AnimateCircle();

            _progress.Visibility = ViewStates.Gone;
            _switch.Enabled = true;
        }

        /// <summary>
        /// Builds an android.resource URI from the package name and the raw resource id in VideoID
        /// and starts it, registering this page as the prepared listener. Java exceptions thrown by
        /// the video view are printed instead of propagated.
        /// </summary>
        public void StartVideo()
        {
            try
            {
                _videoView.SetOnPreparedListener(this);
                _videoView.SetVideoURI(Android.Net.Uri.Parse("android.resource://" + Context.PackageName + "/" + _data.VideoID));
                _videoView.Start();
            }
            catch (Java.Lang.Exception m)
            {
                m.PrintStackTrace();
            }
        }

        /// <summary>
        /// Once the video is ready, the placeholder fades to transparent over 500 ms and is then
        /// removed from layout. The player loops and does not keep the screen on.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {
            _placeholder.Animate().SetDuration(500).Alpha(0).WithEndAction(new Java.Lang.Runnable(delegate
            {
                _placeholder.Visibility = ViewStates.Gone;
            }));

            mp.Looping = true;
            mp.SetScreenOnWhilePlaying(false);
        }

        /// <summary>
        /// Only calls the base drawing and adds nothing of its own.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }
    }
}
