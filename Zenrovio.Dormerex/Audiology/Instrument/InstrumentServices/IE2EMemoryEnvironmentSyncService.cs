using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices
{
    /// <summary>
    /// This interface represents an object that can synch memories environments in an end to end environment.
    /// </summary>
    public interface IE2EMemoryEnvironmentSyncService : IInstrumentService, IDisposable
    {
        /// <summary>
        /// Copies master memory environment settings to the slave memory when synch is true;
        /// telephoneSupport decides whether telephone settings take part.
        /// </summary>
        void SyncWithSlaveMemory(IMemory masterMemory, IMemory slaveMemory, bool synch, bool telephoneSupport);

        /// <summary>
        /// Returns true when the two memories disagree; names of the conflicting adjustments are
        /// added to adjNames.
        /// </summary>
        bool DetermineIfMemoryConflictExists(IMemory masterMemory, IMemory slaveMemory, List<string> adjNames);
        
        /// <summary>
        /// Raised when a sync finishes.
        /// </summary>
        event EventHandler MemoryEnvironmentSyncCompleted;
    }
}
