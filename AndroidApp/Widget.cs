using Android.OS;
using Android.App;
using Android.Content;
using Android.Appwidget;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Util;
using evlaLio.Logic;
using evlaLio.Common;

namespace AndroidApp
{
	/// <summary>
	/// Started service that redraws the home-screen widget from the current connection and mute
	/// state.
	/// </summary>
	[Service]
	public class WidgetService : Service
	{
		private const string TAG = "WidgetService";
		public const string EXTRA_IS_MUTED = "com.zenrovio.trulink.widgetservice.ismuted";
		public const string EXTRA_IS_CONNECTED = "com.zenrovio.trulink.widgetservice.isconnected";
		public static string WidgetAppIds = "WidgetAppIds";
		/// <summary>
		/// Keeps the last widget ids, so a start without the extra reuses the earlier ones.
		/// </summary>
		private int[] _appWidgetIds = new int[] { };

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			// A null intent means a sticky restart; the widget is then not redrawn here.
			if (intent != null)
			{
				var appWidgetIds = intent.GetIntArrayExtra(WidgetService.WidgetAppIds);
				if (appWidgetIds != null)
				{
					_appWidgetIds = appWidgetIds;
				}

				Log.Debug(TAG, "In OnStartCommand with no of appIds: " + _appWidgetIds.Length);
				// Updates every instance of the provider by ComponentName, not just _appWidgetIds.
				AppWidgetManager.GetInstance(this).UpdateAppWidget(FetchWidget(this), BuildUpdate(this, IsConnected()));
			}

			return base.OnStartCommand(intent, flags, startId);
		}

		public override void OnTaskRemoved(Intent rootIntent)
		{
			Log.Debug(TAG, "Task is being removed.");
			// When the app task is swiped away, the widget is redrawn as disconnected.
			Android.Appwidget.AppWidgetManager.GetInstance(this).UpdateAppWidget(FetchWidget(this), BuildUpdate(this, false));
			base.OnTaskRemoved(rootIntent);
		}

		private static ComponentName FetchWidget(Context context)
		{
			return new ComponentName(context, Java.Lang.Class.FromType(typeof(TrulinkAppWidgetProvider)));
		}

		/// <summary>
		/// Used externally to get the correct intent to start the service
		/// </summary>
		/// <returns>The update intent.</returns>
		/// <param name="context">Context.</param>
		public static Intent GetUpdateIntent(Context context)
		{
			return new Intent(context, typeof(WidgetService));
		}

		public override Android.OS.IBinder OnBind(Intent intent)
		{
			return null;
		}

		public RemoteViews BuildUpdate(Context context, bool isConnected)
		{
			var widgetLayout = isConnected ? Resource.Layout.homeWidget : Resource.Layout.homeWidget_disc;
			var updateViews = new RemoteViews(context.PackageName, widgetLayout);
			var volume = IsMuted();
			Log.Debug(TAG, "Mute is: " + volume.ToString());
			Log.Debug(TAG, "Connected State: " + isConnected.ToString());
			// Set the button color based on whether or not the aids are connected.
			// Note: Android doesn't let you set colors directly, only through resource id.
			var resource = isConnected ? Resource.Drawable.widget_button : Resource.Drawable.widget_button_blue;
			updateViews.SetInt(Resource.Id.volumeup, "setBackgroundResource", resource);
			updateViews.SetInt(Resource.Id.volumedown, "setBackgroundResource", resource);

			resource = volume ? Resource.Drawable.mar_muted : Resource.Drawable.mar_unmuted;
			updateViews.SetImageViewResource(Resource.Id.middlebutton, resource);

			//// Link button to launch the application
			updateViews.SetOnClickPendingIntent(Resource.Id.launch, GetLaunchPending());

			//// If the widget is connected, use the external volume control methods

			if (isConnected)
			{
				updateViews.SetOnClickPendingIntent(Resource.Id.volumeup, GetVolumeUpPending());
				updateViews.SetOnClickPendingIntent(Resource.Id.volumedown, GetVolumeDownPending());
				// The mute button sends the opposite of the current state, toggling mute.
				updateViews.SetOnClickPendingIntent(Resource.Id.middlebutton, GetMutePending(!volume));
			}

			return updateViews;
		}

		private bool IsMuted()
		{
			// Muted only if every active side has volume 0; no dispenser or no active side reads
			// as not muted.
			var muted = true;
			if (ConnectionState.Instance.AidDispenser == null || ConnectionState.Instance.AidDispenser.ActiveSide == FittingSide.None)
			{
				return false;
			}

			foreach (var side in ConnectionState.Instance.AidDispenser.ActiveSide.Enumerate())
			{
				if (ConnectionState.Instance.AidDispenser.GetAid(side).Volume > 0)
				{
					muted = false;
					break;
				}
			}
			return muted;
		}

		private bool IsConnected()
		{
			return ConnectionState.Instance.AidDispenser != null && ConnectionState.Instance.AidDispenser.ActiveSide != FittingSide.None;
		}
		/// <summary>
		/// Gets the pending intent, used to boost up volume
		/// </summary>
		/// <returns>The volume up intent.</returns>
		private PendingIntent GetVolumeUpPending()
		{
			return TrulinkExternalService.GetVolumeIntent(true);
		}
		/// <summary>
		/// Gets the pending volume down intent.
		/// </summary>
		/// <returns>The volume down intent.</returns>
		private PendingIntent GetVolumeDownPending()
		{
			return TrulinkExternalService.GetVolumeIntent(false);
		}
		/// <summary>
		/// Gets the pending muting intent.
		/// </summary>
		/// <returns>The mute intent.</returns>
		/// <param name="isMuted">Value to set mute to</param>
		private PendingIntent GetMutePending(bool isMuted)
		{
			return TrulinkExternalService.GetMuteIntent(isMuted);
		}

		/// <summary>
		/// Returns an intent that boots the main trulink activity
		/// </summary>
		/// <returns>The launch intent.</returns>
		private PendingIntent GetLaunchPending()
		{
			Intent launch = new Intent(Android.App.Application.Context, typeof(AndroidApp.Activities.MainActivity));
			launch.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);

			// Thread CPU time as request code gives distinct PendingIntents most of the time;
			// UpdateCurrent refreshes the extras if it repeats.
			int requestID = (int)SystemClock.CurrentThreadTimeMillis();
			return PendingIntent.GetActivity(
				Android.App.Application.Context,
				requestID,
				launch,
				PendingIntentFlags.UpdateCurrent);
		}
	}

	[BroadcastReceiver(Label = "@string/ApplicationName")]
	[IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
	[MetaData("android.appwidget.provider", Resource = "@xml/trulink_widget")]
	public class TrulinkAppWidgetProvider : AppWidgetProvider
	{
		private const string TAG = "TrulinkAppWidgetProvider";
		// Hands the widget ids to WidgetService, which does all the drawing.
		public override void OnUpdate(Android.Content.Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
		{
			var updateServiceIntent = new Intent(context, typeof(WidgetService));
			updateServiceIntent.PutExtra(WidgetService.WidgetAppIds, appWidgetIds);
			context.StartService(updateServiceIntent);
		}
	}
}
