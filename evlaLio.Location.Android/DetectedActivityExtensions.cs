using Android.Gms.Location;

namespace evlaLio.Location.Android
{
    public static class DetectedActivityExtensions
    {
        /// <summary>
        /// True for the activity recognition type of riding in a vehicle.
        /// </summary>
        public static bool IsInCar(this int detectedActivity)
        {
            return detectedActivity == DetectedActivity.InVehicle;
        }
    }
}
