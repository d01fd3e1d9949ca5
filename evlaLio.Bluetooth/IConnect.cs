/*
 * Connection lifecycle for peripherals, with a DeviceConnected event. RetrieveConnectedPeripherals
 * returns a list of strings, and ConnectToRetrievedPeripherals takes a sequence of strings.
 */
using System;
using System.Collections.Generic;

namespace evlaLio.Bluetooth
{
    public interface IConnect
    {
        event EventHandler<PeripheralArgs> DeviceConnected;

        void Start();

        List<string> RetrieveConnectedPeripherals();

        void PrepareToStartAgain();

        void DisconnectFromAllPeripherals();

        void Refresh();

        void ConnectToRetrievedPeripherals(IEnumerable<string> address);
    }
}
