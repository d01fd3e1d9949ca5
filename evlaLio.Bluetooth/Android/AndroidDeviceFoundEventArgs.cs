/*
 * Event arguments that wrap a found device in an AndroidDeviceFound, built either from an Android
 * Bluetooth device or from a bare name and address.
 */
using Android.Bluetooth;
using evlaLio.Common;

namespace evlaLio.Bluetooth.Android
{
    public class AndroidDeviceFoundEventArgs : DeviceFoundEventArgs
    {
        public AndroidDeviceFound Device { get; set; }

        public AndroidDeviceFoundEventArgs(BluetoothDevice bleDevice)
        {
            // Name and Address are copied from the device when the args are built.
            Device = new AndroidDeviceFound { Name = bleDevice.Name, Address = bleDevice.Address, BLEDevice = bleDevice };
        }

        public AndroidDeviceFoundEventArgs(string name, string address)
        {
            // BLEDevice stays null here, so handlers must check it before use.
            Device = new AndroidDeviceFound { Name = name, Address = address, BLEDevice = null };
        }
    }
}
