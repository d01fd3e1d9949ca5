using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskGetFrequencyBand : CommunicationAgent.Task
    {
        /// <summary>
        /// Stays 0 until the task has run on the comm thread.
        /// </summary>
        private byte _frequencyBand;

        public TaskGetFrequencyBand(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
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
            // Queries the programmer; no aid handle is needed.
            _frequencyBand = programmingService.GetFrequencyBand();
        }

        /// <summary>
        /// The hearing aid wireless frequency band.
        /// </summary>
        public byte GetFrequencyBand()
        {
            // Read without a lock. The value is only meaningful after the task has completed.
            return _frequencyBand;
        }
    }
}
