/*
 * Registers a geofence for each stored non-mock memory that has a location, and keeps a persisted
 * flag recording that this was done, so later calls can skip registration.
 */
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Java.Interop;
using evlaLio.Common;
using AndroidApplication = Android.App.Application;

namespace evlaLio.Location.Android
{
    public static class GeofencePersistHelpers
    {
        const string KEY_SAVED_GEOFENCES = "com.zenrovio.xf.android.savedallgeofences";

        public static void SaveIsGeofencesRegistered(bool registered)
        {
            Logger.Debug("Setting IsGeofenceRegistered: " + registered);
            PersistentApplicationDefaults.SetBoolForKey(registered, KEY_SAVED_GEOFENCES);
        }

        public static bool IsGeofencesRegistered()
        {
            return PersistentApplicationDefaults.GetBoolForKey(KEY_SAVED_GEOFENCES);
        }

        public static void RegisterGeofenceIfNeeded(bool forceSave = false)
        {
            Logger.Debug("Registering Geofence if needed");
            // DistinctBy keeps the first memory for each index, so at most one geofence is
            // registered per index.
            var memories = evlaLio.Data.GeoMemoryUtilities.GetAllNonMockMemories().DistinctBy(x => x.MemoryIndex);

            // && binds tighter than ||, so registration runs when it is forced or not yet recorded
            // and geofencing is available, or whenever ServicesConnected returns false.
            if ((forceSave || !IsGeofencesRegistered()) && LocationHelpers.IsGeofencingAvailable()
                || !LocationFactory.ServicesConnected(AndroidApplication.Context))
            {
                Logger.Debug("Registering Geofences");

                if (memories != null)
                {
                    foreach (var mem in memories)
                    {
                        if (mem.Location != null)
                        {
                            Logger.Debug("Adding geofence memory index: " + mem.MemoryIndex + " name: " + mem.Name);
                            GeoLocationCoordinator.Instance.RegisterLocation(mem.ToAndroidLocation(), mem.MemoryIndex, false);
                        }
                    }
                }

                // The flag is set even when the list was null or no memory had a location.
                SaveIsGeofencesRegistered(true);
            }
        }
    }
}
