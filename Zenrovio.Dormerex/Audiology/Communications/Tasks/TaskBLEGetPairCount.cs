/*
 * Read task that fetches how many BLE pairings one instrument holds and keeps the number in
 * BLEPairCount. On the comm thread it takes the cached instrument for its side from the
 * communication agent, gets an initialized programming service, and passes the instrument's handle
 * and model to GetBLEPairCount.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    class TaskBLEGetPairCount : CommunicationAgent.Task
    {
        /// <summary>
        /// The lock belongs to this instance, so it serialises runs of this task object only and
        /// not of other tasks.
        /// </summary>
        private object _lock = new object();

        public TaskBLEGetPairCount(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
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

        /// <summary>
        /// Holds 0 until ExecuteBodyOnCommThread completes, so read it only after the task has run;
        /// it stays unset if the call throws.
        /// </summary>
        public int BLEPairCount { get; private set; }

        #region CommAgent Task

        public override void ExecuteBodyOnCommThread()
        {
            lock (_lock)
            {
                // Side.Both throws because the count is read from a single instrument.
                if (Side == Side.Both)
                {
                    throw new System.ArgumentException("Invalid side argument for TaskBLEGetPairCount.");
                }
                else
                {
                    Instrument cachedInstrument = _commAgent._instruments[Side];
                    IAudiologyInstrumentHandle instrumentHandle = cachedInstrument.HiaAudiologyInstrumentHandle;
                    IProgrammingService programmingService =
                        _commAgent.GetInitializedProgrammingService();
                    IAudiologyInstrument audiologyInstrument = cachedInstrument.AudiologyInstrument;
                    {
                        BLEPairCount = programmingService.GetBLEPairCount(
                            instrumentHandle,
                            audiologyInstrument
                            );
                    }
                }

            }

        }
        #endregion
    }
}
