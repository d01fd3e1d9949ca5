/*
 * Reads the hearing aid response wait time from the programming service on the comm thread and
 * holds it for the caller. The comm-thread write and GetHearingAidResponseWaitTime share _lock, so
 * the getter never reads the field while it is being written. Before the task has run, the value
 * is 0.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskGetHearingAidResponseWaitTime : CommunicationAgent.Task
    {
        private uint _hearingAidRespTime;

        /// <summary>
        /// A dedicated lock object that is never reassigned, so both sides always lock the same
        /// instance.
        /// </summary>
        private object _lock = new object();

        public TaskGetHearingAidResponseWaitTime(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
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

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            lock (_lock)
            {
                _hearingAidRespTime = programmingService.GetHearingAidResponseWaitTime();
            }
        }

        public uint GetHearingAidResponseWaitTime()
        {
            lock (_lock)
            {
                return _hearingAidRespTime;
            }
        }
    }
}
