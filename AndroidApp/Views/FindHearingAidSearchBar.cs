/*
 * Shows a proximity bar for finding a hearing aid: a grey foreground covers a gradient background
 * and shrinks as the value passed to Update rises from FAR_VALUE toward CLOSE_VALUE, animated over
 * 2.2 seconds. Update turns each value into a target width through CalculateWidth and stores the
 * animated width in currentDistance, which hearingAidIsCloser compares with its previous call to
 * choose a closer or farther message. ShowConnecting and ShowConnected post indicator changes to
 * the main thread, and connecting also forces the bar back to its far end. After Dispose,
 * _disposed stops new updates and any running animation frames.
 */
using System;
using System.Runtime;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Logic;
using Color = Android.Graphics.Color;
using ValueAnimator = Android.Animation.ValueAnimator;
using View = Android.Views.View;

namespace AndroidApp.Views
{
    public class FindHearingAidSearchBar : LinearLayout
    {
        private FrameLayout _container;

        /// <summary>
        /// CLOSE_VALUE and FAR_VALUE bound the input scale, and RANGE is their difference (-40
        /// minus -92 = 52), used as the divisor in CalculateWidth.
        /// </summary>
        readonly int CLOSE_VALUE = -40;
        readonly int FAR_VALUE = -92;
        readonly int RANGE = 52;
        /// <summary>
        /// Starts equal to FAR_VALUE, so a non-forced Update(FAR_VALUE) right after construction
        /// would be skipped; SetDisconnectedValue forces it for that reason.
        /// </summary>
        int _previousValue = -92;
        private int currentDistance;
        private int previousDistance;
        Side side;

        private TextView _text;
        private ConnectionIndicator _indicator;
        private ImageView _foreground;
        private ImageView _background;
        private LinearLayout _connectionContainer;

        private bool _disposed;
         

        public FindHearingAidSearchBar(Context context) : base(context) { Initialize(); }
        public FindHearingAidSearchBar(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public FindHearingAidSearchBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        void Initialize()
        {
            Inflate(Context, Resource.Layout.search_bar, this);

            _text = FindViewById<TextView>(Resource.Id.search_status);
            _indicator = FindViewById<ConnectionIndicator>(Resource.Id.search_indicator);
            _foreground = FindViewById<ImageView>(Resource.Id.search_bar_foreground);
            _background = FindViewById<ImageView>(Resource.Id.search_bar_background);
            _background.SetImageResource(UIConstants.SearchBarGradientDrawable);
            _container = FindViewById<FrameLayout>(Resource.Id.search_bar_container);
            _foreground.SetImageDrawable(new ColorDrawable(Color.Rgb(218, 218, 218)));
            _connectionContainer = FindViewById<LinearLayout>(Resource.Id.connection_status_container);
            _indicator.SetConnectionStatus(false);

            ShowConnecting();
        }

        public void SetText(string text)
        {
            _text.Text = text;
        }

        public void ShowConnecting()
        {
            MainThreadProvider.InvokeOnMainThread(() =>
            {
                if (_indicator != null)
                    _indicator.SetConnectionStatus(false);

                SetDisconnectedValue();
            });
        }

        public void ShowConnected()
        {
            MainThreadProvider.InvokeOnMainThread(() =>
            {
                if (_indicator != null)
                    _indicator.SetConnectionStatus(true);
            });
        }

        public Side Side
        {
            get { return side; }
            set { side = value; }
        }

        public void SetUpsideDown()
        {
            _container.RotationX = 180;
            _connectionContainer.RemoveAllViews();
            _connectionContainer.AddView(_text);
            _connectionContainer.AddView(_indicator);
        }



        /// <summary>
        /// Linear mapping to the foreground width: FAR_VALUE gives the full background width and
        /// CLOSE_VALUE gives 0. With a 520-pixel background and a value of -66, (-66 + 92) / 52 =
        /// 0.5, so difference is 260 and the width is 260. While the background has no laid-out
        /// width the result is 0.
        /// </summary>
        public int CalculateWidth(int dbValue)
        {
            float difference = ((dbValue - FAR_VALUE) / (float)(RANGE)) * _background.Width;
            return (int)(_background.Width - difference);
        }

        /// <summary>
        /// A smaller foreground width means the bar has moved toward CLOSE_VALUE, so it reads as
        /// closer; equal widths report farther. previousDistance is updated on both paths, so each
        /// call compares against the width seen at the previous call.
        /// </summary>
        public string hearingAidIsCloser()
        {
            if (currentDistance < previousDistance)
            {
                previousDistance = currentDistance;
                return Resources.GetString(Resource.String.closer);
            }
            previousDistance = currentDistance;
            return Resources.GetString(Resource.String.farther);
        }


        public void Update(int value, bool force = false)
        {
            // Skips an unchanged value, skips when both the old and the new value are at or above
            // CLOSE_VALUE, where the target width is already at its near end, and skips after
            // Dispose even when forced.
            if ((!force && (_previousValue == value ||
                (_previousValue >= CLOSE_VALUE && value >= CLOSE_VALUE))) ||
                _disposed)
            {
                return;
            }
            _previousValue = value;

            ValueAnimator anim = ValueAnimator.OfInt(_foreground.Width, CalculateWidth(value));
            anim.Update += (sender, e) =>
            {
                // Animation frames can still arrive after Dispose has nulled _foreground, so each
                // frame checks the flag before touching the view.
                if (_disposed)
                    return;

                int val = (int)e.Animation.AnimatedValue;
                ViewGroup.LayoutParams lp = _foreground.LayoutParameters;
                lp.Width = val;
                _foreground.LayoutParameters = lp;
                currentDistance = _foreground.Width;
            };
            anim.SetDuration(2200);
            anim.Start();
        }

        public void SetDisconnectedValue()
        {
            Update(FAR_VALUE, true);
        }

        /// <summary>
        /// Base disposal runs first. The indicator, foreground and background wrappers are then
        /// disposed and nulled, and _disposed makes Update and pending animation frames return
        /// early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (_indicator != null)
                    _indicator.Dispose();

                if(_foreground != null)
                    _foreground.Dispose();

                if(_background != null)
                    _background.Dispose();

                _indicator = null;
                _foreground = null;
                _background = null;
                _disposed = true;
            }
        }
    }
}
