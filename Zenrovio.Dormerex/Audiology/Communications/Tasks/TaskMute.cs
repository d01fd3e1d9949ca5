/*
 * Mutes or unmutes the output of the instrument on one side, using the programming service and
 * handles that the base passes to the handle-taking body override. The requested state is fixed at
 * construction and read back through MuteOn.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskMute : CommunicationAgent.Task
    {
        /// <summary>
        /// True requests mute and false requests unmute. It is set only in the constructor.
        /// </summary>
        private bool _muteOn;

        public TaskMute(System.AsyncCallback userCallback,
                        object stateObject,
                        CommunicationAgent commAgent,
                        Side side,
                        bool muteOn)
            : base(userCallback, stateObject, commAgent, side)
        {
            _muteOn = muteOn;
        }

        public bool MuteOn
        {
            get { return _muteOn; }
        }

        public override bool ShouldGatherWirelessStatistics
        {
            get { return true; }
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return false; }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is preferred and the right is used only when the left is null, so
            // with both present only the left instrument is muted.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            programmingService.MuteOutput(instrumentHandle, _muteOn);
        }
    }
}
