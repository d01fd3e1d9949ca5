using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadProgrammerFirmwareVersionInfo : CommunicationAgent.Task
    {
        private string _programmerFirmwareVersionInfo;

        /// <summary>
        /// We need separate locks for this job because when we read FW info the RTDEnable state
        /// can change to disabled in HA SDK, which we need to avoid.
        /// </summary>
        private object lockObj = new object();

        public TaskReadProgrammerFirmwareVersionInfo(System.AsyncCallback userCallback, 
                                              object stateObject, 
                                              CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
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

        /// <summary>
        /// The field is set under the same lock the getter takes, so a caller on another thread
        /// sees a complete value.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            lock (this.lockObj)
            {
                this._programmerFirmwareVersionInfo = programmingService.GetProgrammerFirmwareVersion();
            }
        }

        /// <summary>
        /// Returns null if called before the task has run.
        /// </summary>
        public string ProgrammerFirmwareVersion()
        {
            lock (this.lockObj)
            {
                return _programmerFirmwareVersionInfo;
            }
        }
    }
}
