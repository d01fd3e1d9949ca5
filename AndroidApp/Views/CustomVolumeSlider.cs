/*
 * Wraps a seek bar with a side label and reports user drags through ProgressChanged: IsLastTouch
 * is false while dragging and true on release. Programmatic changes are clamped or animated, and
 * are ignored while the control is disabled. A small circle marks the power-on gain position along
 * the track. Releasing a touch logs an analytics event whose direction comes from the distance
 * moved since the press.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidApp.Activities;
using AndroidApp.CustomEventArgs;
using evlaLio.Common;
using evlaLio.Data;

namespace AndroidApp.Views
{
	public sealed class CustomVolumeSlider : LinearLayout, View.IOnTouchListener
	{
		/// <summary>
		/// Read from the first slidepad attribute. When it is set, OnTouchEvent logs one tinnitus
		/// event in place of a direction.
		/// </summary>
		bool tinnitusFlag;

		private SeekBar _seekbar;
		private TextView _sideText;
		private Side _side;
		/// <summary>
		/// MinValue means there is no marker: OnDraw skips any value at or below zero until
		/// SetPowerOnGainPercentage sets one.
		/// </summary>
		private double _powerOnGain = double.MinValue;

		public event EventHandler<SlideProgressChangedEventArgs> ProgressChanged;

		const int RADIUS = 6;
		private float _rightDownPoint;
		private float _downPoint;

		public CustomVolumeSlider(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(attrs);
		}


		public CustomVolumeSlider(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(attrs);
		}

		private void Initialize(IAttributeSet attrs)
		{
			// Layouts skip OnDraw by default, so this is needed for the marker circle to appear.
			SetWillNotDraw(false);
			Inflate(Context, Resource.Layout.custom_volume_slider, this);
			_seekbar = FindViewById<SeekBar>(Resource.Id.slider);
			_sideText = FindViewById<TextView>(Resource.Id.side_text);

			_seekbar.ProgressChanged += delegate (object sender, SeekBar.ProgressChangedEventArgs args)
			{
				// FromUser filters out changes made by SetProgress or the animation, so those are
				// not echoed to listeners.
				if (args.FromUser && ProgressChanged != null)
					ProgressChanged(this, new SlideProgressChangedEventArgs { Value = args.Progress, IsLastTouch = false });
			};

			_seekbar.StopTrackingTouch += (object sender, SeekBar.StopTrackingTouchEventArgs e) => 
			{
				if(e.SeekBar == _seekbar && ProgressChanged != null)
					ProgressChanged (this, new SlideProgressChangedEventArgs { Value = _seekbar.Progress, IsLastTouch = true });
			};

			_seekbar.ProgressDrawable = Resources.GetDrawable(Resource.Drawable.progress);
			_seekbar.ThumbOffset = _seekbar.Thumb.MinimumWidth / 2;

			if(attrs != null)
			{
				var customStyles = Context.ObtainStyledAttributes (attrs, Resource.Styleable.slidepad, 0, 0);
				tinnitusFlag = customStyles.GetBoolean (0, false);
			}

			_seekbar.SetOnTouchListener(this);
		}

		public void Setup(int max, int sideResource)
		{
			SetMaxValue(max);
			_sideText.Text = Resources.GetString(sideResource);
		}

		private void SetMaxValue(int max)
		{
			_seekbar.Max = max;
		}

		public int Progress
		{
			get
			{
				return _seekbar.Progress;
			}
		}

		public void SetProgress(int value, bool animate = false)
		{
			if(!_seekbar.Enabled)
				return;
			
			// With Max 100, a value of 130 becomes 100 and a value of -5 becomes 0.
			if (value < 0 || value > _seekbar.Max) 
			{
				value = Math.Min (value, _seekbar.Max);
				value = Math.Max (value, 0);
			}
			
			if (!animate)
				_seekbar.Progress = value;
			else
				AnimateToValue (value);
		}

		public void AdjustProgress(float adjustment)
		{
			if(!_seekbar.Enabled)
				return;

			// The float is truncated, so an adjustment of 2.7 moves the bar by 2.
			_seekbar.Progress += (int)adjustment;
		}

		public void SetVisibility(bool visible)
		{
			Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

		public override bool Enabled
		{
			get 
			{ 
				return _seekbar.Enabled;
			}
			set 
			{
				// Disabling first drops the progress to zero.
				if (!value) 
				{
					_seekbar.Progress = 0;
				}

				_seekbar.Enabled = value;
			}
		}

		private void AnimateToValue(int value)
		{
			// Moves from the current progress to the target in 300 ms. These steps are not from
			// the user, so ProgressChanged stays silent.
			ValueAnimator animator = ValueAnimator.OfInt (_seekbar.Progress, value);
			animator.SetDuration (300);
			animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) => 
			{
				_seekbar.Progress = (int)e.Animation.AnimatedValue;
			};
			animator.Start ();
		}
			
		/// <summary>
		/// The percentage is used as a fraction of the track width. Invalidate triggers a redraw of
		/// the marker.
		/// </summary>
		public void SetPowerOnGainPercentage(double percentage, Side side)
		{
			_powerOnGain = percentage;
			_side = side;
			Invalidate ();
		}

		public void SetContentDescription(Side side){
			if (side == Side.Right) {
				_seekbar.ContentDescription = StringProvider.GetString ("side_right");
			} else if (side == Side.Left) {
				_seekbar.ContentDescription = StringProvider.GetString ("side_left");
			}
		}
		protected override void OnDraw (Canvas canvas)
		{
			base.OnDraw (canvas);

			// No power on gain circle should be drawn, exit early
			if (_powerOnGain <= 0)
				return;
			
			canvas.DrawCircle (GetXPowerOnGain (), GetYPosition (), RADIUS, 
				new Paint {
					Color = Resources.GetColor (Resource.Color.transparentWhite),
					AntiAlias = true
				});
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
				_downPoint = e.RawX;
			else if (e.Action == MotionEventActions.Up) {
				if (tinnitusFlag) {
					Logger.AnalyticsEvent ("TinnitusEvent", new System.Collections.Generic.Dictionary<string, string>
						{ { "Volume", "Change" } });
				} else if (e.RawX - _downPoint > 0) {
					if (_side == Side.Left)
						Logger.AnalyticsEvent ("HA LeftVolumeEvent", "Vol up");
					else if (_side == Side.Right)
						Logger.AnalyticsEvent ("HA RightVolumeEvent", "Vol up");
				} else if (e.RawX - _downPoint < 0) {
					if (_side == Side.Left)
						Logger.AnalyticsEvent ("HA LeftVolumeEvent", "Vol down");
					else if (_side == Side.Right)
						Logger.AnalyticsEvent ("HA RightVolumeEvent", "Vol down");
				}
			}

			return base.OnTouchEvent(e);
		}

		/// <summary>
		/// With width 200, padding 10 on each side, Left 0 and gain 0.5, the result is 10 + 0 + 180
		/// × 0.5 = 100.
		/// </summary>
		private int GetXPowerOnGain () {
			var width = _seekbar.Width - _seekbar.PaddingLeft - _seekbar.PaddingRight;
			return (int) (_seekbar.PaddingLeft + _seekbar.Left + width * _powerOnGain);
		}

		private int GetYPosition()
		{
			// The left slider draws its marker along the top edge; any other side draws it along
			// the bottom.
			if (_side == Side.Left) {
				return RADIUS;
			} else {
				return Height - RADIUS;
			}
		}

		#region IOnTouchListener implementaiton

		/// <summary>
		/// Returns false so the seek bar still handles the touch itself. It logs the same direction
		/// events as OnTouchEvent, without the tinnitus branch.
		/// </summary>
		public bool OnTouch (View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
				_downPoint = e.RawX;
			else if (e.Action == MotionEventActions.Up) {
				if (e.RawX - _downPoint > 0) {
					if (_side == Side.Left)
						Logger.AnalyticsEvent ("HA LeftVolumeEvent", "Vol up");
					else if (_side == Side.Right)
						Logger.AnalyticsEvent ("HA RightVolumeEvent", "Vol up");
				} else if (e.RawX - _downPoint < 0) {
					if (_side == Side.Left)
						Logger.AnalyticsEvent ("HA LeftVolumeEvent", "Vol down");
					else if (_side == Side.Right)
						Logger.AnalyticsEvent ("HA RightVolumeEvent", "Vol down");
				}
			}
			return false;

		}
		#endregion

		public double PowerOnGain {
			get {
				return _powerOnGain;
			}
		}
	}
}
