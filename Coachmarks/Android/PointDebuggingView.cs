/*
 * A full-screen overlay that paints a red dot at one point, to show where a coordinate lands on
 * screen. Draw stores the point and calls Invalidate, which schedules a redraw. OnDraw then paints
 * the stored point, or nothing while no point has been set.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Coachmarks.Core;

namespace Coachmarks.Android
{
	public class PointDebuggingView : RelativeLayout
	{
		Coachmarks.Core.Point _point;

		public PointDebuggingView(Context context)
			: base(context)
		{
			Initialize();
		}

		public PointDebuggingView(Context context, global::Android.Util.IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize();
		}

		public PointDebuggingView(Context context, global::Android.Util.IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			// A ViewGroup skips OnDraw by default, so clearing this flag is what lets the dot
			// appear.
			SetWillNotDraw(false);

			LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		public void Draw(Coachmarks.Core.Point point)
		{
			_point = point;

			Invalidate();
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			if(_point != null)
			{
				var circlePaint = new Paint();
				circlePaint.Color = global::Android.Graphics.Color.Red;
				circlePaint.SetStyle(Paint.Style.Fill);
				// Core coordinates are cast to float pixels, and the radius is fixed at 20 pixels.
				canvas.DrawCircle((float)_point.X, (float)_point.Y, 20, circlePaint);
			}
		}
	}
}
