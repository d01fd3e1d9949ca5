/*
 * Reads the programmer's hardware version string from the programming service and returns it from
 * ProgrammerHardwareVersion. Neither instrument handle is used.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadProgrammerHardwareVersionInfo : CommunicationAgent.Task
    {
        /// <summary>
        /// Null until the body runs. It is written on the task's thread and read without a lock.
        /// </summary>
        private string _programmerHardwareVersionInfo;

        public TaskReadProgrammerHardwareVersionInfo(System.AsyncCallback userCallback, 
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            _programmerHardwareVersionInfo = programmingService.GetProgrammerHardwareVersion();
        }

        public string ProgrammerHardwareVersion()
        {
            // Returns null if called before the body has run.
            return _programmerHardwareVersionInfo;
        }
    }
}
