using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    ///<summary>
    /// A sync memory environment used by tatra align for memories
    /// whose environment type is disabled.
    ///</summary>
    class DisabledSyncMemoryEnvironment : SyncMemoryEnvironmentBase, ISyncMemoryEnvironment
    {
        /// <summary>
        /// Only memories with a disabled environment type may be wrapped, and any other type throws during
        /// construction.
        /// </summary>
        public DisabledSyncMemoryEnvironment(IMemory memory)
            : base(memory)
        {
            // Assert the memory passed in has a disabled state.
            if (MemoryEnvironmentType != MemoryEnvironmentType.Disabled)
            {
                throw new Exception("This class can only be initialized with a disabled environment type");
            }
        }
        #region ISyncMemoryEnvironment Members

        /// <summary>
        /// <see cref="ISyncMemoryEnvironment.SyncWithSlaveMemoryEnvironment"/>
        /// </summary>
        public void SyncWithSlaveMemoryEnvironment(ISyncMemoryEnvironment slaveMemoryEnvironment, bool synch,
            bool telephoneSupport)
        {
            // Disabled environments only sync with the state that the synch memory environment
            // is currently in.  Alter the state of the slave memory environment to match
            // the environment of this memory.
            IMemory slaveMemory = slaveMemoryEnvironment.Memory;
            IMemory masterMemory = Memory;
            // The slave memory takes on the master memory's environment, and the synch and
            // telephoneSupport flags have no effect here.
            SetSlaveEnvironment(slaveMemory, masterMemory.MemoryEnvironment);
        }

        /// <summary>
        /// <see cref="ISyncMemoryEnvironment.DetermineIfMemoryConflictExists"/>
        /// </summary>
        public bool DetermineIfMemoryConflictExists(ISyncMemoryEnvironment conflictingMemoryEnvironment,
            List<string> adjNames)
        {
            // Conflict detection for a disabled environment is handled by the base class's
            // disabled-memory check, which reports into adjNames.
            return CheckForDisabledMemoryConflict(conflictingMemoryEnvironment, adjNames);
        }

        #endregion
    }
}
