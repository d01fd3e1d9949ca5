/*
 * Runs an Android service whose foreground state is set by start intents. An intent with a
 * notification and a true foreground flag puts the service in the foreground with that
 * notification. An intent with no notification and a false flag leaves the foreground and removes
 * the notification. Binding hands clients the service object itself.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using evlaLio.Common;
using Logger = evlaLio.Common.Logger;

namespace evlaLio.CoreService.Android
{
    [Service]
    public class CoreService : Service
    {
        private const string TAG = "CoreService";
        public const string KEY_UPDATE_NOTIFICATION = "com.zenrovio.coreservice.updatenot";
        public const string KEY_SET_FOREGROUND_STATE = "com.zenrovio.coreservice.setforeground";

        private IBinder _binder;
        /// <summary>
        /// The same id is passed to every StartForeground call.
        /// </summary>
        private const int NOTIF_ID = 997;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent != null)
            {
                Logger.Debug("Got command in CoreService: " + intent.Action);

                // A missing extra gives null, which leads to the stop branch below.
                Notification newNotification = (Notification)intent.GetParcelableExtra(KEY_UPDATE_NOTIFICATION);

                if (newNotification != null)
                {
                    // The default is false, so a notification sent without the flag is ignored.
                    bool setForeground = intent.GetBooleanExtra(KEY_SET_FOREGROUND_STATE, false);
                    if (setForeground)
                    {
                        Log.Debug(TAG, "Start Notification");
                        // This assignment replaces all the notification's existing flags with
                        // NoClear alone.
                        newNotification.Flags = NotificationFlags.NoClear;
                        StartForeground(NOTIF_ID, newNotification);
                    }
                }
                else
                {
                    // The default is true, so an intent with neither extra changes nothing.
                    bool setForeground = intent.GetBooleanExtra(KEY_SET_FOREGROUND_STATE, true);
                    if (!setForeground)
                    {
                        Log.Debug(TAG, "Stopping Notification");
                        Logger.Debug("Stopping foreground service");
                        StopForeground(true);
                    }
                }
            }
            return base.OnStartCommand(intent, flags, startId);
        }

        public override void OnTaskRemoved(Intent rootIntent)
        {
            Log.Debug(TAG, "Task is being removed.");
            // Passing true removes the notification as the service leaves the foreground.
            StopForeground(true);
            base.OnTaskRemoved(rootIntent);
        }

        public override IBinder OnBind(Intent intent)
        {
            // Each bind creates a new binder and overwrites the field.
            _binder = new LocalCoreService(this);
            return _binder;
        }

        /// <summary>
        /// Class for clients to access the service
        /// </summary>
        public class LocalCoreService : Binder
        {
            readonly CoreService _service;

            public LocalCoreService(CoreService service)
            {
                _service = service;
            }

            /// <summary>
            /// Clients call the service's methods directly on the returned object.
            /// </summary>
            public CoreService GetService() => _service;
        }
    }
}
