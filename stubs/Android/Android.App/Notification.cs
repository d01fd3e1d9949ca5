// Stands in for Android.App PendingIntent, Notification (with its Builder), NotificationManager and
// AlarmManager: notifications are kept in the stand-in's list of posted notifications (nothing leaves the
// process), and pressing a button of one sends the pending intent the app set on it; a pending intent,
// when sent, starts the app's activity or service or sends the broadcast.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Android.App
{
	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		NoCreate = 536870912,
		CancelCurrent = 268435456,
		UpdateCurrent = 134217728,
		Immutable = 67108864
	}

	public sealed class PendingIntent : Java.Lang.Object, IParcelable
	{
		enum Kind { Activity, Service, Broadcast }

		readonly Kind _kind;
		readonly Context _context;

		PendingIntent(Kind kind, Context context, int requestCode, Intent intent)
		{
			_kind = kind;
			_context = context;
			RequestCode = requestCode;
			Intent = new Intent(intent);
		}

		internal int RequestCode { get; }
		internal Intent Intent { get; }
		public string CreatorPackage { get { return ActivityThread.PackageName; } }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(Kind.Activity, context, requestCode, intent); }
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(Kind.Service, context, requestCode, intent); }
		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(Kind.Broadcast, context, requestCode, intent); }

		/// <summary>Does what the intent was made for, as the system does when the user taps it.</summary>
		public void Send() { Send(null); }

		/// <summary>Sends the intent with the extras of another added, as the system does for a result
		/// it delivers to a pending intent.</summary>
		internal void Send(Intent fillIn)
		{
			var intent = Intent;
			if (fillIn != null && fillIn.Extras != null)
				intent = new Intent(Intent).PutExtras(fillIn.Extras);
			switch (_kind)
			{
				case Kind.Activity: ActivityThread.StartActivity(_context, intent, -1, null); break;
				case Kind.Service: ActivityThread.StartService(_context, intent); break;
				default: ActivityThread.SendBroadcast(_context, intent); break;
			}
		}

		/// <summary>Two pending intents are the same when they are of one kind and request code, and
		/// their intents name the same action, data and component.</summary>
		public override bool Equals(object obj)
		{
			return obj is PendingIntent p && p._kind == _kind && p.RequestCode == RequestCode && p.Intent.Action == Intent.Action
				&& Equals(p.Intent.Data?.ToString(), Intent.Data?.ToString()) && Equals(p.Intent.Component, Intent.Component);
		}

		public override int GetHashCode() { return RequestCode ^ (Intent.Component?.GetHashCode() ?? 0) ^ (Intent.Action?.GetHashCode() ?? 0); }

		public void Cancel() { }

		public class CanceledException : Exception { }
	}

	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2,
		Lights = 4,
		All = -1
	}

	[Flags]
	public enum NotificationFlags
	{
		ShowLights = 1,
		OngoingEvent = 2,
		Insistent = 4,
		OnlyAlertOnce = 8,
		AutoCancel = 16,
		NoClear = 32,
		ForegroundService = 64
	}

	public enum NotificationPriority
	{
		Min = -2,
		Low = -1,
		Default = 0,
		High = 1,
		Max = 2
	}

	public class Notification : Java.Lang.Object, IParcelable
	{
		public NotificationDefaults Defaults;
		public NotificationFlags Flags;
		public PendingIntent ContentIntent;
		public RemoteViews ContentView;
		public RemoteViews BigContentView;
		public int Icon;
		public int Priority;
		internal string ContentTitle;
		internal string ContentText;

		public class Builder : Java.Lang.Object
		{
			readonly Notification _n = new Notification();

			public Builder(Context context) { }

			public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
			public Builder SetContentText(string text) { _n.ContentText = text; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
			public Builder SetContent(RemoteViews views) { _n.ContentView = views; return this; }
			public Builder SetCustomContentView(RemoteViews views) { _n.ContentView = views; return this; }
			public Builder SetCustomBigContentView(RemoteViews views) { _n.BigContentView = views; return this; }
			public Builder SetSmallIcon(int icon) { _n.Icon = icon; return this; }
			public Builder SetOngoing(bool ongoing) { return SetFlag(NotificationFlags.OngoingEvent, ongoing); }
			public Builder SetAutoCancel(bool autoCancel) { return SetFlag(NotificationFlags.AutoCancel, autoCancel); }
			public Builder SetPriority(int priority) { _n.Priority = priority; return this; }
			public Builder SetDefaults(NotificationDefaults defaults) { _n.Defaults = defaults; return this; }
			public Builder SetWhen(long when) { return this; }
			public Builder SetShowWhen(bool show) { return this; }
			public Builder SetVisibility(NotificationVisibility visibility) { return this; }

			Builder SetFlag(NotificationFlags flag, bool on)
			{
				_n.Flags = on ? _n.Flags | flag : _n.Flags & ~flag;
				return this;
			}

			public Notification Build() { return _n; }
		}
	}

	public enum NotificationVisibility
	{
		Secret = -1,
		Private = 0,
		Public = 1
	}

	/// <summary>Keeps the notifications the app posts (by id) until it cancels them.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly NotificationManager Shared = new NotificationManager();
		readonly Dictionary<int, Notification> _posted = new Dictionary<int, Notification>();

		internal KeyValuePair<int, Notification>[] Posted { get { lock (_posted) return _posted.ToArray(); } }

		public void Notify(int id, Notification notification) { lock (_posted) _posted[id] = notification; }
		public void Notify(string tag, int id, Notification notification) { Notify(id, notification); }
		public void Cancel(int id) { lock (_posted) _posted.Remove(id); }

		/// <summary>The user presses a view of a posted notification: the pending intent set on it is
		/// sent (false when no view of that id has one).</summary>
		internal static bool Press(int viewId)
		{
			PendingIntent click = null;
			foreach (var n in Shared.Posted)
				click = click ?? n.Value.ContentView?.ClickOn(viewId) ?? n.Value.BigContentView?.ClickOn(viewId);
			if (click == null)
				return false;
			click.Send();
			return true;
		}
		public void Cancel(string tag, int id) { Cancel(id); }
		public void CancelAll() { lock (_posted) _posted.Clear(); }
	}
}
