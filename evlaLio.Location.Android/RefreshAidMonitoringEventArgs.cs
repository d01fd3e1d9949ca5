using System;
using evlaLio.Common;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Tells the find-my-hearing-aid screens to watch the aids again, after one of them
    /// disconnected or came back.
    /// </summary>
    public class RefreshAidMonitoringEventArgs : EventArgs
    {
        public RefreshAidMonitoringEventArgs(Side side)
        {
            Side = side;
        }

        public Side Side { get; }
    }
}
