/*
 * Reads the programmer's serial number string from the programming service and returns it from
 * ProgrammerSerialNumber. Neither instrument handle is used.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadProgrammerSerialNumberInfo : CommunicationAgent.Task
    {
        /// <summary>
        /// Null until the body runs. It is written on the task's thread and read without a lock.
        /// </summary>
        private string _programmerSerialNumberInfo;

        public TaskReadProgrammerSerialNumberInfo(System.AsyncCallback userCallback, 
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
            _programmerSerialNumberInfo = programmingService.GetProgrammerSerialNumber();
        }

        public string ProgrammerSerialNumber()
        {
            // Returns null if called before the body has run.
            return _programmerSerialNumberInfo;
        }
    }
}
