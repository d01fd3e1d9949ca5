namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Globalization;

    using Zenrovio.Dormerex.Audiology.Instrument;

    /// <summary>
    /// Shared helpers for the per-type sync classes. Each instance wraps one memory and fixes its
    /// environment type at construction, so a later change of environment does not update
    /// MemoryEnvironmentType.
    /// </summary>
    internal class SyncMemoryEnvironmentBase
    {
        private INonAcousticProcessor _nonAcousticProcessor;

        #region Class Lifecycle

        public SyncMemoryEnvironmentBase(IMemory memory)
        {
            Memory = memory;

            // The field is always null at this point in the constructor, so the default processor
            // is always created.
            if(_nonAcousticProcessor == null)
            {
                _nonAcousticProcessor = new TatraDefaultNonAcousticProcessor();
            }

            // The type is derived through EnvironmentItem the same way the factory derives it, so
            // the factory's choice and the class's own validation agree.
            EnvironmentItem environmentItem = new EnvironmentItem(Memory.MemoryEnvironment, Memory.MemoryEnvironment.ToString());
            MemoryEnvironmentType = environmentItem.MemoryEnvironmentType;
        }

        #endregion Class Lifecycle

        /// <summary>
        /// Gets the memory.
        /// </summary>
        public IMemory Memory
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the memory environment type.
        /// </summary>
        public MemoryEnvironmentType MemoryEnvironmentType
        {
            get;
            private set;
        }

        #region Instance Methods

        /// <summary>
        /// Checks for memory conflict between disable environments
        /// </summary>
        /// <param name="conflictingMemoryEnvironment">The conflicting memory environment.</param>
        /// <param name="adjNames">The adjustable names of memories that have a conflict.</param>
        /// <returns></returns>
        protected bool CheckForDisabledMemoryConflict(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames)
        {
            // A conflict is reported when exactly one side is disabled. When both sides are
            // disabled there is no conflict.
            if ((MemoryEnvironmentType == MemoryEnvironmentType.Disabled && conflictingMemoryEnvironment.MemoryEnvironmentType != MemoryEnvironmentType.Disabled)
               || (conflictingMemoryEnvironment.MemoryEnvironmentType == MemoryEnvironmentType.Disabled && MemoryEnvironmentType != MemoryEnvironmentType.Disabled))
            {
                adjNames.Add(Memory.MemoryIndex.ToString(CultureInfo.InvariantCulture));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if memory environment is allowed given the environment list
        /// </summary>
        /// <param name="memory">memory</param>
        /// <param name="memEnv">memory environment</param>
        protected bool IsMemoryEnvironmentAllowed(IMemory memory, MemoryEnvironment memEnv)
        {
            return memory.GetEnvironmentList().Where(mem => mem.MemoryEnvironment == memEnv).Count() > 0;
        }

        /// <summary>
        /// Set the slave memory environment if one needs to change
        /// </summary>
        /// <param name="newMemEnvironment">New environment.</param>
        protected static void SetSlaveEnvironment(IMemory slaveMemory, MemoryEnvironment newMemEnvironment)
        {
            if (slaveMemory.MemoryEnvironment != newMemEnvironment)
            {
                slaveMemory.MemoryEnvironment = newMemEnvironment;
            }
        }

        /// <summary>
        /// The result is false when the memory is null or has no E2EPhoneStreamingMode adjustment.
        /// </summary>
        protected static bool IsPhoneStreamingSender(IMemory memory)
        {
            return memory != null
                && memory.Adjustments["E2EPhoneStreamingMode"] != null
                && memory.Adjustments["E2EPhoneStreamingMode"].Position == (int)E2EPhoneStreamingMode.Sender;
        }

        /// <summary>
        /// When the master is a sender, the slave becomes the default receiver. The in-ear default
        /// is requested only for the two non-acoustic receive environments. Otherwise the slave
        /// gets the normal offset environment with streaming disabled.
        /// </summary>
        protected static void SetSlaveToDefaultOffsetEnvironment(IMemory masterMemory, IMemory slaveMemory)
        {
            if (IsPhoneStreamingSender(masterMemory))
            {
                bool isInEardefaultRequested = (
                    masterMemory.MemoryEnvironment == MemoryEnvironment.TelephoneReceiveE2EExternalNonAcoustic
                    || masterMemory.MemoryEnvironment == MemoryEnvironment.TelephoneReceiveE2EInEarNonAcoustic);

                MemoryEnvironment memenv = E2ESynchronizer.DefaultReceiverOffsetEnv(isInEardefaultRequested);
                SetSlaveEnvironment(slaveMemory, memenv);
                UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.ReceiverDefaultInEar);
            }
            else
            {
                SetSlaveEnvironment(slaveMemory, E2ESynchronizer.DefaultNormalOffsetEnv());
                UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.Disabled);
            }
        }

        /// <summary>
        /// The call does nothing quietly on a null memory or on a memory without the streaming
        /// adjustment.
        /// </summary>
        protected static void UpdateE2EPhoneStreamingMode(IMemory memory, int newPosition)
        {
            if (memory != null && memory.Adjustments["E2EPhoneStreamingMode"] != null)
            {
                memory.Adjustments["E2EPhoneStreamingMode"].Position = newPosition;
            }
        }

        /// <summary>
        /// The default preference order is in-ear non-acoustic, external non-acoustic, in-ear, then
        /// external. A failure of the last step propagates to the caller.
        /// </summary>
        protected virtual void SetSlaveToSomeKindOfTelephone(IMemory masterMemory, IMemory slaveMemory)
        {
            try
            {
                SetSlaveEnvironment(slaveMemory, MemoryEnvironment.TelephoneReceiveE2EInEarNonAcoustic);
            }
            catch (CopyMoveMemoryException)
            {
                // first attempt went badly so try again
                try
                {
                    SetSlaveEnvironment(slaveMemory, MemoryEnvironment.TelephoneReceiveE2EExternalNonAcoustic);
                }
                catch (CopyMoveMemoryException)
                {
                    // 2nd attempt went badly, try again
                    try
                    {
                        SetSlaveEnvironment(slaveMemory, MemoryEnvironment.TelephoneReceiveE2EInEar);
                    }
                    catch (CopyMoveMemoryException)
                    {
                        // 3rd attempt didn't work either, don't repeat just use the last resort environment
                        SetSlaveEnvironment(slaveMemory, MemoryEnvironment.TelephoneReceiveE2EExternal);
                    }
                }
            }
        }

        /// <summary>
        /// Does all the logic to rectify a memory environment mismatch caused by binaural sync
        /// </summary>
        /// <param name="masterMemory">Master memory environment</param>
        /// <param name="slaveMemory">Slave memory environment</param>
        /// <param name="defaultEnv">Default environment to use if master doesn't work for some reason</param>
        protected static void SetSlaveToMasterEnvOrDefault(IMemory masterMemory, IMemory slaveMemory, MemoryEnvironment defaultEnv)
        {
            // If the default also fails, the master-environment exception is rethrown, so the
            // caller sees why the preferred choice failed. Using throw ex resets its stack trace.
            try
            {
                // try to make the slave env match the master env
                SetSlaveEnvironment(slaveMemory, masterMemory.MemoryEnvironment);
            }
            catch (CopyMoveMemoryException ex)
            {
                // that failed so try using the default environment instead
                try
                {
                    SetSlaveEnvironment(slaveMemory, defaultEnv);
                }
                catch (CopyMoveMemoryException)
                {
                    // that failed too, throw the important exception and flag the memory environments as conflicted
                    throw ex;
                }
            }
        }

        /// <summary>
        /// These steps run in order: pre-adjust the slave for the target, try an exact match, fall
        /// back, then always disable streaming.
        /// </summary>
        protected void MatchEnvironmentsExactly(IMemory masterMemory, IMemory slaveMemory)
        {
            // It is safe to force the slave memory to meet requirements for a different environment when these environments
            // are applied as part of a hearing aid type group move since these map to an associated feature.

            // But its safe to force the slave memory into an incompatible state only because of a telecoil environment (which binaural
            // sync can handle gracefully). So we include all telecoil requirements here.
            MemoryEnvironment newEnv = masterMemory.MemoryEnvironment;
            switch (newEnv)
            {
                case MemoryEnvironment.TelephoneReceiveE2EInEarNonAcoustic:
                case MemoryEnvironment.TelephoneReceiveE2EInEar:
                    // This may set the slave's streaming mode to a receiver mode. The Disabled
                    // update at the end overwrites it.
                    SetSlaveToDefaultOffsetEnvironment(masterMemory, slaveMemory);
                    break;

                // The slave moves to Normal first, so the later move to dynamic telecoil starts
                // from a compatible state.
                case MemoryEnvironment.E2ENormalDynTelecoil:
                    SetSlaveEnvironment(slaveMemory, MemoryEnvironment.Normal);
                    break;
            }

            try
            {
                SetSlaveEnvironment(slaveMemory, masterMemory.MemoryEnvironment);
            }
            catch (CopyMoveMemoryException)
            {
                // if still we can't set the memory environment (we weren't able to make an ideal match)
                if (masterMemory.MemoryEnvironment == MemoryEnvironment.E2ENormalDynTelecoil)
                {
                    SetSlaveEnvironment(slaveMemory, MemoryEnvironment.Normal);
                }
                else if (masterMemory.MemoryEnvironmentType == MemoryEnvironmentType.Telephone)
                {
                    SetSlaveToSomeKindOfTelephone(masterMemory, slaveMemory);
                }
            }

            UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.Disabled);
        }

        /// <summary>
        /// Performs non acoustic processing
        /// </summary>
        /// <param name="masterMemory">The memory that the environment will be synched to</param>
        protected void DoNonAcousticProcessing(IMemory masterMemory)
        {
            _nonAcousticProcessor.DoNonAcousticProcessing(masterMemory);
        }

        #endregion Instance Methods
    }
}
