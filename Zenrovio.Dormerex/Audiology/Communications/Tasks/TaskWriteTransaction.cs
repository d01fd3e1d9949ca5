using System;

using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A private class to write blocks to an instrument.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    class TaskWriteTransaction : CommunicationAgent.Task
    {
        protected IInstrumentWriteTransaction _writeTransaction;
        /// <summary>
        /// Set on the main thread before execution and read on the comm thread. It starts false, so
        /// the write is unmuted unless PreProcessOnMainThread turns it on.
        /// </summary>
        protected bool bMuteBeforeWrite;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="userCallback">The user's call back method</param>
        /// <param name="stateObject">The user's state object</param>
        /// <param name="commAgent">reference to the communication agent</param>
        /// <param name="writeTransaction">Data to write to the instrument.</param>
        public TaskWriteTransaction(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, IInstrumentWriteTransaction writeTransaction, InstrumentOperationInitiator initiator) :
            base(userCallback, stateObject, commAgent, initiator, writeTransaction.Instructions.Side,(writeTransaction.Instructions.WriteOption == InstrumentWriteOptions.Volatile ? InstrumentOperation.WriteToVolatileOnly : InstrumentOperation.WriteToVolatileAndNonVolatile))
        {
            _writeTransaction = writeTransaction;
            bMuteBeforeWrite = false;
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
        /// The subsequent tasks following a TaskWriteTransaction are so dependent on the data written
        /// that, if this method failse, all downstream tasks will be removed from the queue as to prevent
        /// wasting invocation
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
        /// main thread pre-processing. the method should be overridden if there is anything needs to be done on the main thread before the comm thread is initiated
        /// </summary>
        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            //Be sure to call base
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);

            // The left instrument is used when present, matching the handle chosen in the execute
            // body.
            Instrument instrument = (leftInstrument == null ? rightInstrument : leftInstrument);
                        
            //Get the running memory index from the feature command agent
            int memoryIdx = CommunicationAgent.GetFeatureCommandAgent(Side).CurrentMemoryIndex;

            // Whether to mute depends on the memory that is running at queue time, which is read
            // from the feature command agent.
            bMuteBeforeWrite = instrument.FirmwareDefinitionSupport.MuteBeforeWrite(memoryIdx);
        }


        /// <summary>
        /// Method to execute the main body. This method is executed on a non-ui thread.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            IAudiologyInstrumentHandle audiologyInstrumentHandle;
            if (leftInstrumentHandle != null)
            {
                audiologyInstrumentHandle = leftInstrumentHandle;
                
            }
            else //Only one ear or a docking station event.
            {
                audiologyInstrumentHandle = rightInstrumentHandle;
            }
            // The lock keeps the OnBeforeWrite, write and OnAfterWrite calls together so no other
            // programming service call can run between them.
            using (programmingService.CreateLock())
            {
                programmingService.OnBeforeWrite(audiologyInstrumentHandle);
                // Muting the instrument during the write keeps the wearer from hearing settings
                // change partway through when the firmware asks for it.
                if (bMuteBeforeWrite)
                {
                    programmingService.WriteTransactionWithMute(audiologyInstrumentHandle, _writeTransaction);
                }
                else
                {
                    programmingService.WriteTransaction(audiologyInstrumentHandle, _writeTransaction);
                }
                programmingService.OnAfterWrite(audiologyInstrumentHandle);

            }


        }
        #endregion
    }
}
