/*
 * Delays the task thread by a fixed number of milliseconds by sleeping inside the body, without
 * calling the programming service or using either handle. The wait is set at construction.
 */
using System;
using System.Threading;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskPause : CommunicationAgent.Task
    {
        /// <summary>
        /// Passed straight to Thread.Sleep. A value of 0 yields the rest of the time slice, -1
        /// blocks indefinitely, and any other negative value throws ArgumentOutOfRangeException.
        /// </summary>
        private int _pauseMS;

        public TaskPause(System.AsyncCallback userCallback,
                         object stateObject,
                         CommunicationAgent commAgent,
                         Side side,
                         int pauseMS)
            : base(userCallback, stateObject, commAgent, side)
        {
            _pauseMS = pauseMS;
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
            Thread.Sleep(_pauseMS);
        }
    }
}
