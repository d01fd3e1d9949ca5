using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// This class is used to disable the pre mute when doing a Subjective sound tuning write
    /// </summary>
    internal class TaskSubjectiveSpaceWriteTransaction : TaskWriteTransaction
    {
        public TaskSubjectiveSpaceWriteTransaction(
            AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent,
            IInstrumentWriteTransaction writeTransaction, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, writeTransaction, initiator)
        {
        }

        /// <summary>
        /// The base preprocessing runs first, and muting is switched off afterwards so that the
        /// base call cannot set it back on.
        /// </summary>
        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);
            bMuteBeforeWrite = false;
        }
    }
}
