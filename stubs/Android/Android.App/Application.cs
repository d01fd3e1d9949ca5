// Stands in for Android.App.Application and Service/IntentService: the application object
// (Application.Context), its activity lifecycle callbacks, and services that the stand-in process
// creates, starts, binds and stops.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public class Application : ContextWrapper
	{
		public interface IActivityLifecycleCallbacks : IJavaObject
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}

		readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

		public Application() { }
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The application's context: the app's Application object once the host made it.</summary>
		public static Context Context { get { return ActivityThread.AppContext; } }

		public override Context ApplicationContext { get { return this; } }

		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }
		public virtual void OnLowMemory() { }
		public virtual void OnTrimMemory(TrimMemory level) { }

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			lock (_callbacks) _callbacks.Add(callback);
		}

		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			lock (_callbacks) _callbacks.Remove(callback);
		}

		internal void DispatchLifecycle(Action<IActivityLifecycleCallbacks> call)
		{
			IActivityLifecycleCallbacks[] callbacks;
			lock (_callbacks)
				callbacks = _callbacks.ToArray();
			foreach (var c in callbacks)
				call(c);
		}
	}

	public enum TrimMemory
	{
		Complete = 80,
		Moderate = 60,
		Background = 40,
		UiHidden = 20,
		RunningCritical = 15,
		RunningLow = 10,
		RunningModerate = 5
	}

	public enum StartCommandResult
	{
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2
	}

	public enum StopForegroundFlags
	{
		Remove = 1,
		Detach = 2
	}

	public abstract class Service : ContextWrapper
	{
		protected Service() { }
		protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal int LastStartId;
		internal bool StartRequested;
		internal IBinder Binder;

		public Application Application { get; private set; }

		internal void AttachService(Application application)
		{
			Application = application;
			AttachBase(application);
		}

		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) { return StartCommandResult.Sticky; }
		public abstract IBinder OnBind(Intent intent);
		public virtual bool OnUnbind(Intent intent) { return false; }
		public virtual void OnRebind(Intent intent) { }
		public virtual void OnDestroy() { }
		public virtual void OnTaskRemoved(Intent rootIntent) { }
		public virtual void OnLowMemory() { }

		int _foregroundId;

		/// <summary>A foreground service shows its notification in the stand-in's notification list.</summary>
		public void StartForeground(int id, Notification notification)
		{
			_foregroundId = id;
			NotificationManager.Shared.Notify(id, notification);
		}

		/// <summary>Out of the foreground; its notification is taken down when asked.</summary>
		public void StopForeground(bool removeNotification)
		{
			if (removeNotification)
				NotificationManager.Shared.Cancel(_foregroundId);
		}

		/// <summary>
		/// This does nothing in this stub, so StopForegroundFlags.Remove leaves the foreground
		/// notification shown. Android takes the notification down when this flag is given.
		/// </summary>
		public void StopForeground(StopForegroundFlags flags) { }

		public void StopSelf() { ActivityThread.Post(() => ActivityThread.StopService(this)); }

		public void StopSelf(int startId)
		{
			ActivityThread.Post(() =>
			{
				if (startId == LastStartId)
					ActivityThread.StopService(this);
			});
		}

		public bool StopSelfResult(int startId)
		{
			if (startId != LastStartId)
				return false;
			StopSelf();
			return true;
		}
	}

	/// <summary>Handles each start request on its own worker thread, in order, then stops.</summary>
	public abstract class IntentService : Service
	{
		readonly string _name;
		HandlerThread _thread;
		Handler _handler;

		protected IntentService() : this("IntentService") { }
		protected IntentService(string name) { _name = name; }
		protected IntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _name = "IntentService"; }

		public override void OnCreate()
		{
			base.OnCreate();
			_thread = new HandlerThread("IntentService[" + _name + "]");
			_thread.Start();
			_handler = new Handler(_thread.Looper);
		}

		public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			_handler.Post(() =>
			{
				OnHandleIntent(intent);
				StopSelf(startId);
			});
			return StartCommandResult.NotSticky;
		}

		public override void OnDestroy()
		{
			_thread.Quit();
		}

		public override IBinder OnBind(Intent intent) { return null; }

		protected abstract void OnHandleIntent(Intent intent);
	}
}
