// The stand-in's own entry point (no Android counterpart): what the phone does around the app. The host
// configures it (the app's Resource class, its Resources folder, a data folder), launches the app's
// Application and launcher activity, and acts as the user: tap, type, move a seek bar, drag, press back,
// choose a menu item, read the screen (with a map's markers and the views' content descriptions), follow
// a link, press a button of the app's widget or notification; and as the phone: its position, detected
// activity, beacons in range, system broadcasts, messages from the watch, an aid's battery level. It reports the intents the app sends out of the app. Everything runs on the
// main looper; each action waits until the work it posted has run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public static class Device
	{
		static readonly List<Exception> _crashes = new List<Exception>();

		static Device()
		{
			Looper.UncaughtException += e =>
			{
				lock (_crashes)
					_crashes.Add(e);
				Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main\n" + e);
			};
		}

		/// <summary>Sets the app's Resource designer class, its Resources folder, the folder the app's
		/// data (preferences, files, databases) is kept in, and its package name (the manifest's, when
		/// one is beside the Resources folder).</summary>
		public static void Configure(Type resourceClass, string resourceDirectory, string dataDirectory, string packageName)
		{
			if (packageName != null)
				ActivityThread.PackageName = packageName;
			ResourceTable.Configure(resourceClass, resourceDirectory);
			if (dataDirectory != null)
				ActivityThread.DataDirectory = dataDirectory;
			// The package and the application's label as the manifest beside the Resources folder names them.
			var manifest = resourceDirectory == null ? null : System.IO.Path.Combine(resourceDirectory, "..", "Properties", "AndroidManifest.xml");
			if (manifest != null && System.IO.File.Exists(manifest))
			{
				var root = XDocument.Load(manifest).Root;
				ActivityThread.PackageName = (string)root.Attribute("package") ?? ActivityThread.PackageName;
				ActivityThread.LabelRes = ResourceTable.ParseReference((string)root.Element("application")?.Attribute(XName.Get("label", "http://schemas.android.com/apk/res/android")));
			}
			// Xamarin's Personal folder is the app's files folder.
			System.Environment.SetEnvironmentVariable("HOME", ActivityThread.Folder("files"));
			// .NET on Linux takes Personal from XDG_DOCUMENTS_DIR (else HOME/Documents, "" when missing).
			System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", ActivityThread.Folder("files"));
			// As in a debug build on the phone, debug output and failed asserts go to the log and the app
			// goes on (installed once: threads that trace share the listeners).
			var listeners = System.Diagnostics.Trace.Listeners;
			if (!listeners.OfType<LogTraceListener>().Any())
			{
				foreach (var d in listeners.OfType<System.Diagnostics.DefaultTraceListener>())
					d.AssertUiEnabled = false;
				listeners.Add(new LogTraceListener());
			}
		}

		sealed class LogTraceListener : System.Diagnostics.TraceListener
		{
			public override void Write(string message) { WriteLine(message); }
			public override void WriteLine(string message) { Android.Util.Log.Debug("mono", message); }
			public override void Fail(string message, string detailMessage)
			{
				Android.Util.Log.Error("mono", "Assertion failed: " + message + (string.IsNullOrEmpty(detailMessage) ? "" : " " + detailMessage) + "\n" + System.Environment.StackTrace);
			}
		}

		/// <summary>Pairs a hearing aid with the phone, as the user does in the Bluetooth settings, and
		/// switches it on in range (a stand-in aid: the first of two paired is a left aid, the second its
		/// right partner); a null address unpairs every device.</summary>
		public static void PairDevice(string address, string name)
		{
			var aid = address == null ? null : Com.Zenrovio.Bledevice.StandInAid.PutInRange(address, name);
			Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Pair(address, name);
			if (aid != null)
				Com.Zenrovio.Bledevice.Scan.BLEScanService.Report(aid);
			else
				foreach (var connected in Com.Zenrovio.Bledevice.StandInAid.RemoveAll())
					Com.Zenrovio.Bledevice.BluetoothLeService.Broadcast(Com.Zenrovio.Bledevice.BluetoothLeService.ActionGattDisconnected, connected);
			WaitIdle();
		}

		/// <summary>Takes a paired aid out of range (switched off): a connection to it drops.</summary>
		public static void TakeAway(string address)
		{
			if (Com.Zenrovio.Bledevice.StandInAid.TakeAway(address))
				Com.Zenrovio.Bledevice.BluetoothLeService.Broadcast(Com.Zenrovio.Bledevice.BluetoothLeService.ActionGattDisconnected, address);
			WaitIdle();
		}

		/// <summary>A paired aid's battery level (of 10) changes: an app that listens to it is told.</summary>
		public static void Battery(string address, int level)
		{
			var aid = Com.Zenrovio.Bledevice.StandInAid.Find(address);
			if (aid == null)
				throw new ArgumentException("No aid at " + address + " was paired");
			if (level < 0 || level > 255)
				throw new ArgumentException("A battery level is a byte (0-255)");
			var notify = aid.SetBatteryLevel((byte)level);
			if (notify != null)
				Com.Zenrovio.Bledevice.BluetoothLeService.Broadcast(Com.Zenrovio.Bledevice.BluetoothLeService.ActionCharUpdated, address, Com.Zenrovio.Bledevice.StandInAid.BatteryLevel, notify);
			WaitIdle();
		}

		/// <summary>Where the phone's log lines go.</summary>
		public static System.IO.TextWriter LogWriter
		{
			get { return Android.Util.Log.Writer; }
			set { Android.Util.Log.Writer = value; }
		}

		/// <summary>The exceptions the app's main-thread work threw since the last call.</summary>
		public static Exception[] TakeCrashes()
		{
			lock (_crashes)
			{
				var r = _crashes.ToArray();
				_crashes.Clear();
				return r;
			}
		}

		/// <summary>The texts of toasts shown since the last call.</summary>
		public static string[] TakeToasts() { return Toast.TakeShown(); }

		/// <summary>The app's launcher activity ([Activity(MainLauncher = true)]), or null.</summary>
		public static Type LauncherActivity { get { return ActivityThread.LauncherActivity; } }

		public static Activity CurrentActivity { get { return ActivityThread.TopActivity; } }

		/// <summary>Runs work on the main thread and waits for it and the work it posts.</summary>
		public static T Run<T>(Func<T> work)
		{
			T result = default(T);
			Exception error = null;
			var done = new ManualResetEventSlim();
			ActivityThread.Main.Post(() =>
			{
				try { result = work(); }
				catch (Exception e) { error = e; }
				finally { done.Set(); }
			});
			done.Wait();
			WaitIdle();
			if (error != null)
				throw new TargetInvocationException(error);
			return result;
		}

		public static void Run(Action work) { Run(() => { work(); return 0; }); }

		/// <summary>Waits until the main looper has nothing due soon (false after the timeout).</summary>
		public static bool WaitIdle()
		{
			return Looper.MainLooper.WaitIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(5));
		}

		/// <summary>Starts the app as Android does: makes the Application (with the
		/// (IntPtr, JniHandleOwnership) constructor Xamarin uses, else the default one) and runs its
		/// OnCreate, then starts the launcher activity if there is one.</summary>
		public static Application Launch(Type applicationType)
		{
			MapNativeLibraries(applicationType.Assembly);
			var app = Run(() =>
			{
				var ctor = applicationType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
				var instance = (Application)(ctor != null
					? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
					: Activator.CreateInstance(applicationType, true));
				ActivityThread.Application = instance;
				instance.OnCreate();
				return instance;
			});
			var launcher = LauncherActivity;
			if (launcher != null)
				StartActivity(launcher);
			return app;
		}

		public static void StartActivity(Type activityType)
		{
			Run(() =>
			{
				var intent = new Intent(ActivityThread.AppContext, activityType);
				intent.SetAction(Intent.ActionMain);
				intent.AddCategory(Intent.CategoryLauncher);
				intent.AddFlags(ActivityFlags.NewTask);
				ActivityThread.AppContext.StartActivity(intent);
			});
		}

		/// <summary>Mono.Android ships SQLite as libsqlite3_xamarin.so; here that name is the bundled
		/// e_sqlite3 (the one SQLitePCL uses).</summary>
		static void MapNativeLibraries(Assembly app)
		{
			try
			{
				NativeLibrary.SetDllImportResolver(app, (name, assembly, path) =>
					name == "libsqlite3_xamarin.so" ? NativeLibrary.Load("e_sqlite3", typeof(SQLitePCL.raw).Assembly, null) : IntPtr.Zero);
			}
			catch (InvalidOperationException)
			{
				// A resolver was set already.
			}
		}

		// ---- the screen

		/// <summary>The windows on screen, bottom first: the top activity's, overlays, then dialogs.</summary>
		static IEnumerable<View> Windows()
		{
			var activity = ActivityThread.TopActivity;
			if (activity != null && !activity.Destroyed)
				yield return activity.Window.DecorView;
			foreach (var v in WindowManagerImpl.Instance.Views)
				yield return v;
			foreach (var d in ShownDialogs())
				yield return d.Window.DecorView;
		}

		/// <summary>The dialogs on screen: a dialog of an activity that is not on top stays in that
		/// activity's window, out of sight until it comes back.</summary>
		static IEnumerable<Dialog> ShownDialogs()
		{
			var activity = ActivityThread.TopActivity;
			return Dialog.Showing.Where(d => !(d.Context is Activity owner) || owner == activity);
		}

		static bool Shown(View v)
		{
			if (v.Visibility != ViewStates.Visible)
				return false;
			for (var c = v; c.Parent is ViewGroup p; c = p)
				if (!p.IsChildShown(c) || p.Visibility != ViewStates.Visible)
					return false;
			return true;
		}

		static IEnumerable<View> Descendants(View root)
		{
			yield return root;
			if (root is ViewGroup g)
				foreach (var c in g.Children.ToArray())
					foreach (var d in Descendants(c))
						yield return d;
		}

		static string IdName(View v)
		{
			ResourceTable.Entry e;
			if (v.Id > 0 && ResourceTable.TryGetEntry(v.Id, out e) && e.Type == "id")
				return e.Platform ? "android:" + e.Name.ToLowerInvariant() : e.Name;
			return null;
		}

		static string Text(View v)
		{
			switch (v)
			{
				case Android.Webkit.WebView w: return w.Url;
				case TextView t: return t.Text;
				default: return null;
			}
		}

		/// <summary>The shown view the user means by a name: an id name (the app's, then the platform's),
		/// else a tag, else a text; the topmost window first. "name#n" is the n-th (from 1) of the views
		/// the name fits.</summary>
		public static View FindView(string name)
		{
			var shown = Windows().Reverse().SelectMany(w => Descendants(w)).Where(Shown).ToList();
			var found = Named(shown, name).FirstOrDefault();
			int hash = name.LastIndexOf('#'), n;
			if (found == null && hash > 0 && int.TryParse(name.Substring(hash + 1), out n) && n >= 1)
				found = Named(shown, name.Substring(0, hash)).Skip(n - 1).FirstOrDefault();
			return found;
		}

		static List<View> Named(List<View> shown, string name)
		{
			bool IdIs(View v, StringComparison c)
			{
				var id = IdName(v);
				return id != null && (string.Equals(id, name, c) || string.Equals(id, "android:" + name, c));
			}
			var fits = new Func<View, bool>[]
			{
				v => IdIs(v, StringComparison.Ordinal),
				v => IdIs(v, StringComparison.OrdinalIgnoreCase),
				v => v.Tag != null && v.Tag.ToString() == name,
				v => Text(v) == name
			};
			return fits.Select(f => shown.Where(f).ToList()).FirstOrDefault(m => m.Count > 0) ?? new List<View>();
		}

		static View Require(string name)
		{
			var v = FindView(name);
			if (v == null)
				throw new ArgumentException("No view '" + name + "' on screen");
			return v;
		}

		/// <summary>The screen as a tree: each shown view with its id name, text and state.</summary>
		public static string Screen()
		{
			return Run(() =>
			{
				var sb = new StringBuilder();
				var activity = ActivityThread.TopActivity;
				if (activity == null || activity.Destroyed)
					sb.AppendLine("(no activity: the app is not showing)");
				foreach (var w in Windows())
				{
					var dialog = Dialog.Showing.FirstOrDefault(d => d.Window.DecorView == w);
					sb.AppendLine(dialog != null ? "== dialog " + dialog.GetType().Name : w == activity?.Window.DecorView ? "== " + activity.GetType().FullName : "== overlay");
					Describe(sb, w, 0);
				}
				foreach (var n in NotificationManager.Shared.Posted)
					sb.AppendLine("notification " + n.Key + ": " + (n.Value.ContentText ?? n.Value.ContentTitle ?? ""));
				return sb.ToString();
			});
		}

		static void Describe(StringBuilder sb, View v, int depth)
		{
			if (!v.Visibility.Equals(ViewStates.Visible))
				return;
			var line = new StringBuilder(new string(' ', depth * 2)).Append(v.GetType().Name);
			var id = IdName(v);
			if (id != null)
				line.Append(" #").Append(id);
			var text = Text(v);
			if (!string.IsNullOrEmpty(text))
				line.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			if (!string.IsNullOrEmpty(v.ContentDescription) && v.ContentDescription != text)
				line.Append(" desc=\"").Append(v.ContentDescription).Append('"');
			if (v is TextView tv && string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(tv.Hint))
				line.Append(" hint=\"").Append(tv.Hint).Append('"');
			if (v is ICheckable c)
				line.Append(c.Checked ? " [on]" : " [off]");
			if (v is ProgressBar p && !p.Indeterminate)
				line.Append(" progress=").Append(p.Progress).Append('/').Append(p.Max);
			if (!v.Enabled)
				line.Append(" [disabled]");
			if (v.Tag != null && !(v.Tag is Java.Lang.JavaObjectWrapper))
				line.Append(" tag=").Append(v.Tag);
			if (v is Android.Gms.Maps.MapView map)
				foreach (var m in map.Map.Markers.Where(m => m.Visible))
					line.Append(" marker ").Append(m.Position.Latitude).Append(',').Append(m.Position.Longitude).Append(m.Title != null ? " \"" + m.Title + "\"" : "");
			sb.AppendLine(line.ToString());
			if (v is ViewGroup g)
				foreach (var child in g.Children.ToArray())
					if (g.IsChildShown(child))
						Describe(sb, child, depth + 1);
		}

		// ---- the user's actions

		/// <summary>A finger on the view (at its centre, or at a point in it): down and up go to the view,
		/// else to the first parent that takes the touch (at that point in the parent); a row of an
		/// adapter view is an item click.</summary>
		public static void Tap(string name) { Tap(name, float.NaN, float.NaN); }

		public static void Tap(string name, float x, float y)
		{
			Run(() =>
			{
				var view = Require(name);
				if (float.IsNaN(x))
				{
					x = view.Width / 2f;
					y = view.Height / 2f;
				}
				else if (x < 0 || y < 0 || x > view.Width || y > view.Height)
					throw new ArgumentException("(" + x + ", " + y + ") is outside '" + name + "' (" + view.Width + " x " + view.Height + ")");
				var now = SystemClock.UptimeMillis();
				View child = null;
				for (var v = view; v != null; child = v, v = v.Parent as View)
				{
					if (v is AdapterView list && child != null && v != view)
					{
						var position = list.IndexOfChild(child);
						if (list.IsItemEnabled(position))
							list.PerformItemClick(child, position, list.GetItemIdAtPosition(position));
						return;
					}
					var down = MotionEvent.Obtain(now, now, MotionEventActions.Down, x, y, MetaKeyStates.None);
					var up = MotionEvent.Obtain(now, now + 50, MotionEventActions.Up, x, y, MetaKeyStates.None);
					if (v.DispatchTouchEvent(down))
					{
						v.DispatchTouchEvent(up);
						return;
					}
					x += v.GetX();
					y += v.GetY();
				}
				throw new InvalidOperationException("Nothing takes a tap on '" + name + "'");
			});
		}

		/// <summary>A finger put down at the view's centre, moved in steps by (dx, dy) and lifted. The
		/// view, else the first parent that takes the down, gets the moves and the up, unless a parent
		/// intercepts them (a pager takes a sideways drag): the view then gets a cancel.</summary>
		public static void Drag(string name, float dx, float dy)
		{
			Run(() =>
			{
				var view = Require(name);
				var groups = new List<ViewGroup>();
				for (var p = view.Parent as ViewGroup; p != null; p = p.Parent as ViewGroup)
					groups.Insert(0, p);
				float x = view.Width / 2f, y = view.Height / 2f;
				var start = SystemClock.UptimeMillis();
				var down = MotionEvent.Obtain(start, start, MotionEventActions.Down, x, y, MetaKeyStates.None);
				down.Under = view;
				View target = groups.FirstOrDefault(g => g.OnInterceptTouchEvent(down));
				for (var v = view; target == null && v != null; v = v.Parent as View)
					if (v.DispatchTouchEvent(down))
						target = v;
				if (target == null)
					throw new InvalidOperationException("Nothing takes a drag on '" + name + "'");
				const int steps = 10;
				for (int i = 1; i <= steps + 1; i++)
				{
					int at = Math.Min(i, steps);
					var e = MotionEvent.Obtain(start, start + i * 16, i > steps ? MotionEventActions.Up : MotionEventActions.Move, x + dx * at / steps, y + dy * at / steps, MetaKeyStates.None);
					e.Under = view;
					var parent = groups.TakeWhile(g => g != target).FirstOrDefault(g => g.OnInterceptTouchEvent(e));
					if (parent != null)
					{
						var cancel = MotionEvent.Obtain(e);
						cancel.SetAction(MotionEventActions.Cancel);
						target.DispatchTouchEvent(cancel);
						target = parent;
					}
					else
						target.DispatchTouchEvent(e);
				}
			});
		}

		/// <summary>Types text into a text field (replacing what it held).</summary>
		public static void Type(string name, string text)
		{
			Run(() =>
			{
				var view = Require(name) as TextView;
				if (view == null)
					throw new ArgumentException("'" + name + "' is not a text field");
				if (!view.Enabled)
					throw new InvalidOperationException("'" + name + "' is disabled");
				view.RequestFocus();
				view.Text = text;
			});
		}

		/// <summary>Moves a seek bar (the view, or the first seek bar inside it) to a value.</summary>
		public static void Seek(string name, int value)
		{
			Run(() =>
			{
				var view = Require(name);
				var bar = view as SeekBar ?? Descendants(view).OfType<SeekBar>().FirstOrDefault(Shown);
				if (bar == null)
					throw new ArgumentException("'" + name + "' is not a seek bar and holds none");
				if (!bar.Enabled)
					throw new InvalidOperationException("'" + name + "' is disabled");
				bar.MoveByUser(value);
			});
		}

		/// <summary>The back key: the top dialog takes it first, then the activity.</summary>
		public static void Back()
		{
			Run(() =>
			{
				var dialog = ShownDialogs().LastOrDefault();
				if (dialog != null)
				{
					dialog.OnBackPressed();
					return;
				}
				var activity = ActivityThread.TopActivity;
				if (activity == null)
					throw new InvalidOperationException("No activity");
				activity.DispatchBack();
			});
		}

		/// <summary>Chooses an options menu item (or the up button, "home") by its id name.</summary>
		public static bool Menu(string name)
		{
			return Run(() =>
			{
				var activity = ActivityThread.TopActivity;
				if (activity == null)
					throw new InvalidOperationException("No activity");
				var id = name == "home" ? Android.Resource.Id.Home : ResourceTable.GetId("id", name, false);
				if (id == 0)
					id = ResourceTable.GetId("id", name, true);
				if (id == 0)
					throw new ArgumentException("No id '" + name + "'");
				return activity.PerformOptionsItem(id);
			});
		}

		/// <summary>Follows a link in the web view on screen, as a tap on it does: the app's web view
		/// client may take it, else the view loads it.</summary>
		public static void Link(string url)
		{
			Run(() =>
			{
				var web = Windows().Reverse().SelectMany(w => Descendants(w)).Where(Shown).OfType<Android.Webkit.WebView>().FirstOrDefault();
				if (web == null)
					throw new InvalidOperationException("No web view on screen");
				web.Follow(url);
			});
		}

		/// <summary>Presses a button (by id name) of the app's home-screen widget.</summary>
		public static void Widget(string name)
		{
			Run(() =>
			{
				if (!Android.Appwidget.AppWidgetManager.Press(ResourceTable.GetId("id", name, false)))
					throw new InvalidOperationException("The app's widget has no button '" + name + "' (the widget is drawn after an app widget update broadcast)");
			});
		}

		/// <summary>Presses a button (by id name) of a notification the app posted.</summary>
		public static void Notification(string name)
		{
			Run(() =>
			{
				if (!NotificationManager.Press(ResourceTable.GetId("id", name, false)))
					throw new InvalidOperationException("No notification of the app has a button '" + name + "'");
			});
		}

		// ---- the phone

		/// <summary>The phone's position (degrees): the last location, and the updates the app asked for.</summary>
		public static void Locate(double latitude, double longitude)
		{
			Run(() =>
			{
				Android.Locations.LocationManager.Move(latitude, longitude);
				Android.Gms.Location.LocationServices.Move();
			});
		}

		/// <summary>Whether the phone has a network (it has none until the host gives it one).</summary>
		public static void Network(bool online)
		{
			Android.Net.ConnectivityManager.Online = online;
		}

		/// <summary>The activity the phone detects (a DetectedActivity name such as InVehicle, or its
		/// number), delivered to the app's activity recognition requests.</summary>
		public static void DetectActivity(string type)
		{
			int code;
			if (!int.TryParse(type, out code))
			{
				var field = typeof(Android.Gms.Location.DetectedActivity).GetFields(BindingFlags.Public | BindingFlags.Static)
					.FirstOrDefault(f => f.IsLiteral && string.Equals(f.Name, type.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
				if (field == null)
					throw new ArgumentException("No activity '" + type + "'");
				code = (int)field.GetValue(null);
			}
			Run(() =>
			{
				if (!Android.Gms.Location.ActivityRecognition.Detect(code))
					throw new InvalidOperationException("The app asked for no activity updates");
			});
		}

		/// <summary>A beacon in range of the beacon scanner, at a distance in metres (null: out of range).</summary>
		public static void Beacon(string uuid, int major, int minor, double? meters)
		{
			AltBeaconOrg.BoundBeacon.BeaconManager.Place(uuid, major, minor, meters);
		}

		/// <summary>A system broadcast with extras, to the app's registered and declared receivers.</summary>
		public static void Broadcast(string action, IDictionary<string, object> extras)
		{
			Run(() =>
			{
				var intent = new Intent(action);
				var bundle = new Bundle();
				foreach (var kv in extras)
					bundle.PutValue(kv.Key, kv.Value);
				intent.PutExtras(bundle);
				ActivityThread.SendBroadcast(ActivityThread.AppContext, intent);
			});
		}

		/// <summary>A message from the paired watch: a path and a data map of values.</summary>
		public static void Watch(string path, IDictionary<string, object> values)
		{
			Run(() =>
			{
				if (!Android.Gms.Wearable.WearableListenerService.Receive(path, values))
					throw new InvalidOperationException("No service of the app takes the watch's messages");
			});
		}

		/// <summary>The intents the app sent out of the app (to activities not its own) since the last
		/// call: action, data, type and extras.</summary>
		public static string[] TakeSentOut()
		{
			return ActivityThread.TakeSentOut().Select(Describe).ToArray();
		}

		static string Describe(Intent intent)
		{
			var sb = new StringBuilder(intent.Action ?? "(no action)");
			if (intent.Data != null)
				sb.Append(" data=").Append(intent.Data);
			if (intent.Type != null)
				sb.Append(" type=").Append(intent.Type);
			var extras = intent.Extras;
			if (extras != null)
				foreach (var key in extras.KeySet())
					sb.Append(' ').Append(key).Append('=').Append(Describe(extras.GetValue(key)));
			return sb.ToString();
		}

		static string Describe(object value)
		{
			switch (value)
			{
				case Intent i: return "{" + Describe(i) + "}";
				case string s: return "\"" + s.Replace("\n", "\\n") + "\"";
				case System.Collections.IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Describe)) + "]";
				default: return value?.ToString() ?? "null";
			}
		}
	}
}
