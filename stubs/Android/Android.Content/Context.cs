// Stands in for Android.Content.Context and ContextWrapper: resources, preferences, system services,
// and the calls that start activities and services and send broadcasts, which reach the app's own
// classes through the stand-in process (Android.App.ActivityThread).
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 32768,
		MultiProcess = 4
	}

	[Flags]
	public enum Bind
	{
		None = 0,
		AutoCreate = 1,
		DebugUnbind = 2,
		NotForeground = 4
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string BluetoothService = "bluetooth";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string KeyguardService = "keyguard";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string TelephonyService = "phone";
		public const string VibratorService = "vibrator";
		public const string WindowService = "window";

		protected Context() { }
		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual Context ApplicationContext { get { return ActivityThread.AppContext; } }
		public virtual Resources Resources { get { return Resources.Shared; } }
		public virtual AssetManager Assets { get { return AssetManager.Shared; } }
		public virtual string PackageName { get { return ActivityThread.PackageName; } }
		public virtual PackageManager PackageManager { get { return PackageManager.Shared; } }
		public virtual ContentResolver ContentResolver { get { return ContentResolver.Shared; } }
		public virtual ApplicationInfo ApplicationInfo { get { return PackageManager.Shared.AppInfo; } }
		public virtual Resources.Theme Theme { get { return Resources.Theme.Shared; } }
		public virtual Looper MainLooper { get { return Looper.MainLooper; } }
		public virtual Java.IO.File FilesDir { get { return new Java.IO.File(ActivityThread.Folder("files")); } }
		public virtual Java.IO.File CacheDir { get { return new Java.IO.File(ActivityThread.Folder("cache")); } }

		public virtual Java.IO.File GetExternalFilesDir(string type)
		{
			return new Java.IO.File(ActivityThread.Folder(System.IO.Path.Combine("external", "Android", "data", PackageName, "files", type ?? "")));
		}

		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }
		public string GetText(int resId) { return Resources.GetText(resId); }
		public Java.Lang.ICharSequence GetTextFormatted(int resId) { return new Java.Lang.String(Resources.GetText(resId)); }
		public Android.Graphics.Color GetColor(int id) { return Resources.GetColor(id); }
		public Android.Graphics.Drawables.Drawable GetDrawable(int id) { return Resources.GetDrawable(id); }

		public TypedArray ObtainStyledAttributes(int[] attrs) { return Theme.ObtainStyledAttributes(attrs); }
		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) { return Theme.ObtainStyledAttributes(set, attrs, 0, 0); }
		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) { return Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes); }

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			// The mode is ignored here.
			return SharedPreferences.Get(name);
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			return ActivityThread.GetSystemService(this, name);
		}

		/// <summary>Every permission the app asks for is granted on the stand-in phone.</summary>
		public virtual Permission CheckSelfPermission(string permission) { return Permission.Granted; }
		public virtual Permission CheckCallingOrSelfPermission(string permission) { return Permission.Granted; }

		public virtual void StartActivity(Intent intent) { ActivityThread.StartActivity(this, intent, -1, null); }
		/// <summary>
		/// The options bundle is ignored here.
		/// </summary>
		public virtual void StartActivity(Intent intent, Bundle options) { StartActivity(intent); }
		public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

		public virtual ComponentName StartService(Intent service) { return ActivityThread.StartService(this, service); }
		public virtual bool StopService(Intent service) { return ActivityThread.StopService(service); }
		public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) { return ActivityThread.BindService(this, service, conn, flags); }
		public virtual void UnbindService(IServiceConnection conn) { ActivityThread.UnbindService(conn); }

		public virtual void SendBroadcast(Intent intent) { ActivityThread.SendBroadcast(this, intent); }
		/// <summary>
		/// The receiver permission is ignored here, so every matching receiver gets the intent.
		/// </summary>
		public virtual void SendBroadcast(Intent intent, string receiverPermission) { SendBroadcast(intent); }

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			return ActivityThread.RegisterReceiver(this, receiver, filter);
		}

		/// <summary>The receiver runs on the given handler's thread (the main thread when null).</summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, string broadcastPermission, Handler scheduler)
		{
			// broadcastPermission is ignored here.
			return ActivityThread.RegisterReceiver(this, receiver, filter, scheduler);
		}

		public virtual void UnregisterReceiver(BroadcastReceiver receiver)
		{
			ActivityThread.UnregisterReceiver(receiver);
		}

		public virtual System.IO.Stream OpenFileInput(string name)
		{
			return System.IO.File.OpenRead(System.IO.Path.Combine(FilesDir.AbsolutePath, name));
		}

		public virtual System.IO.Stream OpenFileOutput(string name, FileCreationMode mode)
		{
			var path = System.IO.Path.Combine(FilesDir.AbsolutePath, name);
			return new System.IO.FileStream(path, mode == FileCreationMode.Append ? System.IO.FileMode.Append : System.IO.FileMode.Create);
		}

		public virtual bool DeleteFile(string name)
		{
			var path = System.IO.Path.Combine(FilesDir.AbsolutePath, name);
			if (!System.IO.File.Exists(path))
				return false;
			System.IO.File.Delete(path);
			return true;
		}
	}

	/// <summary>
	/// Unlike Android's ContextWrapper, this forwards nothing to the base context. Resources,
	/// package name, services and the rest come from the shared Context members whatever base is
	/// attached.
	/// </summary>
	public class ContextWrapper : Context
	{
		Context _base;

		public ContextWrapper() { }
		public ContextWrapper(Context baseContext) { _base = baseContext; }
		protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context BaseContext { get { return _base; } }

		/// <summary>
		/// Android throws when a base context is already set. Here a second call replaces it.
		/// </summary>
		protected virtual void AttachBaseContext(Context @base) { _base = @base; }

		internal void AttachBase(Context @base) { AttachBaseContext(@base); }
	}
}
