using System;
using System.Text;
using System.Globalization;

using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A private class to get the resistive ID from an instrument.
    /// Based on the TaskReadTransaction class.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    class TaskGetResistiveID : CommunicationAgent.Task
    {
        private ResistiveIDCatalog _ridCatalog;
        private static readonly ILog _log = BasicLogManager.GetLogger(typeof(TaskGetResistiveID));
        private static readonly StringBuilder _loggingStringBuilder = new StringBuilder();
        private static int _attemptsSinceLastLog = 0;
        private const int ATTEMPTS_BETWEEN_LOGS = 10;
        private object _lock = new object(); //Task must insure they are thread safe and not rely on the comm-agent to handle it

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="userCallback">the user's call back method</param>
        /// <param name="stateObject">user's state object</param>
        /// <param name="commAgent">reference to the communication agent</param>
        /// <param name="side">The Side object identifying the side to attempt to read the RID</param>
        /// <param name="ridCatalog">Catalog used to interpret the resistive ID counts</param>
        public TaskGetResistiveID(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, ResistiveIDCatalog ridCatalog) :
            base(userCallback, stateObject, commAgent, side)
        {
            _ridCatalog = ridCatalog;
        }

        #region CommunicationAgent.Task method overrides

        /// <summary>
        /// RID enabled should override the default of true.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
            
        }

        /// <summary>
        /// A failure of this task does not remove downstream tasks from the queue.
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Internal property that will provide the data read from the instrument.
        /// </summary>
        public ResistiveIDResults ResistiveIDResults { get; private set; }

        /// <summary>
        /// Executes the method that reads an instrument in a monitored fashion.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            lock (_lock)
            {
                if (Side == Side.Both)
                {
                    throw new ArgumentException("Invalid side argument for TaskGetResistiveID.");
                }

                IAudiologyInstrumentHandle audiologyInstrumentHandle = CommunicationAgent._instruments[Side].HiaAudiologyInstrumentHandle;
                int[] resistiveIDCounts = CommunicationAgent.GetInitializedProgrammingService().GetResistiveIDCounts(audiologyInstrumentHandle);
                ResistiveIDResults = ResistiveIDResults.ParseFromResistiveIDCounts(resistiveIDCounts, _ridCatalog);

                LogResultsAndCounts(ResistiveIDResults, resistiveIDCounts);
            }
        }

        
        private void LogResultsAndCounts(ResistiveIDResults resistiveIdResults, int[] ridCounts)
        {
#if !NO_LOGGING
            if (_log.IsDebugEnabled)
            {
                // LOG results plus the values
                if (_loggingStringBuilder.Length == 0)
                {
                    _loggingStringBuilder.Append("TaskGetResistiveID Results :: ");
                }
                _loggingStringBuilder.Append(this.Side.ToString() + ": ");
                if (ridCounts != null)
                {
                    _loggingStringBuilder.Append("(");
                    foreach (int val in ridCounts)
                    {
                        _loggingStringBuilder.Append(" " + val);
                    }
                    _loggingStringBuilder.Append(" ) - ");
                }

                if (resistiveIdResults.Status != ResistiveIDStatus.Successful)
                {
                    _loggingStringBuilder.Append(resistiveIdResults.Status + " | ");
                }
                else
                {
                    _loggingStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}/{3} | ", resistiveIdResults.Side != Side.None ? resistiveIdResults.Side.ToString() : string.Empty, resistiveIdResults.ReceiverType, resistiveIdResults.Output, resistiveIdResults.Gain));
                }

                // Log that log when 10 attempts have occurred
                _attemptsSinceLastLog++;
                if (_attemptsSinceLastLog % ATTEMPTS_BETWEEN_LOGS == 0)
                {
                    _log.Debug(_loggingStringBuilder);
                    _attemptsSinceLastLog = 0;
                    _loggingStringBuilder.Clear();
                }
            }
#endif // ! NO_LOGGING
        }
        #endregion
    }
}
