/*
 * Adds the Android Bluetooth device object to the shared found-device record.
 */
using Android.Bluetooth;
using evlaLio.Common;

namespace evlaLio.Bluetooth.Android
{
    public class AndroidDeviceFound : DeviceFound
    {
        public BluetoothDevice BLEDevice { get; set; }
    }
}
