/*
 * Write task that asks the programming service to check one instrument's BLE pairing data and fix
 * it if it is invalid. At run time it looks up the cached instrument for its side on the
 * communication agent and passes that instrument's handle and model to
 * CheckAndFixInvalidBLEPairingData.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    class TaskBLECheckAndFixInvalidPairingData : CommunicationAgent.Task
    {
        private object _lock = new object();

        public TaskBLECheckAndFixInvalidPairingData(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
        }

        /// <summary>
        /// Both flags are true here, so this task counts as a write and reports that a write
        /// failure should abort it.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return true;
            }
        }

        #region CommAgent Task

        public override void ExecuteBodyOnCommThread()
        {
            lock (_lock)
            {
                // Only a single side can be served because one cached instrument is looked up by
                // side, so Both throws before any device access.
                if (Side == Side.Both)
                {
                    throw new System.ArgumentException("Invalid side argument for TaskBLECheckAndFixInvalidPairingData.");
                }
                else
                {
                    Instrument cachedInstrument = _commAgent._instruments[Side];
                    IAudiologyInstrumentHandle instrumentHandle = cachedInstrument.HiaAudiologyInstrumentHandle;
                    var ai = cachedInstrument.AudiologyInstrument;
                    _commAgent.GetInitializedProgrammingService().CheckAndFixInvalidBLEPairingData(instrumentHandle, ai);
                }
            }
        }
        #endregion  //CommAgent Task
    }
}
