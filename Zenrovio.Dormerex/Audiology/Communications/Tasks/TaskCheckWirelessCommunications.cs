using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Reflection;
using System.Xml;

using Convert = System.Convert;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that checks long term instrument wireless communications for a session. Task is scheduled
    /// to check for wireless communication failures after the specified interval and continues at the interval rate
    /// until a failure is reported or the specified task duration ellapses.
    /// </summary>
    /// <remarks>
    /// This task pulls up the percentage of failed reads of firmware data specified by the firmware definition on the specified side every
    /// for the duration and reports the percentage of occurances.
    /// </remarks>
    [Obfuscation(Exclude = true)]
    public class TaskCheckWirelessCommunications : CommunicationAgent.Task
    {
        #region Member Variables
        /// <summary>
        /// The number of failed transactions.
        /// </summary>
        int _failedTransactions;
        /// <summary>
        /// The total number of transactions.
        /// </summary>
        int _totalTransactions;
        /// <summary>
        /// Copied from the instrument on the main thread in PreProcessOnMainThread. The comm thread
        /// then reads this copy, not the instrument object.
        /// </summary>
        Side _instrumentSide = Side.None;
        /// <summary>
        /// The instrument on which to monitor long term wireless stats.
        /// </summary>
        IAudiologyInstrument _instrument;
        /// <summary>
        /// The object to lock as not to update the failed percentage while reading it.
        /// </summary>
        readonly object _failurePercentageLock = new object();
        /// <summary>
        /// MinValue marks "not started". The first run replaces it with the current time.
        /// </summary>
        DateTime _startTime = DateTime.MinValue;
        /// <summary>
        /// The total monitoring window. Each run compares elapsed time since _startTime against
        /// this value.
        /// </summary>
        TimeSpan _duration = TimeSpan.MinValue;
        AsyncCallback _oneTimeCallback;
        IInstrumentReadTransaction _readTransaction;
        XmlDocument _programmerStartingStats;
        XmlDocument _programmerEndingStats;
        XmlDocument _aidStartingStats;
        XmlDocument _aidEndingStats;
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        /// <param name="userCallback">Callback invoked when the task completes. Can be null to indicate no callback required.</param>
        /// <param name="stateObject">Object passed to userCallback. Can be null.</param>
        /// <param name="commAgent">The communication agent for this task.</param>
        /// <param name="audiologyInstrument">The instument to monitor long term wireless stats.</param>
        /// <param name="interval">The ammount to wait before checking long term wireless stats.</param>
        /// <param name="duration">The amount of time to monitor long term wireless stats.</param>
        /// <param name="oneTimeCallback">Called when task aborts because of a wireless error.</param>
        public TaskCheckWirelessCommunications(AsyncCallback userCallback,
            object stateObject, CommunicationAgent commAgent, IAudiologyInstrument audiologyInstrument, TimeSpan interval, TimeSpan duration, AsyncCallback oneTimeCallback)
            : base(userCallback, stateObject, commAgent)
        {
            // The callback is required because it is the only notice sent when monitoring ends or
            // is cancelled.
            if (oneTimeCallback == null)
            {
                throw new ArgumentNullException("oneTimeCallback");
            }

            _instrument = audiologyInstrument;
            _duration = duration;
            _oneTimeCallback = oneTimeCallback;

            // Together with _repeatDuration, this makes the task rerun every interval instead of
            // running once.
            UseAutoResetEvent = true;
            _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(interval.TotalMilliseconds);
        }

        /// <summary>
        /// Some pre-processing on the main thread before the asynchronous call.
        /// </summary>
        /// <param name="rightInstrument"></param>
        /// <param name="leftInstrument"></param>
        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            _instrumentSide = _instrument.Side;
        }

        #endregion
        #region Protected and Internal Methods

        /// <summary>
        /// Perform a long-term wireless connection stability test
        /// </summary>
        /// <param name="programmingService">programming service</param>
        /// <param name="rightInstrumentHandle">right instrument</param>
        /// <param name="leftInstrumentHandle">left instrument</param>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Holds the lock for the whole run so FailedTransactionPercentage never sees the
            // failure count and total count out of step.
            lock (_failurePercentageLock)
            {
                try
                {
                    if (_startTime == DateTime.MinValue)
                    {
                        _startTime = DateTime.Now;
                    }

                    // Starting statistics are taken only on the first run. Later runs find them
                    // set and skip the fetch.
                    if (_programmerStartingStats == null && _aidStartingStats == null)
                    {
                        _programmerStartingStats = programmingService.GetWirelessProgrammerStatistics();
                        _aidStartingStats = programmingService.GetWirelessAidStatistics(CommunicationAgent.WirelessDiagnosticsInstrumentHandle, _instrument, _instrument.InstrumentAddress);
                    }

                    ReadTransactionInstructions readTransactions = new ReadTransactionInstructions(_instrumentSide, _commAgent.ProgrammerHandle, 
                        InstrumentContentTypes.Memory1Parameters, false);
                    // The transaction result only marks success. Any exception counts as a failure
                    // in the catch block below.
                    _readTransaction = programmingService.ReadAndCreateTransaction(CommunicationAgent.WirelessDiagnosticsInstrumentHandle, readTransactions);
                }
                catch (Exception exception)
                {
                    // A protocol error or any other unexpected exception counts as one failed
                    // read. A programmer failure cancels monitoring and is rethrown.
                    if (exception is ProtocolException)
                    {
                        //keep going, a protocol error only counts as a failed transaction
                    }
                    else if (exception is ProgrammerException || exception is ProgrammerNotRespondingException)
                    {
                        //done, not much more we can do at this point. 
                        _cancelled = true;
                        throw exception;
                    }
                    _failedTransactions++;
                }
                finally
                {
                    // Runs on every attempt, including the rethrown programmer failures. The total
                    // is therefore the denominator for every outcome.
                    _totalTransactions++;

                    // Stop when time is up and then invoke the callback
                    if (DateTime.Now - _startTime > _duration || _cancelled)
                    {
                        // Ending statistics are skipped after a cancel, because the programmer is
                        // presumed unavailable. A failure while fetching them does not stop the
                        // callback.
                        if (_programmerEndingStats == null && _aidEndingStats == null && !_cancelled)
                        {
                            try
                            {
                                _programmerEndingStats = programmingService.GetWirelessProgrammerStatistics();
                                _aidEndingStats = programmingService.GetWirelessAidStatistics(CommunicationAgent.WirelessDiagnosticsInstrumentHandle, _instrument, _instrument.InstrumentAddress);
                            }
                            catch (Exception)
                            {
                                //Not enough to futz everything up for
                            }
                        }

                        // Stops further repeats. The callback is then invoked asynchronously, so
                        // it does not run while this lock is held.
                        SilentCancel();
                        _oneTimeCallback.BeginInvoke(this, null, null);
                    }
                }
            }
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
        /// Accessor that returns the percentage of failed attempts of reading firmware data from the firmware definitions.
        /// </summary>
        public byte FailedTransactionPercentage
        {
            get
            {
                lock (_failurePercentageLock)
                {
                    // Avoids dividing by zero before the first read has finished.
                    if (_totalTransactions == 0)
                    {
                        return 0;
                    }

                    // Example: 3 failures out of 40 reads gives 7.5, which Convert.ToByte rounds
                    // to 8. The result always stays within 0 to 100.
                    return Convert.ToByte((Convert.ToDouble(_failedTransactions) / Convert.ToDouble(_totalTransactions)) * 100.0);
                }
            }
        }

        /// <summary>
        /// Accessor that returns the Programmer starting stats in an Xml document, if that was retrieved, otherwise null.
        /// </summary>
        public XmlDocument ProgrammerStartingStats
        {
            get
            {
                return _programmerStartingStats; 
            }
        }

        /// <summary>
        /// Accessor that returns the Programmer ending stats in an Xml document, if that was retrieved, otherwise null.
        /// </summary>
        public XmlDocument ProgrammerEndingStats
        {
            get
            {
                return _programmerEndingStats; 
            }
        }

        /// <summary>
        /// Accessor that returns the Aid starting stats in an Xml document, if that was retrieved, otherwise null.
        /// </summary>
        public XmlDocument AidStartingStats
        {
            get
            {
                return _aidStartingStats;
            }
        }

        /// <summary>
        /// Accessor that returns the Aid ending stats in an Xml document, if that was retrieved, otherwise null.
        /// </summary>
        public XmlDocument AidEndingStats
        {
            get
            {
                return _aidEndingStats;
            }
        }
        #endregion
    }
}
