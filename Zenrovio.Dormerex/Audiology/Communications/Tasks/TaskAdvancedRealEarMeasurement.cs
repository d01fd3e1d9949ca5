using Zenrovio.Dormerex.Audiology.Instrument;
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that performs an advanced real ear measurement on the given instruments.
    /// </summary>
    /// <remarks>
    /// This task may be issued to one or both sides.
    /// </remarks>
    internal class TaskAdvancedRealEarMeasurement : CommunicationAgent.Task
    {
        #region Private Fields

        /// <summary>
        /// Set when a cancel arrives before the orchestrator exists. ExecuteBodyOnCommThread checks
        /// it under the same lock, so an early cancel stops the run before anything is sent.
        /// </summary>
        bool _remCancelRequest;
        bool _softLevelEnable;
        bool _averageLevelEnable;
        bool _loudLevelEnable;
        double _softLevel;
        double _averageLevel;
        /// <summary>
        /// Populated on the main thread in PreProcessOnMainThread and read again in
        /// PostProcessOnMainThread. One tracker set per side keeps left and right input stimulus
        /// data apart.
        /// </summary>
        AREInputStimulusCurveTrackers _leftTrackers = new AREInputStimulusCurveTrackers();
        AREInputStimulusCurveTrackers _rightTrackers = new AREInputStimulusCurveTrackers();
        /// <summary>
        /// Assigned only at the end of ExecuteBodyOnCommThread. PostProcessOnMainThread reads both
        /// sides from it to decide whether the measurement failed.
        /// </summary>
        GenericPair<AudiologyException> _exceptions;

        #endregion Private Fields

        #region Constructor

        #region public TaskAdvancedRealEarMeasurement
        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="commAgent">The communication agent for this task.</param>
        /// <param name="side">The side or sides that the task should be run on.</param>
        public TaskAdvancedRealEarMeasurement(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable, double softLevel, double averageLevel)
            : base(userCallback, stateObject, commAgent, side)
        {
            _softLevelEnable = softLevelEnable;
            _averageLevelEnable = averageLevelEnable;
            _loudLevelEnable = loudLevelEnable;
            _softLevel = softLevel;
            _averageLevel = averageLevel;
        }

        #endregion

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

        #endregion

        #region Public Methods

        /// <summary>
        /// Cancels and advanced real ear measurement currently in process.
        /// </summary>
        public void AdvancedRealEarMeasurementCancel()
        {
            // The service is fetched outside the lock. Only the orchestrator check and the cancel
            // decision have to be atomic with orchestrator creation.
            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            // Pairs with the lock in ExecuteBodyOnCommThread. A cancel either reaches an
            // orchestrator that already exists, or sets the flag before one is created, so a
            // cancel cannot fall between the two.
            lock (this)
            {
                if (programmingService.ValidREMOrchestrator())
                {
                    programmingService.CancelREMOrchestrator();
                }
                else
                {
                    _remCancelRequest = true;
                }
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
            // Either instrument may be null when the task targets one side. Only the present side
            // gets its trackers populated.
            if (leftInstrument != null)
            {
                leftInstrument.FirmwareDefinitionSupport.PopulateAdvancedREMDataManager(_leftTrackers);
            }
            if (rightInstrument != null)
            {
                rightInstrument.FirmwareDefinitionSupport.PopulateAdvancedREMDataManager(_rightTrackers);
            }
        }

        /// <summary>
        /// Implements the task body to perform reus of advanced real ear measurements.
        /// </summary>
        /// <remarks>
        /// This method is intended to run on the background thread. Executing this method
        /// on the main thread will likely cause the UI to block during the comm operations.
        /// </remarks>
        public override void ExecuteBodyOnCommThread()
        {
            IAudiologyInstrumentHandle rightHandle = null;
            IAudiologyInstrumentHandle leftHandle = null;

            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            lock (this)
            {
                // Checked before the orchestrator is created, so a cancel that arrived earlier
                // sends nothing to the instruments.
                if (_remCancelRequest)
                {
                    throw new REMCancelException("Advanced REM process cancelled before starting execution.", null);
                }
                // Binaural fills both handles. Left or Right fills only the matching handle.
                if (Side == Side.Right || Side == Side.Binaural)
                {
                    rightHandle = CommunicationAgent._instruments[Side.Right].HiaAudiologyInstrumentHandle;
                }
                if (Side == Side.Left || Side == Side.Binaural)
                {
                    leftHandle = CommunicationAgent._instruments[Side.Left].HiaAudiologyInstrumentHandle;
                }

                // Only one orchestrator is created even for a binaural run. The right handle is
                // preferred whenever it is present.
                if (rightHandle != null)
                {
                    programmingService.CreateREMOrchestrator(rightHandle);
                }
                else if (leftHandle != null)
                {
                    programmingService.CreateREMOrchestrator(leftHandle);
                }
                else
                {
                    // Reached when Side is neither Left, Right nor Binaural, because no handle was
                    // resolved.
                    throw new ArgumentException("Invalid side argument for TaskAdvancedRealEarMeasurement.");
                }
            }

            // Runs outside the lock so AdvancedRealEarMeasurementCancel can take the lock and
            // cancel the orchestrator while the measurement is in progress. Per-side failures come
            // back as values, not as thrown exceptions.
            _exceptions = programmingService.RunAdvancedRealEarMeasurementOperation(Side, rightHandle, leftHandle, _softLevelEnable, _averageLevelEnable, _loudLevelEnable, _softLevel, _averageLevel, 0);
        }

        /// <summary>
        /// Some pre-processing on the main thread after the asynchronous call.
        /// </summary>
        /// <param name="rightInstrument"></param>
        /// <param name="leftInstrument"></param>
        internal override void PostProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            base.PostProcessOnMainThread(rightInstrument, leftInstrument);

            if (leftInstrument != null)
            {
                // Input stimulus tracking runs before the exception check, so it happens even when
                // the measurement later reports a failure.
                leftInstrument.FirmwareDefinitionSupport.TrackAdvancedREMInputStimulus(_leftTrackers);
            }
            if (rightInstrument != null)
            {
                rightInstrument.FirmwareDefinitionSupport.TrackAdvancedREMInputStimulus(_rightTrackers);
            }

            AudiologyException leftException = _exceptions.GetValue(Side.Left);
            AudiologyException rightException = _exceptions.GetValue(Side.Right);

            // Response quality exceptions are not firmware but still need to cause the whole process to fail
            // in cases where the response quality is poor.
            if ((rightException == null) && (rightInstrument != null) && (!rightInstrument.FirmwareDefinitionSupport.TestAdvancedREMResponseQuality(_softLevelEnable, _averageLevelEnable, _loudLevelEnable)))
            {
                rightException = new REMResponseQualityException(Side.Right, null);
            }
            if ((leftException == null) && (leftInstrument != null) && (!leftInstrument.FirmwareDefinitionSupport.TestAdvancedREMResponseQuality(_softLevelEnable, _averageLevelEnable, _loudLevelEnable)))
            {
                leftException = new REMResponseQualityException(Side.Left, null);
            }

            // A single exception carries both sides, so the caller sees a one-sided failure and a
            // two-sided failure the same way.
            if (rightException != null || leftException != null)
            {
                throw new DualRealEarMeasurementException("Advanced Real Ear Measurement failed on one or both sides", rightException, leftException);
            }
        }
        #endregion
    }
}
