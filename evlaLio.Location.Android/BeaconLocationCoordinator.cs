/*
 * Turns beacon scans from the AltBeacon library into region-entered and region-left calls on the
 * injected location strategies. The single instance binds to the beacon service when it is
 * created. Once the service connects, it installs the monitor and range notifiers, sets scan
 * periods and starts monitoring one region per stored memory, each region named by its memory
 * index. A region found to be inside starts ranging there. Ranging results pass a four-reading
 * proximity filter before they are compared with the memory's chosen proximity and the active
 * memory. A separate three-second scan of a UUID-only region collects nearby beacons, which can
 * restart ranging for matching monitored regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;

using AltBeaconOrg.BoundBeacon;

using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;

using Exception = System.Exception;

#pragma warning disable 618

namespace evlaLio.Location.Android
{
    public class BeaconLocationCoordinator : Java.Lang.Object, IBeaconConsumer
    {
        /// <summary>
        /// Proximity UUID used by the wildcard search region built in FindNearByBeacons.
        /// </summary>
        public static readonly string ZENROVIO_PROXIMITY_UUID = "eeebe326-eb72-4779-9dc6-f31fd2c45e90";

        /// <summary>
        /// Guards the lazy creation of the single instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static BeaconLocationCoordinator _instance;

        /// <summary>
        /// Gets the static instance of the BeaconLocationCoordinator class
        /// </summary>
        /// <value>The static instance.</value>
        public static BeaconLocationCoordinator Instance
        {
            get
            {
                // Double-checked test: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new BeaconLocationCoordinator();
                        }
                    }
                }

                return _instance;
            }
        }

        private BeaconManager _beaconManager;

        /// <summary>
        /// When the beacon service is up and ready this will be fired.
        /// </summary>
        public event EventHandler BeaconServiceReady;

        /// <summary>
        /// Gets the status of the service.
        /// </summary>
        /// <value><c>true</c> if running; otherwise, <c>false</c>.</value>
        public bool Initialized
        {
            get
            {
                // Asks the beacon manager whether this consumer is bound; the constructor starts
                // that bind.
                return _beaconManager.IsBound(this);
            }
        }

        private readonly MonitorNotifier _monitorNotifier;
        private readonly RangeNotifier _rangeNotifier;
        /// <summary>
        /// Strategies that FenceTripped notifies; InjectStrategy keeps at most one per concrete
        /// type.
        /// </summary>
        private List<ICommonLocationStrategy> _strategies = new List<ICommonLocationStrategy>();
        /// <summary>
        /// Supplies the memory provider and connection state; ranging results are ignored while it
        /// is null or while not all aids are connected.
        /// </summary>
        private IFittingDispenser _aids;

        /// <summary>
        /// Beacons collected by FindNearByBeacons. The list is replaced with an empty one at the
        /// start of each search and filled from ranging results for regions that are not monitored.
        /// </summary>
        private List<Beacon> _foundBeacons;

        private BeaconLocationCoordinator()
        {
            _strategies = new List<ICommonLocationStrategy>();

            _monitorNotifier = new MonitorNotifier();
            _rangeNotifier = new RangeNotifier();

            _beaconManager = BeaconManager.GetInstanceForApplication(ApplicationContext);
            // Adds the layout parser the manager uses to read beacon advertisements, before any
            // scanning starts.
            var parser = new BeaconParser().SetBeaconLayout("m:2-3=0215,i:4-19,i:20-21,i:22-23,p:24-24");
            _beaconManager.BeaconParsers.Add(parser);

            // Binding completes later; the notifiers, scan periods and stored regions are set up
            // in OnBeaconServiceConnect once the service connects.
            _beaconManager.Bind(this);
            _beaconManager.SetBackgroundMode(false);

            // Enter and exit events only log; state determination is what drives ranging.
            _monitorNotifier.EnterRegionComplete += EnteredRegion;
            _monitorNotifier.ExitRegionComplete += ExitedRegion;
            _monitorNotifier.DetermineStateForRegionComplete += DeterminedStateForRegionComplete;


            _rangeNotifier.DidRangeBeaconsInRegionComplete += RangingBeaconsInRegion;
        }

        public void InjectStrategy(ICommonLocationStrategy strategy)
        {
            Logger.Debug("Adding Injection Strategy to BeaconCoordinator: " + strategy.GetType());
            // Removing any strategy of the same runtime type first keeps one instance per type, so
            // injecting a new instance replaces the old one.
            _strategies.RemoveAll(st => st.GetType() == strategy.GetType());
            _strategies.Add(strategy);
        }

        public void RemoveStrategy(ICommonLocationStrategy strategy)
        {
            Logger.Debug("Removing Injection Strategy from BeaconCoordinator: " + strategy.GetType());
            // Removes this instance only; a different instance of the same type stays.
            _strategies.Remove(strategy);
        }

        public void ClearStrategies()
        {
            Logger.Debug("Clearing Injection Strategy");
            _strategies.Clear();
        }

        /// <summary>
        /// Passes one region transition to every strategy in list order, using the region's
        /// UniqueId, which for regions made by RegisterLocation is the memory index as text.
        /// </summary>
        private void FenceTripped(string Id, bool entered)
        {
            Logger.Debug("Fence Tripped In Coordinator. Applying to " + _strategies.Count + " strategies");

            if (entered)
            {
                _strategies.ForEach(x => x.RegionEntered(Id));
            }
            else
            {
                _strategies.ForEach(x => x.RegionLeft(Id));
            }
        }

        private void EnterRegion(Region region)
        {
            Logger.Debug("Call memory for " + region.UniqueId);
            FenceTripped(region.UniqueId, true);
        }

        private void LeaveRegion(Region region)
        {
            Logger.Debug("Leave memory for " + region.UniqueId);
            FenceTripped(region.UniqueId, false);
        }

        private void SetDefaultScanPeriods()
        {
            // Default cycle: scan for 2000 ms, then pause for 3000 ms, in foreground and
            // background alike; UpdateScanPeriods applies the values to the running service.
            _beaconManager.SetForegroundScanPeriod(2000);
            _beaconManager.SetForegroundBetweenScanPeriod(3000);
            _beaconManager.SetBackgroundScanPeriod(2000);
            _beaconManager.SetBackgroundBetweenScanPeriod(3000);
            _beaconManager.UpdateScanPeriods();
        }

        private void SetScanPeriodsForFindingBeacons()
        {
            // Scans continuously in 1000 ms windows with no pause so a short search sees as many
            // beacons as possible; SetDefaultScanPeriods restores the cycle when the search ends.
            _beaconManager.SetForegroundScanPeriod(1000);
            _beaconManager.SetForegroundBetweenScanPeriod(0);
            _beaconManager.UpdateScanPeriods();
        }

        /// <summary>
        /// Ranges a region that sets only the proximity UUID for three seconds and returns the
        /// beacons collected, strongest RSSI first. Because that region has no major or minor,
        /// IsMonitoredRegion never matches it, so RangingBeaconsInRegion adds its results to
        /// _foundBeacons and skips repeats of the same Id2 and Id3. The task completes only from
        /// the timeout callback, which stops ranging and restores the default scan periods.
        /// </summary>
        public Task<List<Beacon>> FindNearByBeacons()
        {
            Logger.Debug("Finding list of nearby beacons");
            var listCompletionSource = new TaskCompletionSource<List<Beacon>>();
            var region = new Region("ZenrovioBeacons", Identifier.Parse(ZENROVIO_PROXIMITY_UUID), null, null);

            CancellationTokenRegistration ctr = new CancellationTokenRegistration();
            // The source cancels itself after three seconds, and that cancellation is what ends
            // the search.
            var token = new CancellationTokenSource(TimeSpan.FromSeconds(3)).Token;
            ctr = token.Register(() =>
            {
                if (ctr != default(CancellationTokenRegistration))
                {
                    ctr.Dispose();
                }
                _beaconManager.StopRangingBeaconsInRegion(region);
                SetDefaultScanPeriods();
                // Example: beacons with RSSI -80, -60 and -70 are returned in the order -60, -70,
                // -80.
                var list = _foundBeacons.OrderByDescending(b => b.Rssi);
                listCompletionSource.TrySetResult(list.ToList());
            });

            // Reset before ranging starts so beacons from an earlier search are not returned
            // again.
            _foundBeacons = new List<Beacon>();
            SetScanPeriodsForFindingBeacons();
            _beaconManager.StartRangingBeaconsInRegion(region);

            return listCompletionSource.Task;
        }

        /// <summary>
        /// Only a replacement clears strategies: the first call just stores the aids, while a later
        /// call drops every injected strategy before storing the new aids.
        /// </summary>
        public void WireUpAids(IFittingDispenser aids)
        {
            if (_aids != null)
            {
                _strategies.Clear();
                _aids = null;
            }

            _aids = aids;
        }

        /// <summary>
        /// Runs one nearby-beacon search of about three seconds. For each found beacon that matches
        /// a monitored region, it treats the region as inside so ranging starts without waiting for
        /// the monitor. Returns early if the manager or its monitored region set is null.
        /// </summary>
        public async void StartRangingCurrentBeaconRegions()
        {
            if (_beaconManager == null || _beaconManager.MonitoredRegions == null)
            {
                return;
            }

            var beacons = await FindNearByBeacons();

            if (beacons == null)
            {
                return;
            }

            foreach (var beacon in beacons)
            {
                var region = GetMonitoredRegion(beacon);


                if (region != null)
                {
                    // Reuses the Inside branch of the monitor handler, which starts ranging on the
                    // region.
                    DeterminedStateForRegionComplete(this, new MonitorEventArgs() { State = MonitorNotifier.InsideState, Region = region });
                }
            }
        }

        private Region GetMonitoredRegion(Beacon beacon)
        {
            // A match needs equal Id2 and Id3 as integers and equal Id1 as text.
            return _beaconManager.MonitoredRegions.FirstOrDefault(item => item.Id3.ToInt() == beacon.Id3.ToInt() &&
                                                                           item.Id2.ToInt() == beacon.Id2.ToInt() &&
                                                                           item.Id1.ToString() == beacon.Id1.ToString());
        }

        /// <summary>
        /// Stops ranging, but not monitoring, for the region whose UniqueId is the index; a later
        /// Inside state for that region starts ranging again.
        /// </summary>
        public void OverrideBeaconMemory(int memoryIndex)
        {
            Region region = _beaconManager.MonitoredRegions.FirstOrDefault(r => r.UniqueId == memoryIndex.ToString());

            if (region == null)
            {
                return;
            }

            _beaconManager.StopRangingBeaconsInRegion(region);
        }

        public bool BindService(Intent intent, IServiceConnection serviceConnection, Bind flags)
        {
            return ApplicationContext.BindService(intent, serviceConnection, flags);
        }

        /// <summary>
        /// Notifiers are installed before stored regions start monitoring so that their state
        /// reports have handlers; BeaconServiceReady is raised last, once monitoring is in place.
        /// </summary>
        public void OnBeaconServiceConnect()
        {
            _beaconManager.SetMonitorNotifier(_monitorNotifier);
            _beaconManager.SetRangeNotifier(_rangeNotifier);
            SetDefaultScanPeriods();
            RegisterBeaconsThatAreStored();
            BeaconServiceReady.SafeInvoke(this, null);
        }

        private void RegisterBeaconsThatAreStored()
        {
            // Memories that share an index are reduced to one, so each index yields at most one
            // monitored region; only memories with a beacon region are registered.
            var memories = evlaLio.Common.Extensions.DistinctBy(GeoMemoryUtilities.GetAllNonMockMemories(), x => x.MemoryIndex);

            if (memories != null)
            {
                foreach (var geoMemoryV2 in memories)
                {
                    if (geoMemoryV2.BeaconRegion != null)
                    {
                        Logger.Debug("Adding beacon memory index: " + geoMemoryV2.MemoryIndex + " name: " + geoMemoryV2.Name);
                        RegisterLocation(geoMemoryV2.BeaconRegion, geoMemoryV2.MemoryIndex);
                    }
                }
            }
        }

        public void UnbindService(IServiceConnection p0)
        {
            ApplicationContext.UnbindService(p0);
        }

        public Context ApplicationContext => global::Android.App.Application.Context;

        private bool IsMonitoredRegion(Region beaconRegion)
        {
            // Matches by identifiers rather than by UniqueId. A region without Id3, such as the
            // UUID-only search region, never matches, so its results are treated as part of a
            // nearby-beacon search.
            return _beaconManager.MonitoredRegions.Any(region => beaconRegion.Id3 != null &&
                region.Id3.ToInt() == beaconRegion.Id3.ToInt() && region.Id2.ToInt() == beaconRegion.Id2.ToInt() && region.Id1.ToString() == beaconRegion.Id1.ToString());
        }

        /// <summary>
        /// For a monitored region, only the nearest beacon counts, and only on its fourth reading
        /// in one proximity band. The memory whose index equals the region's UniqueId is then
        /// compared with the active memory to decide whether to enter or leave. Results for other
        /// regions feed the nearby-beacon search.
        /// </summary>
        private void RangingBeaconsInRegion(object sender, RangeEventArgs e)
        {
            if (IsMonitoredRegion(e.Region))
            {
                if (e.Beacons.Count > 0)
                {
                    var beacons = new List<Beacon>();
                    foreach (var b in e.Beacons)
                    {
                        beacons.Add(b);
                    }

                    // Nearest by estimated distance; for example, beacons at 3.2 m and 0.4 m give
                    // the 0.4 m one.
                    var beacon = beacons.OrderBy(b => b.Distance).ToList().FirstOrDefault();

                    if (!ProximityThresholdReached(beacon))
                    {
                        return;
                    }

                    if (_aids == null)
                    {
                        return;
                    }

                    if (!_aids.AllAidsConnected)
                    {
                        return;
                    }

                    // Links the region to its memory through the UniqueId, which RegisterLocation
                    // sets to the memory index.
                    var memory = _aids.GetMemoryProvider().GetAllMemories().FirstOrDefault(m => m.MemoryIndex.ToString() == e.Region.UniqueId);

                    if (memory == null || memory.BeaconRegion == null)
                    {
                        return;
                    }

                    var choice = memory.BeaconRegion.ProximityChoice;
                    var activeMemory = _aids.GetMemoryProvider().ActiveMemory;
                    var enteredRegion = e.Region;

                    // Compares the measured band with the stored choice. Immediate enters any
                    // memory that is not already active. Near enters for choice Near or Far, and
                    // leaves an active memory whose choice is Immediate. Far enters only for
                    // choice Far, and leaves an active memory whose choice is Immediate or Near.
                    // Unknown leaves the active memory. Example: with choice Near, a fourth Near
                    // reading at 4 m for an inactive memory enters it.
                    switch (ProximityChoice(beacon.Distance))
                    {
                        case BeaconProximityType.Immediate:
                            if (memory.MemoryIndex == activeMemory.MemoryIndex)
                            {
                                return;
                            }

                            EnterRegion(enteredRegion);
                            break;
                        case BeaconProximityType.Near:
                            if (choice == (int)BeaconProximityType.Near || choice == (int)BeaconProximityType.Far)
                            {
                                if (memory.MemoryIndex != activeMemory.MemoryIndex)
                                {
                                    EnterRegion(enteredRegion);
                                    return;
                                }
                            }

                            if (choice == (int)BeaconProximityType.Immediate && memory.MemoryIndex == activeMemory.MemoryIndex)
                            {
                                LeaveRegion(enteredRegion);
                            }

                            break;
                        case BeaconProximityType.Far:
                            if (choice == (int)BeaconProximityType.Far)
                            {
                                if (memory.MemoryIndex != activeMemory.MemoryIndex)
                                {
                                    EnterRegion(enteredRegion);
                                    return;
                                }
                            }

                            if ((choice == (int)BeaconProximityType.Immediate || choice == (int)BeaconProximityType.Near) && memory.MemoryIndex == activeMemory.MemoryIndex)
                            {
                                LeaveRegion(enteredRegion);
                            }

                            break;
                        case BeaconProximityType.Unknown:
                            if (memory.MemoryIndex == activeMemory.MemoryIndex)
                            {
                                LeaveRegion(enteredRegion);
                            }
                            break;
                    }
                }
            }
            else
            {
                foreach (Beacon beacon in e.Beacons)
                {
                    if (!_foundBeacons.Any(b => b.Id2.ToInt() == beacon.Id2.ToInt() && b.Id3.ToInt() == beacon.Id3.ToInt()))
                    {
                        _foundBeacons.Add(beacon);
                    }
                }
            }
        }

        /// <summary>
        /// Bands a distance: up to 0.5 is Immediate, above 0.5 up to 10.0 is Near, and above 10.0
        /// is Far. Every number falls into one of these bands, so Unknown is returned only for NaN.
        /// </summary>
        private BeaconProximityType ProximityChoice(double distance)
        {
            if (distance <= 0.5)
            {
                return BeaconProximityType.Immediate;
            }
            if (distance > 0.5 && distance <= 10.0)
            {
                return BeaconProximityType.Near;
            }
            if (distance > 10.0)
            {
                return BeaconProximityType.Far;
            }

            return BeaconProximityType.Unknown;
        }

        /// <summary>
        /// Per-beacon counts of readings in each proximity band, keyed by Id1, Id2 and Id3 joined
        /// as text; created on first use.
        /// </summary>
        private Dictionary<string, int[]> _proximityCounter;

        /// <summary>
        /// Returns true on the fourth reading in one band for a beacon, then drops that beacon's
        /// counts so the next decision needs four fresh readings. Bands count separately, so Near,
        /// Near, Far, Near, Near returns true on the last reading and discards the Far count.
        /// </summary>
        private bool ProximityThresholdReached(Beacon beacon)
        {
            var proximity = ProximityChoice(beacon.Distance);
            global::Android.Util.Log.Debug("BeaconLocationCoordinator", "Proximity is " + proximity);
            var proximityCount = 4;

            if (_proximityCounter == null)
            {
                _proximityCounter = new Dictionary<string, int[]>();
            }
            var index = beacon.Id1.ToString() + beacon.Id2.ToString() + beacon.Id3.ToString();
            if (!_proximityCounter.ContainsKey(index))
            {
                _proximityCounter.Add(index, new int[4]);
            }
            // Indexed by the band's integer value into the four-slot array.
            _proximityCounter[index][(int)proximity]++;
            if (_proximityCounter[index][(int)proximity] == proximityCount)
            {
                _proximityCounter.Remove(index);
                return true;
            }

            return false;
        }

        private void EnteredRegion(object sender, MonitorEventArgs e)
        {
            Logger.Debug("Entered region for " + e.Region.UniqueId);
        }

        private void ExitedRegion(object sender, MonitorEventArgs e)
        {
            Logger.Debug("Exited region for " + e.Region.UniqueId);
        }

        /// <summary>
        /// An Inside state starts ranging on the region, which feeds RangingBeaconsInRegion; an
        /// Outside state stops ranging and reports the region as left to every strategy.
        /// </summary>
        private void DeterminedStateForRegionComplete(object sender, MonitorEventArgs e)
        {
            Logger.Debug("DeterminedStateForRegionComplete with state " + e.State + " for region " + e.Region.UniqueId);

            if (e.State == MonitorNotifier.InsideState)
            {
                _beaconManager.StartRangingBeaconsInRegion(e.Region);
            }
            else if (e.State == MonitorNotifier.OutsideState)
            {
                _beaconManager.StopRangingBeaconsInRegion(e.Region);

                LeaveRegion(e.Region);
            }
        }

        /// <summary>
        /// Does nothing in demo mode. The region's UniqueId is the memory index as text, which
        /// later links ranging results back to the memory; major and minor are fixed, so the region
        /// matches that one beacon.
        /// </summary>
        public async void RegisterLocation(IBeaconRegion beacon, int memoryIndex)
        {
            if (PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey))
            {
                return;
            }

            var region = new Region(memoryIndex.ToString(), Identifier.Parse(beacon.ProximityUUID.ToString()), Identifier.FromInt(beacon.Major), Identifier.FromInt(beacon.Minor));

            _beaconManager.StartMonitoringBeaconsInRegion(region);
        }

        public void RemoveLocation(string memoryIdentifier)
        {
            if (PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey))
            {
                return;
            }

            // SingleOrDefault throws if two monitored regions share the identifier; if there is
            // none, nothing is stopped.
            var beaconRegion = _beaconManager.MonitoredRegions.SingleOrDefault(region => region.UniqueId == memoryIdentifier);

            if (beaconRegion != null)
            {
                // Ranging is stopped as well as monitoring, because an Inside state may have
                // started ranging separately.
                _beaconManager.StopRangingBeaconsInRegion(beaconRegion);
                _beaconManager.StopMonitoringBeaconsInRegion(beaconRegion);
            }
        }
    }
}
