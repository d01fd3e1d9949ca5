/*
 * Reads two wireless firmware logging settings from the programming service on the comm thread:
 * whether logging is enabled, and the current level. Both values are written inside one lock on
 * the task object, and each getter takes the same lock, so neither getter reads while the comm
 * thread is mid-update. Before the run, the values are false and 0.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Task for determining both: 1) whether firmware logging over wireless is turned ON and 2) the current wireless firmware logging level
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessEnabledAndFirmwareLoggingLevel : CommunicationAgent.Task
    {
        /// <summary>
        /// Written only by ExecuteBodyOnCommThread, in the same locked block as
        /// _firmwareLoggingLevel.
        /// </summary>
        bool _loggingEnabled;
        ushort _firmwareLoggingLevel;

        #region Construction

        public TaskGetWirelessEnabledAndFirmwareLoggingLevel(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        #endregion

        #region Results

        public bool LoggingEnabled
        {
            get
            {
                // Locks the task instance, the same object the comm thread locks while writing.
                lock (this)
                {
                    return _loggingEnabled;
                }
            }
        }

        public ushort FirmwareLoggingLevel
        {
            get
            {
                lock (this)
                {
                    return _firmwareLoggingLevel;
                }
            }
        }

        #endregion

        #region CommunicationAgent.Task Overrides

        public override bool IsWriteTask
        {
            get
            {
                // not perceived as a write task. No instrument data will be modified on the hearing aid.
                return false;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Comm Thread Methods

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Both service properties are read back to back while the lock is held, so the pair is
            // stored together.
            lock (this)
            {
                _loggingEnabled = programmingService.IsWirelessFirmwareLoggingEnabled;
                _firmwareLoggingLevel = programmingService.WirelessFirmwareLoggingLevel;
            }
        }

        #endregion
    }
}
