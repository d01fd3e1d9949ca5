// Stands in for Android.Views Window, IWindowManager, WindowManagerLayoutParams, ContextThemeWrapper,
// Display and their flags: a window holds a decor view whose content frame takes the activity's or
// dialog's layout; views added through the window manager (overlays) are kept as their own windows.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
	/// <summary>
	/// Window builds its decor view on first use, and each content call clears or adds to its
	/// content frame; flag, size and gravity calls only change Attributes. The window manager keeps
	/// added views in a locked list, rejects duplicates and unknown views, and attaches each added
	/// view as a root with the display's pixel size.
	/// </summary>
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Bottom = 80,
		FillHorizontal = 7,
		FillVertical = 112,
		Fill = 119,
		Start = 8388611,
		End = 8388613
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0,
		NoTitle = 1,
		Progress = 2,
		LeftIcon = 3,
		RightIcon = 4,
		IndeterminateProgress = 5,
		ContextMenu = 6,
		CustomTitle = 7,
		ActionBar = 8,
		ActionBarOverlay = 9,
		ActionModeOverlay = 10
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustUnspecified = 0,
		AdjustResize = 16,
		AdjustPan = 32,
		AdjustNothing = 48
	}

	[Flags]
	public enum WindowManagerFlags
	{
		AllowLockWhileScreenOn = 1,
		DimBehind = 2,
		NotFocusable = 8,
		NotTouchable = 16,
		NotTouchModal = 32,
		KeepScreenOn = 128,
		LayoutInScreen = 256,
		Fullscreen = 1024,
		ShowWhenLocked = 524288,
		TurnScreenOn = 2097152,
		DrawsSystemBarBackgrounds = -2147483648
	}

	public enum WindowManagerTypes
	{
		Application = 2,
		Phone = 2002,
		SystemAlert = 2003,
		Toast = 2005,
		SystemOverlay = 2006,
		ApplicationOverlay = 2038
	}

	public enum Format
	{
		Opaque = -1,
		Translucent = -3,
		Transparent = -2
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerFlags Flags;
		public WindowManagerTypes Type;
		public Format Format;
		public GravityFlags Gravity;
		public int X;
		public int Y;
		public float Alpha = 1f;
		public float DimAmount;
		public SoftInput SoftInputMode;

		/// <summary>
		/// Type and Format stay 0 here. Android's default constructor sets the application type and
		/// an opaque format.
		/// </summary>
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
		public WindowManagerLayoutParams(WindowManagerTypes type) : this() { Type = type; }
		public WindowManagerLayoutParams(int w, int h, WindowManagerTypes type, WindowManagerFlags flags, Format format) : base(w, h)
		{
			Type = type; Flags = flags; Format = format;
		}
		public WindowManagerLayoutParams(int w, int h, int xpos, int ypos, WindowManagerTypes type, WindowManagerFlags flags, Format format) : this(w, h, type, flags, format)
		{
			X = xpos; Y = ypos;
		}
	}

	public interface IViewManager : IJavaObject
	{
		void AddView(View view, ViewGroup.LayoutParams @params);
		void RemoveView(View view);
		void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
	}

	public interface IWindowManager : IViewManager
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		public int Width { get { return Android.Content.Res.Resources.Shared.DisplayMetrics.WidthPixels; } }
		public int Height { get { return Android.Content.Res.Resources.Shared.DisplayMetrics.HeightPixels; } }
		public SurfaceOrientation Rotation { get { return SurfaceOrientation.Rotation0; } }
		public void GetSize(Point outSize) { outSize.X = Width; outSize.Y = Height; }
		public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
		{
			var m = Android.Content.Res.Resources.Shared.DisplayMetrics;
			outMetrics.Density = m.Density; outMetrics.DensityDpi = m.DensityDpi; outMetrics.HeightPixels = m.HeightPixels;
			outMetrics.ScaledDensity = m.ScaledDensity; outMetrics.WidthPixels = m.WidthPixels; outMetrics.Xdpi = m.Xdpi; outMetrics.Ydpi = m.Ydpi;
		}
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3
	}

	/// <summary>The window manager: views added here are overlay windows over the app.</summary>
	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();
		readonly List<View> _views = new List<View>();

		public Display DefaultDisplay { get; } = new Display();

		internal View[] Views { get { lock (_views) return _views.ToArray(); } }

		/// <summary>
		/// Takes any LayoutParams. Android's window manager throws IllegalArgumentException unless
		/// they are WindowManager layout params.
		/// </summary>
		public void AddView(View view, ViewGroup.LayoutParams @params)
		{
			lock (_views)
			{
				if (_views.Contains(view))
					throw new Java.Lang.IllegalStateException("View " + view + " has already been added to the window manager.");
				_views.Add(view);
			}
			view.LayoutParameters = @params;
			var m = Android.Content.Res.Resources.Shared.DisplayMetrics;
			view.AttachAsRoot(m.WidthPixels, m.HeightPixels);
		}

		public void RemoveView(View view)
		{
			lock (_views)
			{
				if (!_views.Remove(view))
					throw new Java.Lang.IllegalArgumentException("View=" + view + " not attached to window manager");
			}
			view.DispatchAttached(false);
		}

		/// <summary>
		/// Only replaces the params, with no check that the view was added and no relayout. Android
		/// throws for a view it does not hold.
		/// </summary>
		public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params)
		{
			view.LayoutParameters = @params;
		}
	}

	/// <summary>An activity's or dialog's window: a decor view (a vertical layout holding an optional
	/// action bar and the content frame).</summary>
	public class Window : Java.Lang.Object
	{
		readonly Context _context;
		LinearLayout _decor;
		FrameLayout _content;

		public Window(Context context) { _context = context; Attributes = new WindowManagerLayoutParams(); }

		public Context Context { get { return _context; } }
		public WindowManagerLayoutParams Attributes { get; set; }

		public View DecorView { get { EnsureDecor(); return _decor; } }

		internal ViewGroup ContentParent { get { EnsureDecor(); return _content; } }

		void EnsureDecor()
		{
			if (_decor != null)
				return;
			_decor = new LinearLayout(_context) { Orientation = Orientation.Vertical };
			_content = new FrameLayout(_context) { Id = Android.Resource.Id.Content };
			_decor.AddView(_content, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		/// <summary>Puts a bar view (the action bar) above the content frame.</summary>
		internal void SetBar(View bar)
		{
			EnsureDecor();
			_decor.AddView(bar, 0, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
		}

		public View CurrentFocus { get { return null; } }

		public void SetContentView(int layoutResID)
		{
			ContentParent.RemoveAllViews();
			LayoutInflater.From(_context).Inflate(layoutResID, ContentParent, true);
		}

		public void SetContentView(View view)
		{
			SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			ContentParent.RemoveAllViews();
			ContentParent.AddView(view, @params);
		}

		public void AddContentView(View view, ViewGroup.LayoutParams @params) { ContentParent.AddView(view, @params); }

		public View FindViewById(int id) { return DecorView.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return DecorView.FindViewById<T>(id); }

		/// <summary>
		/// Always returns true and records nothing. Android reports whether the feature is
		/// supported and throws once content is set.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId) { return true; }
		public void SetSoftInputMode(SoftInput mode) { Attributes.SoftInputMode = mode; }
		public void AddFlags(WindowManagerFlags flags) { Attributes.Flags |= flags; }
		public void ClearFlags(WindowManagerFlags flags) { Attributes.Flags &= ~flags; }
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask); }
		public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
		public void SetGravity(GravityFlags gravity) { Attributes.Gravity = gravity; }
		public void SetBackgroundDrawable(Drawable drawable) { DecorView.Background = drawable; }
		public void SetBackgroundDrawableResource(int resId) { DecorView.SetBackgroundResource(resId); }
		public void SetStatusBarColor(Color color) { }
		public void SetTitle(Java.Lang.ICharSequence title) { }
		public void SetDimAmount(float amount) { Attributes.DimAmount = amount; }
	}

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() { }
		/// <summary>
		/// The theme id is dropped and SetTheme does nothing, so no theme is applied, unlike
		/// Android.
		/// </summary>
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { }
		protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual void SetTheme(int resid) { }
	}
}
