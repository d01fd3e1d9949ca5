using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// This task runs only if the instrument content checksums do not match
    /// These CommAgent Tasks only run on, and must be constructed from, the main thread
    /// Android doesn't set the ReadWriteFlags on the client - Reads checksums from instrument instead
    /// </summary>
    internal class TaskChecksumDependentWriteTransaction : TaskWriteTransaction
    {
        public TaskChecksumDependentWriteTransaction(
            AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent,
            IInstrumentWriteTransaction writeTransaction, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, writeTransaction, initiator)
        {
        }

        /// <summary>
        /// Writes only when the checksum on the device for the transaction's content types does not
        /// match. When it matches, nothing is written.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(
            IProgrammingService programmingService,
            IAudiologyInstrumentHandle rightInstrumentHandle,
            IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Any side other than Right, including Both, uses the left handle.
            IAudiologyInstrumentHandle audiologyInstrumentHandle =
                Side == Side.Right ? rightInstrumentHandle : leftInstrumentHandle;
            IAudiologyInstrument ai = _commAgent.GetAudiologyInstrument(Side);

            if (!programmingService.VerifyChecksum(audiologyInstrumentHandle, ai, _writeTransaction.Instructions.ContentTypes))
            {
                // Checksums do not match, so perform the parent class' ExecuteBodyOnCommThread
                base.ExecuteBodyOnCommThread(programmingService, rightInstrumentHandle, leftInstrumentHandle);
            }
        }
    }
}
