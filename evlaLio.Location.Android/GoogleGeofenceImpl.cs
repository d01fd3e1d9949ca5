/*
 * Wraps a Google Play services geofence so other code sees only its request id through
 * IGenericGeofence.
 */
using Android.Gms.Location;

namespace evlaLio.Location.Android
{
    public class GoogleGeofenceImpl : IGenericGeofence
    {
        private readonly IGeofence _geofence;

        public GoogleGeofenceImpl(IGeofence geofence)
        {
            _geofence = geofence;
        }

        public string RequestId { get { return _geofence.RequestId; } }
    }
}
