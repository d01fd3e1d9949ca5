/*
 * Handlers a connection layer invokes for each peripheral: service discovery (which returns a
 * bool), RSSI listening, characteristic updates, and resetting basic info for a disconnected side.
 */
using Zenrovio.Programming.Communication;

namespace evlaLio.Bluetooth
{
    public interface IHandlePeripheralEvents
    {
        bool DiscoverServices(IBluetoothConnection peripheral);

        void UpdateBasicInfoForDisconnect(evlaLio.Common.Side side);

        void ListenForRSSI(IBluetoothConnection peripheral);

        void HandleCharacteristicUpdated(IBluetoothConnection connection, CharacteristicUpdatedEventArgs e);
    }
}
