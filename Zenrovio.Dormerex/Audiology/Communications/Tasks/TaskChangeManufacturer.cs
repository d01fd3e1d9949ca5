using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Globalization;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that updates the manufucturer ID to the ProductLineId in the AMDA.
    /// </summary>
    /// <remarks>
    /// This task updates one only instrument - which must specified on construction.
    /// </remarks>
    [Obfuscation(Exclude = true)]
    internal class TaskChangeManufacturer : CommunicationAgent.Task
    {
        #region Constructor

        #region public TaskChangeManufacturer

        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="commAgent">The communication agent for this task.</param>
        /// <param name="side">The side or sides that the task should be run on.</param>
        /// <param name="productLineID">The ProtuctLineID to be written on the instrument side.</param>
        public TaskChangeManufacturer(AsyncCallback userCallback, object stateObject,
            CommunicationAgent commAgent, Side side,int productLineID)
            : base(userCallback, stateObject, commAgent, side)
        {
            // Stored here and written into the identity MDA on the main thread in
            // PreProcessOnMainThread.
            this.ProductLineID = productLineID;
        }

        #endregion 

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether the task encapsulates and commits a write transaction.
        /// </summary>
        /// <value>true</value>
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
        /// <value>true</value>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Protected and Internal Methods

        /// <summary>
        /// Pre-processing on the main thread before the asynchronous call.
        /// </summary>
        public override void PreProcessOnMainThread()
        {
            // Side indexes a single instrument here, so this task needs Left or Right, not both.
            Instrument theInstrument = CommunicationAgent._instruments[Side];

            IAudiologyIdentityMda audiologyIdentityMda = theInstrument.AudiologyIdentity;
            // The MDA is switched to Standard only around the assignment and then back to Locked.
            // The ProductLineId write relies on the Standard mode, so changing the order would
            // affect it.
            audiologyIdentityMda.AccessMode = AudiologyIdentityMdaAccessMode.Standard;
            ((IAudiologyIdentityMdaV1)audiologyIdentityMda).ProductLineId = ProductLineID;
            audiologyIdentityMda.AccessMode = AudiologyIdentityMdaAccessMode.Locked;

            // Capture the write transaction, this must be done on the main thread.
            WriteTransactionInstructions WriteTransactions = new WriteTransactionInstructions(Side, InstrumentContentTypes.AudiologyIdentityMda, InstrumentWriteOptions.VolatileAndNonVolatile);
            // Captured after the MDA change, so the transaction carries the new ProductLineId. It
            // is written to both volatile and non-volatile memory.
            WriteTransactionAudiologyIdentityMda = theInstrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(theInstrument.HiaAudiologyInstrumentHandle, WriteTransactions);

            // Logged with the invariant culture so the number reads the same on every device
            // locale.
            BasicLogManager.GetLogger(GetType()).Info("TaskChangeManufacturer: ProductLineID=" + ProductLineID.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Implements the task body to change the ProductLineID (Manufacturer ID) on the required instrument side.
        /// </summary>
        /// <remarks>
        /// This method is intended to run on the background thread. Executing this method
        /// on the main thread will likely cause the UI to block during the comm operations.
        /// </remarks>
        public override void ExecuteBodyOnCommThread()
        {
            Instrument theInstrument = CommunicationAgent._instruments[Side];

            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();

            // If nothing was captured, no write is sent. The task then completes without touching
            // the instrument.
            if (WriteTransactionAudiologyIdentityMda != null)
            {
                programmingService.WriteTransaction(theInstrument.HiaAudiologyInstrumentHandle, WriteTransactionAudiologyIdentityMda);
            }
        }

        #endregion
        /// <summary>
        /// Gets or sets the captured write transaction for the audiology identity MDA.
        /// </summary>
        private IInstrumentWriteTransaction WriteTransactionAudiologyIdentityMda { get; set; }

        /// <summary>
        /// Gets or sets the product line ID to be written to the instrument.
        /// </summary>
        private int ProductLineID{ get; set; }
    }
}
