using System;
using Android.App;
using Android.Content;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Geofence request ids (the memory index behind LocationConstants.KEY_PREFIX), the pending
    /// intent geofence transitions are delivered to, and coordinate comparison.
    /// </summary>
    public static class AndroidGeofenceHelpers
    {
        public const string GeofenceTransitionAction = "com.zenrovio.xf.geofence.TRANSITION";

        public static string GetKeyFromId(int id)
        {
            return GetKeyFromId(id.ToString());
        }

        public static string GetKeyFromId(string id)
        {
            return LocationConstants.KEY_PREFIX + id;
        }

        /// <summary>
        /// The memory id behind a request id; a key without the prefix is returned as it is.
        /// </summary>
        public static string GetIdFromKey(string key)
        {
            if (key != null && key.StartsWith(LocationConstants.KEY_PREFIX, StringComparison.Ordinal))
            {
                return key.Substring(LocationConstants.KEY_PREFIX.Length);
            }
            return key;
        }

        /// <summary>
        /// One pending intent for every fence, so adding and removing them all use the same one.
        /// </summary>
        public static PendingIntent GetGeofencePendingIntent()
        {
            var context = Application.Context;
            var intent = new Intent(GeofenceTransitionAction);
            return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.UpdateCurrent);
        }

        /// <summary>
        /// True when both coordinates agree to the given number of decimal places.
        /// </summary>
        public static bool LocationsEqual(double latitude1, double longitude1, double latitude2, double longitude2, int decimals)
        {
            return Math.Round(latitude1, decimals) == Math.Round(latitude2, decimals) &&
                   Math.Round(longitude1, decimals) == Math.Round(longitude2, decimals);
        }
    }
}
