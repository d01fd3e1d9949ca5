using System;
using System.Reflection;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Plays a custom tone sequence on one instrument at high priority.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskCustomToneSequenceGeneration : CommunicationAgent.Task
    {
        readonly CustomToneSequence _customTones;

        public TaskCustomToneSequenceGeneration(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, CustomToneSequence customTones)
            : base(userCallback, stateObject, commAgent, side)
        {
            // set priority to high
            Priority = TaskPriority.High;
            // store custom tones
            _customTones = customTones;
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

        protected override void ExecuteBodyOnCommThread(
            IProgrammingService programmingService,
            IAudiologyInstrumentHandle rightInstrumentHandle,
            IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // This task is called to generate a test sequence to interrupt the incoming sound.
            // Prefer the left instrument handle if it is valid.
            IAudiologyInstrumentHandle activeInstrumentHandle =
                leftInstrumentHandle ?? rightInstrumentHandle;
            programmingService.GenerateCustomToneSequence(activeInstrumentHandle, _customTones);
        }
    }
}
