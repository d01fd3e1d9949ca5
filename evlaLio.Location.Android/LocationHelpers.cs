using Android.App;

namespace evlaLio.Location.Android
{
    public static class LocationHelpers
    {
        /// <summary>
        /// Geofences need Play Services and a location provider that is switched on.
        /// </summary>
        public static bool IsGeofencingAvailable()
        {
            var context = Application.Context;
            return LocationFactory.ServicesConnected(context) && GeoLocationCoordinator.IsLocationServiceAvailable(context);
        }
    }
}
