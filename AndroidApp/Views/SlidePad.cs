using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidApp.CustomEventArgs;

namespace AndroidApp.Views
{
	/// <summary>
	/// Pad that moves the volume of both sides at once. Dragging up raises and dragging down
	/// lowers by one step per dp moved; each Dragged carries the whole steps moved since the last
	/// one, and the drag ends with IsLastTouch set. A second tap soon after the first is a double
	/// tap. A disabled pad takes no touch.
	/// </summary>
	public class SlidePad : RelativeLayout
	{
		public event EventHandler TouchDown;
		public event EventHandler<SlideProgressFloatChangedEventArgs> Dragged;
		public event EventHandler DoubleTapped;

		float _lastY;
		float _pendingSteps;
		bool _moved;
		long? _lastTapUpTime;

		public SlidePad(Context context) : base(context) { Initialize(null); }
		public SlidePad(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(attrs); }
		public SlidePad(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(attrs); }
		protected SlidePad(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		void Initialize(IAttributeSet attrs)
		{
			Inflate(Context, Resource.Layout.view_slidepad, this);

			bool isTinnitus = false;
			if (attrs != null)
			{
				var customStyles = Context.ObtainStyledAttributes(attrs, Resource.Styleable.slidepad, 0, 0);
				isTinnitus = customStyles.GetBoolean(Resource.Styleable.slidepad_isTinnitus, false);
				customStyles.Recycle();
			}

			var text = FindViewById<TextView>(Resource.Id.slidepad_text);
			text.Text = Resources.GetString(isTinnitus ? Resource.String.slidepadtext_tinnitus : Resource.String.slidepadtext);
		}

		public void SetVisibility(bool visible)
		{
			Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled)
			{
				return false;
			}

			switch (e.Action)
			{
				case MotionEventActions.Down:
					_lastY = e.GetY();
					_pendingSteps = 0;
					_moved = false;
					TouchDown?.Invoke(this, EventArgs.Empty);
					if (_lastTapUpTime.HasValue && e.EventTime - _lastTapUpTime.Value <= ViewConfiguration.DoubleTapTimeout)
					{
						_lastTapUpTime = null;
						DoubleTapped?.Invoke(this, EventArgs.Empty);
					}
					return true;

				case MotionEventActions.Move:
					_pendingSteps += (_lastY - e.GetY()) / Resources.DisplayMetrics.Density;
					_lastY = e.GetY();
					int steps = (int)_pendingSteps;
					if (steps != 0)
					{
						_pendingSteps -= steps;
						_moved = true;
						Dragged?.Invoke(this, new SlideProgressFloatChangedEventArgs { Value = steps, IsLastTouch = false });
					}
					return true;

				case MotionEventActions.Up:
					if (_moved)
					{
						Dragged?.Invoke(this, new SlideProgressFloatChangedEventArgs { Value = (int)_pendingSteps, IsLastTouch = true });
					}
					else
					{
						_lastTapUpTime = e.EventTime;
					}
					_pendingSteps = 0;
					return true;

				default:
					_pendingSteps = 0;
					return base.OnTouchEvent(e);
			}
		}
	}
}
