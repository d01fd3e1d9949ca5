// Stands in for the layout widgets of Android.Widget: LinearLayout, RelativeLayout, FrameLayout,
// ScrollView/HorizontalScrollView, ViewAnimator/ViewSwitcher/ViewFlipper and their layout parameters.
// They hold children; positions are not computed by the stand-in, sizes only from the layout parameters
// (and a LinearLayout's weights).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			var v = (attrs as XmlAttributeSet)?.AndroidValue("orientation");
			if (v != null)
				Orientation = v == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
		}
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Orientation Orientation { get; set; }
		/// <summary>
		/// The weight sum is only stored. LayoutChildren always divides by the total of the
		/// children's weights, unlike Android, which uses WeightSum as the divisor when it is above
		/// zero.
		/// </summary>
		public float WeightSum { get; set; }
		/// <summary>
		/// Ignored in this stub, unlike Android, which places the children by the gravity.
		/// </summary>
		public void SetGravity(GravityFlags gravity) { }

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent); }
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }

		/// <summary>Children with a weight share, by weight, the length the set sizes of the others leave
		/// along the orientation, on top of their own set size (content is not measured: a wrap_content
		/// child leaves no length to subtract).</summary>
		internal override void LayoutChildren(int width, int height)
		{
			bool vertical = Orientation == Orientation.Vertical;
			int left = vertical ? height : width;
			float weights = 0;
			foreach (var c in Children)
			{
				if (c.Visibility != ViewStates.Gone && c.LayoutParameters is LayoutParams lp)
				{
					left -= Math.Max(0, vertical ? lp.Height : lp.Width);
					weights += lp.Weight;
				}
			}
			foreach (var c in Children.ToArray())
			{
				if (!(c.LayoutParameters is LayoutParams lp) || lp.Weight <= 0)
				{
					c.PerformLayoutPass(width, height, false);
					continue;
				}
				int share = Math.Max(0, vertical ? lp.Height : lp.Width) + (int)(Math.Max(0, left) * lp.Weight / weights);
				c.PerformLayoutPass(vertical ? (lp.Width >= 0 ? lp.Width : width) : share, vertical ? share : (lp.Height >= 0 ? lp.Height : height), false, true);
			}
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public float Weight;
			public GravityFlags Gravity = (GravityFlags)(-1);

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(ViewGroup.LayoutParams p) : base(p) { if (p is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var w = (attrs as XmlAttributeSet)?.AndroidValue("layout_weight");
				if (w != null)
					Weight = float.Parse(w, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignBaseline = 4,
		AlignLeft = 5,
		AlignTop = 6,
		AlignRight = 7,
		AlignBottom = 8,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
		StartOf = 16,
		EndOf = 17,
		AlignStart = 18,
		AlignEnd = 19,
		AlignParentStart = 20,
		AlignParentEnd = 21
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public const int True = -1;

		/// <summary>
		/// Ignored in this stub, unlike Android, which places the children by the gravity.
		/// </summary>
		public void SetGravity(GravityFlags gravity) { }

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent); }
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }

		/// <summary>Keeps the placement rules (subjects by rule) that the app sets.</summary>
		public new class LayoutParams : MarginLayoutParams
		{
			readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

			public LayoutParams(int w, int h) : base(w, h) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) foreach (var kv in l._rules) _rules[kv.Key] = kv.Value; }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }

			public void AddRule(LayoutRules verb) { _rules[verb] = True; }
			public void AddRule(LayoutRules verb, int subject) { _rules[verb] = subject; }
			public void RemoveRule(LayoutRules verb) { _rules.Remove(verb); }
			public int[] GetRules()
			{
				var r = new int[22];
				foreach (var kv in _rules)
					r[(int)kv.Key] = kv.Value;
				return r;
			}
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); }
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }

		public new class LayoutParams : MarginLayoutParams
		{
			public GravityFlags Gravity = (GravityFlags)(-1);

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) Gravity = l.Gravity; }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ScrollX { get; private set; }
		public int ScrollY { get; private set; }
		public bool SmoothScrollingEnabled { get; set; } = true;
		/// <summary>
		/// The offsets are stored as given, unlike Android, which clamps them to the content's
		/// scroll range.
		/// </summary>
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		/// <summary>
		/// Jumps at once and ignores SmoothScrollingEnabled, unlike Android, which animates the
		/// scroll when smooth scrolling is on.
		/// </summary>
		public void SmoothScrollTo(int x, int y) { ScrollTo(x, y); }

		/// <summary>Scrolls to the top or the bottom of the content.</summary>
		public bool FullScroll(FocusSearchDirection direction)
		{
			var content = ChildCount > 0 ? GetChildAt(0) : null;
			ScrollY = direction == FocusSearchDirection.Down && content != null ? Math.Max(0, content.Height - Height) : 0;
			return true;
		}
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int ScrollX { get; private set; }
		/// <summary>
		/// The offset is stored unclamped and y is dropped in this stub, unlike Android, which
		/// clamps x to the content's range.
		/// </summary>
		public void ScrollTo(int x, int y) { ScrollX = x; }
		public void SmoothScrollTo(int x, int y) { ScrollX = x; }
	}

	public enum FocusSearchDirection
	{
		Backward = 1,
		Forward = 2,
		Left = 17,
		Up = 33,
		Right = 66,
		Down = 130
	}

	/// <summary>Shows one of its children at a time.</summary>
	public class ViewAnimator : FrameLayout
	{
		int _displayed;

		public ViewAnimator(Context context) : base(context) { }
		public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int DisplayedChild
		{
			get { return _displayed; }
			set
			{
				var count = ChildCount;
				_displayed = count == 0 ? 0 : value >= count ? 0 : value < 0 ? count - 1 : value;
				RequestLayout();
			}
		}

		public View CurrentView { get { return GetChildAt(_displayed); } }
		public Android.Views.Animations.Animation InAnimation { get; set; }
		public Android.Views.Animations.Animation OutAnimation { get; set; }
		/// <summary>
		/// Both setters ignore the resource, so InAnimation and OutAnimation stay unchanged, unlike
		/// Android, which loads the animation.
		/// </summary>
		public void SetInAnimation(Context context, int resourceID) { }
		public void SetOutAnimation(Context context, int resourceID) { }
		public virtual void ShowNext() { DisplayedChild = _displayed + 1; }
		public virtual void ShowPrevious() { DisplayedChild = _displayed - 1; }

		internal override bool IsChildShown(View child)
		{
			return child == CurrentView && base.IsChildShown(child);
		}
	}

	public class ViewSwitcher : ViewAnimator
	{
		public ViewSwitcher(Context context) : base(context) { }
		public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewSwitcher(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public View NextView { get { return GetChildAt(DisplayedChild == 0 ? 1 : 0); } }
		/// <summary>
		/// Empty in this stub, unlike Android, which hides the existing children and resets the
		/// first-time animation state.
		/// </summary>
		public void Reset() { }
	}

	public class ViewFlipper : ViewAnimator
	{
		public ViewFlipper(Context context) : base(context) { }
		public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Both methods do nothing in this stub, unlike Android, which flips to the next child on a
		/// timer until stopped.
		/// </summary>
		public void StartFlipping() { }
		public void StopFlipping() { }
	}
}
