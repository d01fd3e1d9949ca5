// Stands in for Android.Graphics.Drawables (and .Shapes): drawables are not drawn; a drawable names the
// resource it came from, a color drawable keeps its color, a bitmap drawable its bitmap.
using System;
using Android.Graphics;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>The resource ("drawable/name") or file the drawable came from.</summary>
		internal string ResourceName { get; set; }

		public Rect Bounds { get; private set; } = new Rect();
		public virtual int IntrinsicWidth { get { return -1; } }
		public virtual int IntrinsicHeight { get { return -1; } }
		public virtual int Alpha { get; set; } = 255;
		public virtual int MinimumWidth { get { return Math.Max(0, IntrinsicWidth); } }
		public virtual int MinimumHeight { get { return Math.Max(0, IntrinsicHeight); } }

		public void SetAlpha(int alpha) { Alpha = alpha; }

		public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); }
		public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { }
		public void ClearColorFilter() { }
		public virtual Drawable Mutate() { return this; }
		/// <summary>
		/// Nothing is painted here, unlike Android, where a drawable draws itself onto the canvas
		/// within its bounds; color filters and tint are also dropped.
		/// </summary>
		public virtual void Draw(Canvas canvas) { }
		public void SetTint(int tintColor) { }
		public void InvalidateSelf() { }

		public override string ToString() { return ResourceName ?? base.ToString(); }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable() { }
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth { get { return Bitmap == null ? -1 : Bitmap.Width; } }
		public override int IntrinsicHeight { get { return Bitmap == null ? -1 : Bitmap.Height; } }
	}

	public enum ShapeType
	{
		Rectangle = 0,
		Oval = 1,
		Line = 2,
		Ring = 3
	}

	public class GradientDrawable : Drawable
	{
		public GradientDrawable() { }
		public Color Color { get; private set; }
		public float CornerRadius { get; set; }
		public ShapeType Shape { get; private set; }
		public void SetColor(int argb) { Color = new Color(argb); }
		public void SetColor(Color color) { Color = color; }
		public void SetCornerRadius(float radius) { CornerRadius = radius; }
		public void SetStroke(int width, Color color) { }
		public void SetShape(ShapeType shape) { Shape = shape; }
	}

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable() { }
		public ShapeDrawable(Shapes.Shape s) { Shape = s; }
		public Shapes.Shape Shape { get; set; }
		public Paint Paint { get; } = new Paint();
		public void SetIntrinsicWidth(int width) { }
		public void SetIntrinsicHeight(int height) { }
	}

	public class AnimationDrawable : Drawable
	{
		public bool IsRunning { get; private set; }
		/// <summary>
		/// Start only sets the flag in this stub, while Android's animation drawable also steps
		/// through its frames on a schedule.
		/// </summary>
		public void Start() { IsRunning = true; }
		public void Stop() { IsRunning = false; }
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract class Shape : Java.Lang.Object
	{
	}

	public class RectShape : Shape
	{
	}

	public class OvalShape : RectShape
	{
	}

	/// <summary>An arc of an oval: angles in degrees, clockwise from the 3 o'clock position.</summary>
	public class ArcShape : RectShape
	{
		public ArcShape(float startAngle, float sweepAngle) { StartAngle = startAngle; SweepAngle = sweepAngle; }
		public float StartAngle { get; }
		public float SweepAngle { get; }
	}
}
