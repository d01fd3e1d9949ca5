/*
 * Asks the programmer detector on the comm thread for handles of programmers of the given types,
 * and keeps them for the caller to read after completion. The task passes no communication agent
 * to its base and only reads, so it is neither a write task nor aborted on write failure.
 */
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskProgrammerDetectProgrammerTypes : CommunicationAgent.Task
    {
        private CommunicationsLibrary _commLibrary;

        /// <summary>
        /// Not checked for null or empty here; it goes to the detector as given.
        /// </summary>
        private ProgrammerType[] _programmerTypes;
        private string[] _programmerHandles;

        /// <summary>
        /// The type array is stored by reference, so the caller should not change it before the
        /// task runs.
        /// </summary>
        public TaskProgrammerDetectProgrammerTypes(
                   CommunicationsLibrary commLibrary,
                   System.AsyncCallback userCallback, 
                   object stateObject,
                   ProgrammerType[] programmerTypes)
            : base(userCallback, stateObject, null)
        {
            _commLibrary = commLibrary;
            _programmerTypes = programmerTypes;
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
            _programmerHandles = CommunicationAgent.GetProgrammerDetector().Detect(_programmerTypes) ;
        }

        /// <summary>
        /// Stays null until the body has run.
        /// </summary>
        public string[] ProgrammerHandles
        {
            get { return _programmerHandles; }
        }
    }
}
