// Stands in for Android.Views.View: a view keeps its id, tag, visibility, enabled and selected state,
// layout parameters and its click, touch, focus and layout handlers. Nothing is drawn: a layout pass
// (posted on the main looper) gives views a size, raises layout events and lets adapter views fill
// themselves.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public interface IViewParent : IJavaObject
	{
		IViewParent Parent { get; }
		void RequestLayout();
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
	}

	public class View : Java.Lang.Object
	{
		static int _nextGeneratedId = 1;

		ViewStates _visibility = ViewStates.Visible;
		bool _enabled = true;
		bool _clickable;
		int _width, _height, _left, _top;
		bool _laidOut;
		bool _attached;
		ViewGroup.LayoutParams _layoutParams;
		ViewTreeObserver _observer;
		Dictionary<int, Java.Lang.Object> _keyedTags;
		IOnClickListener _clickListener;
		IOnLongClickListener _longClickListener;
		IOnTouchListener _touchListener;
		IOnFocusChangeListener _focusListener;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
		{
			if (attrs is XmlAttributeSet set)
				LayoutInflater.ApplyViewAttributes(this, set);
		}
		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.ActivityThread.AppContext; }

		public Context Context { get; private set; }
		public Android.Content.Res.Resources Resources { get { return Context.Resources; } }
		public virtual int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }
		public string ContentDescription { get; set; }
		public IViewParent Parent { get; internal set; }
		/// <summary>
		/// Always the main looper's handler in this stub, attached or not; Android gives null while
		/// the view is not attached to a window.
		/// </summary>
		public Handler Handler { get { return Android.App.ActivityThread.Main; } }

		public virtual ViewStates Visibility
		{
			get { return _visibility; }
			set
			{
				if (_visibility == value)
					return;
				_visibility = value;
				RequestLayout();
			}
		}

		public virtual bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool Clickable { get { return _clickable; } set { _clickable = value; } }
		public bool LongClickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public virtual bool Activated { get; set; }
		public virtual bool Pressed { get; set; }
		public bool HapticFeedbackEnabled { get; set; } = true;
		public bool SoundEffectsEnabled { get; set; } = true;
		public bool KeepScreenOn { get; set; }
		public float Alpha { get; set; } = 1f;
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float Rotation { get; set; }
		public float RotationX { get; set; }
		public float RotationY { get; set; }
		public ImportantForAccessibility ImportantForAccessibility { get; set; }
		/// <summary>
		/// Always false in this stub, unlike Android, which reports whether an accessibility
		/// service has put its focus on the view.
		/// </summary>
		public bool IsAccessibilityFocused { get { return false; } }
		public bool ScrollbarFadingEnabled { get; set; } = true;

		/// <summary>Accessibility announcements go to the stand-in's log (there is no screen reader).</summary>
		public void AnnounceForAccessibility(string text) { Android.Util.Log.Info("Accessibility", text); }
		public float PivotX { get; set; }
		public float PivotY { get; set; }
		public float Elevation { get; set; }
		public virtual float GetX() { return _left + TranslationX; }
		public virtual float GetY() { return _top + TranslationY; }
		public void SetX(float x) { TranslationX = x - _left; }
		public void SetY(float y) { TranslationY = y - _top; }
		public int Left { get { return _left; } }
		public int Top { get { return _top; } }
		public int Right { get { return _left + _width; } }
		public int Bottom { get { return _top + _height; } }
		public int Width { get { return _width; } }
		public int Height { get { return _height; } }
		public int MeasuredWidth { get { return _width; } }
		public int MeasuredHeight { get { return _height; } }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public int MinimumHeight { get; set; }
		public int MinimumWidth { get; set; }
		public Drawable Background { get; set; }
		public bool IsAttachedToWindow { get { return _attached; } }
		public bool IsLaidOut { get { return _laidOut; } }
		public bool IsFocused { get; private set; }
		public bool HasFocus { get { return IsFocused; } }
		/// <summary>
		/// A new Binder is made on every read while attached, so two reads never give the same
		/// token, unlike Android, which gives the one token of the window the view is attached to.
		/// </summary>
		public IBinder WindowToken { get { return _attached ? new Binder() : null; } }

		public virtual ViewGroup.LayoutParams LayoutParameters
		{
			get { return _layoutParams; }
			set { _layoutParams = value; RequestLayout(); }
		}

		/// <summary>Shown when it and all its parents are visible and attached to a window.</summary>
		public bool IsShown
		{
			get
			{
				View v = this;
				while (v != null)
				{
					if (v.Visibility != ViewStates.Visible)
						return false;
					var p = v.Parent as View;
					if (p == null)
						return v._attached;
					v = p;
				}
				return false;
			}
		}

		public View RootView
		{
			get
			{
				View v = this;
				while (v.Parent is View p)
					v = p;
				return v;
			}
		}

		public ViewTreeObserver ViewTreeObserver
		{
			get
			{
				var root = RootView;
				return root._observer ?? (root._observer = new ViewTreeObserver());
			}
		}

		/// <summary>
		/// Interlocked.Increment runs before the value is returned, so the first id this stub gives
		/// is 2, and the counter never wraps; Android starts at 1 and wraps back to 1 after
		/// 0x00FFFFFF.
		/// </summary>
		public static int GenerateViewId() { return System.Threading.Interlocked.Increment(ref _nextGeneratedId); }

		public static View Inflate(Context context, int resource, ViewGroup root)
		{
			return LayoutInflater.From(context).Inflate(resource, root);
		}

		// ---- finding

		public View FindViewById(int id)
		{
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewTraversal(id);
		}

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}

		public View FindViewWithTag(Java.Lang.Object tag)
		{
			return FindViewWithTagTraversal(tag);
		}

		internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag)
		{
			return tag != null && tag.Equals(Tag) ? this : null;
		}

		public Java.Lang.Object GetTag(int key)
		{
			Java.Lang.Object v = null;
			if (_keyedTags != null)
				_keyedTags.TryGetValue(key, out v);
			return v;
		}

		public void SetTag(int key, Java.Lang.Object tag)
		{
			(_keyedTags ?? (_keyedTags = new Dictionary<int, Java.Lang.Object>()))[key] = tag;
		}

		// ---- clicks, touches and focus

		public interface IOnClickListener : IJavaObject { void OnClick(View v); }
		public interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
		public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
		public interface IOnFocusChangeListener : IJavaObject { void OnFocusChange(View v, bool hasFocus); }
		public interface IOnKeyListener : IJavaObject { bool OnKey(View v, Keycode keyCode, KeyEvent e); }
		public interface IOnLayoutChangeListener : IJavaObject { void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom); }

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
			public bool Handled { get; set; }
			public Keycode KeyCode { get; }
			public KeyEvent Event { get; }
		}

		public class LayoutChangeEventArgs : EventArgs
		{
			public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
			{
				Left = left; Top = top; Right = right; Bottom = bottom; OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom;
			}
			public int Left { get; }
			public int Top { get; }
			public int Right { get; }
			public int Bottom { get; }
			public int OldLeft { get; }
			public int OldTop { get; }
			public int OldRight { get; }
			public int OldBottom { get; }
		}

		public class ViewAttachedToWindowEventArgs : EventArgs
		{
			public ViewAttachedToWindowEventArgs(View attachedView) { AttachedView = attachedView; }
			public View AttachedView { get; }
		}

		public class ViewDetachedFromWindowEventArgs : EventArgs
		{
			public ViewDetachedFromWindowEventArgs(View detachedView) { DetachedView = detachedView; }
			public View DetachedView { get; }
		}

		EventHandler _click;
		public event EventHandler Click
		{
			add { _click += value; _clickable = true; }
			remove { _click -= value; }
		}

		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<KeyEventArgs> KeyPress;
		public event EventHandler<LayoutChangeEventArgs> LayoutChange;
		public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;
		public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

		public void SetOnClickListener(IOnClickListener l) { _clickListener = l; if (l != null) _clickable = true; }
		public void SetOnLongClickListener(IOnLongClickListener l) { _longClickListener = l; if (l != null) LongClickable = true; }
		public void SetOnTouchListener(IOnTouchListener l) { _touchListener = l; }
		public void SetOnFocusChangeListener(IOnFocusChangeListener l) { _focusListener = l; }
		public void AddOnLayoutChangeListener(IOnLayoutChangeListener l) { LayoutChange += (s, e) => l.OnLayoutChange(this, e.Left, e.Top, e.Right, e.Bottom, e.OldLeft, e.OldTop, e.OldRight, e.OldBottom); }

		/// <summary>True when the view has a click handler (it then takes a tap).</summary>
		internal bool HasClickHandler { get { return _click != null || _clickListener != null; } }

		public virtual bool PerformClick()
		{
			if (_clickListener != null)
			{
				_clickListener.OnClick(this);
				return true;
			}
			if (_click != null)
			{
				_click(this, EventArgs.Empty);
				return true;
			}
			return false;
		}

		public bool CallOnClick() { return PerformClick(); }

		public virtual bool PerformLongClick()
		{
			if (_longClickListener != null)
				return _longClickListener.OnLongClick(this);
			var h = LongClick;
			if (h == null)
				return false;
			var args = new LongClickEventArgs(true);
			h(this, args);
			return args.Handled;
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (_touchListener != null && Enabled && _touchListener.OnTouch(this, e))
				return true;
			var h = Touch;
			if (h != null && Enabled)
			{
				var args = new TouchEventArgs(true, e);
				h(this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent(e);
		}

		/// <summary>
		/// Only the up action is looked at, and a view that is long clickable but not clickable
		/// does not take the touch, unlike Android, where long clickable views also consume touches
		/// and a click needs the matching down with the pointer still inside the view.
		/// </summary>
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled)
				return _clickable;
			if (_clickable && e.Action == MotionEventActions.Up)
				PerformClick();
			return _clickable;
		}

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) { return false; }

		internal bool DispatchKeyPress(Keycode keyCode, KeyEvent e)
		{
			var h = KeyPress;
			if (h == null)
				return false;
			var args = new KeyEventArgs(true, keyCode, e);
			h(this, args);
			return args.Handled;
		}

		public bool RequestFocusFromTouch() { return RequestFocus(); }

		/// <summary>
		/// Always returns true and leaves any other focused view focused, unlike Android, which
		/// returns false for a view that is not focusable or not visible and takes focus away from
		/// the view that held it.
		/// </summary>
		public bool RequestFocus()
		{
			if (!IsFocused)
				SetFocused(true);
			return true;
		}

		public void ClearFocus()
		{
			if (IsFocused)
				SetFocused(false);
		}

		void SetFocused(bool focused)
		{
			IsFocused = focused;
			_focusListener?.OnFocusChange(this, focused);
			FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
		}

		// ---- appearance (kept, not drawn)

		public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public virtual void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Context.Resources.GetDrawable(resid); }
		public void SetBackgroundDrawable(Drawable d) { Background = d; }
		/// <summary>
		/// Kept without requesting a layout, unlike Android, which requests one when the padding
		/// changes; the new padding only counts at the next layout pass.
		/// </summary>
		public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
		public void SetMinimumHeight(int minHeight) { MinimumHeight = minHeight; }
		public void SetMinimumWidth(int minWidth) { MinimumWidth = minWidth; }
		public void SetLayerType(LayerType layerType, Paint paint) { }
		public void SetWillNotDraw(bool willNotDraw) { }
		public virtual void Invalidate() { }
		public void PostInvalidate() { }
		public virtual void BringToFront() { (Parent as ViewGroup)?.BringChildToFront(this); }
		public virtual void Draw(Canvas canvas) { OnDraw(canvas); }
		protected virtual void OnDraw(Canvas canvas) { }
		/// <summary>
		/// Always true in this stub, even with HapticFeedbackEnabled false, where Android returns
		/// false.
		/// </summary>
		public bool PerformHapticFeedback(FeedbackConstants feedbackConstant) { return true; }
		public void PlaySoundEffect(SoundEffects soundConstant) { }

		/// <summary>
		/// No window offset is added, so this gives the same values as GetLocationInWindow, unlike
		/// Android, which adds the window's position on the screen.
		/// </summary>
		public void GetLocationOnScreen(int[] location) { GetLocationInWindow(location); }

		public void GetLocationInWindow(int[] location)
		{
			int x = 0, y = 0;
			for (View v = this; v != null; v = v.Parent as View)
			{
				x += (int)v.GetX();
				y += (int)v.GetY();
			}
			location[0] = x;
			location[1] = y;
		}

		public void GetDrawingRect(Rect outRect) { outRect.Set(0, 0, _width, _height); }
		public void GetHitRect(Rect outRect) { outRect.Set(_left, _top, Right, Bottom); }

		public bool GetGlobalVisibleRect(Rect r)
		{
			var loc = new int[2];
			GetLocationInWindow(loc);
			r.Set(loc[0], loc[1], loc[0] + _width, loc[1] + _height);
			// The rect is not clipped by the parents and the result only says whether the view is
			// shown; Android clips it to the part that is visible and returns false when no part
			// is.
			return IsShown;
		}

		// ---- animation

		public Android.Views.Animations.Animation Animation { get; private set; }

		/// <summary>
		/// A new animator on every call, unlike Android, which keeps one per view, so settings made
		/// through an earlier Animate call do not carry over and each animator runs on its own.
		/// </summary>
		public ViewPropertyAnimator Animate() { return new ViewPropertyAnimator(this); }

		/// <summary>Animations end at once: the start and end listeners run on the main looper.</summary>
		public void StartAnimation(Android.Views.Animations.Animation animation)
		{
			Animation = animation;
			animation.Run(this);
		}

		public void ClearAnimation() { Animation = null; }

		// ---- posting

		public bool Post(Action action) { return Handler.Post(action); }
		public bool Post(Java.Lang.IRunnable action) { return Handler.Post(action); }
		public bool PostDelayed(Action action, long delayMillis) { return Handler.PostDelayed(action, delayMillis); }
		public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { return Handler.PostDelayed(action, delayMillis); }
		public bool RemoveCallbacks(Action action) { Handler.RemoveCallbacks(action); return true; }
		public bool RemoveCallbacks(Java.Lang.IRunnable action) { Handler.RemoveCallbacks(action); return true; }

		// ---- layout

		public virtual void RequestLayout()
		{
			var root = RootView;
			if (root._attached)
				root.ScheduleLayout();
		}

		public void ForceLayout() { RequestLayout(); }

		bool _layoutScheduled;

		internal void ScheduleLayout()
		{
			if (_layoutScheduled)
				return;
			_layoutScheduled = true;
			Android.App.ActivityThread.Post(() =>
			{
				_layoutScheduled = false;
				if (_attached)
					PerformLayoutPass(_width, _height, true);
			});
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec)); }
		/// <summary>
		/// Ignored in this stub: MeasuredWidth and MeasuredHeight give the laid-out width and
		/// height, unlike Android, where they give the sizes passed here.
		/// </summary>
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { }
		public void Layout(int l, int t, int r, int b) { SetFrame(l, t, r - l, b - t); }
		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
		protected virtual void OnFinishInflate() { }
		internal void FinishInflate() { OnFinishInflate(); }

		bool SetFrame(int left, int top, int width, int height)
		{
			bool changed = left != _left || top != _top || width != _width || height != _height;
			int ol = _left, ot = _top, ow = _width, oh = _height;
			_left = left; _top = top; _width = width; _height = height;
			if (width != ow || height != oh)
				OnSizeChanged(width, height, ow, oh);
			OnLayout(changed || !_laidOut, left, top, left + width, top + height);
			_laidOut = true;
			if (changed)
				LayoutChange?.Invoke(this, new LayoutChangeEventArgs(left, top, left + width, top + height, ol, ot, ol + ow, ot + oh));
			return changed;
		}

		/// <summary>Sizes the view from its layout parameters within the given space (a plain stand-in
		/// for measure and layout; exact: the parent sized it), lets it fill itself, then its children;
		/// the root raises GlobalLayout.</summary>
		internal void PerformLayoutPass(int availableWidth, int availableHeight, bool isRoot, bool exact = false)
		{
			if (Visibility == ViewStates.Gone)
				return;
			var lp = _layoutParams;
			// A negative size (MATCH_PARENT or WRAP_CONTENT) takes all the space given, so wrap
			// content never shrinks to fit the content as it does in Android.
			int w = !exact && lp != null && lp.Width >= 0 ? lp.Width : availableWidth;
			int h = !exact && lp != null && lp.Height >= 0 ? lp.Height : availableHeight;
			OnLayoutPass();
			SetFrame(_left, _top, w, h);
			LayoutChildren(w - PaddingLeft - PaddingRight, h - PaddingTop - PaddingBottom);
			if (isRoot && _observer != null)
				_observer.DispatchGlobalLayout();
		}

		/// <summary>A hook for views that fill themselves before a layout (adapter views).</summary>
		internal virtual void OnLayoutPass() { }

		internal virtual void LayoutChildren(int width, int height) { }

		// ---- window attachment

		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }

		internal virtual void DispatchAttached(bool attached)
		{
			if (_attached == attached)
				return;
			_attached = attached;
			if (attached)
			{
				OnAttachedToWindow();
				ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
			}
			else
			{
				OnDetachedFromWindow();
				ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
			}
		}

		/// <summary>Attaches a window's root view: attach events, then a layout pass at the screen's size.</summary>
		internal void AttachAsRoot(int width, int height)
		{
			_width = width;
			_height = height;
			DispatchAttached(true);
			ScheduleLayout();
		}

		public static class MeasureSpec
		{
			public static int GetSize(int measureSpec) { return measureSpec & 0x3fffffff; }
			public static MeasureSpecMode GetMode(int measureSpec) { return (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000)); }
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) { return (size & 0x3fffffff) | (int)mode; }
		}

		public override string ToString()
		{
			return GetType().FullName + "{" + (Id > 0 ? "id=0x" + Id.ToString("x") : "no-id") + "}";
		}
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648
	}

	public enum ImportantForAccessibility
	{
		Auto = 0,
		Yes = 1,
		No = 2,
		NoHideDescendants = 4
	}

	public enum LayerType
	{
		None = 0,
		Software = 1,
		Hardware = 2
	}

	public enum FeedbackConstants
	{
		LongPress = 0,
		VirtualKey = 1,
		KeyboardTap = 3
	}

	public enum SoundEffects
	{
		Click = 0
	}

	/// <summary>Layout and draw listeners of a view tree.</summary>
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }

		readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();

		/// <summary>
		/// Always true in this stub; an Android observer stops being alive once it has been merged
		/// into the observer of the window the view is attached to.
		/// </summary>
		public bool IsAlive { get { return true; } }

		public event EventHandler GlobalLayout;

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { _listeners.Add(listener); }
		public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { _listeners.Remove(listener); }
		public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) { _listeners.Remove(listener); }

		internal void DispatchGlobalLayout()
		{
			foreach (var l in _listeners.ToArray())
				l.OnGlobalLayout();
			GlobalLayout?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>Property animations end at once: the properties take their end values and the end
	/// action runs on the main looper.</summary>
	public sealed class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View _view;
		readonly List<Action> _changes = new List<Action>();
		Action _start;
		Action _end;
		Android.Animation.Animator.IAnimatorListener _listener;
		long _delay;

		internal ViewPropertyAnimator(View view)
		{
			_view = view;
			Android.App.ActivityThread.Post(Run);
		}

		void Run()
		{
			if (_delay > 0)
			{
				var d = _delay;
				_delay = 0;
				Android.App.ActivityThread.Main.PostDelayed(Run, d);
				return;
			}
			_start?.Invoke();
			// The listener gets null for the animator, where Android passes the animation that is
			// running.
			_listener?.OnAnimationStart(null);
			foreach (var c in _changes)
				c();
			_end?.Invoke();
			_listener?.OnAnimationEnd(null);
		}

		public ViewPropertyAnimator SetDuration(long duration) { return this; }
		public ViewPropertyAnimator SetStartDelay(long delay) { _delay = delay; return this; }
		public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) { return this; }
		public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener) { _listener = listener; return this; }
		public ViewPropertyAnimator Alpha(float value) { _changes.Add(() => _view.Alpha = value); return this; }
		public ViewPropertyAnimator TranslationX(float value) { _changes.Add(() => _view.TranslationX = value); return this; }
		public ViewPropertyAnimator TranslationY(float value) { _changes.Add(() => _view.TranslationY = value); return this; }
		public ViewPropertyAnimator X(float value) { _changes.Add(() => _view.SetX(value)); return this; }
		public ViewPropertyAnimator Y(float value) { _changes.Add(() => _view.SetY(value)); return this; }
		public ViewPropertyAnimator ScaleX(float value) { _changes.Add(() => _view.ScaleX = value); return this; }
		public ViewPropertyAnimator ScaleY(float value) { _changes.Add(() => _view.ScaleY = value); return this; }
		public ViewPropertyAnimator Rotation(float value) { _changes.Add(() => _view.Rotation = value); return this; }
		public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable) { _start = runnable.Run; return this; }
		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { _end = runnable.Run; return this; }
		public ViewPropertyAnimator WithStartAction(Action action) { _start = action; return this; }
		public ViewPropertyAnimator WithEndAction(Action action) { _end = action; return this; }
		public void Start() { }
		public void Cancel() { _changes.Clear(); _end = null; }
	}
}
