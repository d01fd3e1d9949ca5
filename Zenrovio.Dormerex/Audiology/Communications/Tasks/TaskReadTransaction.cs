/*
 * Fills a read transaction for one side, either from data the programming service generates or by
 * reading the instrument. A bool state object chooses whether generation is tried first; any other
 * state object means a direct read. Both paths run under one service lock. A failed generation is
 * logged and falls back to reading from the aid.
 */
using System;
using Zenrovio.Framework.Logging;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadTransaction : CommunicationAgent.Task
    {
        /// <summary>
        /// Named after CommunicationAgent, so entries from this task appear under that logger
        /// rather than under this type.
        /// </summary>
        private static readonly ILog _log = BasicLogManager.GetLogger(typeof(CommunicationAgent));
        protected IInstrumentReadTransaction _readTransaction;
        protected bool _generateReadData;

        /// <summary>
        /// The side comes from readTransaction.Instructions.Side, so a null transaction throws
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public TaskReadTransaction(System.AsyncCallback userCallback,
                            object stateObject,
                            CommunicationAgent commAgent,
                            IInstrumentReadTransaction readTransaction,
                            InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, readTransaction.Instructions.Side, InstrumentOperation.Read)
        {
            _readTransaction = readTransaction;
            // For example, true enables generation, while false, null or a non-bool such as a
            // string leaves it off.
            if (stateObject is bool)
            {
                _generateReadData = (bool)stateObject;
            }
            else
            {
                _generateReadData = false;
            }
        }

        public override bool ShouldGatherWirelessStatistics
        {
            get { return true; }
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return true; }
        }

        public IInstrumentReadTransaction ReadTransaction
        {
            get { return _readTransaction; }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)

        {
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            // One lock spans generation and the fallback read, so no other holder of the lock can
            // act between the two.
            using (programmingService.CreateLock())
            {
                bool haveGeneratedData = false;
                if (_generateReadData == true)
                {
                    //throws ProgrammerException (DormerexDeviceException) if the call to get data from HA SDK failed
                    haveGeneratedData =  programmingService.ApplyGeneratedData(instrumentHandle, _readTransaction, true);
                    // A false return is not an error. It is logged, and the direct read below runs
                    // instead.
                    if (!haveGeneratedData)
                    {
                        LogInfoEntry("Data Generation Failed, reading from aid.");
                    }
                }

                if (!haveGeneratedData)
                {
                    // The agent's ChecksumOnRead setting is passed through unchanged.
                    programmingService.ReadTransaction(instrumentHandle, _readTransaction, CommunicationAgent.ChecksumOnRead);
                }
            }
        }

        private void LogInfoEntry(String message)
        {
            // The message is concatenated only when info logging is enabled.
            if (_log.IsInfoEnabled)
            {
                _log.Info("TaskReadTransaction:"+message);
            }
        }
    }
}
