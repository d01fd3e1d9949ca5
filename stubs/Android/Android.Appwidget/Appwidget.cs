// Stands in for Android.Appwidget: the widget's views are kept (by provider) and not drawn; an update
// broadcast reaches the provider's OnUpdate, and pressing a button of the widget sends the pending intent
// the app set on that view.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Android.Appwidget
{
	public sealed class AppWidgetManager : Java.Lang.Object
	{
		public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
		public const string ExtraAppwidgetIds = "appWidgetIds";

		static readonly AppWidgetManager _instance = new AppWidgetManager();
		readonly Dictionary<string, RemoteViews> _views = new Dictionary<string, RemoteViews>();

		public static AppWidgetManager GetInstance(Context context) { return _instance; }

		public void UpdateAppWidget(ComponentName provider, RemoteViews views) { lock (_views) _views[provider.FlattenToString()] = views; }
		public void UpdateAppWidget(int[] appWidgetIds, RemoteViews views) { }
		public void UpdateAppWidget(int appWidgetId, RemoteViews views) { }

		/// <summary>The user presses a view of the app's widget: the pending intent set on it is sent
		/// (false when no view of that id has one).</summary>
		internal static bool Press(int viewId)
		{
			PendingIntent click = null;
			lock (_instance._views)
				foreach (var v in _instance._views.Values)
					click = click ?? v.ClickOn(viewId);
			if (click == null)
				return false;
			click.Send();
			return true;
		}

		/// <summary>No widget of the app is placed on the stand-in.</summary>
		public int[] GetAppWidgetIds(ComponentName provider) { return new int[0]; }
	}

	public class AppWidgetProvider : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == AppWidgetManager.ActionAppwidgetUpdate)
			{
				var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
				if (ids != null && ids.Length > 0)
					OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
			}
		}

		public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
		public virtual void OnDeleted(Context context, int[] appWidgetIds) { }
		public virtual void OnEnabled(Context context) { }
		public virtual void OnDisabled(Context context) { }
	}
}
