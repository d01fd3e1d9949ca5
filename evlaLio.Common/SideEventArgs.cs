/*
 * Event argument carrying a Side that is fixed at construction.
 */
using System;

namespace evlaLio.Common
{
    public class SideEventArgs : EventArgs
    {
        public SideEventArgs(Side side)
        {
            Side = side;
        }

        public Side Side { get; private set; }
    }
}
