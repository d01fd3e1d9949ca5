/*
 * Posts app-internal broadcasts and status-bar notifications through the application context.
 * Notifications use NOTIFICATION_ICON as the small icon and the "ApplicationName" string resource
 * as the title. They show the full message in big-text style and are dismissed when tapped.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Intent = Android.Content.Intent;

namespace evlaLio.Common
{
    public static class NotificationProvider
    {
        /// <summary>
        /// Fixed id for PostLocalNotification, so each such post replaces the previous one instead
        /// of stacking.
        /// </summary>
        private static int NOTIFICATION_ID = 900;
        /// <summary>
        /// Resource id of the small icon; it is 0 until set, so set it before posting.
        /// </summary>
        public static int NOTIFICATION_ICON { get; set; }

        public static void PostInternalNotification(string key)
        {
            // The key becomes the intent action, so receivers register for that action string.
            var intent = new Intent(key);
            Application.Context.SendBroadcast(intent);
        }

        public static void PostInternalNotification<K, V>(string key, Dictionary<K, V> values = null)
        {
            var intent = new Intent(key);
            if (values != null)
            {
                foreach (var textKey in values.Keys)
                {
                    // Keys and values are turned into strings with ToString, so every value must
                    // be non-null.
                    intent.PutExtra(textKey.ToString(), values[textKey].ToString());
                }
            }
            Application.Context.SendBroadcast(intent);
        }

        public static void PostLocalNotification(string message, DateTime toFire, bool playSound)
        {
            // The content intent is an empty Intent wrapped with request code 0 and no flags.
            var builder = new NotificationCompat.Builder(Application.Context)
                .SetSmallIcon(NOTIFICATION_ICON)
                .SetContentTitle(StringProvider.GetString("ApplicationName"))
                .SetContentText(message)
                .SetContentIntent(PendingIntent.GetActivity(Application.Context, 0, new Intent(), 0))
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(message)) // to easily show full messages
                .SetAutoCancel(true); // removes the notification upon opening
            var manager = NotificationManagerCompat.From(Application.Context);
            manager.Notify(NOTIFICATION_ID, builder.Build());
        }

        /// <summary>
        /// The caller picks the id, so reusing an id updates that notification while distinct ids
        /// appear side by side.
        /// </summary>
        public static void PostLocationNotificationComplex(string message, PendingIntent intent, int notifId, bool vibrateAndSound = true)
        {
            var builder = new NotificationCompat.Builder(Application.Context)
                .SetSmallIcon(NOTIFICATION_ICON)
                .SetContentTitle(StringProvider.GetString("ApplicationName"))
                .SetContentText(message)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(message)) // to easily show full messages
                .SetContentIntent(intent)
                .SetAutoCancel(true); // removes the notification upon opening

            var manager = NotificationManagerCompat.From(Application.Context);
            var notification = builder.Build();
            if (vibrateAndSound)
            {
                // Turns on the default sound, vibration and lights for this notification.
                notification.Defaults = NotificationDefaults.All;
            }
            manager.Notify(notifId, notification);
        }

        public static void PostLocalNotification(string message)
        {
        }

        public static void ClearLocalNotifications()
        {
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Removes every notification this app has posted, whatever its id.
            notificationManager.CancelAll();
        }

        public static void ClearNotificationById(int id)
        {
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Cancel(id); //Remove da notif via id
        } 
    }
}
