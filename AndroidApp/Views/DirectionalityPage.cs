/*
 * Shows the current microphone directionality mode as an animated dial and lets the user step to
 * the next mode. Initialize inflates the layout and wires both buttons, and Instantiate stores the
 * shared data container and two callbacks that every later handler uses. When the page comes to
 * the foreground or its data changes, AnimateCircle picks an animation from the current position.
 * A change-button click broadcasts a write request for the next position and shows a progress bar
 * until HandleDataUpdated sees CanModify again. The info button toggles help text and keeps the
 * change button disabled while that text is visible.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views.Animations;
using AndroidApp.Adapters;
using Android.Views;
using evlaLio.Common;
using evlaLio.Audiology;
using AndroidApp.Fragments;

namespace AndroidApp.Views
{
    public class DirectionalityPage : RelativeLayout, INoiseManagementPage
    {
        /// <summary>
        /// Position codes compared with _data.CurrentPosition in AnimateCircle; the analytics
        /// switch in HandleButtonClicked uses the same numbers as bare literals.
        /// </summary>
        private const int Omni = 0;
        private const int Directional = 1;
        private const int Dynamic = 2;
        private const int Adaptive = 3;
        
        private LinearLayout _backgroundCircle;
        private LinearLayout _foregroundCircle;
        private LinearLayout _blueArc;
        private RelativeLayout _adaptiveArc;
        private RelativeLayout _trace;
        private ImageButton _button;
        private ImageButton _infoButton;
        private TextView _label;
        private TextView _title;
        private TextView _infoText;
        private NoiseManagementViewPagerDataContainer _data;

        /// <summary>
        /// Both callbacks are invoked without a null check, so Instantiate must run before any
        /// click, data update or foreground call reaches this page.
        /// </summary>
        private Action<bool> _arrowCallback;
        private Action<bool> _viewPagerCallback;

        private ProgressBar _progress;
        
        #region Constructors
        /// <summary>
        /// Each constructor calls Initialize, so the page is wired the same way whether it is built
        /// in code or inflated from XML.
        /// </summary>
        public DirectionalityPage(Context context) : base(context)
        {
            Initialize();
        }

        public DirectionalityPage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DirectionalityPage(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion
        
        /// <summary>
        /// Initialize the dial and controls
        /// </summary>
        private void Initialize()
        {
            // Passing this as the root attaches the inflated children to this page, which is what
            // lets the FindViewById calls below find them.
            Inflate(this.Context, Resource.Layout.NoiseControlDirectionalityPage, this);
            _title = FindViewById<TextView>(Resource.Id.noisemgmt_page_title);
            _label = this.FindViewById<TextView>(Resource.Id.label);
            _infoText = this.FindViewById<TextView>(Resource.Id.txt_info_noisemgmt);
            _button = this.FindViewById<ImageButton>(Resource.Id.change_button);
            _button.Click += HandleButtonClicked;
            _infoButton = this.FindViewById<ImageButton>(Resource.Id.info_button); 
            _infoButton.Click += HandleInfoButtonClicked;
            _backgroundCircle = this.FindViewById<LinearLayout>(Resource.Id.directionality_circle_all_on);
            _foregroundCircle = this.FindViewById<LinearLayout>(Resource.Id.directionality_circle_all_off);
            _blueArc = this.FindViewById<LinearLayout>(Resource.Id.blue_arc);
            _adaptiveArc = this.FindViewById<RelativeLayout>(Resource.Id.adaptive_arc);
            _trace = this.FindViewById<RelativeLayout>(Resource.Id.trace);
            _progress = this.FindViewById<ProgressBar>(Resource.Id.proggressBar);

            // ArcShape takes a start angle and a sweep in degrees, measured clockwise from three
            // o'clock, so this wedge covers 225 to 315 degrees: the top quarter of the dial.
            var shape = new ShapeDrawable(new ArcShape(225, 90));
            shape.Paint.Color = this.Resources.GetColor(Resource.Color.blue);
            _blueArc.Background = shape;
        }

        /// <summary>
        /// Must be called once before the page is used; the title is shown in the header and also
        /// stored as the view's Tag.
        /// </summary>
        public void Instantiate(NoiseManagementViewPagerDataContainer data, Action<bool> arrowCallback, Action<bool> viewPagerCallback)
        {
            _arrowCallback = arrowCallback;
            _viewPagerCallback = viewPagerCallback;
            _data = data;
            _title.Text = _data.Title;
            this.Tag = _data.Title;
        }

        public void HandlePageInForeground()
        {
            AnimateCircle();
        }

        public void HandleDataUpdated()
        {
            // The progress bar stays visible while the data cannot be modified, for example after
            // a write request, and hides once CanModify is true.
            _progress.Visibility = _data.CanModify ? ViewStates.Gone : ViewStates.Visible;
            this.AnimateCircle();
            _viewPagerCallback(true);
            // The button is enabled only if the data is modifiable and the help text is hidden,
            // which matches the rule HandleInfoButtonClicked applies.
            this._button.Enabled = _data.CanModify && this._infoText.Visibility != ViewStates.Visible;
            // The content description is the raw position number, so Dynamic gives "2".
            this._button.ContentDescription = _data.CurrentPosition.ToString();
        }

        public void HandlePageInBackground()
        {
            // Leaving the foreground clears the looping animations so they do not keep running,
            // and hides the help text.
            StopAnimations();
            _infoText.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Depending on the selected position, animate the circle accordingly
        /// </summary>
        private void AnimateCircle()
        {
            // A position outside 0 to 3 matches no case, so the previous visuals and label are
            // left as they were.
            var currentSelection = _data.CurrentPosition;
            switch (currentSelection)
            {
                case Directional:
                    _blueArc.Visibility = ViewStates.Visible;
                    _label.Text = this.Resources.GetString(Resource.String.NoiseManagement_Directional);
                    // Each case calls StopAnimations first to hide and clear all three animated
                    // views, so only the views that case re-shows end up visible.
                    StopAnimations();
                    _trace.Visibility = ViewStates.Visible;
                    // The trace rotates about its own center from 20 to 105 degrees and back; with
                    // Reverse and 2000 ms per leg, one full back-and-forth cycle takes 4 seconds.
                    var rotateAnimation = new RotateAnimation(20, 105, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
                    rotateAnimation.Duration = 2000;
                    rotateAnimation.RepeatMode = RepeatMode.Reverse;
                    rotateAnimation.RepeatCount = Animation.Infinite;
                    rotateAnimation.Interpolator = new LinearInterpolator();
                    _trace.StartAnimation(rotateAnimation);
                    break;
                case Dynamic:
                    _blueArc.Visibility = ViewStates.Visible;
                    _label.Text = this.Resources.GetString(Resource.String.NoiseManagement_Dynamic);
                    StopAnimations();
                    _foregroundCircle.Visibility = ViewStates.Visible;
                    // The dynamic effect comes from an animation resource applied to the
                    // foreground circle rather than from a rotation built in code.
                    var anim = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.directionality_intro_dynamic_animation);
                    _foregroundCircle.StartAnimation(anim);
                    break;
                case Adaptive:
                    _blueArc.Visibility = ViewStates.Visible;
                    _label.Text = this.Resources.GetString(Resource.String.NoiseManagement_Adaptive);
                    StopAnimations();
                    _adaptiveArc.Visibility = ViewStates.Visible;
                    // The adaptive arc swings through 60 degrees and back about its center, using
                    // the same 2-second leg as the directional sweep.
                    var adaptiveAnimation = new RotateAnimation(0, 60, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
                    adaptiveAnimation.Duration = 2000;
                    adaptiveAnimation.RepeatMode = RepeatMode.Reverse;
                    adaptiveAnimation.RepeatCount = Animation.Infinite;
                    adaptiveAnimation.Interpolator = new LinearInterpolator();
                    _adaptiveArc.StartAnimation(adaptiveAnimation);
                    break;
                case Omni:
                    // Invisible, unlike Gone, keeps the arc's layout space. The trace then turns
                    // from 360 to 0 degrees, one counter-clockwise turn every 10 seconds, and
                    // Restart begins each turn again without reversing.
                    _blueArc.Visibility = ViewStates.Invisible;
                    _label.Text = this.Resources.GetString(Resource.String.NoiseManagement_Omni);
                    StopAnimations();
                    _foregroundCircle.Visibility = ViewStates.Visible;
                    _trace.Visibility = ViewStates.Visible;
                    var rotateAnimationOmni = new RotateAnimation(360, 0, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
                    rotateAnimationOmni.Duration = 10000;
                    rotateAnimationOmni.RepeatMode = RepeatMode.Restart;
                    rotateAnimationOmni.RepeatCount = Animation.Infinite;
                    rotateAnimationOmni.Interpolator = new LinearInterpolator();
                    _trace.StartAnimation(rotateAnimationOmni);
                    break;
            }
        }

        /// <summary>
        /// Stop any ongoing animations
        /// </summary>
        private void StopAnimations()
        {
            _adaptiveArc.Visibility = ViewStates.Invisible;
            _trace.Visibility = ViewStates.Invisible;
            _foregroundCircle.Visibility = ViewStates.Invisible;
            _adaptiveArc.ClearAnimation();
            _trace.ClearAnimation();
            _foregroundCircle.ClearAnimation();
        }

        /// <summary>
        /// The user clicked the next mode button, broadcast to commit the mode
        /// </summary>
        private void HandleButtonClicked(object sender, EventArgs eventArgs)
        {
            // Paging and the button are disabled before the broadcast so a second write cannot be
            // sent. HandleDataUpdated re-enables paging, and re-enables the button once CanModify
            // is true.
            this._viewPagerCallback(false);
            this._button.Enabled = false;
            _progress.Visibility = ViewStates.Visible;
            StopAnimations();
            var type = _data.Type;
            // The request carries the memory index, the target level, and the type converted to a
            // string; this class never reads a reply directly.
            var intent = new Intent("com.zenrovio.personalize.writenoisemangement");
            var bundle = new Bundle();
            bundle.PutInt("com.zenrovio.personalize.extranoisemanagementindex", _data.MemoryIndex);

            var nextNoiseManagementLevel = this.NextNoiseManagementPosition(_data.CurrentPosition, _data.NumPositions);
            bundle.PutInt("com.zenrovio.personalize.extranoisemanagementlevel", nextNoiseManagementLevel);
            bundle.PutString("com.zenrovio.personalize.extranoisemanagementtype", Convert.ToString(type));
            
            intent.PutExtras(bundle);
            this.Context.SendBroadcast(intent);
            
            // This logs the requested level, not a confirmed one; a value outside 0 to 3 logs
            // nothing.
            switch (nextNoiseManagementLevel)
            {
                case 0:
                    Logger.AnalyticsEvent("NoiseManagerMicDirectionalityEvent", "Omni");
                    break;
                case 3:
                    Logger.AnalyticsEvent("NoiseManagerMicDirectionalityEvent", "Adaptive");
                    break;
                case 2:
                    Logger.AnalyticsEvent("NoiseManagerMicDirectionalityEvent", "Dynamic");
                    break;
                case 1:
                    Logger.AnalyticsEvent("NoiseManagerMicDirectionalityEvent", "Directional");
                    break;
            }
            
        }

        /// <summary>
        /// Determine what the next noise management level should be
        /// </summary>
        private int NextNoiseManagementPosition(int current, int positions)
        {
            var current2 = current;
            var positions2 = positions;

            // The result can equal positions, so positions works as the highest reachable index.
            // With positions 3, current 2 gives 3 and current 3 wraps to 0.
            if (current2 < positions2)
            {
                return current2 + 1;
            }

            return 0;
        }

        /// <summary>
        /// The user clicked the info button, display any hidden info text
        /// </summary>
        private void HandleInfoButtonClicked(object sender, EventArgs eventArgs)
        {
            // Showing the text disables the change button and sends true to the arrow callback;
            // hiding it sends false.
            if (_infoText.Visibility == ViewStates.Gone)
            {
                _infoText.Visibility = ViewStates.Visible;
                _arrowCallback(true);
                Logger.AnalyticsEvent("NoiseManagerMicDirectionHelpEvent");
                this._button.Enabled = false;
            }
            else
            {
                _infoText.Visibility = ViewStates.Gone;
                _arrowCallback(false);
                // With the help text now gone, only CanModify decides whether the button is
                // enabled again.
                this._button.Enabled = _data.CanModify;
            }
        }
    }
}
