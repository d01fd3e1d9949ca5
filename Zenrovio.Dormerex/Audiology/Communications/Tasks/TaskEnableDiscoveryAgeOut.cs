using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Task to enable or disable the age out of the devices discovered by the programmer.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskEnableDiscoveryAgeOut : CommunicationAgent.Task
    {
        /// <summary>
        /// True enables the age-out of discovered devices, false disables it.
        /// </summary>
        private bool _ageOut;

        /// <summary>
        /// No side is given, so the task targets the programmer rather than a particular aid.
        /// </summary>
        public TaskEnableDiscoveryAgeOut(bool ageOut, System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
            _ageOut = ageOut;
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
            // Handles are ignored, because the setting belongs to the programmer.
            programmingService.EnableDiscoveryAgeOut(_ageOut);
        }
    }
}
