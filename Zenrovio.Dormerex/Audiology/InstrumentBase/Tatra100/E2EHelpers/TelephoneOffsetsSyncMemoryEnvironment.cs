/*
 * Handles sync and conflict checks for a master memory whose environment is of the normal telecoil
 * offsets type, and is the base of the receive-stream offsets helper. Syncing puts a non-telephone
 * slave into some telephone receive environment, then sets the slave's streaming mode from the
 * master memory's type. The construction check, the telephone conflict rule and the telephone
 * selection are virtual. This lets the receive-stream subclass accept its own type, invert the
 * sender rule and choose telephone environments differently.
 */
#region universalis

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Zenrovio.Dormerex.Audiology.Instrument;

    internal class TelephoneOffsetsSyncMemoryEnvironment : SyncMemoryEnvironmentBase, ISyncMemoryEnvironment
    {
        #region Class Lifecycle

        /// <summary>
        /// Initializes a new instance of the <see cref="TelephoneOffsetsSyncMemoryEnvironment"/> class.
        /// </summary>
        /// <param name="memory">The memory that environment applies to.</param>
        public TelephoneOffsetsSyncMemoryEnvironment(IMemory memory)
            : base(memory)
        {
            // ValidateConstruction is virtual and called from this constructor, so a subclass
            // override decides which type is accepted; the base constructor has already set
            // MemoryEnvironmentType by this point.
            ValidateConstruction();
        }

        protected virtual void ValidateConstruction()
        {
            if (MemoryEnvironmentType != MemoryEnvironmentType.E2ENormalTelecoilOffsets)
            {
                throw new Exception("This class can only be initialized with a telephone offsets type");
            }
        }

        #endregion Class Lifecycle

        #region Instance Methods

        public virtual void SyncWithSlaveMemoryEnvironment(ISyncMemoryEnvironment slaveMemoryEnvironment, bool synch, bool telephoneSupport)
        {
            IMemory slaveMemory = slaveMemoryEnvironment.Memory;
            IMemory masterMemory = Memory;

            // A telephone slave, or any other type not listed, is left unchanged.
            switch (slaveMemoryEnvironment.MemoryEnvironmentType)
            {
                case MemoryEnvironmentType.Simple:

                case MemoryEnvironmentType.Disabled:
                case MemoryEnvironmentType.E2EReceiveStreamOffsets:
                case MemoryEnvironmentType.E2ENormalTelecoilOffsets:

                    EvaluateMemoryOneAndSetSlaveToSomeKindOfTelephone(slaveMemory);
                    break;
            }
        }

        /// <summary>
        /// Index 0 skips the fallback chain and is set straight to the external telephone
        /// environment, so a CopyMoveMemoryException there is not caught here. Other indices go
        /// through the virtual SetSlaveToSomeKindOfTelephone.
        /// </summary>
        protected void EvaluateMemoryOneAndSetSlaveToSomeKindOfTelephone(IMemory slaveMemory)
        {
            IMemory masterMemory = Memory;

            // memory 0 is not compatible with phone streaming so always set it to external
            if (slaveMemory.MemoryIndex == 0)
            {
                SetSlaveEnvironment(slaveMemory, MemoryEnvironment.TelephoneReceiveE2EExternal);
            }
            else
            {
                SetSlaveToSomeKindOfTelephone(masterMemory, slaveMemory);
            }

            // The mode is Sender only when the master memory itself is of the receive-stream
            // offsets type, so a telecoil offsets master leaves the slave at Disabled.
            E2EPhoneStreamingMode mode = masterMemory.MemoryEnvironmentType == MemoryEnvironmentType.E2EReceiveStreamOffsets
                ? E2EPhoneStreamingMode.Sender
                : E2EPhoneStreamingMode.Disabled;
            UpdateE2EPhoneStreamingMode(slaveMemory, (int)mode);
        }

        /// <summary>
        /// A telephone memory that is a phone streaming sender conflicts with a telecoil offsets
        /// memory.
        /// </summary>
        protected virtual bool CheckForConflictBetweenOffsetAndTelephone(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames)
        {
            bool conflictFound = false;

            if (IsPhoneStreamingSender(conflictingMemoryEnvironment.Memory))
            {
                conflictFound = true;
                adjNames.Add(Memory.MemoryIndex.ToString(CultureInfo.InvariantCulture));
            }

            return conflictFound;
        }

        #endregion Instance Methods

        #region ISyncMemoryEnvironment

        /// <summary>
        /// Apart from a Disabled mismatch, only a telephone memory can avoid a conflict. Every
        /// other type, including another offsets memory, is a conflict recorded under this memory's
        /// index.
        /// </summary>
        public virtual bool DetermineIfMemoryConflictExists(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames)
        {
            bool memoriesConflict = CheckForDisabledMemoryConflict(conflictingMemoryEnvironment, adjNames);

            if (!memoriesConflict)
            {
                switch (conflictingMemoryEnvironment.MemoryEnvironmentType)
                {
                    case MemoryEnvironmentType.Telephone:
                        memoriesConflict = CheckForConflictBetweenOffsetAndTelephone(conflictingMemoryEnvironment, adjNames);
                        break;

                    default:
                        memoriesConflict = true;
                        adjNames.Add(Memory.MemoryIndex.ToString(CultureInfo.InvariantCulture));
                        break;

                }
            }

            return memoriesConflict;
        }

        #endregion ISyncMemoryEnvironment
    }
}

#endregion
