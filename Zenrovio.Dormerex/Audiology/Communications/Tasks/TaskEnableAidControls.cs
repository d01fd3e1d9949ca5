/*
 * Turns the instrument's aid controls on or off, according to the flag given at construction. On
 * the comm thread the flag is passed to the programming service along with one instrument handle.
 * The task reports itself as neither a write task nor one that aborts on write failure.
 */
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskEnableAidControls : CommunicationAgent.Task
    {
        private readonly bool _enable;

        public TaskEnableAidControls(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool enable)
            : base(userCallback, stateObject, commAgent, side)
        {
            _enable = enable;
        }

        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is used when it is present; the right handle is used only when the
            // left is null.
            IAudiologyInstrumentHandle handle = (leftInstrumentHandle != null) ? leftInstrumentHandle : rightInstrumentHandle;

            programmingService.EnableAidControls(handle, _enable);
        }
    }
}
