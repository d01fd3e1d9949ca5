using Android.App;
using Android.Content;
using Android.Gms.Location;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Takes the geofence transitions sent to AndroidGeofenceHelpers' pending intent and hands each
    /// fence entered or left to GeoLocationCoordinator.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new[] { AndroidGeofenceHelpers.GeofenceTransitionAction })]
    public class GeofenceTransitionReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var geofencingEvent = GeofencingEvent.FromIntent(intent);
            if (geofencingEvent.HasError)
            {
                return;
            }

            foreach (var geofence in geofencingEvent.TriggeringGeofences)
            {
                GeoLocationCoordinator.Instance.GeofenceTransition(geofence, geofencingEvent.GeofenceTransition == Geofence.GeofenceTransitionEnter);
            }
        }
    }
}
