// Stands in for the Flurry (Flurry.Analytics) and HockeyApp (HockeyApp.Android, Net.Hockeyapp.Android)
// bindings: analytics events are counted and crash traces written to the stand-in's log; nothing is sent.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Flurry.Analytics
{
	public static class FlurryAgent
	{
		static int _events;

		public static string ApiKey { get; private set; }
		public static int EventCount { get { return _events; } }

		public static void Init(Context context, string apiKey) { ApiKey = apiKey; }
		public static void LogEvent(string eventId) { System.Threading.Interlocked.Increment(ref _events); }
		public static void LogEvent(string eventId, IDictionary<string, string> parameters) { System.Threading.Interlocked.Increment(ref _events); }
	}
}

namespace HockeyApp.Android
{
	public abstract class CrashManagerListener : Java.Lang.Object
	{
		public virtual bool ShouldAutoUploadCrashes() { return false; }
		public virtual bool OnCrashesFound() { return true; }
		public virtual string Description { get { return null; } }
	}

	public static class CrashManager
	{
		public static void Register(Context context, string appIdentifier, CrashManagerListener listener) { }
	}

	public static class Tracking
	{
		public static void StartUsage(global::Android.App.Activity activity) { }
		public static void StopUsage(global::Android.App.Activity activity) { }
	}
}

namespace Net.Hockeyapp.Android
{
	/// <summary>Writes crash traces (with the listener's description) to the stand-in's log.</summary>
	public static class TraceWriter
	{
		static HockeyApp.Android.CrashManagerListener _listener;

		public static bool AllowCachedDescription { get; set; }

		public static void Initialize(HockeyApp.Android.CrashManagerListener listener) { _listener = listener; }

		public static void WriteTrace(object exception)
		{
			global::Android.Util.Log.Error("HockeyApp", "Crash: " + exception);
		}
	}
}
