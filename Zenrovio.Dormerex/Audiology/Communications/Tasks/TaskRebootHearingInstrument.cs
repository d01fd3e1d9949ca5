/*
 * Reboots the instrument on one side through the programming service, using the left handle when
 * both are present. It is recorded as a volatile-and-nonvolatile write operation. Its overrides
 * report it as not a write task and as not aborting on write or programmer failure.
 */
using System;
using Zenrovio.Framework.Logging;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskRebootHearingInstrument : CommunicationAgent.Task
    {
        public TaskRebootHearingInstrument(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.WriteToVolatileAndNonVolatile)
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

        public override bool AbortOnProgrammerFailure
        {
            get { return false; }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The right handle is used only when the left is null.
            var instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;

            programmingService.RebootHearingInstrument(instrumentHandle);
        }

    }
}
