/*
 * The body stores the service's name-to-version table, and ProgrammerVersionInfo hands it to the
 * caller. Both sides lock on one private object. Neither instrument handle is used.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    ///<summary>
    /// Executes a read of the programmer version info firmware versions and sets the data in this task instance.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    internal class TaskReadProgrammerVersionInfo : CommunicationAgent.Task
    {

        /// <summary>
        /// Null until the body runs.
        /// </summary>
        private Dictionary<String, System.Version> _programmerVersionInfo;
        private object lockObj = new object();

        public TaskReadProgrammerVersionInfo(System.AsyncCallback userCallback, 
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
            lock (lockObj)
            {
               _programmerVersionInfo = programmingService.GetProgrammerVersionInfo();
            }
        }

        /// <summary>
        /// The lock covers only reading the field. The same dictionary instance is returned, so a
        /// caller that changes it changes the task's stored table.
        /// </summary>
        public Dictionary<string,System.Version> ProgrammerVersionInfo()
        {
            lock (lockObj)
            {
                return _programmerVersionInfo;
            }
        }
    }
}
