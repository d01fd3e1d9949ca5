// Stands in for Android.Views input types: KeyEvent and Keycode, MotionEvent and its actions,
// GestureDetector with its listeners (a single tap is a down and an up at one place), and the
// gesture timings of ViewConfiguration.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	public enum Keycode
	{
		Unknown = 0,
		Home = 3,
		Back = 4,
		Call = 5,
		Endcall = 6,
		DpadUp = 19,
		DpadDown = 20,
		DpadLeft = 21,
		DpadRight = 22,
		DpadCenter = 23,
		VolumeUp = 24,
		VolumeDown = 25,
		Power = 26,
		Enter = 66,
		Del = 67,
		Menu = 82,
		Search = 84,
		VolumeMute = 164
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
		Multiple = 2
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
		/// <summary>
		/// Always 0 here. Android counts the auto-repeats of a held key.
		/// </summary>
		public int RepeatCount { get { return 0; } }
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 255
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float _x, _y;

		MotionEvent(MotionEventActions action, float x, float y, long downTime, long eventTime)
		{
			Action = action; _x = x; _y = y; RawX = x; RawY = y; DownTime = downTime; EventTime = eventTime;
		}

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
		{
			return new MotionEvent(action, x, y, downTime, eventTime);
		}

		public static MotionEvent Obtain(MotionEvent other) { return new MotionEvent(other.Action, other._x, other._y, other.DownTime, other.EventTime) { RawX = other.RawX, RawY = other.RawY, Under = other.Under }; }

		/// <summary>The innermost view under the finger (the stand-in places no views, so it finds none by position).</summary>
		internal View Under;

		public MotionEventActions Action { get; private set; }
		public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
		public float RawX { get; private set; }
		public float RawY { get; private set; }
		public long DownTime { get; }
		public long EventTime { get; }
		/// <summary>
		/// Only one pointer exists. The index given to GetX and GetY is ignored, unlike Android,
		/// which reads that pointer.
		/// </summary>
		public int PointerCount { get { return 1; } }
		public float GetX() { return _x; }
		public float GetY() { return _y; }
		public float GetX(int pointerIndex) { return _x; }
		public float GetY(int pointerIndex) { return _y; }
		public void SetLocation(float x, float y) { _x = x; _y = y; }
		public void OffsetLocation(float deltaX, float deltaY) { _x += deltaX; _y += deltaY; }
		public void SetAction(MotionEventActions action) { Action = action; }
		public void Recycle() { }
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0
	}

	public class ViewConfiguration : Java.Lang.Object
	{
		/// <summary>Android's time after a tap, in milliseconds, within which a second tap makes a
		/// double tap.</summary>
		public static int DoubleTapTimeout { get { return 300; } }
	}

	public class GestureDetector : Java.Lang.Object
	{
		public interface IOnGestureListener : IJavaObject
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public interface IOnDoubleTapListener : IJavaObject
		{
			bool OnDoubleTap(MotionEvent e);
			bool OnDoubleTapEvent(MotionEvent e);
			bool OnSingleTapConfirmed(MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
		{
			public virtual bool OnDown(MotionEvent e) { return false; }
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
			public virtual void OnLongPress(MotionEvent e) { }
			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
			public virtual void OnShowPress(MotionEvent e) { }
			public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
			public virtual bool OnDoubleTap(MotionEvent e) { return false; }
			public virtual bool OnDoubleTapEvent(MotionEvent e) { return false; }
			public virtual bool OnSingleTapConfirmed(MotionEvent e) { return false; }
		}

		readonly IOnGestureListener _listener;
		MotionEvent _down;

		public GestureDetector(Context context, IOnGestureListener listener) { _listener = listener; }

		/// <summary>Down starts a gesture; an up where it went down is a single tap, elsewhere a fling;
		/// moves scroll.</summary>
		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					_down = MotionEvent.Obtain(e);
					return _listener.OnDown(e);
				case MotionEventActions.Move:
					return _down != null && _listener.OnScroll(_down, e, _down.GetX() - e.GetX(), _down.GetY() - e.GetY());
				case MotionEventActions.Up:
					if (_down == null)
						return false;
					var down = _down;
					_down = null;
					// A tap here is an up within 8 pixels of the down, and OnSingleTapConfirmed
					// runs at once. Android measures against the touch slop and confirms a single
					// tap only after the double-tap timeout passes with no second tap. It reports
					// a fling only above a minimum speed and with measured velocities, not with 0,
					// 0.
					if (Math.Abs(down.GetX() - e.GetX()) < 8 && Math.Abs(down.GetY() - e.GetY()) < 8)
					{
						var handled = _listener.OnSingleTapUp(e);
						if (_listener is IOnDoubleTapListener d)
							handled |= d.OnSingleTapConfirmed(e);
						return handled;
					}
					return _listener.OnFling(down, e, 0, 0);
				default:
					_down = null;
					return false;
			}
		}
	}
}
