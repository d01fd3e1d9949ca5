// Stands in for the support library's Android.Support.V4.App: Fragment, FragmentActivity,
// FragmentManager, FragmentTransaction, DialogFragment, ListFragment, FragmentPagerAdapter,
// NotificationCompat, NotificationManagerCompat and ActivityCompat. Fragments run through the same
// fragment manager work as the platform's (Android.App.FragmentCore).
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment : Java.Lang.Object, IFragmentPeer
	{
		readonly FragmentRecord _record = new FragmentRecord();
		FragmentManager _manager, _childManager;

		public Fragment() { }
		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		FragmentRecord IFragmentPeer.Record { get { return _record; } }

		public FragmentActivity Activity { get { return _record.Host as FragmentActivity; } }
		public Context Context { get { return _record.Host; } }
		public Android.Content.Res.Resources Resources { get { return (_record.Host ?? ActivityThread.AppContext).Resources; } }
		public View View { get { return _record.View; } }
		public Bundle Arguments
		{
			get { return _record.Arguments; }
			set
			{
				if (_record.Manager != null && _record.State > FragmentCore.Initializing)
					throw new Java.Lang.IllegalStateException("Fragment already active");
				_record.Arguments = value;
			}
		}
		public string Tag { get { return _record.Tag; } }
		public int Id { get { return _record.FragmentId; } }
		public FragmentManager FragmentManager { get { return _record.Manager == null ? null : _manager ?? (_manager = new FragmentManager(_record.Manager)); } }
		public FragmentManager ChildFragmentManager
		{
			get
			{
				if (_record.Child == null)
					throw new Java.Lang.IllegalStateException("Fragment " + this + " has not been attached yet.");
				return _childManager ?? (_childManager = new FragmentManager(_record.Child));
			}
		}
		public Fragment ParentFragment { get { return _record.Manager?.Parent as Fragment; } }
		public Fragment TargetFragment { get; private set; }
		public int TargetRequestCode { get; private set; }
		public bool IsAdded { get { return _record.Host != null && _record.Added; } }
		public bool IsDetached { get { return _record.Detached; } }
		public bool IsRemoving { get { return _record.Removing; } }
		public bool IsHidden { get { return _record.Hidden; } }
		public bool IsInLayout { get { return _record.FromLayout; } }
		public bool IsResumed { get { return _record.State == FragmentCore.ResumedState; } }
		public bool IsVisible { get { return IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible; } }
		public bool RetainInstance { get { return _record.RetainInstance; } set { _record.RetainInstance = value; } }
		public virtual bool UserVisibleHint { get; set; } = true;

		public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }
		public void SetHasOptionsMenu(bool hasMenu) { _record.HasMenu = hasMenu; }
		public bool HasOptionsMenu { get { return _record.HasMenu; } set { _record.HasMenu = value; } }
		/// <summary>
		/// Always false in this stub. The support library's Fragment answers true when the user has
		/// already turned the permission down and a rationale should be shown.
		/// </summary>
		public bool ShouldShowRequestPermissionRationale(string permission) { return false; }
		public virtual void SetMenuVisibility(bool menuVisible) { _record.MenuVisible = menuVisible; }
		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }

		public static Fragment Instantiate(Context context, string fname) { return Instantiate(context, fname, null); }

		public static Fragment Instantiate(Context context, string fname, Bundle args)
		{
			var type = ActivityThread.Types.FirstOrDefault(t => t.FullName == fname && typeof(Fragment).IsAssignableFrom(t));
			if (type == null)
				throw new Java.Lang.RuntimeException("Unable to instantiate fragment " + fname);
			var f = ActivityThread.Create<Fragment>(type);
			f.Arguments = args;
			return f;
		}

		public void StartActivity(Intent intent) { _record.Host.StartActivity(intent); }
		public void StartActivityForResult(Intent intent, int requestCode) { _record.Host.StartActivityForResult(intent, requestCode); }

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			// Every permission comes back as granted, with no prompt, and the result is posted to
			// a later turn of the main loop. The support library asks the user through a system
			// dialog and reports their real answers.
			var results = permissions.Select(p => Permission.Granted).ToArray();
			ActivityThread.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public virtual void OnAttach(Android.App.Activity activity) { }
		public virtual void OnAttach(Context context) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnHiddenChanged(bool hidden) { }
		public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnLowMemory() { }

		void IFragmentPeer.DoAttach(Android.App.Activity activity) { OnAttach(activity); OnAttach((Context)activity); }
		void IFragmentPeer.DoCreate(Bundle b) { OnCreate(b); }
		View IFragmentPeer.DoCreateView(LayoutInflater inflater, ViewGroup container, Bundle b) { return PerformCreateView(inflater, container, b); }
		void IFragmentPeer.DoViewCreated(View view, Bundle b) { OnViewCreated(view, b); }
		void IFragmentPeer.DoActivityCreated(Bundle b) { PerformActivityCreated(b); }
		void IFragmentPeer.DoStart() { PerformStart(); }
		void IFragmentPeer.DoResume() { OnResume(); }
		void IFragmentPeer.DoPause() { OnPause(); }
		void IFragmentPeer.DoStop() { PerformStop(); }
		void IFragmentPeer.DoDestroyView() { PerformDestroyView(); }
		void IFragmentPeer.DoDestroy() { OnDestroy(); }
		void IFragmentPeer.DoDetach() { OnDetach(); }
		void IFragmentPeer.DoHiddenChanged(bool hidden) { OnHiddenChanged(hidden); }
		void IFragmentPeer.DoSaveInstanceState(Bundle outState) { OnSaveInstanceState(outState); }
		void IFragmentPeer.DoCreateOptionsMenu(IMenu menu, MenuInflater inflater) { OnCreateOptionsMenu(menu, inflater); }
		bool IFragmentPeer.DoOptionsItemSelected(IMenuItem item) { return OnOptionsItemSelected(item); }

		internal virtual View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle b) { return OnCreateView(inflater, container, b); }
		internal virtual void PerformActivityCreated(Bundle b) { OnActivityCreated(b); }
		internal virtual void PerformStart() { OnStart(); }
		internal virtual void PerformStop() { OnStop(); }
		internal virtual void PerformDestroyView() { OnDestroyView(); }
	}

	public class FragmentManager : Java.Lang.Object
	{
		public const int PopBackStackInclusive = 1;

		internal readonly FragmentCore Core;

		internal FragmentManager(FragmentCore core) { Core = core; }

		public interface IOnBackStackChangedListener : IJavaObject { void OnBackStackChanged(); }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(Core); }
		public int BackStackEntryCount { get { return Core.BackStackCount; } }
		public bool ExecutePendingTransactions() { return Core.ExecutePending(); }
		public Fragment FindFragmentById(int id) { return Core.FindById(id) as Fragment; }
		public Fragment FindFragmentByTag(string tag) { return Core.FindByTag(tag) as Fragment; }
		public System.Collections.Generic.IList<Fragment> Fragments { get { return Core.Added.OfType<Fragment>().ToList(); } }
		public void PopBackStack() { Core.PopBackStack(null, 0, false); }
		public void PopBackStack(string name, int flags) { Core.PopBackStack(name, flags, false); }
		public bool PopBackStackImmediate() { return Core.PopBackStack(null, 0, true); }
		public bool PopBackStackImmediate(string name, int flags) { return Core.PopBackStack(name, flags, true); }
		public event EventHandler BackStackChanged { add { Core.BackStackChanged += value; } remove { Core.BackStackChanged -= value; } }
		public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) { Core.BackStackChanged += (s, e) => listener.OnBackStackChanged(); }

		/// <summary>Keeps a reference to an added fragment in a saved state bundle (by its tag or id).</summary>
		public void PutFragment(Bundle bundle, string key, Fragment fragment)
		{
			var r = ((IFragmentPeer)fragment).Record;
			if (r.Manager != Core)
				throw new Java.Lang.IllegalStateException("Fragment " + fragment + " is not currently in the FragmentManager");
			bundle.PutString(key, r.Tag != null ? "tag:" + r.Tag : "id:" + r.FragmentId);
		}

		public Fragment GetFragment(Bundle bundle, string key)
		{
			var v = bundle.GetString(key);
			if (v == null)
				return null;
			var f = v.StartsWith("tag:", StringComparison.Ordinal) ? FindFragmentByTag(v.Substring(4)) : FindFragmentById(int.Parse(v.Substring(3)));
			if (f == null)
				throw new Java.Lang.IllegalStateException("Fragment no longer exists for key " + key + ": " + v);
			return f;
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentCore _core;
		readonly FragmentTransactionData _data = new FragmentTransactionData();

		internal FragmentTransaction(FragmentCore core) { _core = core; }

		FragmentTransaction Op(FragmentOp.Kind kind, Fragment f, int containerId, string tag)
		{
			if (f == null)
				throw new ArgumentNullException("fragment");
			_data.Ops.Add(new FragmentOp { Cmd = kind, Fragment = f, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(Fragment fragment, string tag) { return Op(FragmentOp.Kind.Add, fragment, 0, tag); }
		public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Op(FragmentOp.Kind.Add, fragment, containerViewId, null); }
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { return Op(FragmentOp.Kind.Add, fragment, containerViewId, tag); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Op(FragmentOp.Kind.Replace, fragment, containerViewId, null); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { return Op(FragmentOp.Kind.Replace, fragment, containerViewId, tag); }
		public FragmentTransaction Remove(Fragment fragment) { return Op(FragmentOp.Kind.Remove, fragment, 0, null); }
		public FragmentTransaction Hide(Fragment fragment) { return Op(FragmentOp.Kind.Hide, fragment, 0, null); }
		public FragmentTransaction Show(Fragment fragment) { return Op(FragmentOp.Kind.Show, fragment, 0, null); }
		public FragmentTransaction Detach(Fragment fragment) { return Op(FragmentOp.Kind.Detach, fragment, 0, null); }
		public FragmentTransaction Attach(Fragment fragment) { return Op(FragmentOp.Kind.Attach, fragment, 0, null); }
		public FragmentTransaction AddToBackStack(string name) { _data.AddToBackStack = true; _data.Name = name; return this; }
		/// <summary>
		/// The animation and transition setters store nothing and return the transaction, so no
		/// animation runs. In the support library they set the animations used when the transaction
		/// runs.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit) { return this; }
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) { return this; }
		public FragmentTransaction SetTransition(int transit) { return this; }
		public bool IsEmpty { get { return _data.Ops.Count == 0; } }
		public int Commit() { return _core.Commit(_data, false); }
		/// <summary>
		/// This makes the same core call as Commit, so the two behave alike here. In the support
		/// library only Commit throws IllegalStateException once the host's state has been saved.
		/// </summary>
		public int CommitAllowingStateLoss() { return _core.Commit(_data, false); }
		public void CommitNow() { _core.Commit(_data, true); }
		public void CommitNowAllowingStateLoss() { _core.Commit(_data, true); }
	}

	/// <summary>An activity with support fragments: its support fragment manager follows its state along
	/// with the platform one, takes back presses first and makes &lt;fragment&gt; elements of support
	/// fragment classes.</summary>
	public class FragmentActivity : Android.App.Activity
	{
		readonly FragmentCore _support;
		FragmentManager _supportManager;

		public FragmentActivity() { _support = new FragmentCore(this, null); }
		/// <summary>
		/// The handle arguments are ignored and a fresh fragment core is made. The bound class
		/// passes them to its base instead.
		/// </summary>
		protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

		public FragmentManager SupportFragmentManager { get { return _supportManager ?? (_supportManager = new FragmentManager(_support)); } }

		internal override void DispatchFragments(int state) { base.DispatchFragments(state); _support.DispatchState(state); }
		internal override void ExecutePendingFragments() { base.ExecutePendingFragments(); _support.ExecutePending(); }
		internal override void DispatchSaveFragments(Bundle outState) { _support.DispatchSaveInstanceState(outState); }
		internal override void CreateFragmentMenus(IMenu menu) { base.CreateFragmentMenus(menu); _support.DispatchCreateOptionsMenu(menu, MenuInflater); }
		internal override bool SelectFragmentMenuItem(IMenuItem item) { return base.SelectFragmentMenuItem(item) || _support.DispatchOptionsItemSelected(item); }

		internal override View InflateFragment(ViewGroup parent, string className, XmlAttributeSet attrs)
		{
			var type = ActivityThread.Types.FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
			if (type != null && typeof(Fragment).IsAssignableFrom(type))
				return _support.InflateFragment(parent, className, attrs);
			return base.InflateFragment(parent, className, attrs);
		}

		public override void OnBackPressed()
		{
			if (_support.PopBackStack(null, 0, true))
				return;
			base.OnBackPressed();
		}

		public virtual void SupportInvalidateOptionsMenu() { InvalidateOptionsMenu(); }
	}

	public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
	{
		readonly DialogFragmentCore _core = new DialogFragmentCore();

		public DialogFragment() { }
		protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public const int StyleNormal = 0;
		public const int StyleNoTitle = 1;

		public Dialog Dialog { get { return _core.Dialog; } }
		public bool Cancelable { get { return _core.Cancelable; } set { _core.Cancelable = value; _core.Dialog?.SetCancelable(value); } }
		public bool ShowsDialog { get { return _core.ShowsDialog; } set { _core.ShowsDialog = value; } }

		/// <summary>
		/// Style and theme are ignored, so the dialog keeps its default look. In the support
		/// library they set the dialog's style, such as no title, and its theme.
		/// </summary>
		public void SetStyle(int style, int theme) { }

		public virtual void Show(FragmentManager manager, string tag)
		{
			_core.Dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public virtual int Show(FragmentTransaction transaction, string tag)
		{
			_core.Dismissed = false;
			return transaction.Add(this, tag).Commit();
		}

		public virtual void Dismiss() { DismissInternal(); }
		public virtual void DismissAllowingStateLoss() { DismissInternal(); }

		void DismissInternal()
		{
			if (_core.Dismissed)
				return;
			_core.Dismissed = true;
			_core.Dialog?.Dismiss();
			if (FragmentManager != null)
				FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) { return new Dialog(Activity); }

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!_core.ViewDestroyed)
				DismissInternal();
		}

		public virtual void OnCancel(IDialogInterface dialog) { }

		internal override View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle b)
		{
			return _core.CreateView(() => base.PerformCreateView(inflater, container, b), () => OnCreateDialog(b), this, this);
		}

		internal override void PerformStart() { base.PerformStart(); _core.Start(); }
		internal override void PerformStop() { base.PerformStop(); _core.Stop(); }
		internal override void PerformDestroyView() { base.PerformDestroyView(); _core.DestroyView(); }
	}

	/// <summary>A fragment showing a list: by default a ListView with the platform id list.</summary>
	public class ListFragment : Fragment
	{
		IListAdapter _adapter;
		ListView _list;

		public ListFragment() { }
		protected ListFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public ListView ListView { get { EnsureList(); return _list; } }
		public IListAdapter ListAdapter
		{
			get { return _adapter; }
			set
			{
				_adapter = value;
				if (_list != null)
					_list.Adapter = value;
			}
		}

		/// <summary>
		/// Returns a bare ListView. The support ListFragment builds a layout that holds a progress
		/// view, the list and an empty-text view.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return new ListView(Activity) { Id = Android.Resource.Id.List };
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			EnsureList();
		}

		public override void OnDestroyView()
		{
			_list = null;
			base.OnDestroyView();
		}

		void EnsureList()
		{
			if (_list != null || View == null)
				return;
			_list = View as ListView ?? View.FindViewById<ListView>(Android.Resource.Id.List);
			if (_list == null)
				throw new Java.Lang.RuntimeException("Your content must have a ListView whose id attribute is 'android.R.id.list'");
			_list.ItemClick += (s, e) => OnListItemClick(_list, e.View, e.Position, e.Id);
			if (_adapter != null)
				_list.Adapter = _adapter;
		}

		public void SetSelection(int position) { ListView.SetSelection(position); }

		public virtual void OnListItemClick(ListView l, View v, int position, long id) { }
	}

	/// <summary>Pages that are fragments: each page's fragment is added to the pager (tagged by pager
	/// id and item id) and detached, not removed, when its page leaves.</summary>
	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager _fm;
		FragmentTransaction _cur;
		Fragment _primary;

		protected FragmentPagerAdapter(FragmentManager fm) { _fm = fm; }
		protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract Fragment GetItem(int position);
		public virtual long GetItemId(int position) { return position; }

		static string MakeFragmentName(int viewId, long id) { return "android:switcher:" + viewId + ":" + id; }

		public override void StartUpdate(ViewGroup container)
		{
			if (container.Id == -1)
				throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
		}

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (_cur == null)
				_cur = _fm.BeginTransaction();
			var itemId = GetItemId(position);
			var name = MakeFragmentName(container.Id, itemId);
			var fragment = _fm.FindFragmentByTag(name);
			if (fragment != null)
				_cur.Attach(fragment);
			else
			{
				fragment = GetItem(position);
				_cur.Add(container.Id, fragment, name);
			}
			if (fragment != _primary)
			{
				fragment.SetMenuVisibility(false);
				fragment.UserVisibleHint = false;
			}
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			if (_cur == null)
				_cur = _fm.BeginTransaction();
			_cur.Detach((Fragment)@object);
		}

		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			var fragment = @object as Fragment;
			if (fragment == _primary)
				return;
			if (_primary != null)
			{
				_primary.SetMenuVisibility(false);
				_primary.UserVisibleHint = false;
			}
			if (fragment != null)
			{
				fragment.SetMenuVisibility(true);
				fragment.UserVisibleHint = true;
			}
			_primary = fragment;
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (_cur != null)
			{
				var t = _cur;
				_cur = null;
				t.CommitNowAllowingStateLoss();
			}
		}

		public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
		{
			return ((Fragment)@object).View == view;
		}
	}

	public class NotificationCompat : Java.Lang.Object
	{
		public const int PriorityMax = 2;
		public const int PriorityHigh = 1;
		public const int PriorityDefault = 0;

		public abstract class Style : Java.Lang.Object
		{
		}

		public class BigTextStyle : Style
		{
			public string Text { get; private set; }
			public BigTextStyle BigText(string cs) { Text = cs; return this; }
			/// <summary>
			/// The title is dropped here. The support library shows it as the expanded
			/// notification's title.
			/// </summary>
			public BigTextStyle SetBigContentTitle(string title) { return this; }
		}

		public class Builder : Java.Lang.Object
		{
			readonly Notification.Builder _builder;

			public Builder(Context context) { _builder = new Notification.Builder(context); }
			/// <summary>
			/// The channel id is dropped. NotificationCompat.Builder uses it as the notification's
			/// channel on systems that have notification channels.
			/// </summary>
			public Builder(Context context, string channelId) : this(context) { }

			public Builder SetContentTitle(string title) { _builder.SetContentTitle(title); return this; }
			public Builder SetContentText(string text) { _builder.SetContentText(text); return this; }
			public Builder SetContentIntent(PendingIntent intent) { _builder.SetContentIntent(intent); return this; }
			public Builder SetContent(Android.Widget.RemoteViews views) { _builder.SetContent(views); return this; }
			public Builder SetSmallIcon(int icon) { _builder.SetSmallIcon(icon); return this; }
			public Builder SetAutoCancel(bool autoCancel) { _builder.SetAutoCancel(autoCancel); return this; }
			public Builder SetOngoing(bool ongoing) { _builder.SetOngoing(ongoing); return this; }
			public Builder SetPriority(int priority) { _builder.SetPriority(priority); return this; }
			/// <summary>
			/// The style is not passed on, so no expanded layout is used. The support library
			/// applies it to the built notification.
			/// </summary>
			public Builder SetStyle(Style style) { return this; }
			public Builder SetDefaults(int defaults) { _builder.SetDefaults((NotificationDefaults)defaults); return this; }
			/// <summary>
			/// The time is dropped here. The support library shows it as the notification's
			/// timestamp.
			/// </summary>
			public Builder SetWhen(long when) { return this; }
			public Notification Build() { return _builder.Build(); }
		}
	}

	public sealed class NotificationManagerCompat : Java.Lang.Object
	{
		/// <summary>
		/// The context is not used, and every instance posts to one shared NotificationManager. The
		/// support library instead wraps the context's notification service.
		/// </summary>
		public static NotificationManagerCompat From(Context context) { return new NotificationManagerCompat(); }
		public void Notify(int id, Notification notification) { NotificationManager.Shared.Notify(id, notification); }
		public void Cancel(int id) { NotificationManager.Shared.Cancel(id); }
		public void CancelAll() { NotificationManager.Shared.CancelAll(); }
	}

	/// <summary>Up navigation to the parent activity named in [Activity(ParentActivity = ...)].</summary>
	public static class NavUtils
	{
		public static Intent GetParentActivityIntent(Android.App.Activity sourceActivity)
		{
			var parent = sourceActivity.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().FirstOrDefault()?.ParentActivity;
			return parent == null ? null : new Intent(sourceActivity, parent);
		}

		public static void NavigateUpFromSameTask(Android.App.Activity sourceActivity)
		{
			var upIntent = GetParentActivityIntent(sourceActivity);
			if (upIntent == null)
				throw new Java.Lang.IllegalArgumentException("Activity " + sourceActivity.GetType().Name + " does not have a parent activity name specified.");
			NavigateUpTo(sourceActivity, upIntent);
		}

		public static void NavigateUpTo(Android.App.Activity sourceActivity, Intent upIntent)
		{
			upIntent.AddFlags(ActivityFlags.ClearTop);
			sourceActivity.StartActivity(upIntent);
			sourceActivity.Finish();
		}
	}

	public class ActivityCompat : Android.Support.V4.Content.ContextCompat
	{
		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) { activity.RequestPermissions(permissions, requestCode); }
		public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) { return activity.ShouldShowRequestPermissionRationale(permission); }
		public static void FinishAffinity(Android.App.Activity activity) { activity.FinishAffinity(); }
	}
}
