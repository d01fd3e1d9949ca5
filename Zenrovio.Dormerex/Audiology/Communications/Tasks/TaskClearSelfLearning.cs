using Zenrovio.Dormerex.Audiology.Instrument;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Clear the self learning data
    /// </summary>
    /// <remarks>
    /// User issues a command on the main thread to clear all self learning data from hearing aid. This runs on background thread to write data back to HA.
    /// This task may be issued to one or both sides.
    /// </remarks>
    [Obfuscation(Exclude = true)]
    public class TaskClearSelfLearning : CommunicationAgent.Task
    {
        #region Member Varibles
        /// <summary>
        /// Captured on the main thread and only written on the comm thread.
        /// </summary>
        private IInstrumentWriteTransaction _writeTransaction;
        #endregion    
        #region Constructor

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="commAgent">The communication agent for this task.</param>
        /// <param name="side">The side or sides that the task should be run on.</param>
        public TaskClearSelfLearning(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Indicates whether the task encapsulates and commits a write transaction.
        /// </summary>
        /// <value>True</value>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates that the task should abort if a write transaction fails.
        /// </summary>
        /// <value>False</value>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        #endregion
        #region Protected and Internal Methods

        /// <summary>
        /// Some pre-processing on the main thread before the asynchronous call.
        /// </summary>
        /// <param name="rightInstrument"></param>
        /// <param name="leftInstrument"></param>
        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);
            // One transaction is captured for the whole Side, taken from whichever instrument is
            // present. The left instrument is preferred.
            Instrument instrument = leftInstrument ?? rightInstrument;
            _writeTransaction = instrument.FirmwareDefinitionSupport.ClearSelfLearning(Side, instrument.HiaAudiologyInstrumentHandle);
        }

        /// <summary>
        /// Writes the captured self learning clear transaction to the instrument on the background thread.
        /// </summary>
        /// <param name="programmingService"></param>
        /// <param name="rightInstrumentHandle"></param>
        /// <param name="leftInstrumentHandle"></param>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Uses the same left-first preference as PreProcessOnMainThread, so the write goes to
            // the instrument whose handle captured the transaction.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            // The programming service lock is held for the duration of the write.
            using (programmingService.CreateLock())
            {
                programmingService.WriteTransaction(instrumentHandle, _writeTransaction);
            }
        }

        #endregion
    }
}
