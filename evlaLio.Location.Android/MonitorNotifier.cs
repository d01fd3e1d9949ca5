/*
 * The beacon library calls the three IMonitorNotifier methods, and each raises its own event
 * carrying the region and a state. Enter and exit supply the fixed constants below, while the
 * state callback passes the library's own value through unchanged.
 */
using System;

using AltBeaconOrg.BoundBeacon;
using Java.Lang;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Turns the AltBeacon monitor callbacks into .NET events, the counterpart of RangeNotifier.
    /// State values are the library's: 1 inside the region, 0 outside.
    /// </summary>
    public class MonitorNotifier : Java.Lang.Object, IMonitorNotifier
    {
        public const int InsideState = 1;

        public const int OutsideState = 0;

        public event EventHandler<MonitorEventArgs> EnterRegionComplete;

        public event EventHandler<MonitorEventArgs> ExitRegionComplete;

        public event EventHandler<MonitorEventArgs> DetermineStateForRegionComplete;

        public void DidDetermineStateForRegion(int state, Region region)
        {
            // With no subscriber the null-conditional call skips the event, so the callback
            // returns without doing anything.
            DetermineStateForRegionComplete?.Invoke(this, new MonitorEventArgs() { State = state, Region = region });
        }

        public void DidEnterRegion(Region region)
        {
            EnterRegionComplete?.Invoke(this, new MonitorEventArgs() { State = InsideState, Region = region });
        }

        public void DidExitRegion(Region region)
        {
            ExitRegionComplete?.Invoke(this, new MonitorEventArgs() { State = OutsideState, Region = region });
        }
    }
}
