/*
 * Public contract of the Bluetooth layer. Connection control and aid characteristic access come
 * from the inherited interfaces. The events report Bluetooth errors, power-on, failed
 * active-memory writes, firmware version errors, disconnects, connect failures, aids that are not
 * a pair, too many connected aids, and requests to retrieve all aids or one side.
 * ResetConnectionSpeed takes a ConnectionSpeed level.
 */
using System;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{
    public interface IBluetooth : IConnect, IAidCharacteristicSource
    {
        event EventHandler<ErrorMessageEventArgs> BluetoothErrorOccurred;

        event EventHandler<ErrorMessageEventArgs> BluetoothIsNotWorkingErrorOccurred;

        event EventHandler<EventArgs> BluetoothPoweredOn;

        event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed;

        event EventHandler<FirmwareVersionEventArgs> FirmwareVersionErrorOccurred;

        event EventHandler<NoAidsRetrievedEventArgs> NeedAllAidsRetrieved;

        event EventHandler<SideEventArgs> NeedSideRetrieved;

        event EventHandler<SideEventArgs> AidDisconnected;

        event EventHandler<EventArgs> ConnectedToMoreThanTwoZenrovioHearingAids;

        event EventHandler<StringEventArgs> AidConnectFailure;

        event EventHandler<StringEventArgs> AidsAreNotAPairError;

        void ResetConnectionSpeed(ConnectionSpeed speed);
    }
}
