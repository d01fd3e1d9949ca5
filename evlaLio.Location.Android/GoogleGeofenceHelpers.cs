/*
 * Builds Google Play services geofence objects: a 300-metre circle around a location, the matching
 * removal id, and a registration request. Both adding and removing go through
 * AndroidGeofenceHelpers.GetKeyFromId, so they use the same key.
 */
using Android.Locations;
using Android.Gms.Location;
using System.Collections.Generic;

namespace evlaLio.Location.Android
{
    public static class GoogleGeofenceHelpers
    {
        public static IGeofence CreateRegion(this global::Android.Locations.Location location, int id)
        {
			// Never expires, fires on both enter and exit, and asks for 0 ms notification
			// responsiveness.
			var builder = new GeofenceBuilder()
				.SetRequestId(AndroidGeofenceHelpers.GetKeyFromId(id))
				.SetExpirationDuration(Geofence.NeverExpire)
				.SetCircularRegion(location.Latitude, location.Longitude, 300)
				.SetTransitionTypes(Geofence.GeofenceTransitionEnter | Geofence.GeofenceTransitionExit)
				.SetNotificationResponsiveness(0);

            return builder.Build();
        }

        public static string CreateRegionToRemove(string id)
        {
            return AndroidGeofenceHelpers.GetKeyFromId(id);
        }

        public static GeofencingRequest GetGeoFencingRequest(IList<IGeofence> geoFencesToAdd)
        {
            var builder = new GeofencingRequest.Builder();
			// With an initial enter trigger, a device already inside a fence gets an enter event
			// when the fence is registered.
			builder.SetInitialTrigger(GeofencingRequest.InitialTriggerEnter);
            builder.AddGeofences(geoFencesToAdd);

            return builder.Build();
        }
    }
}
