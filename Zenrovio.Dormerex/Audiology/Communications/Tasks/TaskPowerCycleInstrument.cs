/*
 * Asks the programming service to power-cycle the instrument on this task's side. Unlike the
 * handle-based tasks, the call receives the side value instead of an instrument handle, so neither
 * handle argument is read. The overrides report it as not a write task and as not aborting on
 * write failure.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskPowerCycleInstrument : CommunicationAgent.Task
    {
        public TaskPowerCycleInstrument(System.AsyncCallback userCallback,
                                        object stateObject,
                                        CommunicationAgent commAgent,
                                        Side side)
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            programmingService.PowerCycleInstrument(_side);
        }
    }
}
