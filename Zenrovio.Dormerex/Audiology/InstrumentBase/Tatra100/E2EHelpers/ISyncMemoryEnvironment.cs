/*
 * Contract for a memory environment that exposes its memory and type, can sync with a slave
 * environment, and can detect a memory conflict with another environment given adjustment names.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    interface ISyncMemoryEnvironment
    {
        void SyncWithSlaveMemoryEnvironment(ISyncMemoryEnvironment slaveMemoryEnvironment, bool synch,
            bool telephoneSupport);

        bool DetermineIfMemoryConflictExists(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames);

        IMemory Memory { get; }
        MemoryEnvironmentType MemoryEnvironmentType { get; }
    }
}
