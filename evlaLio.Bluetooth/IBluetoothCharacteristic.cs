/*
 * Identifies a Bluetooth characteristic by a read-only UUID string.
 */
namespace evlaLio.Bluetooth
{
    public interface IBluetoothCharacteristic
    {
        string UUID { get; }
    }
}
