/*
 * Reads and changes which stored program (memory) the connected hearing-aid peripherals run, and
 * what those programs are named, by writing and reading characteristics on each
 * IBluetoothConnection. A name is fetched by writing an index to SelectedProgramID and then
 * reading SelectedProgramName, so each read depends on the write just before it. The semaphore
 * keeps those pairs, and the custom-name writes, from interleaving. The active program is set
 * through MemorySelection, and changes to it are reported through ActiveMemoryIndexChanged. The
 * peripheral provider supplies the connected list, the side of each peripheral and the request to
 * retrieve all aids again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using evlaLio.Common;
using Zenrovio.Programming.Communication;


namespace evlaLio.Bluetooth
{
    internal class AndroidMemoryLiaison : IMemoryLiaison
    {
        /// <summary>
        /// Initial count 1, so only one holder at a time. GetAllMemories, GetSelectedProgramName
        /// and WriteCustomMemoryNameToAllPeripherals take it; the MemorySelection writers do not.
        /// </summary>
        private SemaphoreSlim _lock = new SemaphoreSlim(1);
        /// <summary>
        /// Set once by the constructor; source of ConnectedPeripherals, GetPeripheralSide and
        /// RaiseNeedAllAidRetrieved.
        /// </summary>
        private IConnectPeripherals _peripheralProvider;
        public AndroidMemoryLiaison(IConnectPeripherals peripheralProvider)
        {
            _peripheralProvider = peripheralProvider;
        }

        public event EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged;
        public event EventHandler<ErrorMessageEventArgs> ActiveMemoryWriteFailed;
        /// <summary>
        /// This method holds _lock while it runs, so it cannot interleave with GetSelectedProgramName or
        /// WriteCustomMemoryNameToAllPeripherals. It reports once per call,
        /// after all names are read.
        /// </summary>
        public async Task GetAllMemories(IBluetoothConnection peripheral, IProgress<MemoryProgress> progress)
        {
            await _lock.WaitAsync();
            try
            {
                var side = _peripheralProvider.GetPeripheralSide(peripheral);

                var ndMemories = peripheral.ReadCharacteristic(Constants.AvailableProgramsBitmask);

                var memoryIndicies = Extensions.GetMemoryIndicesFromNSData(ndMemories);
                Logger.Debug(side.ToString() + " Side Memory Indicies Found: " +
                             string.Join(",", memoryIndicies.Select(item => item.ToString()).ToArray()));

                // Read once, before any of the loop's SelectedProgramID writes, and compared with
                // each index. Example: if the indices come back as 0, 1 and 3 and this reads 1,
                // only the entry for index 1 is marked active.
                var originalMemoryIndex = Extensions.GetIntValueFromByteArray(peripheral.ReadCharacteristic(Constants.MemorySelection));

                var memoryProgress = new MemoryProgress(side);

                var info = new List<BluetoothMemoryInfo>();
                foreach (var index in memoryIndicies)
                {
                    // The byte cast keeps only the low 8 bits in an unchecked context, so 256
                    // would become 0. After the loop, SelectedProgramID is left at the last index
                    // read.
                    peripheral.WriteCharacteristic(Constants.SelectedProgramID, new[] { (byte)index });
                    var memoryName = Extensions.GetStringValueFromByteArray(peripheral.ReadCharacteristic(Constants.SelectedProgramName));

                    Logger.Debug("Read Hearing Aid Memory Name: " + memoryName);

                    info.Add(new BluetoothMemoryInfo(index, memoryName, index == originalMemoryIndex));
                }
                memoryProgress.Memories.AddRange(info);

                // Reached only if every read succeeded. An AggregateException is logged and
                // swallowed with no report, other exceptions propagate, and the finally block
                // releases the lock either way.
                progress.Report(memoryProgress);

            }
            catch (AggregateException e)
            {
                //task cancelled
                Logger.Debug("task cancelled: GetAllMemories " + peripheral.ToString() + " exception: " + e.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task<string> GetSelectedProgramName(int memoryIndex, IBluetoothConnection peripheral)
        {
            // Stays empty if the write or the read throws. In that case the error is logged, the
            // provider is asked to retrieve all aids again, and the empty string is returned
            // instead of an exception.
            string currentProgramName = string.Empty;
            // Awaited before the try, so the finally block runs only once the lock is actually
            // held.
            await _lock.WaitAsync();

            try
            {
                peripheral.WriteCharacteristic(Constants.SelectedProgramID, new[] { (byte)memoryIndex });
                currentProgramName = Extensions.GetStringValueFromByteArray(peripheral.ReadCharacteristic(Constants.SelectedProgramName));
            }
            catch (Exception)
            {
                evlaLio.Common.Logger.Error("Exception in MemoryLiaison.GetSelectedProgramName");
                _peripheralProvider.RaiseNeedAllAidRetrieved();
            }
            finally
            {
                _lock.Release();
            }
            return currentProgramName;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. Each peripheral gets the write
        /// and then a read-back, and the event carries the value read back rather than the value
        /// requested. The first exception ends the loop, leaving later peripherals unwritten, and
        /// yields false.
        /// </summary>
        public Task<bool> WriteActiveMemoryToAllPeripherals(int activeMemoryIndex, bool raiseChangeEvents)
        {
            var byteArray = new[] { (byte)activeMemoryIndex};
            try
            {
                foreach (var peripheral in _peripheralProvider.ConnectedPeripherals)
                {
                    peripheral.WriteCharacteristic(Constants.MemorySelection, byteArray);
                    var val = peripheral.ReadCharacteristic(Constants.MemorySelection);
                    if (raiseChangeEvents)
                    {
                        ActiveMemoryIndexChanged.SafeInvoke(this, new IntCharacteristicEventArgs(_peripheralProvider.GetPeripheralSide(peripheral), Extensions.GetIntValueFromByteArray(val)));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug("in WriteActiveMemoryToAllPeripherals, task failed caught exception " + e.Message);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// For each peripheral, the current MemorySelection is written only if it differs from
        /// activeMemoryIndex, and is then re-read. The event is raised for every peripheral
        /// reached, carrying the value read, even when nothing was written. Exceptions are logged
        /// and swallowed, so later peripherals are skipped.
        /// </summary>
        public void RelayActiveMemoryUpdateToOtherPeripheral(IBluetoothConnection connection, int activeMemoryIndex)
        {
            var newMemIndex = new[] { (byte)activeMemoryIndex};
            try
            {
                foreach (var peripheral in _peripheralProvider.ConnectedPeripherals)
                {
                    var originalMemoryIndex = Extensions.GetIntValueFromByteArray(peripheral.ReadCharacteristic(Constants.MemorySelection));
                    if (originalMemoryIndex != activeMemoryIndex)
                    {
                        peripheral.WriteCharacteristic(Constants.MemorySelection, newMemIndex);
                        originalMemoryIndex = Extensions.GetIntValueFromByteArray(peripheral.ReadCharacteristic(Constants.MemorySelection));
                    }
                    ActiveMemoryIndexChanged.SafeInvoke(this, new IntCharacteristicEventArgs(_peripheralProvider.GetPeripheralSide(peripheral), originalMemoryIndex));
                }
            }
            catch (Exception e)
            {
                Logger.Debug("in RelayActiveMemoryUpdateToOtherPeripheral, caught exception " + e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Works in two passes: every peripheral has SelectedProgramID set to the custom index
        /// before any SelectedProgramName is written. The lock is taken with a blocking Wait. With
        /// no catch, exceptions reach the caller, but the finally block still releases the lock.
        /// </summary>
        public Task WriteCustomMemoryNameToAllPeripherals(string memoryName)
        {
            Logger.EnterMethod();
            var customMemoryIndex = new[] { (byte)evlaLio.Common.Constants.CustomMemoryIndex };

            _lock.Wait();

            try
            {
                // Select custom program
                foreach (var peripheral in _peripheralProvider.ConnectedPeripherals)
                {
                    peripheral.WriteCharacteristic(Constants.SelectedProgramID, customMemoryIndex);
                }

                foreach (var peripheral in _peripheralProvider.ConnectedPeripherals)
                {
                    peripheral.WriteCharacteristic(Constants.SelectedProgramName, ToByteArray(memoryName));
                }
                return Task.FromResult(0);
            }
            finally
            {
                _lock.Release();
                Logger.ExitMethod();
            }
        }

        /// <summary>
        /// Only updates sent by a connection are handled. The autostream index is not passed on;
        /// instead both sides are switched to the normal program, and change events follow from
        /// that write. Any other value is re-raised directly to any subscribers.
        /// </summary>
        public void MemorySelectionCharacteristicUpdated(object sender, IntCharacteristicEventArgs e)
        {
            if (sender is IBluetoothConnection)
            {
                Logger.Debug("MemorySelectionCharacteristicUpdated to value: " + e.Value);
                if (e.Value == evlaLio.Common.Constants.AutostreamMemoryIndex)
                {
                    // That method has no awaits, so all peripherals have been written by the time
                    // this line returns.
                    WriteActiveMemoryToAllPeripherals(evlaLio.Common.Constants.NormalMemoryIndex, true);
                }
                else
                {
                    ActiveMemoryIndexChanged.SafeInvoke(this, e);
                }
            }
        }

        /// <summary>
        /// Only logs; nothing is cancelled or cleared here.
        /// </summary>
        public void ClearPendingTasks()
        {
            Logger.Debug("clearing pending tasks");
        }

        /// <summary>
        /// UTF-8 encoding, so characters outside ASCII take several bytes; "é" becomes two.
        /// </summary>
        private static byte[] ToByteArray(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }
    }
}
