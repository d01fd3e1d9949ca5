using System;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using evlaLio.Common;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Receives the activity recognition results that GoogleLocationProvider requests and hands
    /// the most probable activity to the listeners.
    /// </summary>
    [Service(Exported = false)]
    public class ActivityDetectionService : IntentService
    {
        /// <summary>
        /// Raised on the service's worker thread for each result.
        /// </summary>
        public static event EventHandler<ActivityDetectionChangedEventArgs> ActivityDetected;

        public ActivityDetectionService() : base("ActivityDetectionService")
        {
        }

        /// <summary>
        /// One pending intent for every request, so updates can be removed with the one they were
        /// requested with.
        /// </summary>
        public static PendingIntent GetPendingIntent()
        {
            var context = global::Android.App.Application.Context;
            var intent = new Intent(context, typeof(ActivityDetectionService));
            return PendingIntent.GetService(context, 0, intent, PendingIntentFlags.UpdateCurrent);
        }

        protected override void OnHandleIntent(Intent intent)
        {
            if (!ActivityRecognitionResult.HasResult(intent))
            {
                return;
            }

            var activity = ActivityRecognitionResult.ExtractResult(intent).MostProbableActivity;
            Logger.Debug("Activity detected: " + activity.Type + " confidence: " + activity.Confidence);
            var handler = ActivityDetected;
            if (handler != null)
            {
                handler(this, new ActivityDetectionChangedEventArgs { DetectedActivity = activity.Type });
            }
        }
    }
}
