/*
 * Event arguments that carry the paired devices as a settable list of Android Bluetooth devices.
 */
using System.Collections.Generic;
using Android.Bluetooth;
using evlaLio.Common;

namespace evlaLio.Bluetooth.Android
{
    public class AndroidPairedDevicesFoundEventArgs : PairedDevicesFoundEventArgs
    {
        public List<BluetoothDevice> Devices { get; set; }
    }
}
