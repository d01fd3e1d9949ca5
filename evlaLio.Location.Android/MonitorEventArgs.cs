/*
 * Carries a monitored region and its state value, which is compared with
 * MonitorNotifier.InsideState and OutsideState.
 */
using AltBeaconOrg.BoundBeacon;
using System;

namespace evlaLio.Location.Android
{
    public class MonitorEventArgs : EventArgs
    {
        public Region Region { get; set; }

        public int State { get; set; }
    }
}
