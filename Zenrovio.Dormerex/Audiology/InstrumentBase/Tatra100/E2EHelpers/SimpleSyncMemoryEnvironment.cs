/*
 * Handles sync and conflict checks for a master memory whose environment is of the simple type.
 * Syncing copies the master environment to the slave, falling back to Normal when the master uses
 * the dynamic-telecoil environment and the slave does not list it. Either way, the slave's
 * E2EPhoneStreamingMode ends at Disabled. Conflict checking treats Normal and the dynamic-telecoil
 * environment as interchangeable and requires other simple environments to match exactly.
 */
#region universalis

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Zenrovio.Dormerex.Audiology.Instrument;

    internal class SimpleSyncMemoryEnvironment : SyncMemoryEnvironmentBase, ISyncMemoryEnvironment
    {
        #region Class Lifecycle

        public SimpleSyncMemoryEnvironment(IMemory memory)
            : base(memory)
        {
            // The base constructor has already derived MemoryEnvironmentType from the memory's
            // current environment, so only a memory whose environment is of the simple type passes
            // this check.
            if (MemoryEnvironmentType != MemoryEnvironmentType.Simple)
            {
                throw new Exception("This class can only be initialized with a simple environment type");
            }
        }

        #endregion Class Lifecycle

        #region ISyncMemoryEnvironment

        public void SyncWithSlaveMemoryEnvironment(
            ISyncMemoryEnvironment slaveMemoryEnvironment,
            bool synch,
            bool telephoneSupport)
        {
            IMemory slaveMemory = slaveMemoryEnvironment.Memory;
            IMemory masterMemory = Memory;

            // When the slave cannot take the dynamic telecoil environment it falls back to Normal.
            // The streaming mode is disabled on this branch as well.
            if (masterMemory.MemoryEnvironment == MemoryEnvironment.E2ENormalDynTelecoil && !IsMemoryEnvironmentAllowed(slaveMemory, MemoryEnvironment.E2ENormalDynTelecoil))
            {
                // set slave memory to normal
                SetSlaveEnvironment(slaveMemory, MemoryEnvironment.Normal);
                UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.Disabled);
            }
            else
            {
                SetSlaveEnvironment(slaveMemory, masterMemory.MemoryEnvironment);
                UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.Disabled);
            }
        }

        /// <summary>
        /// A Disabled mismatch, any non-simple type, or a simple environment that does not match
        /// counts as a conflict, and this memory's index is then added to adjNames.
        /// </summary>
        public bool DetermineIfMemoryConflictExists(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames)
        {
            bool memoriesConflict = CheckForDisabledMemoryConflict(conflictingMemoryEnvironment, adjNames);

            if (!memoriesConflict)
            {
                switch (conflictingMemoryEnvironment.MemoryEnvironmentType)
                {
                    case MemoryEnvironmentType.Simple:
                        {
                            // determine if we have a conflict
                            MemoryEnvironment thisMemEnv = Memory.MemoryEnvironment;
                            MemoryEnvironment othMemEnv = conflictingMemoryEnvironment.Memory.MemoryEnvironment;

                            // For example, this memory on Normal with the other on the
                            // dynamic-telecoil environment gives no conflict. Any other simple
                            // environment here conflicts unless the other memory has exactly the
                            // same one.
                            if (thisMemEnv == MemoryEnvironment.E2ENormalDynTelecoil || thisMemEnv == MemoryEnvironment.Normal)
                            {
                                memoriesConflict = othMemEnv != MemoryEnvironment.Normal && othMemEnv != MemoryEnvironment.E2ENormalDynTelecoil;
                            }
                            else
                            {
                                memoriesConflict = thisMemEnv != othMemEnv;
                            }
                        }
                        break;

                    default:
                        memoriesConflict = true;
                        break;
                }
            }

            if (memoriesConflict)
            {
                adjNames.Add(Memory.MemoryIndex.ToString(CultureInfo.InvariantCulture));
            }

            return memoriesConflict;
        }

        #endregion ISyncMemoryEnvironment
    }
}

#endregion
