/*
 * Keeps the ongoing notification and companion services in step with aid connections. The
 * constructor subscribes to the dispenser's discovery and disconnect events. A discovery builds a
 * fresh notification and starts both services, and losing the last aid takes the core service out
 * of the foreground and hides the wear notification. The notification uses a small custom layout
 * whose mute and volume buttons fire PendingIntents from TrulinkExternalService. Connection and
 * volume state are read from ConnectionState.Instance rather than from the dispenser passed in.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidApp.Activities;
using evlaLio.Common;
using evlaLio.Logic;
using Android.Util;
using evlaLio.Data;

namespace AndroidApp
{
    public class NotificationBuilder
    {
        const string TAG = "NotificationBuilder";

        IFittingDispenser _dispenser;

        /// <summary>
        /// Subscriptions start as soon as the builder exists, so from then on every aid event
        /// drives the services.
        /// </summary>
        public NotificationBuilder(IFittingDispenser dispenser)
        {
            _dispenser = dispenser;

            _dispenser.NewAidDiscovered += HandleNewAidDiscovered;
            _dispenser.AidDisconnected += HandleAidDisconnected;
        }

        /// <summary>
        /// Acts only when both sides are gone; losing one of two aids leaves the notification and
        /// services as they are.
        /// </summary>
        private void HandleAidDisconnected(object sender, SideEventArgs e)
        {
            Log.Debug(TAG, "HandleAidDisconnected.");

            bool hasLeft = (ConnectionState.Instance.AidDispenser.LeftAid != null);
            bool hasRight = (ConnectionState.Instance.AidDispenser.RightAid != null);

            if (!hasLeft && !hasRight)
            {
                CoreServiceNotificationMessanger.StopCoreServiceForeground();
                CoreServiceNotificationMessanger.StopWearServiceNotification();
            }
        }

        /// <summary>
        /// Each discovery rebuilds the notification, so the mute button reflects the volumes at
        /// that moment.
        /// </summary>
        private void HandleNewAidDiscovered(object sender, SideEventArgs e)
        {
            Log.Debug(TAG, "HandleNewAidDiscovered");
            CoreServiceNotificationMessanger.StartCoreServiceNotification(BuildNotification());
            CoreServiceNotificationMessanger.StartWearService();
        }

        /// <summary>
        /// The result's content view is the small layout built by BuildSmallNotification, with an
        /// empty title and text.
        /// </summary>
        public Notification BuildNotification()
        {
            RemoteViews disconnectedView = new RemoteViews(Application.Context.PackageName, Resource.Layout.notification_main);
            return BuildConnectedNotification(disconnectedView);
        }

        Notification BuildConnectedNotification(RemoteViews view)
        {
            var notification = new Notification.Builder(Application.Context);
            notification.SetContentIntent(GetMainActivityPending());

            notification.SetContentTitle(string.Empty);
            notification.SetSmallIcon(Resource.Drawable.notification_exclamation);
            notification.SetContentText(string.Empty);

            notification.SetContent(BuildSmallNotification());
            return notification.Build();
        }

        /// <summary>
        /// Tapping the notification opens MainActivity with ClearTop, so activities above an
        /// existing MainActivity are closed rather than a new one being stacked. With request code
        /// 0 and no flags, repeated calls match the same PendingIntent.
        /// </summary>
        static PendingIntent GetMainActivityPending()
        {
            var redirectIntent = new Intent(Application.Context, typeof(MainActivity));
            redirectIntent.SetFlags(ActivityFlags.ClearTop);
            return PendingIntent.GetActivity(Application.Context, 0, redirectIntent, 0);
        }

        static PendingIntent GetVolumeDownPending()
        {
            return TrulinkExternalService.GetVolumeIntent(false);
        }

        static PendingIntent GetVolumeUpPending()
        {
            return TrulinkExternalService.GetVolumeIntent(true);
        }

        PendingIntent GetMutePending(bool isMuted)
        {
            return  TrulinkExternalService.GetMuteIntent(isMuted);
        }

        /// <summary>
        /// While muted, the mute slot shows unmute_button and its tap intent asks for the opposite
        /// state, so each tap toggles mute. The up and down buttons each carry their own volume
        /// intent.
        /// </summary>
        RemoteViews BuildSmallNotification()
        {
            bool isMuted = IsMuted();
            RemoteViews smallView = new RemoteViews(Application.Context.PackageName, Resource.Layout.small_notification_main);
            int muteImageId = isMuted ? Resource.Drawable.unmute_button : Resource.Drawable.mute_button;

            smallView.SetImageViewResource(Resource.Id.notification_bottom_left,  muteImageId);
            smallView.SetImageViewResource(Resource.Id.notification_bottom_middle, Resource.Drawable.logo_notification);
            smallView.SetImageViewResource(Resource.Id.notification_volume_up, Resource.Drawable.microphone_up);
            smallView.SetImageViewResource(Resource.Id.notification_volume_down, Resource.Drawable.microphone_down);

            smallView.SetOnClickPendingIntent(Resource.Id.notification_volume_down, GetVolumeDownPending());
            smallView.SetOnClickPendingIntent(Resource.Id.notification_volume_up, GetVolumeUpPending());
            smallView.SetOnClickPendingIntent(Resource.Id.notification_bottom_left, GetMutePending(!isMuted));

            return smallView;
        }

        /// <summary>
        /// Reports unmuted when there is no dispenser or no active side. Otherwise it reports muted
        /// only if every active side's aid has volume 0 or below, and the first side with a
        /// positive volume ends the loop. For example, left at 0 and right at 3 gives false.
        /// </summary>
        bool IsMuted()
        {
            bool mute = true;

            if (ConnectionState.Instance.AidDispenser == null || ConnectionState.Instance.AidDispenser.ActiveSide == FittingSide.None)
            {
                return false;
            }

            foreach (var side in ConnectionState.Instance.AidDispenser.ActiveSide.Enumerate())
            {
                var vol = ConnectionState.Instance.AidDispenser.GetAid(side).Volume;
                if (vol > 0)
                {
                    mute = false;
                    break;
                }
            }

            return mute;
        }
    }
}
