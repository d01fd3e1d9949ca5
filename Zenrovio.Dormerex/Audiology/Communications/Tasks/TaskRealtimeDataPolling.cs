/*
 * Polls real-time data from the instrument on one side and buffers each sample until the caller
 * drains it with GetCollectedData. The poll period becomes the base's repeat duration, and a
 * nonzero period also turns on UseAutoResetEvent. On a speed port whose instrument lacks the
 * RtdSleepTime feature, each poll ends with a sleep read from the RTDSleepTime app setting.
 * FireCallbacks invokes the callback directly, and exceptions from the callback are logged, not
 * propagated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskRealtimeDataPolling : CommunicationAgent.Task
    {
        private readonly int _RTDSleepTime;
        /// <summary>
        /// Shared between the polling thread and callers. Every access locks on the list itself.
        /// </summary>
        private List<IRealTimeData> _collectedData = new List<IRealTimeData>();

        public TaskRealtimeDataPolling(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, TimeSpan pollFrequency)
            : base(userCallback, stateObject, commAgent, side)
        {
            if (pollFrequency != TimeSpan.Zero)
            {
                UseAutoResetEvent = true;
            }
            // For example, a 250 ms frequency gives a 250 ms repeat duration, and TimeSpan.Zero
            // leaves UseAutoResetEvent at its inherited value.
            _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(pollFrequency.TotalMilliseconds);

            var isSpeedPort = _commAgent.IsSpeedPort;
            var audiologyInstrument = _commAgent._instruments[side].AudiologyInstrument;

            // Any one of these disables the extra sleep: not a speed port, no audiology instrument
            // yet, or a definition that supports RtdSleepTime.
            if (!isSpeedPort
                || audiologyInstrument == null
                || audiologyInstrument.Definition.SupportsAudiologyFeature(Audiology.Definition.AudiologyFeature.RtdSleepTime))
            {
                _RTDSleepTime = 0;
                return;
            }
           
            // A missing or non-numeric setting yields 0, meaning no sleep. NumberStyles.Any with
            // the invariant culture also accepts thousands separators, so "1,000" parses as 1000.
            if (!int.TryParse(ConfigurationManager.AppSettings["RTDSleepTime"], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out _RTDSleepTime))
            {
                _RTDSleepTime = 0;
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
            get { return false; }
        }

        public IRealTimeData[] GetCollectedData()
        {
            IRealTimeData[] buffer;
            lock (_collectedData)
            {
                // Copy and clear happen under one lock, so each sample is returned by exactly one
                // call. An empty buffer yields an empty array.
                buffer = _collectedData.ToArray();
                _collectedData.Clear();
            }
            return buffer;
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            IRealTimeData data = null;
            var instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;

            // We are only locking around get rtd because that is what DormerexHba needs.  This allows all other threads 
            // access while we are blocking for our RTD polling interval.
            using (programmingService.CreateLock())
            {
                data = programmingService.GetRealtimeData(instrumentHandle);
            }

            lock (_collectedData)
            {
                _collectedData.Add(data);
            }

            // The sleep comes after both locks are released, so the programming service stays
            // available during the pause.
            if(_RTDSleepTime != 0)
                System.Threading.Thread.Sleep(_RTDSleepTime);
        }

        /// <summary>
        /// Need to override because if BeginAcceptCommThreadCommands and EndAcceptCommThreadCommands are not used, 
        /// the callback will not be fired.
        /// </summary>
        protected override void FireCallbacks()
        {
            if (_asyncCallback != null)
            {
                try
                {
                    // Exceptions thrown by the callback are logged at info level and swallowed, so
                    // they never reach the polling thread.
                    _asyncCallback(this);
                }
                catch (Exception exp)
                {
                    Zenrovio.Framework.Logging.BasicLogManager.GetLogger(GetType()).Info(this, exp);
                }
                
            }
        }
    }
}
