// Part of the Android.App stand-in: the app's process (Android's ActivityThread and activity manager in
// one). It keeps the task's activity stack, the running services and registered receivers, runs every
// lifecycle call on the main looper, and finds the app's classes that an intent names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Util;

namespace Android.App
{
	internal static class ActivityThread
	{
		static readonly object _lock = new object();
		static string _dataDirectory;
		static Handler _main;
		static Application _defaultApplication;

		static readonly List<Activity> _activities = new List<Activity>();
		static readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
		static readonly List<Binding> _bindings = new List<Binding>();
		static readonly List<Registration> _receivers = new List<Registration>();
		static readonly Dictionary<string, Java.Lang.Object> _systemServices = new Dictionary<string, Java.Lang.Object>();

		sealed class Binding
		{
			public IServiceConnection Connection;
			public Service Service;
			public Intent Intent;
		}

		sealed class Registration
		{
			public BroadcastReceiver Receiver;
			public IntentFilter Filter;
			public Context Context;
			public Handler Scheduler;
		}

		internal static string PackageName = "androidapp";
		internal static string VersionName = "1.0";
		internal static int VersionCode = 1;
		internal static int LabelRes;
		internal static Application Application;

		internal static string DataDirectory
		{
			get { return _dataDirectory ?? Path.Combine(Path.GetTempPath(), "android-standin", PackageName); }
			set { _dataDirectory = value; SharedPreferences.Reset(); }
		}

		/// <summary>A folder under the app's data folder, created when missing.</summary>
		internal static string Folder(string relative)
		{
			var path = Path.Combine(DataDirectory, relative);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>The application object (a plain Application until the host creates the app's).</summary>
		internal static Context AppContext
		{
			get
			{
				if (Application != null)
					return Application;
				lock (_lock)
					return _defaultApplication ?? (_defaultApplication = new Application());
			}
		}

		internal static Handler Main
		{
			get
			{
				lock (_lock)
					return _main ?? (_main = new Handler(Looper.MainLooper));
			}
		}

		internal static bool OnMainThread { get { return Looper.MyLooper() == Looper.MainLooper; } }

		internal static void RunOnMain(Action action)
		{
			if (OnMainThread)
				action();
			else
				Main.Post(action);
		}

		internal static void Post(Action action) { Main.Post(action); }

		// ---- the app's classes

		static Type[] _types;
		static int _assemblyCount;

		/// <summary>Every class of the loaded assemblies that use the stand-in (the app and the stand-in).</summary>
		internal static IEnumerable<Type> Types
		{
			get
			{
				var assemblies = AppDomain.CurrentDomain.GetAssemblies();
				lock (_lock)
				{
					if (_types == null || _assemblyCount != assemblies.Length)
					{
						var me = typeof(ActivityThread).Assembly;
						_types = assemblies
							.Where(a => a == me || a.GetReferencedAssemblies().Any(r => r.Name == me.GetName().Name))
							.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
							.Where(t => t.IsClass && !t.IsAbstract)
							.ToArray();
						_assemblyCount = assemblies.Length;
					}
					return _types;
				}
			}
		}

		static string[] FilterActions(Type t)
		{
			return t.GetCustomAttributes<IntentFilterAttribute>(false).SelectMany(f => f.Actions ?? new string[0]).ToArray();
		}

		/// <summary>The class an intent names: its component, or the one class of that kind whose
		/// [IntentFilter] takes its action.</summary>
		internal static Type Resolve(Intent intent, Type kind)
		{
			if (intent.Component != null)
			{
				var type = intent.Component.Type ?? Types.FirstOrDefault(t => t.FullName == intent.Component.ClassName || ComponentNameOf(t) == intent.Component.ClassName);
				return type != null && kind.IsAssignableFrom(type) ? type : null;
			}
			if (intent.Action == null)
				return null;
			return Types.FirstOrDefault(t => kind.IsAssignableFrom(t) && FilterActions(t).Contains(intent.Action));
		}

		static string ComponentNameOf(Type t)
		{
			var a = t.GetCustomAttribute<ActivityAttribute>();
			if (a != null && a.Name != null) return a.Name;
			var s = t.GetCustomAttribute<ServiceAttribute>();
			if (s != null && s.Name != null) return s.Name;
			var r = t.GetCustomAttribute<Android.Content.BroadcastReceiverAttribute>();
			return r != null ? r.Name : null;
		}

		internal static Type ResolveActivity(Intent intent) { return Resolve(intent, typeof(Activity)); }

		internal static Type LauncherActivity
		{
			get { return Types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() is ActivityAttribute a && a.MainLauncher); }
		}

		internal static T Create<T>(Type type) where T : class
		{
			return (T)Activator.CreateInstance(type, true);
		}

		// ---- activities

		internal static Activity TopActivity
		{
			get { lock (_lock) return _activities.LastOrDefault(a => !a.IsFinishing) ?? _activities.LastOrDefault(); }
		}

		internal static Activity[] Activities
		{
			get { lock (_lock) return _activities.ToArray(); }
		}

		static readonly List<Intent> _sentOut = new List<Intent>();

		/// <summary>The intents sent to activities outside the app since the last call.</summary>
		internal static Intent[] TakeSentOut()
		{
			lock (_lock)
			{
				var r = _sentOut.ToArray();
				_sentOut.Clear();
				return r;
			}
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode, Activity caller)
		{
			intent = new Intent(intent);
			Post(() => LaunchActivity(intent, requestCode, caller));
		}

		static void LaunchActivity(Intent intent, int requestCode, Activity caller)
		{
			var type = ResolveActivity(intent);
			if (type == null)
			{
				// An intent that no class of the app takes never throws here: it is logged, kept
				// for TakeSentOut and answered with Result.Canceled when a result was asked for.
				// Android instead throws ActivityNotFoundException when no activity on the device
				// handles the intent.
				Log.Info("ActivityManager", "No activity of the app takes " + intent + "; it would open outside the app");
				lock (_lock)
					_sentOut.Add(intent);
				if (requestCode >= 0 && caller != null)
					caller.DeliverResult(requestCode, Result.Canceled, null);
				return;
			}
			var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
			bool singleTop = mode != Android.Content.PM.LaunchMode.Multiple || (intent.Flags & ActivityFlags.SingleTop) != 0;
			bool clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0 || mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance;
			var top = TopActivity;
			Activity existing;
			lock (_lock)
				existing = _activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);

			if (existing != null && (clearTop || (existing == top && singleTop)))
			{
				Activity[] above;
				lock (_lock)
					above = _activities.Skip(_activities.IndexOf(existing) + 1).ToArray();
				if (singleTop)
				{
					if (above.Length == 0)
					{
						bool resumed = existing.Resumed;
						if (resumed)
							existing.PerformPause();
						existing.PerformNewIntent(intent);
						if (resumed)
							existing.PerformResume();
						return;
					}
					above.Last().PerformPause();
					existing.PerformNewIntent(intent);
					existing.PerformRestart();
					foreach (var a in above.Reverse())
						Remove(a);
					return;
				}
				foreach (var a in above.Reverse())
					a.IsFinishing = true;
				existing.IsFinishing = true;
				top = existing;
				Create(type, intent, requestCode, caller, top, above.Concat(new[] { existing }).ToArray());
				return;
			}
			Create(type, intent, requestCode, caller, top, new Activity[0]);
		}

		static void Create(Type type, Intent intent, int requestCode, Activity caller, Activity previous, Activity[] replaced)
		{
			var shown = replaced.Length > 0 ? replaced.Last() : previous;
			// The activity in front pauses first, also one that is finishing (it started this one).
			foreach (var resumed in Activities.Where(a => a.Resumed))
				resumed.PerformPause();
			var activity = Create<Activity>(type);
			activity.AttachActivity(Application ?? (Application)AppContext, intent, caller, requestCode);
			lock (_lock)
				_activities.Add(activity);
			activity.PerformCreate(null);
			if (activity.IsFinishing)
			{
				Remove(activity);
				if (shown != null && !shown.IsFinishing)
					shown.PerformResume();
				return;
			}
			activity.PerformStart();
			activity.PerformResume();
			foreach (var a in replaced.Reverse())
				Remove(a);
			if (shown != null && !shown.IsFinishing && shown.Started)
			{
				shown.PerformSaveInstanceState(new Bundle());
				shown.PerformStop();
			}
		}

		/// <summary>Ends an activity; when it was on top, the one beneath comes back and gets its result.</summary>
		internal static void Finish(Activity activity)
		{
			Post(() =>
			{
				if (activity.Destroyed)
					return;
				bool wasTop;
				lock (_lock)
					wasTop = _activities.LastOrDefault() == activity;
				if (activity.Resumed)
					activity.PerformPause();
				lock (_lock)
					_activities.Remove(activity);
				var next = wasTop ? TopActivity : null;
				if (next != null)
					next.PerformRestartIfStopped();
				var caller = activity.Caller;
				if (activity.RequestCode >= 0 && caller != null && !caller.Destroyed)
					caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
				if (next != null && !next.Resumed)
					next.PerformResume();
				Destroy(activity);
			});
		}

		static void Remove(Activity activity)
		{
			if (activity.Resumed)
				activity.PerformPause();
			lock (_lock)
				_activities.Remove(activity);
			Destroy(activity);
		}

		static void Destroy(Activity activity)
		{
			if (activity.Started)
				activity.PerformStop();
			if (!activity.Destroyed)
				activity.PerformDestroy();
		}

		// ---- services

		internal static ComponentName StartService(Context context, Intent intent)
		{
			var type = Resolve(intent, typeof(Service));
			if (type == null)
			{
				Log.Warn("ActivityManager", "Unable to start service " + intent + ": not found");
				return null;
			}
			intent = new Intent(intent);
			Post(() =>
			{
				var service = GetService(type, true);
				service.StartRequested = true;
				service.OnStartCommand(intent, 0, ++service.LastStartId);
			});
			return new ComponentName(context, type);
		}

		static Service GetService(Type type, bool create)
		{
			Service service;
			lock (_lock)
				_services.TryGetValue(type, out service);
			if (service == null && create)
			{
				service = Create<Service>(type);
				service.AttachService(Application ?? (Application)AppContext);
				lock (_lock)
					_services[type] = service;
				service.OnCreate();
			}
			return service;
		}

		/// <summary>Runs work on the app's service that takes an intent (created when not running), on
		/// the main looper, as the system does for a service it calls; false when no service takes it.</summary>
		internal static bool WithService(Intent intent, Action<Service> work)
		{
			var type = Resolve(intent, typeof(Service));
			if (type == null)
				return false;
			Post(() => work(GetService(type, true)));
			return true;
		}

		internal static bool StopService(Intent intent)
		{
			var type = Resolve(intent, typeof(Service));
			if (type == null)
				return false;
			Service service;
			lock (_lock)
				_services.TryGetValue(type, out service);
			if (service == null)
				return false;
			Post(() => StopService(service));
			return true;
		}

		/// <summary>A started service stops when asked, unless it is still bound.</summary>
		internal static void StopService(Service service)
		{
			service.StartRequested = false;
			bool bound;
			lock (_lock)
				bound = _bindings.Any(b => b.Service == service);
			if (!bound)
				DestroyService(service);
		}

		static void DestroyService(Service service)
		{
			lock (_lock)
			{
				Service current;
				if (!_services.TryGetValue(service.GetType(), out current) || current != service)
					return;
				_services.Remove(service.GetType());
			}
			service.OnDestroy();
		}

		internal static bool BindService(Context context, Intent intent, IServiceConnection connection, Bind flags)
		{
			var type = Resolve(intent, typeof(Service));
			if (type == null)
				return false;
			intent = new Intent(intent);
			Post(() =>
			{
				// Flags other than Bind.AutoCreate are ignored. Without AutoCreate and with no
				// running service, the binding is dropped here even though BindService still
				// returned true. Android keeps such a binding and connects it once the service is
				// started.
				var service = GetService(type, (flags & Bind.AutoCreate) != 0);
				if (service == null)
					return;
				lock (_lock)
					_bindings.Add(new Binding { Connection = connection, Service = service, Intent = intent });
				// The binder is made once per service and kept after the last unbind, and OnRebind
				// is never called. Android calls onRebind on a new binding when onUnbind returned
				// true; here the value OnUnbind returns is ignored.
				if (service.Binder == null)
					service.Binder = service.OnBind(intent);
				if (service.Binder != null)
					connection.OnServiceConnected(new ComponentName(context, type), service.Binder);
			});
			return true;
		}

		internal static void UnbindService(IServiceConnection connection)
		{
			Binding binding;
			lock (_lock)
			{
				binding = _bindings.FirstOrDefault(b => b.Connection == connection);
				if (binding == null)
					throw new Java.Lang.IllegalArgumentException("Service not registered: " + connection);
				_bindings.Remove(binding);
			}
			Post(() =>
			{
				bool stillBound;
				lock (_lock)
					stillBound = _bindings.Any(b => b.Service == binding.Service);
				if (stillBound)
					return;
				binding.Service.OnUnbind(binding.Intent);
				if (!binding.Service.StartRequested)
					DestroyService(binding.Service);
			});
		}

		internal static Service[] Services
		{
			get { lock (_lock) return _services.Values.ToArray(); }
		}

		// ---- broadcasts

		internal static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, Handler scheduler = null)
		{
			if (receiver == null)
				return null;
			lock (_lock)
				_receivers.Add(new Registration { Receiver = receiver, Filter = filter, Context = context, Scheduler = scheduler });
			// This always returns null because this stub keeps no sticky broadcasts. Android
			// returns the current sticky intent that matches the filter, including when the
			// receiver is null.
			return null;
		}

		internal static void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (_lock)
			{
				if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
			}
		}

		/// <summary>Delivers to the receivers registered for the action and to the app's receiver classes
		/// whose [IntentFilter] takes it (or the one class the intent names), on the main looper; a
		/// receiver registered with a handler of its own gets it on that handler's looper, matched when
		/// sent, so broadcasts reach it in the order sent also while the main thread is busy.</summary>
		internal static void SendBroadcast(Context context, Intent intent)
		{
			intent = new Intent(intent);
			if (intent.Component == null)
			{
				Registration[] scheduled;
				lock (_lock)
					scheduled = _receivers.Where(r => r.Scheduler != null && r.Filter != null && r.Filter.Matches(intent)).ToArray();
				foreach (var r in scheduled)
				{
					var reg = r;
					r.Scheduler.Post(() =>
					{
						lock (_lock)
							if (!_receivers.Contains(reg))
								return;
						reg.Receiver.OnReceive(reg.Context, intent);
					});
				}
			}
			Post(() =>
			{
				if (intent.Component != null)
				{
					var type = Resolve(intent, typeof(BroadcastReceiver));
					if (type != null)
						Create<BroadcastReceiver>(type).OnReceive(AppContext, intent);
					return;
				}
				Registration[] targets;
				lock (_lock)
					targets = _receivers.Where(r => r.Scheduler == null && r.Filter != null && r.Filter.Matches(intent)).ToArray();
				foreach (var r in targets)
				{
					lock (_lock)
						if (!_receivers.Contains(r))
							continue;
					r.Receiver.OnReceive(r.Context, intent);
				}
				foreach (var type in Types.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<Android.Content.BroadcastReceiverAttribute>() != null && FilterActions(t).Contains(intent.Action)))
					Create<BroadcastReceiver>(type).OnReceive(AppContext, intent);
			});
		}

		// ---- system services

		internal static Java.Lang.Object GetSystemService(Context context, string name)
		{
			if (name == Context.LayoutInflaterService)
				return Android.Views.LayoutInflater.From(context);
			lock (_lock)
			{
				Java.Lang.Object service;
				if (_systemServices.TryGetValue(name, out service))
					return service;
				service = SystemServices.Create(name);
				if (service != null)
					_systemServices[name] = service;
				return service;
			}
		}
	}
}
