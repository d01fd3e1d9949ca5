/*
 * Adapts the beacon library's range callback into a .NET event that BeaconLocationCoordinator
 * subscribes to, wrapping each result's beacons and region in RangeEventArgs.
 */
using System;
using System.Collections.Generic;

using AltBeaconOrg.BoundBeacon;
using Java.Lang;

namespace evlaLio.Location.Android
{
    public class RangeNotifier : Java.Lang.Object, IRangeNotifier
	{
        public event EventHandler<RangeEventArgs> DidRangeBeaconsInRegionComplete;

        public void DidRangeBeaconsInRegion(ICollection<Beacon> beacons, Region region)
        {
            OnDidRangeBeaconsInRegion(beacons, region);
        }

        private void OnDidRangeBeaconsInRegion(ICollection<Beacon> beacons, Region region)
        {
            // With no subscriber, the result is dropped.
            if (DidRangeBeaconsInRegionComplete != null)
            {
                DidRangeBeaconsInRegionComplete(this, new RangeEventArgs() { Beacons = beacons, Region = region });
            }
        }
    }
}
