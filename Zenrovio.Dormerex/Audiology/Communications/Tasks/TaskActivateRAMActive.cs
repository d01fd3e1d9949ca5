/*
 * Read-only task that asks the programming service to activate memory on one instrument of the
 * pair. The constructor stores the instrument model, and on the comm thread that model goes to
 * ActivateMemory along with the chosen handle.
 */
using System;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskActivateRAMActive : CommunicationAgent.Task
    {
        /// <summary>
        /// The side goes to the base task, but the body picks its handle from the left and right
        /// handles rather than from this side.
        /// </summary>
        public TaskActivateRAMActive(AsyncCallback userCallback, object stateObject, IAudiologyInstrument audiologyInstrument, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
            AudiologyInstrument = audiologyInstrument;
        }

        /// <summary>
        /// Overridden to true, so this task opts in to wireless statistics gathering.
        /// </summary>
        public override bool ShouldGatherWirelessStatistics
        {
            get
            {
                return true;
            }
        }

        public IAudiologyInstrument AudiologyInstrument { get; private set; }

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

        protected override void ExecuteBodyOnCommThread(
            IProgrammingService programmingService,
            IAudiologyInstrumentHandle rightInstrumentHandle,
            IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // This task is called to activate RAM active.
            // Prefer the left instrument handle if it is valid.
            IAudiologyInstrumentHandle activeInstrumentHandle =
                leftInstrumentHandle ?? rightInstrumentHandle;
            // 255 is the largest value a byte can hold and is passed as the stall attempt count.
            const byte stallAttempts = 255;
            // If both handles are null, null is passed as the handle.
            programmingService.ActivateMemory(activeInstrumentHandle, AudiologyInstrument, stallAttempts);
        }
    }
}
