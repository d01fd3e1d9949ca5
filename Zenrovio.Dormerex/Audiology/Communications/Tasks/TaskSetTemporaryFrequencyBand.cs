/*
 * Read task that sets a temporary frequency band through the programming service. The constructor
 * stores the band byte, and the comm thread sends it unchanged.
 */
using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskSetTemporaryFrequencyBand : CommunicationAgent.Task
    {
        /// <summary>
        /// No side is passed to the base constructor, which matches the body, since it uses neither
        /// instrument handle.
        /// </summary>
        public TaskSetTemporaryFrequencyBand(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, byte frequencyBand)
            : base(userCallback, stateObject, commAgent)
        {
            _temporaryFrequencyBand = frequencyBand;
        }

        private readonly byte _temporaryFrequencyBand;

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
            // Only the band is sent, and no instrument handle goes with it.
            programmingService.SetTemporaryFrequencyBand(_temporaryFrequencyBand);
        }
    }
}
