/*
 * Synchronises a slave memory to a master memory whose environment is of the E2E receive-stream
 * offsets type, and reports conflicts between the two. It reuses the telecoil-offsets sync from
 * its base class. It overrides the construction check, the telephone conflict rule and how a
 * telephone environment is chosen for the slave. Syncing runs from SyncWithSlaveMemoryEnvironment
 * through EvaluateMemoryOneAndSetSlaveToSomeKindOfTelephone into the overridden
 * SetSlaveToSomeKindOfTelephone. That method tries candidates from the slave's environment list
 * and may switch the master's own environment to the opposite acoustic type. Every handled slave
 * type ends with its E2EPhoneStreamingMode at Sender.
 */
#region universalis

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;

    using Zenrovio.Dormerex.Audiology.Instrument;

    internal class ReceiveStreamingOffsetsSyncMemoryEnvironment : TelephoneOffsetsSyncMemoryEnvironment, ISyncMemoryEnvironment
    {
        #region Class Lifecycle

        public ReceiveStreamingOffsetsSyncMemoryEnvironment(IMemory memory)
            : base(memory)
        {
        }

        #endregion Class Lifecycle

        #region Overrides

        /// <summary>
        /// The base class constructor calls this, after SyncMemoryEnvironmentBase has set
        /// MemoryEnvironmentType, so it replaces the telecoil-offsets check there; any other type
        /// throws.
        /// </summary>
        protected override void ValidateConstruction()
        {
            if (MemoryEnvironmentType != MemoryEnvironmentType.E2EReceiveStreamOffsets)
            {
                throw new Exception("This class needs to always work on a receive streaming offsets type");
            }
        }

        /// <summary>
        /// A slave type that is not listed in the switch is left unchanged.
        /// </summary>
        public override void SyncWithSlaveMemoryEnvironment(ISyncMemoryEnvironment slaveMemoryEnvironment, bool synch, bool telephoneSupport)
        {
            IMemory slaveMemory = slaveMemoryEnvironment.Memory;

            switch (slaveMemoryEnvironment.MemoryEnvironmentType)
            {
                case MemoryEnvironmentType.Simple:
                case MemoryEnvironmentType.Disabled:
                case MemoryEnvironmentType.E2EReceiveStreamOffsets:
                case MemoryEnvironmentType.E2ENormalTelecoilOffsets:
                    // The base sync chooses a telephone environment for the slave (index 0 gets
                    // the external one) and sets a mode from the master memory's type; the next
                    // line then forces the mode to Sender.
                    base.SyncWithSlaveMemoryEnvironment(slaveMemoryEnvironment, synch, telephoneSupport);
                    UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.Sender);
                    break;

                case MemoryEnvironmentType.Telephone:
                    EvaluateMemoryOneAndSetSlaveToSomeKindOfTelephone(slaveMemory);
                    UpdateE2EPhoneStreamingMode(slaveMemory, (int)E2EPhoneStreamingMode.Sender);

                    // do E2E specific processing
                    DoNonAcousticProcessing(Memory);
                    break;
            }
        }

        /// <summary>
        /// This inverts the base rule: a telephone memory conflicts with this receive-stream memory
        /// when it is not a phone streaming sender, and the conflict is recorded under this
        /// memory's index.
        /// </summary>
        protected override bool CheckForConflictBetweenOffsetAndTelephone(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames)
        {
            bool conflictFound = false;

            if (!IsPhoneStreamingSender(conflictingMemoryEnvironment.Memory))
            {
                conflictFound = true;
                adjNames.Add(Memory.MemoryIndex.ToString(CultureInfo.InvariantCulture));
            }

            return conflictFound;
        }

        /// <summary>
        /// Compares against this memory's environment as it is now, which
        /// SetSlaveToSomeKindOfTelephone may have just flipped before calling this.
        /// </summary>
        private bool IsSlaveMemoryIncompatible(IMemory slaveMemory)
        {
            bool slaveMemoryIncompatible =
                !IsPhoneStreamingSender(slaveMemory)
                || !IsPhoneStreamingEnvironmentCompatible(slaveMemory.MemoryEnvironment.IsNonAcousticEnvironment());

            return slaveMemoryIncompatible;
        }

        protected override void SetSlaveToSomeKindOfTelephone(IMemory masterMemory, IMemory slaveMemory)
        {
            // first attempt to match environment type and placement
            bool matchingTelephoneEnvFound = AttemptMatchingTelephoneEnvironment(masterMemory.MemoryEnvironment, slaveMemory);
            if (!matchingTelephoneEnvFound)
            {
                // if we didn't find what we are looking for...
                // try the opposite acoustic type with the same mic placement
                masterMemory.MemoryEnvironment = masterMemory.MemoryEnvironment.GetReceiveStreamWithSameMicFromOppositeAcousticType();
                // The master's own environment has already been flipped at this point. For
                // example, if a master with an acoustic receive environment finds neither acoustic
                // telephone environment in the slave's list, it moves to the opposite acoustic
                // type with the same mic; if the slave is still incompatible, the non-acoustic
                // pair is tried. That result is not checked.
                if (IsSlaveMemoryIncompatible(slaveMemory))
                {
                    // still not found? attempt matching telephone environment again with the changed environment.
                    // note that this still can fail
                    AttemptMatchingTelephoneEnvironment(masterMemory.MemoryEnvironment, slaveMemory);
                }
            }
        }

        private bool AttemptMatchingTelephoneEnvironment(MemoryEnvironment masterMemoryEnvironment, IMemory slaveMemory)
        {
            if (masterMemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment())
            {
                return SetFirstAvailableEnvironment(
                    slaveMemory,
                    MemoryEnvironment.TelephoneReceiveE2EInEarNonAcoustic,
                    MemoryEnvironment.TelephoneReceiveE2EExternalNonAcoustic);
            }
            else
            {
                return SetFirstAvailableEnvironment(
                    slaveMemory,
                    MemoryEnvironment.TelephoneReceiveE2EInEar,
                    MemoryEnvironment.TelephoneReceiveE2EExternal);
            }
        }

        /// <summary>
        /// Tries the candidates in argument order against the slave's environment list, which is
        /// read once, and applies the first one that is listed. If applying it throws
        /// CopyMoveMemoryException, the next candidate is tried. Returns false when no candidate is
        /// listed, when every listed one failed, or when no candidates are passed.
        /// </summary>
        private bool SetFirstAvailableEnvironment(IMemory slaveMemory, params MemoryEnvironment[] memoryEnvironments)
        {
            EnvironmentItem[] environments = slaveMemory.GetEnvironmentList();

            foreach (MemoryEnvironment memoryEnvironment in memoryEnvironments)
            {
                try
                {
                    if (environments.Any(ei => ei.MemoryEnvironment == memoryEnvironment))
                    {
                        // found one... set it and don't bother going through the rest of the environments
                        slaveMemory.MemoryEnvironment = memoryEnvironment;
                        return true;
                    }
                }
                catch (CopyMoveMemoryException)
                {
                    // if an exception occurred because of a target not found just continue as usual as this is expected
                }
            }

            return false;
        }

        private bool IsPhoneStreamingEnvironmentCompatible(bool isOtherMemoryNonAcoustic)
        {
            return isOtherMemoryNonAcoustic == Memory.MemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment();
        }

        #endregion Overrides
    }
}

#endregion
