/*
 * A ViewPager whose swiping can be switched off: when ScrollingEnabled is false, touch handling
 * and interception both return false without reaching the base pager, so child views still receive
 * the touches.
 */
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace AndroidApp
{
	public class CustomViewPager : ViewPager
	{
		public bool ScrollingEnabled { get; set; }

		public CustomViewPager (Context context) : base(context)
		{
			// enable scrolling by default
			ScrollingEnabled = true;
		}

		public CustomViewPager (Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// enable scrolling by default
			ScrollingEnabled = true;
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			return ScrollingEnabled && base.OnTouchEvent (e);
		}

		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return ScrollingEnabled && base.OnInterceptTouchEvent (ev);
		}
	}
}
