/*
 * Maps a memory to the sync helper class for its environment's type. The type is found by building
 * an EnvironmentItem from the memory's environment and that environment's name. The disabled,
 * simple, receive-stream offsets, telephone and telecoil offsets types each get their own class,
 * and any other type throws.
 */
#region universalis

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.E2EHelpers
{
    using System;

    using Zenrovio.Dormerex.Audiology.Instrument;

    internal class SyncMemoryEnvironmentFactory
    {
        #region Class Lifecycle

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="SyncMemoryEnvironmentFactory"/>class.
        /// </summary>
        public SyncMemoryEnvironmentFactory()
        {
        }

        #endregion Class Lifecycle

        #region Class Methods

        /// <summary>
        /// Returns the appropriate SyncMemoryEnvronment
        /// </summary>
        /// <param name="memory">the memory that environment applies to</param>
        /// <returns>the environment type</returns>
        public static ISyncMemoryEnvironment CreateSyncMemoryEnvironment(IMemory memory)
        {
            // This derives the type the same way SyncMemoryEnvironmentBase does, so the type
            // checks in the constructors shown agree with this switch.
            EnvironmentItem memoryEnvironmentItem = new EnvironmentItem(memory.MemoryEnvironment, memory.MemoryEnvironment.ToString());
            switch (memoryEnvironmentItem.MemoryEnvironmentType)
            {
                case MemoryEnvironmentType.Disabled:
                    return new DisabledSyncMemoryEnvironment(memory);

                case MemoryEnvironmentType.Simple:
                    return new SimpleSyncMemoryEnvironment(memory);

                case MemoryEnvironmentType.E2EReceiveStreamOffsets:
                    return new ReceiveStreamingOffsetsSyncMemoryEnvironment(memory);

                case MemoryEnvironmentType.Telephone:
                    return new TelephoneSyncMemoryEnvironment(memory);

                case MemoryEnvironmentType.E2ENormalTelecoilOffsets:
                    return new TelephoneOffsetsSyncMemoryEnvironment(memory);

                // An environment type without a helper class stops the sync with an exception
                // instead of returning null.
                default:
                    throw new Exception("Unable to handle synching this memory environment type");
            }
        }

        #endregion Class Methods
    }
}

#endregion
