/*
 * Carries one signal strength reading from the receiver to ReadRSSI's handler.
 */
using System;
namespace evlaLio.Bluetooth {
    public class RSSIUpdatedEventArgs : EventArgs{
        public int Rssi;
        public RSSIUpdatedEventArgs(int rssi) {
            Rssi = rssi;
        }
    }
}
