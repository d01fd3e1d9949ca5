/*
 * Applies a location-tagged memory when the user is already inside its region at the moment the
 * aids' memories become ready. Create keeps one live instance and unhooks the previous instance's
 * events first. The constructor waits once for MemoriesReadyEvent; if all aids later disconnect,
 * the instance waits for an aid to be discovered and then for memories again, so the check repeats
 * after the aids restart.
 */
using System;
using System.Linq;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;
using Android.Locations;

namespace evlaLio.Location.Android
{
    // This class monitors the App to find geo tagged memories that start inside a region for a retun to normal
    public class InRegionGeoMemoryReturn
    {
        private static InRegionGeoMemoryReturn _instance;
        private IBringTheGeoAidsToTheParty _aids;

        private InRegionGeoMemoryReturn(IBringTheGeoAidsToTheParty aids)
        {
            _aids = aids;

            _aids.AidDisconnected += AidDisconnectedHandler;
            _aids.MemoriesReadyEvent += MemoriesReadyEventHandler;
        }

        private void UnhookEvents()
        {
            _aids.AidDisconnected -= AidDisconnectedHandler;
            _aids.NewAidDiscovered -= AidReconnectedHandler;
            _aids.MemoriesReadyEvent -= MemoriesReadyEventHandler;
        }

        public static InRegionGeoMemoryReturn Create(IBringTheGeoAidsToTheParty aids)
        {
            // The old instance stays subscribed unless it is unhooked here before being replaced.
            if (_instance != null)
                _instance.UnhookEvents();
            _instance = new InRegionGeoMemoryReturn(aids);
            return _instance;
        }

        void AidDisconnectedHandler(object sender, SideEventArgs e)
        {
            IfAllAidsAreDisconnectedCheckForGeoTaggedMemoriesWhenTheyRestart();
        }

        // Scenario where the Aids are off when entering the region
        private void IfAllAidsAreDisconnectedCheckForGeoTaggedMemoriesWhenTheyRestart()
        {
            // The reconnect handler is armed only when no side is active; one side disconnecting
            // on its own does nothing.
            if (_aids.ActiveSide == FittingSide.None)
            {
                _aids.NewAidDiscovered += AidReconnectedHandler;
            }
        }

        private void AidReconnectedHandler(object sender, SideEventArgs e)
        {
            _aids.NewAidDiscovered -= AidReconnectedHandler;
            _aids.MemoriesReadyEvent += MemoriesReadyEventHandler;
        }

        private void MemoriesReadyEventHandler(object sender, EventArgs e)
        {
            // One-shot: each arming of this handler gives exactly one region check.
            _aids.MemoriesReadyEvent -= MemoriesReadyEventHandler;
            ChangeToGeoTaggedMemoryIfUserIsAlreadyInsideARegion();
        }

        private void ChangeToGeoTaggedMemoryIfUserIsAlreadyInsideARegion()
        {
            Logger.Debug("Checking if inside a current Beacon region");
            BeaconLocationCoordinator.Instance.StartRangingCurrentBeaconRegions();
            Logger.Debug("OnStart Checking for regions");
            var index = GeoLocationCoordinator.Instance.GetMemoryIndexIfInsideRegion();
            // A negative index means the coordinator found no region that contains the user.
            if (index >= 0)
            {
                Logger.Debug("Region found on startup: " + index);
				if (IsThereAMemoryNameThatMatchesTheIdentifierOfTheCurrentRegion(index))
					ChangeToGeoTaggedMemory(index);
            }
        }

        void ChangeToGeoTaggedMemory(int memoryIndex)
        {
			Logger.Debug("InRegionGeoMemoryReturn, setting active memory to "+memoryIndex);
			var mem = _aids.GetMemoryProvider().GetMemory(memoryIndex);
			if (mem != null && mem.Location != null)
			{
				// Trips the geofence for a region built from the memory's own location and index
				// instead of setting the active memory directly.
				GeoLocationCoordinator.Instance.ManuallyTripGeofence(
					mem.Location.ToAndroidLocation().CreateRegion(mem.MemoryIndex));
			}
        }

		private bool IsThereAMemoryNameThatMatchesTheIdentifierOfTheCurrentRegion(int memoryIndex)
		{
			// True only when exactly one memory has this index and is not in use; SingleOrDefault
			// throws if more than one matches.
			return _aids.GetMemoryProvider().GetAllMemories().SingleOrDefault(
				mem => mem.MemoryIndex == memoryIndex && !mem.IsInUse) != null;
		}
			
    }
}
