/*
 * Asynchronous access to memories on connected peripherals. It can read all memories with progress
 * reports, look up a selected program name by memory index, and write the active memory or a
 * custom memory name to all peripherals. Two events report active-index changes and failed writes.
 * MemorySelectionCharacteristicUpdated has an event-handler signature, and ClearPendingTasks drops
 * queued work.
 */
using Zenrovio.Programming.Communication;
using System;
using System.Threading.Tasks;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{        
    interface IMemoryLiaison
    {
        event EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged;
        event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed;

        Task GetAllMemories(IBluetoothConnection peripheral, IProgress<MemoryProgress> progress);
        
        Task<string> GetSelectedProgramName(int memoryIndex, IBluetoothConnection peripheral);
        
        Task<bool> WriteActiveMemoryToAllPeripherals(int activeMemoryIndex, bool raiseChangeEvents);
        
        Task WriteCustomMemoryNameToAllPeripherals(string memoryName);
        
        void MemorySelectionCharacteristicUpdated(object sender, IntCharacteristicEventArgs e);

        void ClearPendingTasks();

        void RelayActiveMemoryUpdateToOtherPeripheral(IBluetoothConnection connection, int activeMemoryIndex);        
    }
}
