using System;

using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A class to write the active memory to an instrument.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class TaskWriteActiveMemoryTransaction : CommunicationAgent.Task
    {
        /// <summary>
        /// The write transaction is captured by the caller; its instructions supply the side and,
        /// through the volatile option, the kind of operation.
        /// </summary>
        private IInstrumentWriteTransaction _writeTransaction;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="userCallback">the user's call back method</param>
        /// <param name="stateObject">user's state object</param>
        /// <param name="commAgent">reference to the communication agent</param>
        /// <param name="writeTransaction">Data to write to the instrument.</param>
        public TaskWriteActiveMemoryTransaction(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, IInstrumentWriteTransaction writeTransaction, InstrumentOperationInitiator initiator) :
            base(userCallback, stateObject, commAgent, initiator, writeTransaction.Instructions.Side,
                 (writeTransaction.Instructions.WriteOption == InstrumentWriteOptions.Volatile ? InstrumentOperation.WriteToVolatileOnly : InstrumentOperation.WriteToVolatileAndNonVolatile))
        {
            _writeTransaction = writeTransaction;
        }

        #region CommunicationAgent.Task method overrides

        /// <summary>
        /// true indicates to the method that advanced gathering should occur
        /// </summary>
        public override bool ShouldGatherWirelessStatistics
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Return true
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }

        }


        /// <summary>
        /// The subsequent tasks following a TaskWriteActiveMemoryTransaction are so dependent on the data written
        /// that, if this method failse, all downstream tasks will be removed from the queue as to prevent wasting invocation
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Internal property that will provide the data being written to the instrument.
        /// </summary>
        public IInstrumentWriteTransaction Transaction
        {
            get
            {
                return _writeTransaction;
            }
        }


        /// <summary>
        /// Method to execute the main body. This method is executed on a non-ui thread.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Only one handle is written. When both are present the left is used, and the right is
            // used only when the left is null.
            IAudiologyInstrumentHandle audiologyInstrumentHandle;
            if (leftInstrumentHandle != null)
            {
                audiologyInstrumentHandle = leftInstrumentHandle;

            }
            else //Only one ear or a docking station event. (Defaulting to right ear)
            {
                audiologyInstrumentHandle = rightInstrumentHandle;
            }

            // A failure here clears all downstream tasks from the queue, because
            // AbortOnWriteFailure is true.
            programmingService.WriteActiveMemoryTransaction(audiologyInstrumentHandle, _writeTransaction);
        }
        #endregion
    }
}
