/*
 * Reads the bootloader firmware version of the instrument on one side and keeps it for the caller
 * through VersionInfo. The operation is recorded as Read. The overrides report it as a write task
 * that aborts on write failure. The value is written and read without a lock.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadBootloaderFirmwareVersionInfo : CommunicationAgent.Task
    {
        /// <summary>
        /// Null until the body runs. It then holds whatever version the service returned.
        /// </summary>
        private System.Version _bootloaderVersionInfo;

        public TaskReadBootloaderFirmwareVersionInfo(System.AsyncCallback userCallback,
                                                     object stateObject,
                                                     CommunicationAgent commAgent,
                                                     Side side,
                                                     InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.Read)
        {
        }

        public override bool IsWriteTask
        {
            get { return true; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return true; }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is used when present; the right handle is used only when the left is
            // null.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            _bootloaderVersionInfo = programmingService.GetBootloaderFirmwareVersion(instrumentHandle);
        }

        public System.Version VersionInfo
        {
            get { return _bootloaderVersionInfo; }
        }
    }
}
