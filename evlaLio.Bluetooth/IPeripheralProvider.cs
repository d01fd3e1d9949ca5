/*
 * Maps peripherals and sides in both directions and exposes the connected peripherals as a
 * read-only collection.
 */
using Zenrovio.Programming.Communication;
using System.Collections.ObjectModel;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{
    public interface IPeripheralProvider
    {
        IBluetoothConnection GetPeripheral(Side side);

        Side GetPeripheralSide(IBluetoothConnection peripheral);

        ReadOnlyCollection<IBluetoothConnection> ConnectedPeripherals { get; }
    }
}
