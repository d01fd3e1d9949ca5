/*
 * Creates the location provider, which here is always the Google Play services implementation, and
 * passes through the position, error and timeout settings along with the optional geofence
 * callbacks. Also checks whether Google Play services is available on the device.
 */
using System;
using Android.Content;
using Android.Gms.Common;
using Android.Locations;
using CLocation = Android.Locations.Location;

namespace evlaLio.Location.Android
{
    public static class LocationFactory
    {
        public static IGenericLocationProvider GetLocationProvider(Context context,
                                                                   Action<CLocation> positionUpdated,
                                                                   Action<AndroidLocationError> errorCallback,
                                                                   int? timeoutInSeconds,
                                                                   Action geofenceRegistrationSucceeded = null,
                                                                   Action geofenceUnregisterSucceeded = null)
        {
            Console.WriteLine("In LocationFactory:GetLocationProvider");
            return new GoogleLocationProvider(context, positionUpdated, errorCallback, timeoutInSeconds, geofenceRegistrationSucceeded, geofenceUnregisterSucceeded);
        }

        /// <summary>
        /// True only when the availability check returns Success; any other result code gives
        /// false.
        /// </summary>
        public static bool ServicesConnected(Context context)
        {
			int resp = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
			return resp == ConnectionResult.Success;
        }
    }
}
