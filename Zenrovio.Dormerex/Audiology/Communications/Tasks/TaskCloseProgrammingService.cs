using Zenrovio.Dormerex.Audiology.Instrument;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task to close a programming service.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskCloseProgrammingService : CommunicationAgent.Task
    {
        #region Constructor

        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        /// <param name="commAgent">The communication agent for this task.</param>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="keepProgrammerOpen">Indicates whether or not the programmer remains open at the end of the session. 
        /// True - The programmer will remain open. (ProgrammingService.DisposeButKeepProgrammerOpen() will be called)
        /// False - The programmer will be closed. (ProgrammingService.Close() will be called)</param>
        public TaskCloseProgrammingService(CommunicationAgent commAgent, System.AsyncCallback userCallback, object stateObject, bool keepProgrammerOpen)
            : base(userCallback, stateObject, commAgent)
        {
            _keepProgrammerOpen = keepProgrammerOpen;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether the task encapsulates and commits a write transaction.
        /// </summary>
        /// <value>false</value>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates that the task should abort if a write transaction fails.
        /// </summary>
        /// <value>false</value>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates that the task should abort if a programming service fails.
        /// </summary>
        /// <value>false</value>
        public override bool AbortOnProgrammerFailure
        {
            // Returning false lets the close proceed even after a programmer failure, which is
            // when cleanup matters most.
            get
            {
                return false;
            }
        }

        #endregion

        #region Protected and Internal Methods

        /// <summary>
        /// Implements the task body to close a programming service.
        /// </summary>
        /// <remarks>
        /// This method is intended to run on the communications thread. Executing this method
        /// on the main thread will likely cause the UI to block during the comm operations.
        /// </remarks>
        public override void ExecuteBodyOnCommThread()
        {
            // Uses the current service without initializing one. It may be null, in which case
            // nothing is closed.
            IProgrammingService programmingService = CommunicationAgent.GetCurrentProgrammingService();
            if (CommunicationAgent.IsMultiThreaded)
            {
                // Only multithreaded agents track a per-programmer failure mode. It is cleared by
                // serial number so the next session starts without it.
                string serialNumber = ProgrammerHandleParser.ParseHandle(CommunicationAgent.ProgrammerHandle, false).SerialNumber;
                TaskExecutive.Instance.ClearProgrammerFailureMode(serialNumber);
            }

            if (programmingService != null)
            {
                if (_keepProgrammerOpen)
                {
                    // The returned service is kept for NewProgrammingService so the programmer
                    // does not have to be reopened. On the Close path the value stays null.
                    _newProgrammingService = programmingService.DisposeButKeepProgrammerOpen();
                }
                else
                {
                    programmingService.Close();
                }
            }
        }

        /// <summary>
        /// Some post-processing on the main thread after the asynchronous call.
        /// </summary>
        public override void PostProcessOnMainThread()
        {
            // Runs even when there was no service to close.
            CommunicationAgent.CloseProgrammingServiceCleanup();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the programming service to assign to the CommunicationAgent.
        /// If the return value is null, a new programming service should be created.
        /// If the return value is not null, the programming service should be used as the new programming service to avoid reopening the programmer.
        /// </summary>
        public IProgrammingService NewProgrammingService
        {
            get
            {
                return _newProgrammingService;
            }
        }

        #endregion

        #region Private Fields

        private readonly bool _keepProgrammerOpen;
        private IProgrammingService _newProgrammingService;

        #endregion
    }
}
