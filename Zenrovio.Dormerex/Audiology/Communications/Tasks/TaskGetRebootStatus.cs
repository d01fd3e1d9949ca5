/*
 * Asks the programming service whether one instrument has been rebooted and exposes the answer as
 * AidHasBeenRebooted, which stays false until the task has run on the comm thread.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskGetRebootStatus : CommunicationAgent.Task
    {
        private bool _aidHasBeenRebooted;

        public TaskGetRebootStatus(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return false; }
        }

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is preferred; the right handle is used only when the left is null.
            IAudiologyInstrumentHandle handle = (leftInstrumentHandle != null) ? leftInstrumentHandle : rightInstrumentHandle;

            _aidHasBeenRebooted = programmingService.GetRebootStatus(handle);
        }

        public bool AidHasBeenRebooted
        {
            get { return _aidHasBeenRebooted; }
        }
    }
}
