/*
 * Handles sync and conflict checks for a master memory whose environment is of the telephone type.
 * SyncWithSlaveMemoryEnvironment picks one of three modes from its flags. With neither flag set,
 * only the external and in-ear telephone receive environments are synced. With synch set, the
 * master environment is copied. With only telephoneSupport set, the slave is steered into an
 * offsets environment that fits whether the master is a phone streaming sender. Much of the
 * steering goes through SetSlaveToDefaultOffsetEnvironment, which gives a receiver offset
 * environment with ReceiverDefaultInEar mode for a sender master and a normal offset environment
 * with Disabled mode otherwise.
 */
#region universalis

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;

    internal class TelephoneSyncMemoryEnvironment : SyncMemoryEnvironmentBase, ISyncMemoryEnvironment
    {
        #region Class Lifecycle

        public TelephoneSyncMemoryEnvironment(IMemory memory)
            : base(memory)
        {
            if (MemoryEnvironmentType != MemoryEnvironmentType.Telephone)
            {
                throw new Exception("This class can only be initialized with a telephone type");
            }
        }

        #endregion Class Lifecycle

        #region ISyncMemoryEnvironment

        public void SyncWithSlaveMemoryEnvironment(ISyncMemoryEnvironment slaveMemoryEnvironment, bool synch, bool telephoneSupport)
        {
            IMemory master = Memory;
            IMemory slave = slaveMemoryEnvironment.Memory;

            if (!synch && !telephoneSupport)
            {
                // need to limit the environments of the master that can sync like this due to a binaural optimizations issue in NOAH
                switch (master.MemoryEnvironment)
                {
                    case MemoryEnvironment.TelephoneReceiveE2EExternal:
                    case MemoryEnvironment.TelephoneReceiveE2EExternalNonAcoustic:
                        // A slave on a CROS instrument takes the master environment, with that
                        // same environment as the fallback, so a failure rethrows the first
                        // CopyMoveMemoryException.
                        if (slave.ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Cros)
                        {
                            SetSlaveToMasterEnvOrDefault(master, slave, master.MemoryEnvironment);
                        }
                        else if (IsPhoneStreamingSender(master) && slave.MemoryEnvironmentType != MemoryEnvironmentType.E2EReceiveStreamOffsets)
                        {
                            // For example, a sender master on the external environment with a
                            // simple-type slave moves the slave to the receiver offset environment
                            // and sets its mode to ReceiverDefaultInEar.
                            SetSlaveToDefaultOffsetEnvironment(master, slave);
                        }
                        else if (!IsMemoryEnvironmentAllowed(slave, master.MemoryEnvironment))
                        {
                            // A sender master reaches this branch only if the slave is already of
                            // the receive-stream offsets type; here the slave does not list the
                            // master's environment, so it gets the default offset environment.
                            SetSlaveToDefaultOffsetEnvironment(master, slave);
                        }
                        else
                        {
                            // The slave lists the master environment, so it is copied exactly and
                            // streaming is turned off.
                            SetSlaveEnvironment(slave, master.MemoryEnvironment);
                            UpdateE2EPhoneStreamingMode(slave, (int)E2EPhoneStreamingMode.Disabled);
                        }

                        break;

                    case MemoryEnvironment.TelephoneReceiveE2EInEarNonAcoustic:
                    case MemoryEnvironment.TelephoneReceiveE2EInEar:
                        // If none of these branches fires, the slave already has the offsets type
                        // that fits the master's sender state and is left as it is, including its
                        // streaming mode.
                        if (slave.ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Cros)
                        {
                            SetSlaveToMasterEnvOrDefault(master, slave, master.MemoryEnvironment);
                        }
                        else if (IsPhoneStreamingSender(master) && slave.MemoryEnvironmentType != MemoryEnvironmentType.E2EReceiveStreamOffsets)
                        {
                            SetSlaveToDefaultOffsetEnvironment(master, slave);
                        }
                        else if (!IsPhoneStreamingSender(master) && slave.MemoryEnvironmentType != MemoryEnvironmentType.E2ENormalTelecoilOffsets)
                        {
                            SetSlaveToDefaultOffsetEnvironment(master, slave);
                        }

                        break;
                }
            }
            else if (synch)
            {
                // so we don't flip the E2E specific condition which should never be done in a sync w/ telephone type so we disable the environment at all times.
                SetSlaveEnvironment(slave, master.MemoryEnvironment);
                UpdateE2EPhoneStreamingMode(slave, (int)E2EPhoneStreamingMode.Disabled);
            }
            else if (telephoneSupport)
            {
                // Only reached with synch false and telephoneSupport true.
                switch (slaveMemoryEnvironment.MemoryEnvironmentType)
                {
                    case MemoryEnvironmentType.Disabled:
                    case MemoryEnvironmentType.Simple:
                    case MemoryEnvironmentType.Telephone:
                        // 1st attempt make the offset of the phone streaming opposite
                        SetSlaveToDefaultOffsetEnvironment(master, slave);
                        break;

                    case MemoryEnvironmentType.E2EReceiveStreamOffsets:
                        // A receive-stream slave under a non-sender master moves to the normal
                        // offset environment. Under a sender master it keeps its environment
                        // unless its acoustic kind disagrees with the master's.
                        if (!IsPhoneStreamingSender(master))
                        {
                            SetSlaveToDefaultOffsetEnvironment(master, slave);
                        }
                        else if (!SlaveReceiveEnvironmentAgreesWithMaster(master.MemoryEnvironment, slave.MemoryEnvironment))
                        {
                            // in E2E speech mode, if the acoustic/nonacoustic type doesn't agree then sync the environment so they match.
                            MemoryEnvironment targetEnv = slave.MemoryEnvironment.GetReceiveStreamWithSameMicFromOppositeAcousticType();
                            SetSlaveEnvironment(slave, targetEnv);
                        }
                        break;

                    case MemoryEnvironmentType.E2ENormalTelecoilOffsets:
                        // A telecoil offsets slave only needs to change when the master is a
                        // sender, and then it moves to the receiver offset environment.
                        if (IsPhoneStreamingSender(master))
                        {
                            SetSlaveToDefaultOffsetEnvironment(master, slave);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Two telephone memories conflict if either is a sender or their environments differ. A
        /// telecoil offsets memory conflicts when this one is a sender, a receive-stream offsets
        /// memory conflicts when this one is not, and any other type conflicts.
        /// </summary>
        public bool DetermineIfMemoryConflictExists(ISyncMemoryEnvironment conflictingMemoryEnvironment, List<string> adjNames)
        {
            bool conflictExists = CheckForDisabledMemoryConflict(conflictingMemoryEnvironment, adjNames);

            if (!conflictExists)
            {
                switch (conflictingMemoryEnvironment.MemoryEnvironmentType)
                {
                    case MemoryEnvironmentType.Telephone:
                        // determine if we have a conflict
                        conflictExists = IsPhoneStreamingSender(Memory) || IsPhoneStreamingSender(conflictingMemoryEnvironment.Memory);
                        if (conflictExists)
                        {
                            break;
                        }

                        conflictExists = Memory.MemoryEnvironment != conflictingMemoryEnvironment.Memory.MemoryEnvironment;
                        break;

                    case MemoryEnvironmentType.E2ENormalTelecoilOffsets:
                        conflictExists = IsPhoneStreamingSender(Memory);
                        break;

                    case MemoryEnvironmentType.E2EReceiveStreamOffsets:
                        conflictExists = !IsPhoneStreamingSender(Memory);
                        break;

                    default:
                        conflictExists = true;
                        break;
                }
            }

            if (conflictExists)
            {
                string memIndex = Memory.MemoryIndex.ToString(CultureInfo.InvariantCulture);
                // CheckForDisabledMemoryConflict has already added this index when it found a
                // Disabled mismatch, so the Contains check keeps it from being listed twice.
                if (!adjNames.Contains(memIndex))
                {
                    adjNames.Add(memIndex);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The two agree when the master's non-acoustic flag equals whether the slave's environment
        /// receives the stream from a non-acoustic environment.
        /// </summary>
        private bool SlaveReceiveEnvironmentAgreesWithMaster(MemoryEnvironment masterEnv, MemoryEnvironment slaveEnv)
        {
            return masterEnv.IsNonAcousticEnvironment() == slaveEnv.IsReceiveStreamFromNonAcousticEnvironment();
        }

        #endregion ISyncMemoryEnvironment
    }
}

#endregion
