/*
 * Syncs the memory environments of a master and a slave memory, and checks them for conflicts.
 * Each call wraps both memories through the factory and hands the work to the master's
 * environment. After a sync, the service looks up the registered instance of this interface on
 * each memory's parent instrument. It then raises the completion event on each of them, so both
 * sides are notified, not only the instance that was called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    internal class TatraE2EMemoryEnvironmentSyncService:IE2EMemoryEnvironmentSyncService
    {
        #region IE2EMemoryEnvironmentSyncService Members

        /// <summary>
        /// If either memory is null, the call returns before any syncing, and no completion event
        /// is raised.
        /// </summary>
        public void SyncWithSlaveMemory(IMemory masterMemory, Instrument.IMemory slaveMemory, bool synch, bool telephoneSupport)
        {
            if ((masterMemory == null) || (slaveMemory == null)) return;

            ISyncMemoryEnvironment masterMemorySyncEnv = SyncMemoryEnvironmentFactory.CreateSyncMemoryEnvironment(masterMemory);
            ISyncMemoryEnvironment slaveMemorySyncEnv = SyncMemoryEnvironmentFactory.CreateSyncMemoryEnvironment(slaveMemory);

            // The synch and telephoneSupport flags pass through unchanged; their effect is decided
            // by the environment.
            masterMemorySyncEnv.SyncWithSlaveMemoryEnvironment(slaveMemorySyncEnv, synch, telephoneSupport);

            // Runs only after the environment sync returns; if the sync throws, no one is
            // notified.
            OnMemoryEnvironmentSyncCompleted(masterMemory, slaveMemory);
        }

        public void Dispose()
        {
            // Dropping every subscriber means later syncs raise nothing on this instance.
            MemoryEnvironmentSyncCompleted = null;
        }


        public event EventHandler MemoryEnvironmentSyncCompleted;

        /// <summary>
        /// Determines if the memory conflict exists
        /// </summary>
        /// <param name="masterMemory">Master memory</param>
        /// <param name="slaveMemory">Slave memory</param>
        public bool DetermineIfMemoryConflictExists(IMemory masterMemory, IMemory slaveMemory, List<String> adjNames)
        {
            // A null memory is reported as no conflict, not as an error.
            if ((masterMemory == null) || (slaveMemory == null)) return false;

            ISyncMemoryEnvironment masterMemorySyncEnv = SyncMemoryEnvironmentFactory.CreateSyncMemoryEnvironment(masterMemory);
            ISyncMemoryEnvironment slaveMemorySyncEnv = SyncMemoryEnvironmentFactory.CreateSyncMemoryEnvironment(slaveMemory);

            return masterMemorySyncEnv.DetermineIfMemoryConflictExists(slaveMemorySyncEnv, adjNames);
        }

        private void OnMemoryEnvironmentSyncCompleted(IMemory masterMemory, IMemory slaveMemory)
        {
            if ((masterMemory == null) || (slaveMemory == null)) return;

            // Each instrument's registered service is cast to this class, so it must be a Tatra
            // sync service. If both instruments return the same instance, its event fires twice.
            IE2EMemoryEnvironmentSyncService masterE2ESyncService =
                         masterMemory.ParentInstrument.GetInstrumentService<IE2EMemoryEnvironmentSyncService>();
            IE2EMemoryEnvironmentSyncService slaveE2ESyncService =
                         slaveMemory.ParentInstrument.GetInstrumentService<IE2EMemoryEnvironmentSyncService>();

            if (masterE2ESyncService != null)
                (masterE2ESyncService as TatraE2EMemoryEnvironmentSyncService).OnMemoryEnvironmentSyncCompleted();
            if (slaveE2ESyncService != null)
                (slaveE2ESyncService as TatraE2EMemoryEnvironmentSyncService).OnMemoryEnvironmentSyncCompleted();
        }

        private void OnMemoryEnvironmentSyncCompleted()
        {
            // The event is raised only when a handler is attached; the sender is this service,
            // with empty event args.
            if (MemoryEnvironmentSyncCompleted != null)
                MemoryEnvironmentSyncCompleted(this, EventArgs.Empty);
        }
        #endregion
    }
}
