using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Android.Content;
using Android.Gms.Location;
using Android.Locations;

using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;

using AndroidApplication = Android.App.Application;
using CLocation = Android.Locations.Location;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Singleton behind the location-based memories and find-my-hearing-aid. It follows the phone's
    /// position through one location provider, registers a geofence per located memory (the memory
    /// index is the region id), hands region entries and exits to the injected strategies, and
    /// stores where each aid was when it disconnected.
    /// </summary>
    public class GeoLocationCoordinator
    {
        private static readonly object _lock = new object();
        private static GeoLocationCoordinator _instance;

        public static GeoLocationCoordinator Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new GeoLocationCoordinator();
                        }
                    }
                }

                return _instance;
            }
        }

        private readonly List<ICommonLocationStrategy> _strategies = new List<ICommonLocationStrategy>();
        private readonly Dictionary<string, CLocation> _regions = new Dictionary<string, CLocation>();
        private readonly HashSet<string> _regionsInside = new HashSet<string>();
        private readonly IGenericLocationProvider _provider;
        private IBringTheGeoAidsToTheParty _aids;

        /// <summary>
        /// Raised when an aid disconnects or is found again, so the find-my-hearing-aid screens
        /// watch the aids anew.
        /// </summary>
        public event EventHandler<RefreshAidMonitoringEventArgs> RefreshAidMonitors;

        /// <summary>
        /// The phone's last known position; the map screens also set it from their own fixes.
        /// </summary>
        public CLocation MostRecentLocation { get; set; }

        private GeoLocationCoordinator()
        {
            _provider = LocationFactory.GetLocationProvider(AndroidApplication.Context, HandlePositionUpdated, HandleLocationError, null);
            _provider.StartListeningForUpdates();
        }

        public static bool IsLocationServiceAvailable(Context context)
        {
            var manager = context.GetSystemService(Context.LocationService) as LocationManager;
            return manager != null &&
                   (manager.IsProviderEnabled(LocationManager.GpsProvider) || manager.IsProviderEnabled(LocationManager.NetworkProvider));
        }

        public void InjectStrategy(ICommonLocationStrategy strategy)
        {
            Logger.Debug("Adding Injection Strategy to GeoLocationCoordinator: " + strategy.GetType());
            lock (_strategies)
            {
                // One strategy per concrete type; a new one replaces the old.
                _strategies.RemoveAll(st => st.GetType() == strategy.GetType());
                _strategies.Add(strategy);
            }
        }

        public void StartMonitoringAidsForDisconnection(IBringTheGeoAidsToTheParty aids)
        {
            if (_aids != null)
            {
                _aids.AidDisconnected -= HandleAidDisconnected;
                _aids.NewAidDiscovered -= HandleAidDiscovered;
            }

            _aids = aids;
            _aids.AidDisconnected += HandleAidDisconnected;
            _aids.NewAidDiscovered += HandleAidDiscovered;
        }

        /// <summary>
        /// A connected aid is with the phone, so the phone's position is the aid's; without a fix
        /// the stored location of the aid is returned.
        /// </summary>
        public ILocation GetMostRecentHALocation(Side side)
        {
            var location = MostRecentLocation;
            if (location == null)
            {
                return HALocationDataAccess.RetreieveHALocation(side);
            }
            return ToHALocation(location, side, LocationKey.Recent);
        }

        public void ForceLocationUpdate()
        {
            var location = _provider.ForceLocationUpdate();
            if (location != null)
            {
                HandlePositionUpdated(location);
            }
        }

        /// <summary>
        /// Registers the memory's geofence. saveRegistration records that the geofences are
        /// registered, so they are not registered again at the next start.
        /// </summary>
        public void RegisterLocation(CLocation location, int memoryIndex, bool saveRegistration)
        {
            lock (_regions)
            {
                _regions[memoryIndex.ToString(CultureInfo.InvariantCulture)] = location;
            }

            _provider.AddGeofence(location, memoryIndex);

            if (saveRegistration)
            {
                GeofencePersistHelpers.SaveIsGeofencesRegistered(true);
            }

            if (MostRecentLocation != null)
            {
                CheckRegions(MostRecentLocation);
            }
        }

        /// <summary>
        /// The memory index of the located memory nearest the phone, when the phone is within a
        /// region's radius of it; otherwise -1.
        /// </summary>
        public int GetMemoryIndexIfInsideRegion()
        {
            var here = MostRecentLocation ?? _provider.ForceLocationUpdate();
            if (here == null)
            {
                return -1;
            }

            var memories = GeoMemoryUtilities.GetAllNonMockMemories();
            if (memories == null)
            {
                return -1;
            }

            var inside = memories
                .Where(m => m.Location != null)
                .Select(m => new { m.MemoryIndex, Distance = here.DistanceTo(ToLocation(m.Location.Latitude, m.Location.Longitude)) })
                .Where(m => m.Distance <= LocationConstants.RADIUS)
                .OrderBy(m => m.Distance)
                .FirstOrDefault();

            return inside == null ? -1 : inside.MemoryIndex;
        }

        /// <summary>
        /// True when the point lies within the region of a located memory other than memoryId.
        /// </summary>
        public bool IsRegionAlreadyTaggedForAnotherMemory(double latitude, double longitude, string memoryId)
        {
            var memories = GeoMemoryUtilities.GetAllNonMockMemories();
            if (memories == null)
            {
                return false;
            }

            var point = ToLocation(latitude, longitude);
            return memories.Any(m => m.Location != null &&
                                     m.MemoryIndex.ToString(CultureInfo.InvariantCulture) != memoryId &&
                                     point.DistanceTo(ToLocation(m.Location.Latitude, m.Location.Longitude)) <= LocationConstants.RADIUS);
        }

        /// <summary>
        /// Handles the region as entered, as the geofence would when the phone crosses into it.
        /// </summary>
        public void ManuallyTripGeofence(IGeofence geofence)
        {
            var id = AndroidGeofenceHelpers.GetIdFromKey(geofence.RequestId);
            lock (_regions)
            {
                _regionsInside.Add(id);
            }
            FenceTripped(id, true);
        }

        /// <summary>
        /// A fence the phone entered or left, as its geofence transition tells; a crossing already
        /// seen in the position updates is not handled again.
        /// </summary>
        public void GeofenceTransition(IGeofence geofence, bool entered)
        {
            var id = AndroidGeofenceHelpers.GetIdFromKey(geofence.RequestId);
            bool crossed;
            lock (_regions)
            {
                crossed = entered ? _regionsInside.Add(id) : _regionsInside.Remove(id);
            }
            if (crossed)
            {
                FenceTripped(id, entered);
            }
        }

        private void HandlePositionUpdated(CLocation location)
        {
            if (location == null)
            {
                return;
            }

            MostRecentLocation = location;
            CheckRegions(location);
        }

        /// <summary>
        /// Compares the position with every registered region and reports each crossing once.
        /// </summary>
        private void CheckRegions(CLocation location)
        {
            var entered = new List<string>();
            var left = new List<string>();
            lock (_regions)
            {
                foreach (var region in _regions)
                {
                    var isInside = location.DistanceTo(region.Value) <= LocationConstants.RADIUS;
                    if (isInside && _regionsInside.Add(region.Key))
                    {
                        entered.Add(region.Key);
                    }
                    else if (!isInside && _regionsInside.Remove(region.Key))
                    {
                        left.Add(region.Key);
                    }
                }
            }

            left.ForEach(id => FenceTripped(id, false));
            entered.ForEach(id => FenceTripped(id, true));
        }

        private void FenceTripped(string id, bool entered)
        {
            List<ICommonLocationStrategy> strategies;
            lock (_strategies)
            {
                strategies = _strategies.ToList();
            }

            Logger.Debug("Geofence " + id + (entered ? " entered" : " left") + ". Applying to " + strategies.Count + " strategies");
            if (entered)
            {
                strategies.ForEach(x => x.RegionEntered(id));
            }
            else
            {
                strategies.ForEach(x => x.RegionLeft(id));
            }
        }

        private void HandleLocationError(AndroidLocationError error)
        {
            Logger.Error("Location error in GeoLocationCoordinator: " + error);
        }

        /// <summary>
        /// Where the phone is when an aid disconnects is where the aid was left.
        /// </summary>
        private void HandleAidDisconnected(object sender, SideEventArgs e)
        {
            var location = _provider.ForceLocationUpdate() ?? MostRecentLocation;
            if (location != null)
            {
                MostRecentLocation = location;
                HALocationDataAccess.RemoveHALocation(e.Side);
                HALocationDataAccess.SaveHALocation(new[] { ToHALocation(location, e.Side, LocationKey.Last) });
            }

            RefreshAidMonitors.SafeInvoke(this, new RefreshAidMonitoringEventArgs(e.Side));
        }

        private void HandleAidDiscovered(object sender, SideEventArgs e)
        {
            RefreshAidMonitors.SafeInvoke(this, new RefreshAidMonitoringEventArgs(e.Side));
        }

        private static HearingAidLocation ToHALocation(CLocation location, Side side, LocationKey key)
        {
            return new HearingAidLocation
            {
                AidSide = side,
                KeyLocation = key,
                Latitude = location.Latitude.ToString(CultureInfo.InvariantCulture),
                Longitude = location.Longitude.ToString(CultureInfo.InvariantCulture),
                DisconnectDateTime = DateTime.Now
            };
        }

        private static CLocation ToLocation(double latitude, double longitude)
        {
            return new CLocation(LocationManager.PassiveProvider) { Latitude = latitude, Longitude = longitude };
        }
    }
}
