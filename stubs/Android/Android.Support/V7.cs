// Stands in for the support library's Android.Support.V7.App (AppCompatActivity with its action bar,
// ActionBar, AppCompatDelegate, ActionBarDrawerToggle), Android.Support.V7.Widget (Toolbar,
// RecyclerView, LinearLayoutManager) and Android.Support.Design.Widget (TabLayout). The action bar is a
// toolbar at the top of the window: a title, an up button (the platform id home) and a custom view.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
	using View = Android.Views.View;

	public class Toolbar : ViewGroup
	{
		TextView _title;
		ImageButton _navigation;

		public Toolbar(Context context) : base(context) { }
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public class NavigationClickEventArgs : EventArgs
		{
			public NavigationClickEventArgs(View view) { View = view; }
			public View View { get; }
		}

		public event EventHandler<NavigationClickEventArgs> NavigationClick;
		View.IOnClickListener _navigationListener;

		public string Title
		{
			get { return _title?.Text; }
			set
			{
				if (_title == null)
				{
					_title = new TextView(Context);
					AddView(_title, Math.Min(ChildCount, _navigation == null ? 0 : 1));
				}
				_title.Text = value;
			}
		}

		internal bool TitleShown
		{
			set { if (_title != null) _title.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
		}

		/// <summary>The up (navigation) button, with the platform id home.</summary>
		internal void ShowNavigation(bool show, Action onClick)
		{
			if (show && _navigation == null)
			{
				_navigation = new ImageButton(Context) { Id = Android.Resource.Id.Home };
				_navigation.Click += (s, e) =>
				{
					if (_navigationListener != null)
						_navigationListener.OnClick(_navigation);
					else if (NavigationClick != null)
						NavigationClick(this, new NavigationClickEventArgs(_navigation));
					else
						onClick?.Invoke();
				};
				AddView(_navigation, 0);
			}
			if (_navigation != null)
				_navigation.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetNavigationOnClickListener(View.IOnClickListener listener) { _navigationListener = listener; }
		/// <summary>
		/// The insets are ignored in this stub, while the library's toolbar offsets its title and
		/// custom view by them.
		/// </summary>
		public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight) { }
		/// <summary>
		/// Ignored here, as is the icon below; the library's toolbar colors its title text and
		/// shows the icon on the navigation button.
		/// </summary>
		public void SetTitleTextColor(Android.Graphics.Color color) { }
		public void SetNavigationIcon(int resId) { }
		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new Android.Support.V7.App.ActionBar.LayoutParams(Context, attrs); }
	}

	/// <summary>A list whose rows the adapter makes as view holders; filled in the layout pass, where a
	/// data change binds the kept holders again.</summary>
	public class RecyclerView : ViewGroup
	{
		Adapter _adapter;
		LayoutManager _layout;
		bool _dirty;

		public RecyclerView(Context context) : base(context) { }
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool HasFixedSize { get; set; }

		public void SetAdapter(Adapter adapter)
		{
			_adapter?.Detach(this);
			RemoveAllViews();
			_holders.Clear();
			_adapter = adapter;
			_adapter?.Attach(this);
			MarkDirty();
		}

		public Adapter GetAdapter() { return _adapter; }
		public void SetLayoutManager(LayoutManager layout) { _layout = layout; MarkDirty(); }
		public LayoutManager GetLayoutManager() { return _layout; }
		public void SetHasFixedSize(bool hasFixedSize) { HasFixedSize = hasFixedSize; }
		readonly List<ViewHolder> _holders = new List<ViewHolder>();

		/// <summary>The holder showing the item at that position, once the list has been filled.</summary>
		public ViewHolder FindViewHolderForAdapterPosition(int position)
		{
			// Every item gets a laid-out holder in this stub, so any filled position returns one,
			// whereas the library returns null for positions not currently laid out, such as rows
			// scrolled off screen.
			return position >= 0 && position < _holders.Count && !_dirty ? _holders[position] : null;
		}

		/// <summary>
		/// Both scroll calls do nothing in this stub; the library scrolls the list until the
		/// position shows.
		/// </summary>
		public void ScrollToPosition(int position) { }
		public void SmoothScrollToPosition(int position) { }
		/// <summary>
		/// Decorations are dropped here, unlike the library, which draws them and offsets rows by
		/// them.
		/// </summary>
		public void AddItemDecoration(ItemDecoration decor) { }

		internal void MarkDirty()
		{
			_dirty = true;
			RequestLayout();
		}

		internal override void OnLayoutPass()
		{
			if (!_dirty)
				return;
			_dirty = false;
			int count = _adapter == null || _layout == null ? 0 : _adapter.ItemCount;
			// Each position keeps its holder while the view type stays and is bound again; only
			// new positions (or another view type) create one.
			for (int i = 0; i < count; i++)
			{
				var type = _adapter.GetItemViewType(i);
				var holder = i < _holders.Count ? _holders[i] : null;
				if (holder != null && holder.ItemViewType == type)
				{
					holder.Position = i;
					_adapter.OnBindViewHolder(holder, i);
					continue;
				}
				if (holder != null)
					RemoveView(holder.ItemView);
				holder = _adapter.OnCreateViewHolder(this, type);
				holder.Position = i;
				holder.ItemViewType = type;
				_adapter.OnBindViewHolder(holder, i);
				if (i < _holders.Count)
					_holders[i] = holder;
				else
					_holders.Add(holder);
				AddView(holder.ItemView, i);
			}
			while (_holders.Count > count)
			{
				RemoveView(_holders[count].ItemView);
				_holders.RemoveAt(count);
			}
		}

		public abstract class Adapter : Java.Lang.Object
		{
			readonly List<RecyclerView> _views = new List<RecyclerView>();

			protected Adapter() { }
			protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public virtual int GetItemViewType(int position) { return 0; }
			public virtual long GetItemId(int position) { return -1; }
			public bool HasStableIds { get; set; }

			internal void Attach(RecyclerView view) { _views.Add(view); }
			internal void Detach(RecyclerView view) { _views.Remove(view); }

			void Changed() { foreach (var v in _views.ToArray()) v.MarkDirty(); }

			public void NotifyDataSetChanged() { Changed(); }
			/// <summary>
			/// Every notification here marks the whole list for a full rebind, whereas the library
			/// updates and animates only the named positions.
			/// </summary>
			public void NotifyItemChanged(int position) { Changed(); }
			public void NotifyItemInserted(int position) { Changed(); }
			public void NotifyItemRemoved(int position) { Changed(); }
			public void NotifyItemMoved(int fromPosition, int toPosition) { Changed(); }
			public void NotifyItemRangeChanged(int positionStart, int itemCount) { Changed(); }
			public void NotifyItemRangeInserted(int positionStart, int itemCount) { Changed(); }
			public void NotifyItemRangeRemoved(int positionStart, int itemCount) { Changed(); }
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				if (itemView == null)
					throw new Java.Lang.IllegalArgumentException("itemView may not be null");
				ItemView = itemView;
			}

			protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

			public View ItemView { get; }
			public int AdapterPosition { get { return Position; } }
			public int LayoutPosition { get { return Position; } }
			public int OldPosition { get { return -1; } }
			public int ItemViewType { get; internal set; }
			public int Position { get; internal set; } = -1;
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
		}

		public abstract class ItemDecoration : Java.Lang.Object
		{
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;

		public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
		/// <summary>
		/// reverseLayout is ignored in this stub; the library lays items out from the end when it
		/// is true.
		/// </summary>
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

		public int Orientation { get; set; }
	}
}

namespace Android.Support.V7.App
{
	using Toolbar = Android.Support.V7.Widget.Toolbar;
	using View = Android.Views.View;

	public abstract class ActionBar : Java.Lang.Object
	{
		public abstract View CustomView { get; }
		public abstract int DisplayOptions { get; }
		public abstract bool IsShowing { get; }
		public abstract string Title { get; set; }
		/// <summary>
		/// Only stored here; the library draws a shadow of that height under the bar.
		/// </summary>
		public float Elevation { get; set; }

		public abstract void SetDisplayOptions(int options, int mask);
		public abstract void SetCustomView(View view, LayoutParams layoutParams);
		public void SetCustomView(View view) { SetCustomView(view, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)); }
		public abstract void Hide();
		public abstract void Show();

		public void SetDisplayOptions(int options) { SetDisplayOptions(options, -1); }
		void Option(ActionBarDisplayOptions option, bool on) { SetDisplayOptions(on ? (int)option : 0, (int)option); }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { Option(ActionBarDisplayOptions.HomeAsUp, showHomeAsUp); }
		public void SetDisplayShowHomeEnabled(bool showHome) { Option(ActionBarDisplayOptions.ShowHome, showHome); }
		public void SetDisplayShowTitleEnabled(bool showTitle) { Option(ActionBarDisplayOptions.ShowTitle, showTitle); }
		public void SetDisplayShowCustomEnabled(bool showCustom) { Option(ActionBarDisplayOptions.ShowCustom, showCustom); }
		public void SetDisplayUseLogoEnabled(bool useLogo) { Option(ActionBarDisplayOptions.UseLogo, useLogo); }
		/// <summary>
		/// Home button enabling, the up indicator, icon and logo are ignored in this stub, unlike
		/// the library, which applies them to the bar.
		/// </summary>
		public void SetHomeButtonEnabled(bool enabled) { }
		public void SetHomeAsUpIndicator(int resId) { }
		public void SetTitle(int resId) { Title = Android.App.Application.Context.GetString(resId); }
		public void SetIcon(int resId) { }
		public void SetLogo(int resId) { }

		public class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public GravityFlags Gravity;

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = (GravityFlags)gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
		}
	}

	/// <summary>The action bar shown by a toolbar (the window's own or the one the app sets).</summary>
	internal sealed class ToolbarActionBar : ActionBar
	{
		readonly Toolbar _toolbar;
		readonly AppCompatActivity _activity;
		int _options = (int)(ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowHome);
		View _custom;

		public ToolbarActionBar(Toolbar toolbar, AppCompatActivity activity)
		{
			_toolbar = toolbar;
			_activity = activity;
			var label = activity.GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
			if (label != null)
				Title = label.StartsWith("@", StringComparison.Ordinal) ? Android.Content.Res.Resources.Resolve(label) : label;
			Apply();
		}

		internal Toolbar Toolbar { get { return _toolbar; } }

		public override View CustomView { get { return _custom; } }
		public override int DisplayOptions { get { return _options; } }
		public override bool IsShowing { get { return _toolbar.Visibility == ViewStates.Visible; } }
		public override string Title { get { return _toolbar.Title; } set { _toolbar.Title = value; Apply(); } }

		public override void SetDisplayOptions(int options, int mask)
		{
			_options = (_options & ~mask) | (options & mask);
			Apply();
		}

		public override void SetCustomView(View view, LayoutParams layoutParams)
		{
			if (_custom != null)
				_toolbar.RemoveView(_custom);
			_custom = view;
			if (view != null)
				_toolbar.AddView(view, layoutParams);
			Apply();
		}

		void Apply()
		{
			bool Has(ActionBarDisplayOptions o) { return (_options & (int)o) != 0; }
			_toolbar.ShowNavigation(Has(ActionBarDisplayOptions.HomeAsUp), () => _activity.PerformOptionsItem(Android.Resource.Id.Home));
			_toolbar.TitleShown = Has(ActionBarDisplayOptions.ShowTitle);
			if (_custom != null)
				_custom.Visibility = Has(ActionBarDisplayOptions.ShowCustom) ? ViewStates.Visible : ViewStates.Gone;
		}

		public override void Hide() { _toolbar.Visibility = ViewStates.Gone; }
		public override void Show() { _toolbar.Visibility = ViewStates.Visible; }
	}

	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		ToolbarActionBar _actionBar;

		public AppCompatActivity() { }
		protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The action bar: the toolbar set by SetSupportActionBar, else one the window shows above
		/// the content.</summary>
		public ActionBar SupportActionBar
		{
			get
			{
				if (_actionBar == null)
				{
					var bar = new Toolbar(this);
					Window.SetBar(bar);
					_actionBar = new ToolbarActionBar(bar, this);
				}
				return _actionBar;
			}
		}

		public void SetSupportActionBar(Toolbar toolbar)
		{
			if (_actionBar != null && _actionBar.Toolbar.Parent == Window.DecorView)
				((ViewGroup)Window.DecorView).RemoveView(_actionBar.Toolbar);
			_actionBar = toolbar == null ? null : new ToolbarActionBar(toolbar, this);
		}

		public virtual bool OnSupportNavigateUp() { return OnNavigateUp(); }
		internal override bool NavigateUp() { return OnSupportNavigateUp(); }

		public override void SupportInvalidateOptionsMenu() { InvalidateOptionsMenu(); }
		/// <summary>
		/// A new delegate on each get in this stub, while the library keeps one delegate per
		/// activity.
		/// </summary>
		public AppCompatDelegate Delegate { get { return new AppCompatDelegate(); } }
	}

	public class AppCompatDelegate : Java.Lang.Object
	{
		public static bool CompatVectorFromResourcesEnabled { get; set; }
		public static int DefaultNightMode { get; set; }
	}

	/// <summary>Ties the up button to a drawer: selecting home opens or closes it.</summary>
	public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
	{
		readonly Android.Support.V4.Widget.DrawerLayout _drawer;

		public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			_drawer = drawerLayout;
		}

		public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
			: this(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
		{
		}

		public bool DrawerIndicatorEnabled { get; set; } = true;

		/// <summary>
		/// Does nothing here; the library sets the drawer indicator to match the drawer's open
		/// state, and its listener methods below animate it, where these are empty.
		/// </summary>
		public void SyncState() { }

		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled)
				return false;
			if (_drawer.IsDrawerOpen(GravityFlags.Start))
				_drawer.CloseDrawer(GravityFlags.Start);
			else
				_drawer.OpenDrawer(GravityFlags.Start);
			return true;
		}

		public virtual void OnDrawerClosed(View drawerView) { }
		public virtual void OnDrawerOpened(View drawerView) { }
		public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged(int newState) { }
	}
}

namespace Android.Support.Design.Widget
{
	using ViewPager = Android.Support.V4.View.ViewPager;

	/// <summary>Tabs for a view pager's pages: one text tab per page title; tapping one selects the page.</summary>
	public class TabLayout : HorizontalScrollView
	{
		readonly LinearLayout _strip;

		public TabLayout(Context context) : this(context, null) { }
		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_strip = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			AddView(_strip);
		}

		public const int GravityFill = 0;
		public const int GravityCenter = 1;
		public const int ModeScrollable = 0;
		public const int ModeFixed = 1;

		public int TabGravity { get; set; }
		public int TabMode { get; set; }
		public int TabCount { get { return _strip.ChildCount; } }
		public int SelectedTabPosition { get; private set; }

		public void SetupWithViewPager(ViewPager viewPager)
		{
			_strip.RemoveAllViews();
			var adapter = viewPager.Adapter;
			if (adapter == null)
				return;
			for (int i = 0; i < adapter.Count; i++)
			{
				int position = i;
				var tab = new TextView(Context) { Text = adapter.GetPageTitle(i) ?? "", Clickable = true };
				tab.Click += (s, e) => viewPager.CurrentItem = position;
				_strip.AddView(tab);
			}
			SelectedTabPosition = viewPager.CurrentItem;
			viewPager.PageSelected += (s, e) => SelectedTabPosition = e.Position;
		}
	}
}
