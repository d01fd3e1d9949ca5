/*
 * Reads an instrument's mute state on the comm thread and exposes it through MuteState. The
 * constructor's flag picks the source: true asks the programming service for the current state,
 * and false asks for the last state. The result is false until the task has run.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Task to read the mute state of the instrument.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal class TaskGetMuteState : CommunicationAgent.Task
    {
        private bool _muteState;
        private bool _currentStateFlag;

        /// <summary>
        /// Create a mute state task.
        /// </summary>
        public TaskGetMuteState(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool currentStateFlag)
            : base(userCallback, stateObject, commAgent, side)
        {
            _muteState = false;
            _currentStateFlag = currentStateFlag;
        }

        /// <summary>
        /// This task opts in to wireless statistics gathering by returning true.
        /// </summary>
        public override bool ShouldGatherWirelessStatistics
        {
            get
            {
                return true;
            }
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

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is used when present; otherwise the right handle is used.
            IAudiologyInstrumentHandle handle = (leftInstrumentHandle != null) ? leftInstrumentHandle : rightInstrumentHandle;

            if (_currentStateFlag)
            {
                _muteState = programmingService.GetMuteState(handle);
            }
            else
            {
                _muteState = programmingService.GetLastMuteState(handle);
            }
        }

        public bool MuteState
        {
            get
            {
                return _muteState;
            }
        }
    }
}
