using Android.Gms.Maps.Model;
using Android.Locations;
using evlaLio.Data;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// A located memory's centre as an Android location, for its geofence, or as a map coordinate.
    /// </summary>
    public static class GeoMemoryLocationExtensions
    {
        public static global::Android.Locations.Location ToAndroidLocation(this IGeoMemoryLocation location)
        {
            return new global::Android.Locations.Location(LocationManager.PassiveProvider)
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude
            };
        }

        /// <summary>
        /// A located memory's centre as a map coordinate.
        /// </summary>
        public static LatLng ToLatLng(this IGeoMemoryLocation location)
        {
            return new LatLng(location.Latitude, location.Longitude);
        }

        /// <summary>
        /// Null for a memory without a location.
        /// </summary>
        public static global::Android.Locations.Location ToAndroidLocation(this IGeoMemory memory)
        {
            return memory.Location == null ? null : memory.Location.ToAndroidLocation();
        }
    }
}
