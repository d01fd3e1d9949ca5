/*
 * Static helpers that drive CoreService and WearService by sending them start-service intents with
 * extras instead of calling them directly. Connection status is read from
 * ConnectionState.Instance.AidDispenser, which must be set before any of these run.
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
using evlaLio.CoreService.Android;

namespace AndroidApp
{
    public class CoreServiceNotificationMessanger
    {

        /// <summary>
        /// Does nothing when neither aid is connected. Otherwise it passes the notification and a
        /// flag asking the service to run in the foreground.
        /// </summary>
        public static void StartCoreServiceNotification(Notification notification)
        {
            bool hasLeft = ConnectionState.Instance.AidDispenser.LeftAid != null;
            bool hasRight = ConnectionState.Instance.AidDispenser.RightAid != null;

            if (hasLeft || hasRight)
            {
                var startIntent = new Android.Content.Intent(Application.Context, typeof(CoreService));
                startIntent.PutExtra("com.zenrovio.coreservice.updatenot", notification);
                startIntent.PutExtra("com.zenrovio.coreservice.setforeground", true);
                Application.Context.StartService(startIntent);
            }

        }

        /// <summary>
        /// Sends setforeground false whatever the connection state; starting a service that is
        /// already running delivers the new intent to it.
        /// </summary>
        public static void StopCoreServiceForeground()
        {
            var startIntent = new Android.Content.Intent(Application.Context, typeof(CoreService));
            startIntent.PutExtra("com.zenrovio.coreservice.setforeground", false);
            Application.Context.StartService(startIntent);
        }


        /// <summary>
        /// Starts the wear service in every case and adds KEY_DISPLAY_NOTIFICATION false only when
        /// no aid is connected. With an aid present, the extra is left off.
        /// </summary>
        public static void StartWearService()
        {
            var startIntent = new Intent(Application.Context, typeof(WearService));

            bool doesntHaveLeft = ConnectionState.Instance.AidDispenser.LeftAid == null;
            bool doesntHaveRight = ConnectionState.Instance.AidDispenser.RightAid == null;
            if (doesntHaveLeft && doesntHaveRight)
            {
                startIntent.PutExtra(WearService.KEY_DISPLAY_NOTIFICATION, false);
            }

            Application.Context.StartService(startIntent);
        }

        /// <summary>
        /// Sends the same intent as the no-aid case of StartWearService, whatever the connection
        /// state.
        /// </summary>
        public static void StopWearServiceNotification()
        {
            var startIntent = new Intent(Application.Context, typeof(WearService));
            startIntent.PutExtra(WearService.KEY_DISPLAY_NOTIFICATION, false);
            Application.Context.StartService(startIntent);
        }

    }
}
