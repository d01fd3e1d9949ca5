using Zenrovio.Dormerex.Audiology.Instrument;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{

    /// <summary>
    /// Implements a task that determines if there are any other Sharcs within range.
    /// </summary>
    /// <remarks>
    /// This task does not interact with any instruments.
    /// </remarks>
    [Obfuscation(Exclude = true)]
    public class TaskAreOtherSharcsDetected : CommunicationAgent.Task
    {
        #region Member Variables

        /// <summary>
        /// Flag that indicates whether other sharcs were detected.
        /// </summary>
        private bool _otherSharcsDetected;

        /// <summary>
        /// Lock object.
        /// </summary>
        private object _lock = new object();

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="commAgent">The communication agent for this task.</param>
        public TaskAreOtherSharcsDetected(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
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
        /// Accessor that returns whether other sharcs were detected.
        /// </summary>
        public bool AreOtherSharcsDetected
        {
            get
            {
                // Shares the lock with the comm-thread write. The getter returns false until the
                // task body has run.
                lock (_lock)
                {
                    return _otherSharcsDetected;
                }
            }
        }

        #endregion

        #region Protected and Internal Methods

        /// <summary>
        /// No instrument handles are used. The query goes only to the programming service, and its
        /// result is stored under the lock.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            lock (_lock)
            {
                _otherSharcsDetected = programmingService.AreOtherSharcsDetected();
            }
        }

        #endregion
    }
}
