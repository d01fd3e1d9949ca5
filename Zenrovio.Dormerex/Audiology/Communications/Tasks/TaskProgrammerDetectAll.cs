/*
 * Runs programmer detection through the agent's programmer detector and keeps the returned handle
 * strings. After the task completes, the caller reads them through ProgrammerHandles. The base
 * constructor is given null as the communication agent, and the body reaches the detector through
 * CommunicationAgent.
 */
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskProgrammerDetectAll : CommunicationAgent.Task
    {
        private CommunicationsLibrary _commLibrary;

        /// <summary>
        /// Null until the body runs. It then holds the array that Detect returned.
        /// </summary>
        private string[] _programmerHandles;
        
        public TaskProgrammerDetectAll(
                    CommunicationsLibrary commLibrary,
                    System.AsyncCallback userCallback, 
                    object stateObject)
            : base(userCallback, stateObject, null)
        {
            _commLibrary = commLibrary;
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return false; }
        }

        public override void ExecuteBodyOnCommThread()
        {
            _programmerHandles = CommunicationAgent.GetProgrammerDetector().Detect() ;
        }

        public string[] ProgrammerHandles
        {
            get { return _programmerHandles; }
        }
    }
}
