// Stands in for the platform fragments of Android.App: Fragment, FragmentManager, FragmentTransaction,
// DialogFragment and the back stack flags; the work is done by FragmentCore.
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	[Flags]
	public enum PopBackStackFlags
	{
		None = 0,
		Inclusive = 1
	}

	public class Fragment : Java.Lang.Object, IFragmentPeer
	{
		readonly FragmentRecord _record = new FragmentRecord();
		FragmentManager _manager, _childManager;

		public Fragment() { }
		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		FragmentRecord IFragmentPeer.Record { get { return _record; } }

		public Activity Activity { get { return _record.Host; } }
		public Context Context { get { return _record.Host; } }
		/// <summary>
		/// Falls back to the application context when the fragment has no host. Android throws
		/// IllegalStateException for a fragment that is not attached to an activity.
		/// </summary>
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
		public bool IsAdded { get { return _record.Host != null && _record.Added; } }
		public bool IsDetached { get { return _record.Detached; } }
		public bool IsRemoving { get { return _record.Removing; } }
		public bool IsHidden { get { return _record.Hidden; } }
		public bool IsInLayout { get { return _record.FromLayout; } }
		public bool IsResumed { get { return _record.State == FragmentCore.ResumedState; } }
		public bool IsVisible { get { return IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible; } }
		public bool RetainInstance { get { return _record.RetainInstance; } set { _record.RetainInstance = value; } }
		public bool UserVisibleHint { get; set; } = true;

		public void SetHasOptionsMenu(bool hasMenu) { _record.HasMenu = hasMenu; }
		public bool HasOptionsMenu { get { return _record.HasMenu; } set { _record.HasMenu = value; } }
		/// <summary>
		/// Always false here; Android answers from whether the user has already denied the
		/// permission.
		/// </summary>
		public bool ShouldShowRequestPermissionRationale(string permission) { return false; }
		public void SetMenuVisibility(bool menuVisible) { _record.MenuVisible = menuVisible; }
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

		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Activity.StartActivityForResult(intent, requestCode);
		}

		/// <summary>
		/// Grants every permission without asking and posts the result. Android asks the user and
		/// reports each answer.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			var results = permissions.Select(p => Permission.Granted).ToArray();
			ActivityThread.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public virtual void OnAttach(Activity activity) { }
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

		/// <summary>
		/// Android calls only OnAttach(Context), whose base implementation calls
		/// OnAttach(Activity). Here both are called in turn, so OnAttach(Activity) runs first, and
		/// it still runs when an override of OnAttach(Context) skips the base call.
		/// </summary>
		void IFragmentPeer.DoAttach(Activity activity) { OnAttach(activity); OnAttach((Context)activity); }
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
		internal readonly FragmentCore Core;

		internal FragmentManager(FragmentCore core) { Core = core; }

		public interface IOnBackStackChangedListener : IJavaObject { void OnBackStackChanged(); }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(Core); }
		public int BackStackEntryCount { get { return Core.BackStackCount; } }
		public bool ExecutePendingTransactions() { return Core.ExecutePending(); }
		public Fragment FindFragmentById(int id) { return Core.FindById(id) as Fragment; }
		public Fragment FindFragmentByTag(string tag) { return Core.FindByTag(tag) as Fragment; }
		public void PopBackStack() { Core.PopBackStack(null, 0, false); }
		public void PopBackStack(string name, PopBackStackFlags flags) { Core.PopBackStack(name, (int)flags, false); }
		public bool PopBackStackImmediate() { return Core.PopBackStack(null, 0, true); }
		public bool PopBackStackImmediate(string name, PopBackStackFlags flags) { return Core.PopBackStack(name, (int)flags, true); }
		public event EventHandler BackStackChanged { add { Core.BackStackChanged += value; } remove { Core.BackStackChanged -= value; } }
		public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) { Core.BackStackChanged += (s, e) => listener.OnBackStackChanged(); }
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
		/// Animations and transitions are ignored here; Android plays them when the transaction
		/// runs.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit) { return this; }
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) { return this; }
		public FragmentTransaction SetTransition(int transit) { return this; }
		public int Commit() { return _core.Commit(_data, false); }
		public int CommitAllowingStateLoss() { return _core.Commit(_data, false); }
		public void CommitNow() { _core.Commit(_data, true); }
		public void CommitNowAllowingStateLoss() { _core.Commit(_data, true); }
	}

	/// <summary>A fragment shown as a dialog: the dialog shows while the fragment is started and is
	/// dismissed with its view.</summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
	{
		readonly DialogFragmentCore _core = new DialogFragmentCore();

		public DialogFragment() { }
		protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Dialog Dialog { get { return _core.Dialog; } }
		public bool Cancelable { get { return _core.Cancelable; } set { _core.Cancelable = value; _core.Dialog?.SetCancelable(value); } }
		public bool ShowsDialog { get { return _core.ShowsDialog; } set { _core.ShowsDialog = value; } }

		/// <summary>
		/// The style and theme are ignored here; Android uses them for the dialog that
		/// OnCreateDialog creates.
		/// </summary>
		public void SetStyle(int style, int theme) { }

		public void Show(FragmentManager manager, string tag)
		{
			_core.Dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public int Show(FragmentTransaction transaction, string tag)
		{
			_core.Dismissed = false;
			return transaction.Add(this, tag).Commit();
		}

		public void Dismiss() { DismissInternal(false); }
		public void DismissAllowingStateLoss() { DismissInternal(true); }

		/// <summary>
		/// Always commits a removal that allows state loss. Android instead pops the back stack
		/// entry when Show committed a transaction that was added to the back stack, and for
		/// Dismiss it commits the removal with state checks.
		/// </summary>
		void DismissInternal(bool allowStateLoss)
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
				DismissInternal(true);
		}

		public virtual void OnCancel(IDialogInterface dialog) { }

		internal override View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle b)
		{
			return _core.CreateView(() => base.PerformCreateView(inflater, container, b), () => OnCreateDialog(b), this, this);
		}

		internal override void PerformActivityCreated(Bundle b) { _core.SetContent(View); base.PerformActivityCreated(b); }
		internal override void PerformStart() { base.PerformStart(); _core.Start(); }
		internal override void PerformStop() { base.PerformStop(); _core.Stop(); }
		internal override void PerformDestroyView() { base.PerformDestroyView(); _core.DestroyView(); }
	}

	/// <summary>The dialog handling shared by the platform and support dialog fragments.</summary>
	internal sealed class DialogFragmentCore
	{
		public Dialog Dialog;
		public bool Cancelable = true;
		public bool ShowsDialog = true;
		public bool Dismissed;
		public bool ViewDestroyed;

		/// <summary>Creates the dialog first; the fragment's view, if any, becomes its content (a dialog
		/// fragment has no container).</summary>
		public View CreateView(Func<View> createView, Func<Dialog> createDialog, IDialogInterfaceOnDismissListener dismiss, IDialogInterfaceOnCancelListener cancel)
		{
			ViewDestroyed = false;
			if (!ShowsDialog)
				return createView();
			Dialog = createDialog();
			Dialog.SetCancelable(Cancelable);
			Dialog.SetOnDismissListener(dismiss);
			Dialog.SetOnCancelListener(cancel);
			var view = createView();
			if (view != null)
				Dialog.SetContentView(view);
			return view;
		}

		public void SetContent(View view) { }
		public void Start() { if (Dialog != null && ShowsDialog) Dialog.Show(); }
		public void Stop() { Dialog?.Hide(); }

		public void DestroyView()
		{
			ViewDestroyed = true;
			if (Dialog != null)
			{
				Dismissed = true;
				Dialog.Dismiss();
				Dialog = null;
			}
		}
	}
}
