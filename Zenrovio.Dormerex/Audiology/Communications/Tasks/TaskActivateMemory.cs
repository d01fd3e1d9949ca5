/*
 * Switches one instrument to a given memory on the communication thread by passing the stored
 * memory index and instrument to the programming service. It asks for wireless statistics and does
 * not count as a write task.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskActivateMemory : CommunicationAgent.Task
    {
        public TaskActivateMemory(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, IAudiologyInstrument audiologyInstrument, Side side, int memoryIndex)
            : base(userCallback, stateObject, commAgent, side)
        {
            MemoryIndex = memoryIndex;
            AudiologyInstrument = audiologyInstrument;
        }

        public override bool ShouldGatherWirelessStatistics
        {
            get { return true; }
        }

        public override bool IsWriteTask { get { return false; } }
        public override bool AbortOnWriteFailure { get { return false; } }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                        IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Uses the left handle when present, otherwise the right one; if both are null, null
            // is passed on.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;

            programmingService.ActivateMemory(instrumentHandle, AudiologyInstrument, MemoryIndex);
        }

        public int MemoryIndex { get; private set; }
        public IAudiologyInstrument AudiologyInstrument { get; private set; }
    }
}
