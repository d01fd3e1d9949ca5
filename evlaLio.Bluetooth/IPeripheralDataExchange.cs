/*
 * Internal contract that joins peripheral event handling with aid characteristic access. It adds
 * events for side retrieval, failed memory writes and too many connected aids, along with a way to
 * raise the side request.
 */
using System;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{
    interface IPeripheralDataExchange : IHandlePeripheralEvents, IAidCharacteristicSource
    {
        event EventHandler<SideEventArgs> NeedSideRetrieved;
        event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed;
        event EventHandler<EventArgs> ConnectedToMoreThanTwoZenrovioHearingAids;

        void ClearPendingActions();
        void RaiseNeedSideRetrieved(Side side);
    }
}
