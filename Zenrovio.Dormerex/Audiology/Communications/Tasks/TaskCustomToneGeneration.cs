using Zenrovio.Dormerex.Audiology.Instrument;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that causes a hearing aid to generate a custom tone.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskCustomToneGeneration : CommunicationAgent.Task
    {
        #region Constructor

        #region public TaskCustomToneGeneration
        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="commAgent">The communication agent for this task.</param>
        /// <param name="side">The side or sides that the task should be run on.</param>
        /// <param name="toneDuration">Duration of the tone (in seconds).</param>
        /// <param name="rampDuration">Duration of the ramp (in seconds).</param>
        /// <param name="frequency">Tone frequency (in Hz).</param>
        /// <param name="level">Tone level (in dB SPL).</param>
        /// <param name="interStimulusTime">Time interval between consecutive excitations (in seconds).</param>
        /// <param name="minSeqCount">Minimum number of excitation repetitions that are performed.</param>
        /// <param name="pulsed">True for a pulsed tone; false for a continuous tone.</param>
        [System.Obsolete("Tone duration and ramp duration are deprecated and not available in newer devices. Use the version of the method that does not contain those parameters (which is hard-coded to 192 ms and 32 ms respectively).")]
        public TaskCustomToneGeneration(System.AsyncCallback userCallback, object stateObject,
            CommunicationAgent commAgent, Side side, double toneDuration, double rampDuration, 
            int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed)
            : base(userCallback, stateObject, commAgent, side)
        {
            // Tone requests are queued at high priority.
            Priority = TaskPriority.High;
            _toneDuration = toneDuration;
            _rampDuration = rampDuration;
            _frequency = frequency;
            _level = level;
            _interStimulusTime = interStimulusTime;
            _minSeqCount = minSeqCount;
            _pulsed = pulsed;
        }

        public TaskCustomToneGeneration(System.AsyncCallback userCallback, object stateObject,
            CommunicationAgent commAgent, Side side, int frequency, double level, 
            double interStimulusTime, int minSeqCount, bool pulsed)
            : base(userCallback, stateObject, commAgent, side)
        {
            Priority = TaskPriority.High;
            // Selects the service overload without durations. The tone and ramp durations stay at
            // zero and are not sent.
            useDurations = false;
            _frequency = frequency;
            _level = level;
            _interStimulusTime = interStimulusTime;
            _minSeqCount = minSeqCount;
            _pulsed = pulsed;
        }
        #endregion

        #endregion

        #region Member Variables

        double _toneDuration;
        double _rampDuration;
        int _frequency;
        double _level;
        double _interStimulusTime;
        int _minSeqCount;
        bool _pulsed;
        /// <summary>
        /// True by default, so only the obsolete constructor sends the explicit tone and ramp
        /// durations.
        /// </summary>
        bool useDurations = true;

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
        #region Protected and Internal Methods

        /// <summary>
        /// Implements the task body to generate a custom tone.
        /// </summary>
        /// <remarks>
        /// This method is intended to run off the main thread. Executing this method on
        /// the main thread will likely cause the UI to freeze during the communication operations.
        /// </remarks>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The tone plays on one instrument. The left one is used when both handles are
            // present.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            if(useDurations)
            {
                programmingService.GenerateCustomTone(instrumentHandle, _toneDuration, _rampDuration, _frequency, _level, _interStimulusTime, _minSeqCount, _pulsed);
            }
            else
            {
                programmingService.GenerateCustomTone(instrumentHandle, _frequency, _level, _interStimulusTime, _minSeqCount, _pulsed);
            }
        }

        #endregion
    }
}
