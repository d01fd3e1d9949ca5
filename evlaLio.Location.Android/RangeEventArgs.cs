/*
 * Carries one ranging result: the region that was ranged and the beacons seen in it during that
 * cycle.
 */
using AltBeaconOrg.BoundBeacon;
using System.Collections.Generic;
using System;

namespace evlaLio.Location.Android
{
    public class RangeEventArgs : EventArgs
    {
        public Region Region { get; set; }

        public ICollection<Beacon> Beacons { get; set; }
    }
}
