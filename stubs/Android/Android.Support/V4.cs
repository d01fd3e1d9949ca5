// Stands in for the support library's Android.Support.V4.Content (ContextCompat, FileProvider),
// Android.Support.V4.View (ViewPager, paged by SetCurrentItem or a sideways drag; PagerAdapter,
// GestureDetectorCompat), Android.Support.V4.Widget (DrawerLayout, SwipeRefreshLayout).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		public static Permission CheckSelfPermission(Context context, string permission) { return context.CheckSelfPermission(permission); }
		public static int GetColor(Context context, int id) { return context.Resources.GetColor(id).ToArgb(); }
		public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) { return context.Resources.GetDrawable(id); }
	}

	/// <summary>Shares an app file by a content uri (content://authority/path).</summary>
	public class FileProvider : ContentProvider
	{
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			// Only the escaped file name goes into the uri after the authority. The support
			// FileProvider maps the file's path through the paths declared for that authority and
			// throws IllegalArgumentException for a file outside them.
			return Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(file.Name));
		}
	}

	public abstract class ContentProvider : Java.Lang.Object
	{
	}
}

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected PagerAdapter() { }
		protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract int Count { get; }
		public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { return InstantiateItem((View)container, position); }
		public virtual Java.Lang.Object InstantiateItem(View container, int position) { throw new Java.Lang.UnsupportedOperationException("Required method instantiateItem was not overridden"); }
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { DestroyItem((View)container, position, @object); }
		public virtual void DestroyItem(View container, int position, Java.Lang.Object @object) { throw new Java.Lang.UnsupportedOperationException("Required method destroyItem was not overridden"); }
		public virtual void StartUpdate(ViewGroup container) { StartUpdate((View)container); }
		public virtual void StartUpdate(View container) { }
		public virtual void FinishUpdate(ViewGroup container) { FinishUpdate((View)container); }
		public virtual void FinishUpdate(View container) { }
		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { SetPrimaryItem((View)container, position, @object); }
		public virtual void SetPrimaryItem(View container, int position, Java.Lang.Object @object) { }
		public virtual int GetItemPosition(Java.Lang.Object @object) { return PositionUnchanged; }
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }
		public string GetPageTitle(int position) { return GetPageTitleFormatted(position)?.ToString(); }
		public virtual float GetPageWidth(int position) { return 1f; }

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in _observers.ToArray())
				o.OnChanged();
		}

		public virtual void RegisterDataSetObserver(DataSetObserver observer) { _observers.Add(observer); }
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) { _observers.Remove(observer); }
	}

	/// <summary>Shows one page of its adapter at a time. Pages within the offscreen limit of the current
	/// one are instantiated in the layout pass; others are destroyed.</summary>
	public class ViewPager : ViewGroup
	{
		sealed class Item
		{
			public int Position;
			public Java.Lang.Object Object;
		}

		sealed class Observer : DataSetObserver
		{
			readonly ViewPager _pager;
			public Observer(ViewPager pager) { _pager = pager; }
			public override void OnChanged() { _pager.DataSetChanged(); }
			public override void OnInvalidated() { _pager.DataSetChanged(); }
		}

		readonly List<Item> _items = new List<Item>();
		readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
		readonly Observer _observer;
		PagerAdapter _adapter;
		int _current;
		int _offscreenLimit = 1;
		bool _populatePending;
		IOnPageChangeListener _singleListener;

		public ViewPager(Context context) : base(context) { _observer = new Observer(this); }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
		protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

		public interface IOnPageChangeListener : IJavaObject
		{
			void OnPageScrollStateChanged(int state);
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public virtual void OnPageScrollStateChanged(int state) { }
			public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
			public virtual void OnPageSelected(int position) { }
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public PagerAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter != null)
				{
					_adapter.UnregisterDataSetObserver(_observer);
					_adapter.StartUpdate(this);
					foreach (var item in _items)
						_adapter.DestroyItem(this, item.Position, item.Object);
					_adapter.FinishUpdate(this);
					_items.Clear();
					RemoveAllViews();
				}
				_adapter = value;
				_current = 0;
				if (_adapter != null)
				{
					_adapter.RegisterDataSetObserver(_observer);
					SchedulePopulate();
				}
			}
		}

		public int OffscreenPageLimit
		{
			get { return _offscreenLimit; }
			set { _offscreenLimit = Math.Max(1, value); SchedulePopulate(); }
		}

		public int CurrentItem
		{
			get { return _current; }
			set { SetCurrentItem(value, true); }
		}

		/// <summary>
		/// This value is only stored here. The support ViewPager leaves this many pixels between
		/// pages.
		/// </summary>
		public int PageMargin { get; set; }

		/// <summary>Selects a page: the listeners hear of it at once, the pages change in the next layout pass.</summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			// smoothScroll has no effect here: pages switch without animation in the next layout
			// pass. The support ViewPager scrolls to the page when it is true.
			if (_adapter == null || _adapter.Count <= 0)
				return;
			item = Math.Max(0, Math.Min(_adapter.Count - 1, item));
			if (item == _current && _items.Count > 0)
				return;
			bool changed = item != _current;
			_current = item;
			if (changed)
				DispatchPageSelected(item);
			SchedulePopulate();
		}

		void DispatchPageSelected(int position)
		{
			_singleListener?.OnPageSelected(position);
			foreach (var l in _listeners.ToArray())
				l.OnPageSelected(position);
			PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener) { _listeners.Add(listener); }
		public void RemoveOnPageChangeListener(IOnPageChangeListener listener) { _listeners.Remove(listener); }
		public void ClearOnPageChangeListeners() { _listeners.Clear(); }
		public void SetOnPageChangeListener(IOnPageChangeListener listener) { _singleListener = listener; }

		void SchedulePopulate()
		{
			_populatePending = true;
			RequestLayout();
		}

		internal override void OnLayoutPass()
		{
			if (_populatePending)
			{
				_populatePending = false;
				Populate();
			}
		}

		void DataSetChanged()
		{
			if (_adapter == null)
				return;
			bool started = false;
			foreach (var item in _items.ToArray())
			{
				var newPos = _adapter.GetItemPosition(item.Object);
				if (newPos == PagerAdapter.PositionUnchanged)
					continue;
				if (!started)
				{
					_adapter.StartUpdate(this);
					started = true;
				}
				if (newPos == PagerAdapter.PositionNone)
				{
					_items.Remove(item);
					_adapter.DestroyItem(this, item.Position, item.Object);
				}
				else
					item.Position = newPos;
			}
			if (started)
				_adapter.FinishUpdate(this);
			_current = Math.Max(0, Math.Min(Math.Max(0, _adapter.Count - 1), _current));
			SchedulePopulate();
		}

		void Populate()
		{
			if (_adapter == null)
				return;
			var count = _adapter.Count;
			_adapter.StartUpdate(this);
			int start = Math.Max(0, _current - _offscreenLimit);
			int end = Math.Min(count - 1, _current + _offscreenLimit);
			foreach (var item in _items.Where(i => i.Position < start || i.Position > end).ToArray())
			{
				_items.Remove(item);
				_adapter.DestroyItem(this, item.Position, item.Object);
			}
			for (int pos = start; pos <= end; pos++)
			{
				if (_items.Any(i => i.Position == pos))
					continue;
				_items.Add(new Item { Position = pos, Object = _adapter.InstantiateItem(this, pos) });
			}
			var current = _items.FirstOrDefault(i => i.Position == _current);
			if (current != null)
				_adapter.SetPrimaryItem(this, _current, current.Object);
			_adapter.FinishUpdate(this);
		}

		// ---- touch: a sideways drag past the touch slop moves to the next page (dragged left) or the
		// previous one (dragged right) when it was fast (a fling) or went past 60% of the pager's width.

		const int ScrollStateIdle = 0;
		const int ScrollStateDragging = 1;
		float _downX, _downY;
		long _downTime;
		bool _dragging;

		void Down(MotionEvent e)
		{
			_downX = e.GetX();
			_downY = e.GetY();
			_downTime = e.EventTime;
			_dragging = false;
		}

		/// <summary>Starts a drag when the touch went further sideways than the slop, and more sideways than up or down.</summary>
		bool StartDrag(MotionEvent e)
		{
			float dx = Math.Abs(e.GetX() - _downX);
			if (!_dragging && dx > 8 * Resources.DisplayMetrics.Density && dx > Math.Abs(e.GetY() - _downY))
			{
				_dragging = true;
				DispatchScrollState(ScrollStateDragging);
			}
			return _dragging;
		}

		void DispatchScrollState(int state)
		{
			_singleListener?.OnPageScrollStateChanged(state);
			foreach (var l in _listeners.ToArray())
				l.OnPageScrollStateChanged(state);
		}

		/// <summary>A sideways drag is the pager's unless a pager under the finger can page that way.</summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			if (ev.Action == MotionEventActions.Down)
				Down(ev);
			else if (ev.Action == MotionEventActions.Move)
			{
				for (var v = ev.Under; v != null && v != this; v = v.Parent as View)
					if (v is ViewPager inner && inner.CanPage(ev.GetX() - _downX))
						return false;
				return StartDrag(ev);
			}
			return false;
		}

		bool CanPage(float dx)
		{
			return _adapter != null && (dx < 0 ? _current < _adapter.Count - 1 : dx > 0 && _current > 0);
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (_adapter == null || _adapter.Count == 0)
				return false;
			switch (e.Action)
			{
				case MotionEventActions.Down:
					Down(e);
					break;
				case MotionEventActions.Move:
					StartDrag(e);
					break;
				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					if (!_dragging)
						break;
					_dragging = false;
					if (e.Action == MotionEventActions.Up)
					{
						float dx = e.GetX() - _downX, density = Resources.DisplayMetrics.Density;
						long time = Math.Max(1, e.EventTime - _downTime);
						bool fling = Math.Abs(dx) > 25 * density && Math.Abs(dx) * 1000 / time > 400 * density;
						int pages = fling ? 1 : (int)(Math.Abs(dx) / Math.Max(1, Width) + 0.4f);
						SetCurrentItem(_current - Math.Sign(dx) * pages, true);
					}
					DispatchScrollState(ScrollStateIdle);
					break;
			}
			return true;
		}

		/// <summary>Only the current page shows.</summary>
		internal override bool IsChildShown(View child)
		{
			var current = _items.FirstOrDefault(i => i.Position == _current);
			return current != null && _adapter.IsViewFromObject(child, current.Object) && base.IsChildShown(child);
		}
	}

	public class GestureDetectorCompat : Java.Lang.Object
	{
		readonly GestureDetector _detector;

		public GestureDetectorCompat(Context context, GestureDetector.IOnGestureListener listener) { _detector = new GestureDetector(context, listener); }

		public bool OnTouchEvent(MotionEvent e) { return _detector.OnTouchEvent(e); }
	}
}

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	/// <summary>The first child is the content; children with a layout gravity are drawers, shown only
	/// while open.</summary>
	public class DrawerLayout : ViewGroup
	{
		readonly HashSet<View> _open = new HashSet<View>();
		readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public const int LockModeUnlocked = 0;
		public const int LockModeLockedClosed = 1;

		public interface IDrawerListener : IJavaObject
		{
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
			void OnDrawerSlide(View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}

		public class DrawerOpenedEventArgs : EventArgs
		{
			public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
			public View DrawerView { get; }
		}

		public class DrawerClosedEventArgs : EventArgs
		{
			public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
			public View DrawerView { get; }
		}

		public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
		public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

		public void AddDrawerListener(IDrawerListener listener) { _listeners.Add(listener); }
		public void RemoveDrawerListener(IDrawerListener listener) { _listeners.Remove(listener); }
		public void SetDrawerListener(IDrawerListener listener) { _listeners.Clear(); if (listener != null) _listeners.Add(listener); }
		/// <summary>
		/// The lock mode is ignored. In the support library, a locked drawer no longer follows the
		/// user's swipes.
		/// </summary>
		public void SetDrawerLockMode(int lockMode) { }

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }

		static bool IsDrawer(View v) { return v.LayoutParameters is LayoutParams lp && lp.Gravity != GravityFlags.NoGravity; }

		View FindDrawer(GravityFlags gravity)
		{
			bool right = gravity == GravityFlags.Right || gravity == GravityFlags.End;
			return Children.FirstOrDefault(c => IsDrawer(c) && ((((LayoutParams)c.LayoutParameters).Gravity == GravityFlags.Right || ((LayoutParams)c.LayoutParameters).Gravity == GravityFlags.End) == right));
		}

		public void OpenDrawer(int gravity) { OpenDrawer(FindDrawer((GravityFlags)gravity)); }
		public void OpenDrawer(GravityFlags gravity) { OpenDrawer(FindDrawer(gravity)); }

		public void OpenDrawer(View drawer)
		{
			if (drawer == null)
				throw new Java.Lang.IllegalArgumentException("No drawer view found");
			// Opening is immediate, with no OnDrawerSlide or OnDrawerStateChanged calls. The
			// support DrawerLayout animates the drawer, reports the slide and state changes, and
			// calls OnDrawerOpened once the drawer settles.
			if (!_open.Add(drawer))
				return;
			foreach (var l in _listeners.ToArray())
				l.OnDrawerOpened(drawer);
			DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
		}

		public void CloseDrawer(int gravity) { CloseDrawer(FindDrawer((GravityFlags)gravity)); }
		public void CloseDrawer(GravityFlags gravity) { CloseDrawer(FindDrawer(gravity)); }

		public void CloseDrawer(View drawer)
		{
			// A null drawer is passed over silently, so closing by a gravity that has no drawer
			// does nothing. The support DrawerLayout throws IllegalArgumentException in that case,
			// and it animates the drawer shut rather than closing it at once.
			if (drawer == null || !_open.Remove(drawer))
				return;
			foreach (var l in _listeners.ToArray())
				l.OnDrawerClosed(drawer);
			DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
		}

		public void CloseDrawers()
		{
			foreach (var d in _open.ToArray())
				CloseDrawer(d);
		}

		public bool IsDrawerOpen(int gravity) { var d = FindDrawer((GravityFlags)gravity); return d != null && _open.Contains(d); }
		public bool IsDrawerOpen(GravityFlags gravity) { return IsDrawerOpen((int)gravity); }
		public bool IsDrawerOpen(View drawer) { return _open.Contains(drawer); }

		internal override bool IsChildShown(View child)
		{
			return (!IsDrawer(child) || _open.Contains(child)) && base.IsChildShown(child);
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public GravityFlags Gravity;

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var g = (attrs as XmlAttributeSet)?.AndroidValue("layout_gravity");
				if (g == "start" || g == "left")
					Gravity = GravityFlags.Start;
				else if (g == "end" || g == "right")
					Gravity = GravityFlags.End;
			}
		}
	}

	public class SwipeRefreshLayout : ViewGroup
	{
		IOnRefreshListener _listener;

		public SwipeRefreshLayout(Context context) : base(context) { }
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public interface IOnRefreshListener : IJavaObject
		{
			void OnRefresh();
		}

		/// <summary>
		/// This is only a flag here. In the support library, setting it shows or hides the refresh
		/// spinner.
		/// </summary>
		public bool Refreshing { get; set; }
		public event EventHandler Refresh;

		public void SetOnRefreshListener(IOnRefreshListener listener) { _listener = listener; }
		/// <summary>
		/// The colors are ignored. The support library uses them for the refresh spinner.
		/// </summary>
		public void SetColorSchemeResources(params int[] colorResIds) { }

		/// <summary>What a pull down does: show the spinner and ask for a refresh.</summary>
		internal void PullToRefresh()
		{
			Refreshing = true;
			_listener?.OnRefresh();
			Refresh?.Invoke(this, EventArgs.Empty);
		}
	}
}
