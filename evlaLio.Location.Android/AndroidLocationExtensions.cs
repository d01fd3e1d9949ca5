using Android.Gms.Maps.Model;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// A location fix as a map coordinate.
    /// </summary>
    public static class AndroidLocationExtensions
    {
        public static LatLng ToLatLng(this global::Android.Locations.Location location)
        {
            return new LatLng(location.Latitude, location.Longitude);
        }
    }
}
