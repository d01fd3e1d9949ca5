// Stands in for Android.App.Activity: the stand-in process (ActivityThread) creates an activity for an
// intent and runs its lifecycle on the main looper: OnCreate, OnStart, OnResume as it comes to the top,
// OnPause/OnStop when another covers it, OnDestroy when it finishes. Its window's decor view holds the
// content set by SetContentView; its fragments follow its state; results go back to the caller.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1
	}

	[Flags]
	public enum ActionBarDisplayOptions
	{
		UseLogo = 1,
		ShowHome = 2,
		HomeAsUp = 4,
		ShowTitle = 8,
		ShowCustom = 16
	}

	public class Activity : ContextThemeWrapper
	{
		Window _window;
		FragmentManager _fragmentManager;
		internal FragmentCore FragmentCore;

		public Activity()
		{
			FragmentCore = new FragmentCore(this, null);
		}

		/// <summary>
		/// Ignores the handle and the ownership and only runs the default constructor.
		/// </summary>
		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

		internal bool Created, Started, Resumed, Destroyed;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		bool _decorAttached;

		internal void AttachActivity(Application application, Intent intent, Activity caller, int requestCode)
		{
			Application = application;
			AttachBase(application);
			Intent = intent;
			Caller = caller;
			RequestCode = requestCode;
		}

		public Application Application { get; private set; }
		public virtual Intent Intent { get; set; }
		public bool IsFinishing { get; internal set; }
		public bool IsDestroyed { get { return Destroyed; } }
		/// <summary>
		/// Always false here; Android reports true while the activity is being destroyed to be
		/// recreated for a configuration change.
		/// </summary>
		public bool IsChangingConfigurations { get { return false; } }
		/// <summary>
		/// Always false here, even where Android would report split-screen use.
		/// </summary>
		public bool IsInMultiWindowMode { get { return false; } }
		public bool IsTaskRoot { get { return ActivityThread.Activities.FirstOrDefault() == this; } }
		public string Title { get; set; }
		public string LocalClassName { get { return GetType().FullName; } }
		public ComponentName ComponentName { get { return new ComponentName(this, GetType()); } }
		public ComponentName CallingActivity { get { return RequestCode >= 0 && Caller != null ? Caller.ComponentName : null; } }
		public Window Window { get { return _window ?? (_window = new Window(this)); } }
		public IWindowManager WindowManager { get { return WindowManagerImpl.Instance; } }
		public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }
		public virtual MenuInflater MenuInflater { get { return new MenuInflater(this); } }
		/// <summary>
		/// Always null in this stub, while Android returns the view that has focus.
		/// </summary>
		public View CurrentFocus { get { return null; } }
		public Activity Parent { get { return null; } }
		public FragmentManager FragmentManager { get { return _fragmentManager ?? (_fragmentManager = new FragmentManager(FragmentCore)); } }

		internal Func<ViewGroup, string, XmlAttributeSet, View> FragmentFactory
		{
			get { return InflateFragment; }
		}

		/// <summary>Makes the view of a &lt;fragment&gt; layout element (platform fragments here; the
		/// support library's FragmentActivity takes its own).</summary>
		internal virtual View InflateFragment(ViewGroup parent, string className, XmlAttributeSet attrs)
		{
			return FragmentCore.InflateFragment(parent, className, attrs);
		}

		// ---- lifecycle (the app overrides these)

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		protected virtual void OnUserLeaveHint() { }
		public virtual void OnAttachedToWindow() { }
		public virtual void OnDetachedFromWindow() { }
		public virtual void OnWindowFocusChanged(bool hasFocus) { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnLowMemory() { }
		public virtual void OnTrimMemory(TrimMemory level) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		Application App { get { return Application ?? ActivityThread.Application; } }

		internal void PerformCreate(Bundle savedInstanceState)
		{
			Created = true;
			OnCreate(savedInstanceState);
			App?.DispatchLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
			DispatchFragments(FragmentCore.Created);
			OnPostCreate(savedInstanceState);
		}

		internal void PerformStart()
		{
			ExecutePendingFragments();
			DispatchFragments(FragmentCore.ActivityCreated);
			Started = true;
			OnStart();
			App?.DispatchLifecycle(c => c.OnActivityStarted(this));
			DispatchFragments(FragmentCore.StartedState);
		}

		/// <summary>A stopped activity coming back: OnRestart and the start (not yet the resume).</summary>
		internal void PerformRestartIfStopped()
		{
			if (!Started)
			{
				OnRestart();
				PerformStart();
			}
		}

		internal void PerformRestart()
		{
			PerformRestartIfStopped();
			PerformResume();
		}

		internal void PerformResume()
		{
			Resumed = true;
			OnResume();
			App?.DispatchLifecycle(c => c.OnActivityResumed(this));
			ExecutePendingFragments();
			DispatchFragments(FragmentCore.ResumedState);
			OnPostResume();
			if (!_decorAttached)
			{
				_decorAttached = true;
				var m = Resources.DisplayMetrics;
				Window.DecorView.AttachAsRoot(m.WidthPixels, m.HeightPixels);
				OnAttachedToWindow();
			}
			OnWindowFocusChanged(true);
		}

		internal void PerformPause()
		{
			DispatchFragments(FragmentCore.StartedState);
			Resumed = false;
			OnPause();
			App?.DispatchLifecycle(c => c.OnActivityPaused(this));
		}

		internal void PerformSaveInstanceState(Bundle outState)
		{
			OnSaveInstanceState(outState);
			DispatchSaveFragments(outState);
			App?.DispatchLifecycle(c => c.OnActivitySaveInstanceState(this, outState));
		}

		/// <summary>Fragments stop with the activity and keep their views.</summary>
		internal void PerformStop()
		{
			DispatchFragments(FragmentCore.ActivityCreated);
			Started = false;
			OnStop();
			App?.DispatchLifecycle(c => c.OnActivityStopped(this));
		}

		internal void PerformDestroy()
		{
			DispatchFragments(FragmentCore.Initializing);
			Destroyed = true;
			OnDestroy();
			App?.DispatchLifecycle(c => c.OnActivityDestroyed(this));
			Dialog.DismissAllOf(this);
			if (_decorAttached)
			{
				Window.DecorView.DispatchAttached(false);
				OnDetachedFromWindow();
			}
		}

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal void DeliverResult(int requestCode, Result resultCode, Intent data)
		{
			OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>Moves the activity's fragment managers (platform and support) to a state.</summary>
		internal virtual void DispatchFragments(int state) { FragmentCore.DispatchState(state); }
		internal virtual void ExecutePendingFragments() { FragmentCore.ExecutePending(); }
		internal virtual void DispatchSaveFragments(Bundle outState) { }

		// ---- content

		public virtual void SetContentView(int layoutResID) { Window.SetContentView(layoutResID); }
		public virtual void SetContentView(View view) { Window.SetContentView(view); }
		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { Window.SetContentView(view, @params); }
		public void AddContentView(View view, ViewGroup.LayoutParams @params) { Window.AddContentView(view, @params); }

		public View FindViewById(int id) { return Window.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Window.FindViewById<T>(id); }

		public bool RequestWindowFeature(WindowFeatures featureId) { return Window.RequestFeature(featureId); }
		public void SetTitle(int titleId) { Title = GetString(titleId); }
		/// <summary>
		/// These three do nothing here; on Android they set finishing on an outside touch, the
		/// transition animations and the screen orientation.
		/// </summary>
		public void SetFinishOnTouchOutside(bool finish) { }
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }
		public void SetRequestedOrientation(ScreenOrientation requestedOrientation) { }

		// ---- threads

		public void RunOnUiThread(Action action) { ActivityThread.RunOnMain(action); }
		public void RunOnUiThread(Java.Lang.IRunnable action) { ActivityThread.RunOnMain(action.Run); }

		// ---- starting and finishing

		public override void StartActivity(Intent intent) { ActivityThread.StartActivity(this, intent, -1, null); }

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			ActivityThread.StartActivity(this, intent, requestCode, requestCode >= 0 ? this : null);
		}

		public void StartActivityForResult(Type activityType, int requestCode) { StartActivityForResult(new Intent(this, activityType), requestCode); }

		public void SetResult(Result resultCode) { SetResult(resultCode, null); }

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void Finish()
		{
			if (IsFinishing && Destroyed)
				return;
			IsFinishing = true;
			ActivityThread.Finish(this);
		}

		/// <summary>Finishes this activity and those beneath it in the task.</summary>
		public void FinishAffinity()
		{
			// Together the two loops finish every activity in the list, whereas Android finishes
			// only this one and those below it that share its affinity.
			foreach (var a in ActivityThread.Activities.Reverse())
			{
				a.Finish();
				if (a == this)
					break;
			}
			foreach (var a in ActivityThread.Activities)
				if (!a.IsFinishing)
					a.Finish();
		}

		public bool MoveTaskToBack(bool nonRoot)
		{
			// Here the resumed activities are only paused, none is stopped, and the result is
			// always true; on Android the task goes behind the others and its activities stop as
			// well.
			foreach (var a in ActivityThread.Activities)
				if (a.Resumed)
					ActivityThread.Post(a.PerformPause);
			return true;
		}

		// ---- keys, menus and permissions

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }

		/// <summary>The back key: a key down the activity may take, else OnBackPressed.</summary>
		internal void DispatchBack()
		{
			if (OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back)))
				return;
			if (OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)))
				return;
			OnBackPressed();
		}

		public virtual void OnBackPressed()
		{
			if (FragmentCore.PopBackStack(null, 0, true))
				return;
			Finish();
		}

		public virtual bool OnTouchEvent(MotionEvent e) { return false; }
		public virtual bool DispatchTouchEvent(MotionEvent ev) { return Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev); }

		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual bool OnNavigateUp()
		{
			var parent = GetType().GetCustomAttribute<ActivityAttribute>()?.ParentActivity;
			if (parent == null)
				return false;
			var up = new Intent(this, parent);
			up.AddFlags(ActivityFlags.ClearTop);
			StartActivity(up);
			Finish();
			return true;
		}

		/// <summary>
		/// Does nothing here; Android rebuilds the options menu, while this stub builds the menu
		/// anew on each PerformOptionsItem anyway.
		/// </summary>
		public virtual void InvalidateOptionsMenu() { }

		/// <summary>Builds the options menu as the action bar would, and selects the item with this id
		/// (the up button is always there): the activity first, then its fragments, then up
		/// navigation. False when there is no such visible, enabled item or nobody took it.</summary>
		internal bool PerformOptionsItem(int itemId)
		{
			var menu = new MenuImpl();
			OnCreateOptionsMenu(menu);
			CreateFragmentMenus(menu);
			OnPrepareOptionsMenu(menu);
			var item = menu.FindItem(itemId);
			if (item == null && itemId == Android.Resource.Id.Home)
				item = new MenuItemImpl(itemId, 0, 0);
			if (item == null || !item.IsVisible || !item.IsEnabled)
				return false;
			if (OnOptionsItemSelected(item))
				return true;
			if (SelectFragmentMenuItem(item))
				return true;
			return itemId == Android.Resource.Id.Home && NavigateUp();
		}

		internal virtual bool NavigateUp() { return OnNavigateUp(); }

		internal virtual void CreateFragmentMenus(IMenu menu) { FragmentCore.DispatchCreateOptionsMenu(menu, MenuInflater); }
		internal virtual bool SelectFragmentMenuItem(IMenuItem item) { return FragmentCore.DispatchOptionsItemSelected(item); }

		/// <summary>Every permission is granted on the stand-in phone: the result comes back at once.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			var results = permissions.Select(p => Permission.Granted).ToArray();
			ActivityThread.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		/// <summary>
		/// Always false here; Android returns true after the user has denied the permission without
		/// asking not to be asked again.
		/// </summary>
		public bool ShouldShowRequestPermissionRationale(string permission) { return false; }
	}
}
