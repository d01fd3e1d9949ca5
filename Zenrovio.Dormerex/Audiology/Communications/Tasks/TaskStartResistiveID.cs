/*
 * Read task that starts a resistive ID measurement on one instrument. It passes the cached handle
 * for its side to StartResistiveID on an initialized programming service.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    class TaskStartResistiveID : CommunicationAgent.Task
    {
        private object _lock = new object();

        public TaskStartResistiveID(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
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

        #region CommAgent Task

        /// <summary>
        /// Only starts the measurement, so nothing is returned or stored by this task and it holds
        /// no result.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            lock (_lock)
            {
                // Side.Both is rejected before the handle lookup because the start call takes a
                // single instrument handle.
                if (Side == Side.Both)
                {
                    throw new System.ArgumentException("Invalid side argument for TaskStartResistiveID.");
                }

                //--- Get the appropriate instrument handles
                IAudiologyInstrumentHandle audiologyInstrumentHandle = _commAgent._instruments[Side].HiaAudiologyInstrumentHandle;

                //--- Initiate the ResistiveID test
                _commAgent.GetInitializedProgrammingService().StartResistiveID(audiologyInstrumentHandle);
            }
        }

        #endregion
    }
}
