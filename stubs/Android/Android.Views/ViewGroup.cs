// Stands in for Android.Views.ViewGroup: a view that holds child views in order, with its layout
// parameter classes. Children are attached to the window with their parent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	/// <summary>
	/// Adding and removing go through AddView(child, index, params) and RemoveViewAt. These set the
	/// child's parent, raise the hooks and events, pass the attach state down and request a layout.
	/// Finds, attach dispatch and layout passes each walk a copy of the child list.
	/// </summary>
	public enum DescendantFocusability
	{
		BeforeDescendants = 131072,
		AfterDescendants = 262144,
		BlockDescendants = 393216
	}

	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> _children = new List<View>();

		protected ViewGroup(Context context) : base(context) { }
		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ChildCount { get { return _children.Count; } }
		/// <summary>
		/// Starts as 0, which is none of the three values. Android sets a new view group to
		/// BeforeDescendants.
		/// </summary>
		public DescendantFocusability DescendantFocusability { get; set; }
		public bool ClipChildren { get; set; } = true;
		public bool ClipToPadding { get; set; } = true;
		public bool MotionEventSplittingEnabled { get; set; }

		public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
		public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

		public class ChildViewAddedEventArgs : EventArgs
		{
			public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
			public View Parent { get; }
			public View Child { get; }
		}

		public class ChildViewRemovedEventArgs : EventArgs
		{
			public ChildViewRemovedEventArgs(View parent, View child) { Parent = parent; Child = child; }
			public View Parent { get; }
			public View Child { get; }
		}

		public View GetChildAt(int index) { return index >= 0 && index < _children.Count ? _children[index] : null; }
		public int IndexOfChild(View child) { return _children.IndexOf(child); }

		public void AddView(View child) { AddView(child, -1); }
		public void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }
		public void AddView(View child, int width, int height) { AddView(child, -1, GenerateLayoutParams(new LayoutParams(width, height))); }
		public void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (!CheckLayoutParams(@params))
				@params = GenerateLayoutParams(@params);
			child.LayoutParameters = @params;
			// Any index below 0 or past the end appends the child. Android also appends for a
			// negative index, but throws IndexOutOfBoundsException for an index past the child
			// count.
			if (index < 0 || index > _children.Count)
				_children.Add(child);
			else
				_children.Insert(index, child);
			child.Parent = this;
			OnViewAdded(child);
			ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
			if (IsAttachedToWindow)
				child.DispatchAttached(true);
			RequestLayout();
		}

		public virtual void RemoveView(View view)
		{
			var i = _children.IndexOf(view);
			if (i >= 0)
				RemoveViewAt(i);
		}

		public virtual void RemoveViewAt(int index)
		{
			var child = _children[index];
			_children.RemoveAt(index);
			if (child.IsAttachedToWindow)
				child.DispatchAttached(false);
			child.Parent = null;
			OnViewRemoved(child);
			ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, child));
			RequestLayout();
		}

		public void RemoveViews(int start, int count)
		{
			for (int i = start + count - 1; i >= start; i--)
				RemoveViewAt(i);
		}

		public virtual void RemoveAllViews()
		{
			for (int i = _children.Count - 1; i >= 0; i--)
				RemoveViewAt(i);
		}

		public void RemoveAllViewsInLayout() { RemoveAllViews(); }

		public virtual void OnViewAdded(View child) { }
		public virtual void OnViewRemoved(View child) { }

		/// <summary>
		/// Only reorders the list. Unlike Android, no layout or redraw is requested.
		/// </summary>
		public void BringChildToFront(View child)
		{
			if (_children.Remove(child))
				_children.Add(child);
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }
		public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

		protected virtual bool CheckLayoutParams(LayoutParams p) { return p != null; }
		protected virtual LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
		protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) { return p; }
		/// <summary>
		/// Gives MarginLayoutParams. Android's base view group gives plain LayoutParams here.
		/// </summary>
		public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new MarginLayoutParams(Context, attrs); }

		/// <summary>Whether a child is on screen when the group is (a pager shows its current page, a
		/// drawer layout its open drawers).</summary>
		internal virtual bool IsChildShown(View child) { return child.Visibility == ViewStates.Visible; }

		internal IReadOnlyList<View> Children { get { return _children; } }

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var c in _children.ToArray())
			{
				var v = c.FindViewTraversal(id);
				if (v != null)
					return v;
			}
			return null;
		}

		internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
		{
			var self = base.FindViewWithTagTraversal(tag);
			if (self != null)
				return self;
			foreach (var c in _children.ToArray())
			{
				var v = c.FindViewWithTagTraversal(tag);
				if (v != null)
					return v;
			}
			return null;
		}

		internal override void DispatchAttached(bool attached)
		{
			base.DispatchAttached(attached);
			foreach (var c in _children.ToArray())
				c.DispatchAttached(attached);
		}

		internal override void LayoutChildren(int width, int height)
		{
			foreach (var c in _children.ToArray())
				c.PerformLayoutPass(width, height, false);
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public int Width;
			public int Height;

			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }

			public LayoutParams(Context c, IAttributeSet attrs)
			{
				var set = attrs as XmlAttributeSet;
				Width = LayoutInflater.ParseLayoutSize(set?.AndroidValue("layout_width"));
				Height = LayoutInflater.ParseLayoutSize(set?.AndroidValue("layout_height"));
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public int LeftMargin;
			public int TopMargin;
			public int RightMargin;
			public int BottomMargin;

			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				if (source is MarginLayoutParams m)
				{
					LeftMargin = m.LeftMargin; TopMargin = m.TopMargin; RightMargin = m.RightMargin; BottomMargin = m.BottomMargin;
				}
			}

			public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var set = attrs as XmlAttributeSet;
				if (set == null)
					return;
				var all = set.AndroidValue("layout_margin");
				// Each side takes its own attribute first and uses layout_margin only as a
				// fallback. In Android, layout_margin overrides all four sides.
				int m = all == null ? 0 : LayoutInflater.ParsePixels(all);
				LeftMargin = Margin(set, "layout_marginLeft", "layout_marginStart", m);
				TopMargin = Margin(set, "layout_marginTop", null, m);
				RightMargin = Margin(set, "layout_marginRight", "layout_marginEnd", m);
				BottomMargin = Margin(set, "layout_marginBottom", null, m);
			}

			static int Margin(XmlAttributeSet set, string name, string alt, int fallback)
			{
				var v = set.AndroidValue(name) ?? (alt == null ? null : set.AndroidValue(alt));
				return v == null ? fallback : LayoutInflater.ParsePixels(v);
			}

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
			}

			/// <summary>
			/// Start and end are always left and right here. Android keeps start and end margins
			/// apart and resolves them by layout direction.
			/// </summary>
			public int MarginStart { get { return LeftMargin; } set { LeftMargin = value; } }
			public int MarginEnd { get { return RightMargin; } set { RightMargin = value; } }
		}
	}
}
