/*
 * Delivers a wireless aid discovery result: the found nodes and an error, both stored unchecked by
 * an internal constructor.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class WirelessAidsDiscoveredEventArgs : EventArgs
    {
        public readonly WirelessAidDiscoveryInfo[] Nodes;
        public readonly Exception Error;

        internal WirelessAidsDiscoveredEventArgs(WirelessAidDiscoveryInfo[] nodes, Exception ex)
        {
            this.Nodes = nodes;
            this.Error = ex;
        }
    }
}
