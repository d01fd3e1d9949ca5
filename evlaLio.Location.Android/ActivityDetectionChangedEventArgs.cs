using System;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// The activity the phone's activity recognition reported, as its DetectedActivity type number.
    /// </summary>
    public class ActivityDetectionChangedEventArgs : EventArgs
    {
        public int DetectedActivity { get; set; }
    }
}
