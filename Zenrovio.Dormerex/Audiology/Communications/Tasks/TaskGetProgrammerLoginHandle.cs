using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// This is a task to get the login handle on the comm thread for a new discovery.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetProgrammerLoginHandle : CommunicationAgent.Task
    {
        /// <summary>
        /// Stays 0 until the task runs.
        /// </summary>
        private uint _LoginHandle;

        public TaskGetProgrammerLoginHandle(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        public override bool IsWriteTask
        {
            get
            {
                // not perceived as a write task. No instrument data will be modified on the hearing aid.
                return false;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the login handle associated with the last discovery.
        /// </summary>
        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // No side is given, so the handle comes from the programmer, not from an aid.
            _LoginHandle = programmingService.GetProgrammerLoginHandle();
        }

        /// <summary>
        /// Read without a lock. It is only valid after the task has completed.
        /// </summary>
        public uint GetProgrammerLoginHandle()
        {
            return _LoginHandle;
        }
    }
}
