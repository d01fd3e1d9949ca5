/*
 * Reads the development firmware version of the instrument on one side and exposes it through
 * DevelopmentVersionInfo. The write in the body and the read in the property both lock on an
 * object private to this task instance. The read is therefore never interleaved with the service
 * call.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadInstrumentFirmwareDevelopmentVersionInfo : CommunicationAgent.Task
    {
        /// <summary>
        /// Null until the body has run, and read only under lockObj.
        /// </summary>
        private System.Version _versionInfo;

        /// <summary>
        /// We need separate locks for this job because when we read FW info the RTDEnable state
        /// can change to disabled in HA SDK, which we need to avoid.
        /// </summary>
        private object lockObj = new object();

        public TaskReadInstrumentFirmwareDevelopmentVersionInfo(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, InstrumentOperationInitiator initiator)
            :base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.Read)
        {
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return true; }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is used when present; the right handle only when the left is null.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            // The lock is held for the whole service call, so a DevelopmentVersionInfo read on
            // another thread waits until the call returns.
            lock (this.lockObj)
            {
                this._versionInfo = programmingService.GetInstrumentFirmwareDevelopmentVersion(instrumentHandle);
            }
        }

        public System.Version DevelopmentVersionInfo
        {
            get { lock (this.lockObj) return this._versionInfo; }
        }
    }
}
