/*
 * Internal contract that joins side-based peripheral lookup with connection control. It exposes
 * the IPeripheralDataExchange used for peripheral data and declares its own copies of several
 * IBluetooth events. It tracks connected hearing aids through AddConnectedHearingAid and Remove,
 * and it reports how many connected peripherals were retrieved.
 */
using Zenrovio.Programming.Communication;
using System;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{
    interface IConnectPeripherals : IPeripheralProvider, IConnect
    {
        IPeripheralDataExchange PeripheralDataExchange { get; }

        event EventHandler<NoAidsRetrievedEventArgs> NeedAllAidsRetrieved;

        event EventHandler<ErrorMessageEventArgs> BluetoothErrorOccurred;

        event EventHandler<ErrorMessageEventArgs> BluetoothIsNotWorkingErrorOccurred;

        event EventHandler<EventArgs> BluetoothPoweredOn;

        event EventHandler<SideEventArgs> AidDisconnected;

        event EventHandler<StringEventArgs> AidConnectFailure;

        event EventHandler<StringEventArgs> AidsAreNotAPairError;

        int NumberOfRetrievedConnectedPeripherals { get; }
        
        void Remove(IBluetoothConnection peripheral);
        
        void AddConnectedHearingAid(IBluetoothConnection peripheral);

        /// <summary>
        /// The caller passes an action that receives control after the side has been added.
        /// </summary>
        void AddSide(IBluetoothConnection peripheral, Side side, Action sideAddedCallback);

        bool IsThereAValidNumberOfConnectedZenrovioHearingAids();

        void RaiseNeedAllAidRetrieved();
    }
}
