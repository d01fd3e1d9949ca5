/*
 * Schedules communication-agent tasks and runs them on one background thread per programmer
 * handle, kept in a singleton's dictionary from handle to AgentThread. Each AgentThread owns a
 * TaskList of two time-ordered SortedLists keyed by a wrapping millisecond TimeStamp. On each pass
 * its thread runs at most one due task, reschedules it if it repeats, records per-side
 * communication times, then waits until the next due time, a wake signal or a shutdown signal. A
 * ThreadPrioritizer cycles that thread's priority through configured priority/duration states.
 * Tasks enter through the singleton's AddTask, which creates and starts a thread the first time it
 * sees a handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Text;

//Log creation and initialization
using Zenrovio.Framework;
using Zenrovio.Framework.Logging;


//Audiology Sdk Includes
using Zenrovio.Dormerex.Audiology.Communications.Tasks;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Represents the class responsible for dealing with communications agent
    /// tasks in the communications service.
    /// </summary>
    ///<remarks>
    /// <b>Preconditions</b>
    /// <p>
    /// None.
    /// </p>
    /// <b>Postconditions</b>
    /// <p>
    /// The caller will receive a handle to the global TaskExecutive intsance.
    /// </p>
    /// <b>Modifications</b>
    /// <p>
    /// None
    /// </p>
    /// <b>Error Handling</b>
    /// <p>
    /// None
    /// </p>
    /// </remarks>
    internal class TaskExecutive : ITaskExecutive
    {
        #region Logging Methods
        /// <summary>
        /// Shared by every TaskExecutive; AgentThread logs through its owning executive's
        /// LogInfoEntry, so comm-thread failures are written to this logger.
        /// </summary>
        protected static readonly ILog m_log = BasicLogManager.GetLogger(typeof(TaskExecutive));

        private string getThreadName()
        {
            return System.Threading.Thread.CurrentThread.Name;
        }

        // Build a preamble string containing the name of the calling thread.
        private string getPreamble()
        {
            // A thread with no name yields null, which concatenates as an empty string, so the
            // preamble is then just " - ".
            return getThreadName() + " - ";
        }

        /// <summary>
        /// Each helper checks the level flag first, so the message string is not built when that
        /// level is off.
        /// </summary>
        internal void LogInfoEntry(string message)
        {
            if (m_log.IsInfoEnabled)
                m_log.Info(getPreamble() + message);
        }
        internal void LogInfoEntry(string message, Exception e)
        {
            if (m_log.IsInfoEnabled)
                m_log.Info(getPreamble() + message, e);
        }
        internal void LogDebugEntry(string message)
        {
            if (m_log.IsDebugEnabled)
                m_log.Debug(getPreamble() + message);
        }
        internal void LogDebugEntry(string message, Exception e)
        {
            if (m_log.IsDebugEnabled)
                m_log.Debug(getPreamble() + message, e);
        }
        #endregion // Logging Methods

        #region TaskExecutive Code
        #region ThreadPrioritizer Internal Class
        /// <summary>
        /// Static lock used by singleton creation and by every TaskExecutive method that reads or
        /// replaces _allThreads; ThreadPrioritizer never takes it.
        /// </summary>
        private static readonly object _syncroot = new object();

        /// <summary>
        /// Runs its own background thread that walks a list of priority/duration states over and
        /// over. For each state it sets the target thread's priority and then sleeps for that
        /// state's duration, so the target alternates between short raised bursts and longer
        /// lowered stretches. States come from configuration or fall back to built-in defaults.
        /// </summary>
        internal class ThreadPrioritizer
        {
            #region PriorityState Struct
            /// <summary>
            /// One step of the bursting cycle: Priority is applied to the target thread, then the
            /// prioritizer thread sleeps Duration milliseconds.
            /// </summary>
            private struct PriorityState
            {
                public int Duration;
                public ThreadPriority Priority;

                public void Execute(Thread thread)
                {
                    Thread ct = Thread.CurrentThread;

                    // Only the prioritizer thread calls Execute, so ct is the prioritizer itself;
                    // once an abort is requested for it, the step neither changes priority nor
                    // sleeps.
                    if((ct.ThreadState & System.Threading.ThreadState.AbortRequested) == 0)
                    {
                        try
                        {
                            if(thread.Priority != Priority)
                            {
                                thread.Priority = Priority;
                            }
                        }
                        finally
                        {
                            // Because the sleep is in finally, a step whose priority assignment
                            // throws still waits its full duration before the exception reaches
                            // Manage, so repeated failures cannot make the loop spin.
                            Thread.Sleep(Duration);
                        }
                    }
                }

                /// <summary>
                /// Parses one "Priority:Duration" entry, e.g. "AboveNormal:100" gives Priority
                /// AboveNormal and Duration 100. A null source throws ArgumentNullException, and
                /// any number of ':'-separated parts other than two throws ArgumentException. An
                /// unknown priority name or a non-integer duration throws from Enum.Parse or
                /// Int32.Parse.
                /// </summary>
                public static PriorityState Parse(string source)
                {
                    if(source == null)
                    {
                        throw new ArgumentNullException("source");
                    }

                    String[] _split = source.Split(new Char[] { ':' });
                    if (_split.Length != 2)
                    {
                        throw new ArgumentException(source, "source");
                    }

                    // The duration is parsed with the invariant culture, and Enum.Parse matches
                    // the priority name case-sensitively.
                    return new PriorityState(Int32.Parse(_split[1],CultureInfo.InvariantCulture),
                                             (ThreadPriority)Enum.Parse(typeof(ThreadPriority),_split[0]));
                }

                public override string ToString()
                {
                    // Writes the same "Priority:Duration" form that Parse reads, which is what
                    // lets GetDefaultStates build default configuration text.
                    return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", Priority, Duration);
                }

                public PriorityState(int duration, ThreadPriority priority)
                {
                    Duration = duration;
                    Priority = priority;
                }
            }
            #endregion

            /// <summary>
            /// Reads the enable flag and the state list from configuration and falls back to
            /// defaults on any failure. It then creates a Highest-priority background thread
            /// running Manage, starting it only when start is true. When bursting is disabled no
            /// thread is created, so Start and Shutdown do nothing.
            /// </summary>
            public ThreadPrioritizer(Thread thread, bool start)
            {
                _thread = thread;

                try
                {
                    String cs_enabled = ConfigurationManagerProxy.GetConfigurationValue("TaskExecutive.ThreadBursting.Enabled");
                    // A missing enable key means enabled; a value that is present must parse as a
                    // Boolean, or the catch below applies the defaults.
                    _enabled = cs_enabled != null ? Boolean.Parse(cs_enabled) : true;

                    String cs_bursting = ConfigurationManagerProxy.GetConfigurationValue("TaskExecutive.ThreadBursting");
                    // A missing state list is replaced by the defaults rendered as text,
                    // "AboveNormal:100,Lowest:300", which is parsed like configured text. An empty
                    // string splits into one empty entry that Parse rejects, so _bursts always
                    // ends up with at least one state.
                    String[] cs_array = (cs_bursting != null ? cs_bursting : GetDefaultStates()).Split(new Char[] {','});
                    _bursts = new PriorityState[cs_array.Length];
                    for (int ii = 0; ii < cs_array.Length; ii++)
                    {
                        _bursts[ii] = PriorityState.Parse(cs_array[ii]);
                    }
                }

                catch (Exception ex)
                {
                    _logger.SwallowedExceptionDebug(1, "");
                    _logger.Warn(String.Format(CultureInfo.InvariantCulture, "ThreadPrioritizer failed to initialize: {0}\nAssigning default settings", ex.Message), ex);
                    // Any failure in reading or parsing, even one bad entry, discards the partial
                    // array, shares the static default array and enables bursting.
                    _enabled = true;
                    _bursts = _defaultStates;
                }

                // Logs the settings in effect, whether they came from configuration or from the
                // defaults.
                _logger.Info(ToString());

                if (_enabled)
                {
                    _prioritizer = new Thread(new ThreadStart(Manage));
                    _prioritizer.Name = "CommPrioritizer";
                    // Highest priority for the manager thread; as a background thread it does not
                    // keep the process alive.
                    _prioritizer.Priority = ThreadPriority.Highest;
                    _prioritizer.IsBackground = true;
                    if (start)
                    {
                        Start();
                    }
                }
            }

            /// <summary>
            /// Ignored when bursting is disabled or when already started; _run is set before the
            /// thread starts, so Manage's loop condition is already true on its first check.
            /// </summary>
            public void Start()
            {
                if (_prioritizer == null || _run)
                {
                    return;
                }

                _run = true;
                _prioritizer.Start();
            }

            public void Shutdown()
            {
                // Protect against this being called more than once.
                if (_prioritizer == null || !_run)
                {
                    return;
                }

                // The prioritizer thread may not have left the 'Unstarted' state yet,
                // so wait until it does before joining it.
                while (_prioritizer.ThreadState == System.Threading.ThreadState.Unstarted)
                {
                    Thread.Sleep(10);
                }

                // Manage only checks _run between states, so the Join can wait out the remaining
                // sleep of the current state, up to 300 ms with the defaults. The target thread
                // keeps whatever priority the last executed state gave it.
                _run = false;
                _prioritizer.Join();
                // With the reference cleared, later Start and Shutdown calls return at once, so
                // this prioritizer cannot be restarted.
                _prioritizer = null;
            }

            public override String ToString()
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("{0}:\n", GetType().FullName);
                sb.AppendFormat("Enabled: {0}\n", _enabled);
                for (int ii = 0; ii < _bursts.Length; ii++)
                {
                    sb.AppendFormat("State[{0}]: {1}\n", ii, _bursts[ii]);
                }

                return sb.ToString();
            }

            /// <summary>
            /// Body of the prioritizer thread: repeats the whole state sequence while _run is true.
            /// With the defaults, each cycle raises the target to AboveNormal for 100 ms and then
            /// drops it to Lowest for 300 ms.
            /// </summary>
            private void Manage()
            {
                bool suppress = false;

                while(_run)
                {
                    try
                    {
                        // Execute the burst states in the order they appear in the array.
                        for (int ii = 0; ii < _bursts.Length && _run; ii++)
                        {
                            _bursts[ii].Execute(_thread);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the first failure is logged. Later ones are caught silently and the
                        // cycle continues, each failing step still sleeping its duration.
                        if (!suppress)
                        {
                            _logger.Warn(String.Format(CultureInfo.InvariantCulture, "Failed to adjust thread priority: {0}. Subsequent errors, if any, will be suppressed.", ex.Message), ex);
                            suppress = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Smallest priority among the states, using the enum order from Lowest to Highest.
            /// AgentThread gives the comm thread this priority before the prioritizer starts; with
            /// the defaults it is Lowest.
            /// </summary>
            public ThreadPriority LowestPriority
            {
                get
                {
                    ThreadPriority priority = ThreadPriority.Highest;
                    for (int ii = 0; ii < _bursts.Length; ii++)
                    {
                        if (priority > _bursts[ii].Priority)
                        {
                            priority = _bursts[ii].Priority;
                        }
                    }

                    return priority;
                }
            }

            /// <summary>
            /// Joins the default states with commas in their ToString form, producing the text the
            /// constructor parses when the state-list key is absent.
            /// </summary>
            private String GetDefaultStates()
            {
                StringBuilder sb = new StringBuilder();
                
                for (int ii = 0; ii < _defaultStates.Length; ii++)
                {
                    if (sb.Length != 0)
                        {sb.Append(",");}
                    sb.Append(_defaultStates[ii]);
                }
                return sb.ToString();
            }


            private static readonly ILog _logger = BasicLogManager.GetLogger(typeof(ThreadPrioritizer));
            
            /// <summary>
            /// Thread whose priority is cycled; set once in the constructor.
            /// </summary>
            private Thread _thread;
            /// <summary>
            /// Thread running Manage; null when bursting is disabled or after Shutdown.
            /// </summary>
            private Thread _prioritizer;
            private Boolean _enabled;
            /// <summary>
            /// Loop flag written by the caller of Start/Shutdown and read by the prioritizer
            /// thread.
            /// </summary>
            private Boolean _run;
            private PriorityState[] _bursts;
            /// <summary>
            /// Fallback states shared by every prioritizer whose configuration fails to parse;
            /// nothing in this class writes to them.
            /// </summary>
            private static PriorityState[] _defaultStates = new PriorityState[] { new PriorityState(100, ThreadPriority.AboveNormal),
                                                                                  new PriorityState(300, ThreadPriority.Lowest)};
        }
        #endregion


        #region TimeStamp Internal Class
        /// <summary>
        /// Millisecond point in time, taken from a process-wide Stopwatch and stored as an int, so
        /// it wraps around. Comparison treats values as points on a circle, so order stays correct
        /// across the wrap as long as two values are at most about 24.8 days apart. Int32.MaxValue
        /// serves as MaxValue, which compares above every other value.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1012")]
        public class TimeStamp : IComparable
        {
            private int _timestamp;

            private TimeStamp()
            {
                // In the default unchecked context the cast keeps the low 32 bits, so after about
                // 24.8 days of stopwatch time the value passes from Int32.MaxValue to
                // Int32.MinValue.
                _timestamp = (int)_timer.ElapsedMilliseconds;
            }

            private TimeStamp(int timestamp)
            {
                _timestamp = timestamp;
            }

            public static TimeStamp Now
            {
                get { return new TimeStamp(); }
            }

            /// <summary>
            /// Sentinel that GetNextTaskTime returns when no task is queued; CompareTo ranks it
            /// above every other timestamp regardless of wrapping.
            /// </summary>
            public static readonly TimeStamp MaxValue = new TimeStamp(Int32.MaxValue);
            
            /// <summary>
            /// Int32.MinValue gets no special case in CompareTo and orders by the circular rule; it
            /// is the key reported when no task is found, and its long value is the lower bound of
            /// the subtraction range.
            /// </summary>
            public static readonly TimeStamp MinValue = new TimeStamp(Int32.MinValue);

            public override int GetHashCode()
            {
                return _timestamp.GetHashCode();
            }

            public override String ToString()
            {
                return _timestamp.ToString(CultureInfo.InvariantCulture);
            }

            public override bool Equals(Object obj)
            {
                // Equality requires the exact TimeStamp type and the same int value; null or a
                // derived type is unequal.
                if (obj == null || obj.GetType() != typeof(TimeStamp))
                {
                    return false;
                }

                return (int)this == (int)((TimeStamp)obj);
            }

            /// <summary>
            /// Null counts as smaller than any non-null value: null &lt; x is true and null &lt;
            /// null is false, while x &lt; null is false because CompareTo returns 1 for null.
            /// </summary>
            public static bool operator < (TimeStamp lhs, TimeStamp rhs)
            {
                if ((Object)lhs == null)
                {
                    return ((Object)rhs != null);
                }

                return lhs.CompareTo(rhs) < 0;
            }

            /// <summary>
            /// Built from &lt; and ==, so the null rules carry over: null &lt;= null is true.
            /// </summary>
            public static bool operator <= (TimeStamp lhs, TimeStamp rhs)
            {
                return lhs < rhs || lhs == rhs;
            }

            public static bool operator > (TimeStamp lhs, TimeStamp rhs)
            {
                if ((Object)lhs == null)
                {
                    return false;
                }

                return lhs.CompareTo(rhs) > 0;
            }

            public static bool operator >= (TimeStamp lhs, TimeStamp rhs)
            {
                return lhs > rhs || lhs == rhs;
            }

            /// <summary>
            /// Casting to Object forces a reference comparison, so this operator does not call
            /// itself.
            /// </summary>
            public static bool operator == (TimeStamp lhs, TimeStamp rhs)
            {
                if ((Object)lhs == null)
                {
                    return ((Object)rhs == null);
                }

                return lhs.Equals(rhs);
            }

            public static bool operator != (TimeStamp lhs, TimeStamp rhs)
            {
                return !(lhs == rhs);
            }

            /// <summary>
            /// Returns the signed distance in milliseconds, adding 4294967295 once when the raw
            /// difference is negative but end still orders after start. Example: start 2147483640
            /// and end -2147483640 give a raw span of -4294967280. CompareTo ranks end after start,
            /// so the adjusted span is 15 ms.
            /// </summary>
            public static TimeDiff operator - (TimeStamp end, TimeStamp start)
            {
                long span = (int)end - (int)start;
                if (span < 0 && end > start)
                {
                    // the value 4294967295 is "0xFFFFFFFF", can't use the hex value, though, as it is unchecked and will throw an overflow exception
                    span += UInt32.MaxValue;
                }
                // Results outside [Int32.MinValue, Int32.MaxValue) throw OverflowException; for
                // example, end MaxValue and start 0 give 2147483647, which is rejected. The comm
                // thread catches this and waits zero.
                if (span < (long)MinValue || span >= (long)MaxValue)
                {
                    throw new OverflowException("The difference between start and end exceeds valid range of [Int32.MinValue, Int32.MaxValue)");
                }

                return TimeDiff.FromMilliseconds((int)span);
            }

            /// <summary>
            /// A sum of Int32.MaxValue or more is moved down by 4294967295. Example: 2147483640 +
            /// 10 = 2147483650 becomes -2147483645, and a sum of exactly Int32.MaxValue becomes
            /// Int32.MinValue rather than the MaxValue sentinel.
            /// </summary>
            public static TimeStamp operator + (TimeStamp timestamp, TimeDiff duration)
            {
                long value = (long)timestamp + (int)duration;
                if (value >= Int32.MaxValue)
                {
                    value = Int32.MinValue + (value - Int32.MaxValue);
                }

                return new TimeStamp((int)value);
            }

            /// <summary>
            /// A result below Int32.MinValue is moved up by 4294967295. Example: -2147483645 - 10 =
            /// -2147483655 becomes 2147483647 - 7 = 2147483640. GetValueOrDefault uses this to
            /// backdate a missing communication time.
            /// </summary>
            public static TimeStamp operator - (TimeStamp timestamp, TimeDiff duration)
            {
                long value = (long)timestamp - (int)duration;
                if (value < Int32.MinValue)
                {
                    value = Int32.MaxValue - (Int32.MinValue - value);
                }

                return new TimeStamp((int)value);
            }

            public static explicit operator int (TimeStamp timestamp)
            {
                return timestamp._timestamp;
            }

            public static explicit operator long (TimeStamp timestamp)
            {
                return timestamp._timestamp;
            }

            /// <summary>
            /// Circular order: MaxValue ranks above everything else. Otherwise the plain numeric
            /// order is reversed when the two values are more than 2147483647 apart. Example:
            /// 2147483640 against -2147483640 differ by 4294967280, so 2147483640 compares as
            /// earlier. Null or any non-TimeStamp compares as 1, meaning this is greater.
            /// </summary>
            public int CompareTo(Object obj)
            {
                if (obj == null || obj.GetType() != typeof(TimeStamp))
                {
                    return 1;
                }

                int cmp = 0;

                int other = ((TimeStamp)obj)._timestamp;
                if (other != _timestamp)
                {
                    // Special case:
                    if (_timestamp == MaxValue._timestamp)
                    {
                        // Both MaxValue checks run before the circular rule, so MaxValue stays
                        // greater even against a value such as -1, where the gap of 2147483648
                        // would otherwise reverse the order.
                        cmp = 1;
                    }
                    else if (other == MaxValue._timestamp)
                    {
                        cmp = -1;
                    }
                    else
                    {
                        // half is 2147483647, the largest gap that is still read in plain numeric
                        // order.
                        long half = ((long)MaxValue._timestamp - MinValue._timestamp) >> 1;

                        int min, max;
                        if (_timestamp < other)
                        {
                            min = _timestamp;
                            max = other;
                            cmp = -1;
                        }
                        else
                        {
                            min = other;
                            max = _timestamp;
                            cmp = 1;
                        }

                        if ((long)max - min > half)
                        {
                            cmp = -cmp;
                        }
                    }
                }

                return cmp;
            }
            /// <summary>
            /// Clock started when the type is initialized; every TimeStamp.Now counts milliseconds
            /// from that moment.
            /// </summary>
            static Stopwatch _timer = Stopwatch.StartNew();
        }
        #endregion

        #region TimeDiff Internal Class
        /// <summary>
        /// Signed millisecond duration stored as an int. Values below -1 are stored as -1, which
        /// WaitHandle waits read as an infinite timeout. Comparison is plain numeric order, unlike
        /// TimeStamp.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1012")]
        public class TimeDiff : IComparable
        {
            private int _duration;

            private TimeDiff(int duration)
            {
                // Clamping example: -5 is stored as -1, while 0 and positive values are kept as
                // given.
                _duration = duration < -1 ? -1 : duration;
            }

            public static readonly TimeDiff Zero = new TimeDiff(0);

            public static TimeDiff FromMilliseconds(int milliseconds)
            {
                return new TimeDiff(milliseconds);
            }

            public static TimeDiff FromMilliseconds(double milliseconds)
            {
                // Halves round away from zero: 2.5 ms becomes 3 and 1.4 ms becomes 1.
                // ShouldExecutePingTask uses this overload to convert a TimeSpan's
                // TotalMilliseconds.
                return new TimeDiff((int)Math.Round(milliseconds, MidpointRounding.AwayFromZero));
            }

            public override int GetHashCode()
            {
                return _duration.GetHashCode();
            }

            public override String ToString()
            {
                return _duration.ToString(CultureInfo.InvariantCulture);
            }

            public override bool Equals(Object obj)
            {
                if (obj == null || obj.GetType() != typeof(TimeDiff))
                {
                    return false;
                }

                return (int)this == (int)((TimeDiff)obj);
            }


            /// <summary>
            /// The result passes through the clamping constructor, so 100 - 300 yields -1, not
            /// -200.
            /// </summary>
            public static TimeDiff operator - (TimeDiff lhs, TimeDiff rhs)
            {
                return new TimeDiff(lhs._duration - rhs._duration);
            }

            public static bool operator < (TimeDiff lhs, TimeDiff rhs)
            {
                if ((Object)lhs == null)
                {
                    return ((Object)rhs != null);
                }

                return lhs.CompareTo(rhs) < 0;
            }

            public static bool operator <= (TimeDiff lhs, TimeDiff rhs)
            {
                return lhs < rhs || lhs == rhs;
            }

            public static bool operator > (TimeDiff lhs, TimeDiff rhs)
            {
                if ((Object)lhs == null)
                {
                    return false;
                }

                return lhs.CompareTo(rhs) > 0;
            }

            public static bool operator >= (TimeDiff lhs, TimeDiff rhs)
            {
                return lhs > rhs || lhs == rhs;
            }

            public static bool operator == (TimeDiff lhs, TimeDiff rhs)
            {
                if ((Object)lhs == null)
                {
                    return ((Object)rhs == null);
                }

                return lhs.Equals(rhs);
            }

            public static bool operator != (TimeDiff lhs, TimeDiff rhs)
            {
                return !(lhs == rhs);
            }

            public static explicit operator int (TimeDiff duration)
            {
                return duration._duration;
            }

            /// <summary>
            /// Null or a non-TimeDiff compares as 1, so the relational operators treat null as
            /// smallest, as TimeStamp does.
            /// </summary>
            public int CompareTo(Object obj)
            {
                if (obj == null || obj.GetType() != typeof(TimeDiff))
                {
                    return 1;
                }

                int value = (int)((TimeDiff)obj);
                if (_duration < value)
                {
                    return -1;
                }
                else if (_duration > value)
                {
                    return 1;
                }

                return 0;
            }
        }
        #endregion

        #region TaskList Internal Class
        /// <summary>
        /// Task queue of one AgentThread: two SortedLists keyed by scheduled TimeStamp, index 0 for
        /// Normal and index 1 for High priority, both guarded by _taskQueueMutex. The owning comm
        /// thread calls ExecuteNextWaitingTask while other threads add, abort or delete tasks. It
        /// also keeps the last successful communication time per side and a programmer-failure flag
        /// that makes abortable tasks be purged.
        /// </summary>
        internal class TaskList
        {
            #region Logging Methods
            protected static readonly ILog m_log = BasicLogManager.GetLogger(typeof(TaskList));

            private string getThreadName()
            {
                return System.Threading.Thread.CurrentThread.Name;
            }

            // Build a preamble string containing the name of the calling thread.
            private string getPreamble()
            {
                return getThreadName() + " - ";
            }

            private void LogInfoEntry(string message)
            {
              if (m_log.IsInfoEnabled)
                  m_log.Info(getPreamble() + message);
            }
            private void LogInfoEntry(string message, Exception e)
            {
              if (m_log.IsInfoEnabled)
                  m_log.Info(getPreamble() + message, e);
            }
            private void LogDebugEntry(string message)
            {
              if (m_log.IsDebugEnabled)
                  m_log.Debug(getPreamble() + message);
            }
            private void LogDebugEntry(string message, Exception e)
            {
              if (m_log.IsDebugEnabled)
                  m_log.Debug(getPreamble() + message, e);
            }
            #endregion // Logging Methods

            /// <summary>
            /// SerialNumber is empty for the non-programmer-specific queue, and programmer failure
            /// mode is only entered when it is not empty.
            /// </summary>
            public TaskList(string serialNumber)
            {
                SerialNumber = serialNumber;
                // A SortedList created without a comparer orders keys through TimeStamp.CompareTo,
                // so entries follow the circular time order and index 0 is the earliest scheduled
                // task.
                _taskLists[0] = new SortedList();
                _taskLists[1] = new SortedList();
            }
            internal string SerialNumber { get; private set; }

            #region CommunicationAgent.Task TimeStamp
            /// <summary>
            /// Records a successful communication time for one side, with task-specific rules. A
            /// connection-status task updates only a side it reports as Connected, a
            /// wireless-aid-levels task never updates, and any other task always does.
            /// </summary>
            private void UpdateTimeStamp(Side side, TimeStamp time)
            {
                if (_executingTask is CommunicationAgent.TaskGetInstrumentConnectionStatus)
                {
                    CommunicationAgent.TaskGetInstrumentConnectionStatus task = (CommunicationAgent.TaskGetInstrumentConnectionStatus)_executingTask;
                    if (task.StatusDictionary.ContainsKey(side) && task.StatusDictionary[side] == InstrumentConnectionStatus.Connected)
                    {
                        UpdateTimeStampDictionary(side, time);
                    }
                    return;
                }
                if (_executingTask is TaskGetWirelessAidLevels)
                {
                	return;
          		}
                UpdateTimeStampDictionary(side, time);
            }

            /// <summary>
            /// Side values other than Left and Right are ignored.
            /// </summary>
            private void UpdateTimeStampDictionary(Side side, TimeStamp timestamp)
            {
                if (side == Side.Left)
                {
                    _leftLastCommunicationTime = timestamp;
                }
                else if (side == Side.Right)
                {
                    _rightLastCommunicationTime = timestamp;
                }
            }
            #endregion CommunicationAgent.Task TimeStamp


            /// <summary>
            /// Runs at most one due task, taken from the first list in array order whose earliest
            /// entry is due. The task stays in its list while Execute runs and is removed only
            /// afterward, which is why the abort methods skip _executingTask. After the run it
            /// updates communication times, may enter failure mode and purge tasks, and may
            /// reschedule the task. nextTaskTime receives the earliest key across both lists, or
            /// TimeStamp.MaxValue if both are empty.
            /// </summary>
            public void ExecuteNextWaitingTask(out TimeStamp nextTaskTime)
            {
                // Do we have a waiting (ready-to-run) task in a priority list?
                // SortedLists are in Lowest to Highest order.
                // High priority lists come later in the _taskLists array.
                foreach (SortedList waitingTaskList in _taskLists)
                {
                    TimeStamp taskTimeStamp;
		 
                    // The lock covers only the pick; Execute runs outside it, so other threads can
                    // queue or abort tasks during a long blocking operation.
                    lock (_taskQueueMutex)
                    {
                        _executingTask = GetNextWaitingTask(waitingTaskList, out taskTimeStamp);
                    }

              
                    if (_executingTask == null)
                    {
                        // Nothing to do.  Check next prioirty list.
                        continue;
                    }

                    // Found a task to run!
                    bool completed;

                    TimeStamp start,end;
                    TimeDiff duratipn;
                    LogInfoEntry("Start task: " + System.Type.GetType(_executingTask.ToString()).Name + " Side(s): " + _executingTask.Side.ToString() );
                    // start is used both for the logged duration and as the base of the repeat
                    // time, so a repeating task's period counts from the start of its run.
                    start = TimeStamp.Now;
                    // Task.Execute() is blocking call!
                    // This is where we perform the actual comm operations.

                    
                    _executingTask.Execute(out completed);

                    end = TimeStamp.Now;
                    // Uses the wrapping TimeStamp subtraction, so a run that spans the wrap still
                    // logs a positive duration.
                    duratipn = end-start;
                    LogInfoEntry("End Task: Duration: " + System.Type.GetType(_executingTask.ToString()).Name + " Side(s): " + _executingTask.Side.ToString() + ",  " + duratipn.ToString() + " msecs");

                   
                    // Communication times are only recorded for runs without an exception;
                    // Side.Both gives Left and Right the same end time.
                    if (_executingTask.Exception == null)
                    {
                        switch (_executingTask.Side)
                        {
                            case Side.Left:
                                LogInfoEntry("Update Left Communication Time. Task: " + System.Type.GetType(_executingTask.ToString()).Name );
                                UpdateTimeStamp(Side.Left, end);
                                break;

                            case Side.Right:
                                LogInfoEntry("Update Right Communication Time. Task: " + System.Type.GetType(_executingTask.ToString()).Name );
                                UpdateTimeStamp(Side.Right, end);
                                break;

                            case Side.Both:
                                LogInfoEntry("Update Left Communication Time. Task: " + System.Type.GetType(_executingTask.ToString()).Name );
                                UpdateTimeStamp(Side.Left, end);
                                LogInfoEntry("Update Right Communication Time. Task: " + System.Type.GetType(_executingTask.ToString()).Name );
                                UpdateTimeStamp(Side.Right, end);
                                break;

                            default:
                                break;
                        }
                    }
                    // If programmer recovery fails, we don't want to repeat this task.
                    bool isProgrammerRecoveryTask = IsProgrammerRecoveryTask(_executingTask);

                    // Only ProgrammerNotRespondingException or RemoteProgrammerException from a
                    // non-recovery task enters failure mode, and only on a programmer-specific
                    // queue with a non-empty SerialNumber.
                    if (IsProgrammerInFailureMode(_executingTask.Exception) && !isProgrammerRecoveryTask)
                    {
                        // Set failure mode immediately. This prevents tasks that were queued during the time the exception occured 
                        // from being executed. 
                        lock (_taskQueueMutex)
                        {
                            if (!String.IsNullOrEmpty(SerialNumber))
                            {
                                _inProgrammerFailureMode = true;
                            }
                        }
                    }

                    lock (_taskQueueMutex)
                    {
                        if (!completed && _executingTask.RepeatDuration != TimeDiff.Zero)
                        {
                            // Don't repeat this task if
                            //      - Task reported that it has completed.
                            //      - Task has an exception.
                            //      - Another copy of this task and scheduled time was added while this task was executing.
                            if ((_executingTask.Exception == null) && (_executingTask == waitingTaskList[taskTimeStamp]))
                            {
                                // Example: RepeatDuration 500 ms, start 10000 and a 700 ms run.
                                // 10500 is already past at 10700, so the task is requeued for now
                                // and runs again on the next pass with no wait.
                                TimeStamp repeatEventTime = start + _executingTask.RepeatDuration;
                                if (repeatEventTime < TimeStamp.Now)
                                {
                                    repeatEventTime = TimeStamp.Now;
                                }
                                
                                // Note: Adding the same copy of this task again allows the caller
                                //       to get status and change the Properties of the task and have those
                                //       Properties used actual execution.
                                AddTask(repeatEventTime, _executingTask);
                            }
                        }
                        // The old entry is removed only after the re-add, so while AddTask runs
                        // the original key is still present and a repeat time equal to it is
                        // pushed 1 ms later instead of replacing it.
                        waitingTaskList.Remove(taskTimeStamp);

                        // If we determined that there is a programmer doing an update then we should
                        // check to see if there are any "normal" task left in the queue and remove them.
                        if (!String.IsNullOrEmpty(SerialNumber) && _inProgrammerFailureMode && !isProgrammerRecoveryTask)
                        {
                            // While failure mode is set, every pass that ran a non-recovery task
                            // removes all queued tasks flagged AbortOnProgrammerFailure from both
                            // lists. Abort is called on each of them while the queue lock is still
                            // held. This repeats until ClearProgrammerFailureMode is called.
                            List<CommunicationAgent.Task> tasksToAbort = new List<CommunicationAgent.Task>();
                            foreach (SortedList sortedTaskList in _taskLists)
                            {
                                List<TimeStamp> tasksToRemove = new List<TimeStamp>();
                                // Gather all the "normal" tasks so that we can notify anyone that cares.
                                foreach (TimeStamp timestampKey in sortedTaskList.Keys)
                                {
                                    CommunicationAgent.Task task = sortedTaskList[timestampKey] as CommunicationAgent.Task;
                                    if (task.AbortOnProgrammerFailure)
                                    {
                                        tasksToAbort.Add(task);
                                        tasksToRemove.Add(timestampKey);
                                    }
                                }
                                foreach (TimeStamp timestampKey in tasksToRemove)
                                {
                                    sortedTaskList.Remove(timestampKey);
                                }
                            }
                            // If we found any of tasks in there, then notify anyone who scheduled those tasks.
                            foreach (CommunicationAgent.Task task in tasksToAbort)
                            {

                                LogInfoEntry("Aborting task: " + task.ToString() + " On Side(s): " + task.Side.ToString() );
                                task.Abort();
                            }
                        }
                        // Cleared under the lock, so abort and delete calls see no running task
                        // from this point on.
                        _executingTask = null;
                    }

                    // Found task to run
                    //       - Executed that task
                    //       - As soon as task was done, exit the foreach() loop.
                    //         Ensure that the task with the next TimeStamp gets run
                    //         next.
                    break;
                }
                

                // Clean up
                nextTaskTime = GetNextTaskTime();
            }
            /// <summary>
            /// True only for ProgrammerNotRespondingException or RemoteProgrammerException
            /// (including subclasses); false for null or any other exception.
            /// </summary>
            private bool IsProgrammerInFailureMode(Exception ex)
            {
                if (ex == null)
                {
                    return false;
                }
                if (ex is ProgrammerNotRespondingException)
                {
                    return true;
                }
                else if (ex is RemoteProgrammerException)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Reached through TaskExecutive.ClearProgrammerFailureMode for a matching serial
            /// number; it ends the purging in ExecuteNextWaitingTask.
            /// </summary>
            public void ClearProgrammerFailureMode()
            {
                lock (_taskQueueMutex)
                {
                    _inProgrammerFailureMode = false;
                }
            }

            #region Public APIs
            /// <summary>
            /// Removes every queued task whose CommunicationAgent is the same reference as
            /// commAgent, except the running one, and calls Abort on them after the lock is
            /// released.
            /// </summary>
            public void AbortTasksForCommunicationAgent(CommunicationAgent commAgent)
            {
                List<CommunicationAgent.Task> tasksToAbort = new List<CommunicationAgent.Task>();
                lock(_taskQueueMutex)
                {
                    foreach (SortedList sortedTaskList in _taskLists)
                    {
                        List<TimeStamp> tasksToRemove = new List<TimeStamp>();
                        foreach (TimeStamp timestampKey in sortedTaskList.Keys)
                        {
                            CommunicationAgent.Task task = sortedTaskList[timestampKey] as CommunicationAgent.Task;
                            if (task.CommunicationAgent == commAgent)
                            {
                                // We don't want to abort a task that is currently running.  In it's nature
                                // it won't ever abort.
                                if (_executingTask != task)
                                {
                                    tasksToAbort.Add(task);
                                    tasksToRemove.Add(timestampKey);
                                }
                            }
                        }
                        foreach (TimeStamp timestampKey in tasksToRemove)
                        {
                            sortedTaskList.Remove(timestampKey);
                        }
                    }
                }
                // Since we hand these tasks to the calling thread to disposition, we wait to aborted
                // them until after we've released the queue lock.
                foreach (CommunicationAgent.Task task in tasksToAbort)
                {
                    task.Abort();
                }
            }

            /// <summary>
            /// Like AbortTasksForCommunicationAgent but for every queued task; AgentThread.Shutdown
            /// uses it, and the running task is left to finish.
            /// </summary>
            public void AbortAllTasks()
            {
                List<CommunicationAgent.Task> tasksToAbort = new List<CommunicationAgent.Task>();
                lock (_taskQueueMutex)
                {
                    foreach (SortedList sortedTaskList in _taskLists)
                    {
                        List<TimeStamp> tasksToRemove = new List<TimeStamp>();
                        foreach (TimeStamp timestampKey in sortedTaskList.Keys)
                        {
                            CommunicationAgent.Task task = sortedTaskList[timestampKey] as CommunicationAgent.Task;
                            if (_executingTask != task)
                            {
                                tasksToAbort.Add(task);
                                tasksToRemove.Add(timestampKey);
                            }
                        }
                        foreach (TimeStamp timestampKey in tasksToRemove)
                        {
                            sortedTaskList.Remove(timestampKey);
                        }
                    }
                }

                // Since we hand these tasks to the calling thread to disposition, we wait to aborted
                // them until after we've released the queue lock.
                foreach (CommunicationAgent.Task task in tasksToAbort)
                {
                    LogDebugEntry("AbortAllTasks: Aborting task -> " + task.ToString() + " On Side(s): " + task.Side.ToString() );
                    task.Abort();
                }
            }

            /// <summary>
            /// Removes queued TaskToneGeneration tasks other than the running one. Abort is called
            /// on them only when InvokeCallBack is true; otherwise they are just dropped from the
            /// queue.
            /// </summary>
            public void DeleteAllTaskToneGenerationTasks(bool InvokeCallBack)
            {
                List<CommunicationAgent.Task> tasksToDelete = new List<CommunicationAgent.Task>();
                lock (_taskQueueMutex)
                {
                    foreach (SortedList sortedTaskList in _taskLists)
                    {
                        List<TimeStamp> tasksToRemove = new List<TimeStamp>();
                        foreach (TimeStamp timestampKey in sortedTaskList.Keys)
                        {
                            CommunicationAgent.Task task = sortedTaskList[timestampKey] as CommunicationAgent.Task;
                            if (_executingTask != task && task is TaskToneGeneration)
                            {
                                tasksToDelete.Add(task);
                                tasksToRemove.Add(timestampKey);
                            }
                        }
                        foreach (TimeStamp timestampKey in tasksToRemove)
                        {
                            sortedTaskList.Remove(timestampKey);
                        }
                    }
                }

                // Since we hand these tasks to the calling thread to disposition, we wait to aborted
                // them until after we've released the queue lock.
                foreach (CommunicationAgent.Task task in tasksToDelete)
                {
                    LogDebugEntry("DeleteAllTaskToneGenerationTasks: Deleting task -> " + task.ToString() + " On Side(s): " + task.Side.ToString() );
                    if (InvokeCallBack == true)
                    {
                        task.Abort();
                    }
                }
            }

            /// <summary>
            /// Queues the task for immediate execution; the comm thread picks it up on its next
            /// pass.
            /// </summary>
            public bool AddTask(CommunicationAgent.Task task)
            {
                return AddTask(TimeStamp.Now, task);
            }
            #endregion

            #region Private Helpers
            /// <summary>
            /// Inserts the task into the list for its priority at startTime, moving the key 1 ms
            /// later for each collision so keys stay unique. Example: with tasks already at 5000
            /// and 5001, a new task for 5000 lands at 5002. If SortedList.Add throws, the task is
            /// aborted and false is returned.
            /// </summary>
            private bool AddTask(TimeStamp startTime, CommunicationAgent.Task task)
            {
                bool status = false;

                lock (_taskQueueMutex)
                {

                    bool isProgrammerRecoveryTask = IsProgrammerRecoveryTask(task);
                    if (!String.IsNullOrEmpty(SerialNumber) || !_inProgrammerFailureMode || (_inProgrammerFailureMode && isProgrammerRecoveryTask))
                    {
                        // _taskLists[0] contains all of the normal tasks, _taskLists[1] contains the important tasks.
                        SortedList taskList = GetTaskList(task.Priority);
                        // Each step uses the wrapping TimeStamp addition, so bumping a key of
                        // Int32.MaxValue - 1 continues at Int32.MinValue.
                        while (taskList.ContainsKey(startTime))
                        {
                            startTime += timeIncrement;
                        }
                        try
                        {
                            taskList.Add(startTime, task);
                            status = true;
                        }
                        catch (System.SystemException ex)
                        {
                            LogInfoEntry("AddTask: Exception while adding task -> " + ex.ToString());
                            LogInfoEntry("AddTask: Aborting task -> " + task.ToString() + " On Side(s): " + task.Side.ToString() );
                            task.Abort();
                        }
                    }
                    else
                    {
                        // In programmer failure mode only recovery tasks are accepted.
                        task.Abort();
                    }
                }
                return (status);
            }

            /// <summary>
            /// Returns the earliest entry of one list and puts its key in timeKey when that time is
            /// not after now. It returns null, with timeKey MinValue, when the list is empty or the
            /// first task is not yet due. The caller already holds _taskQueueMutex; Monitor locks
            /// are reentrant, so taking it again here does not block.
            /// </summary>
            private CommunicationAgent.Task GetNextWaitingTask(SortedList taskList,
                                                               out TimeStamp timeKey)
            {
                timeKey = TimeStamp.MinValue;

                lock (_taskQueueMutex)
                {
                    // Anything in this task list?
                    if (taskList.Count < 1)
                    {
                        return null;
                    }

                    // Is this task ready to run?
                    CommunicationAgent.Task task = null;
                    // The due check uses the circular order, so a key set just before the clock
                    // wrap still counts as due after it.
                    TimeStamp firstTimeKey = (TimeStamp)taskList.GetKey(0);
                    if (firstTimeKey <= TimeStamp.Now)
                    {
                        task = (CommunicationAgent.Task)taskList.GetByIndex(0);
                        timeKey = firstTimeKey;
                    }

                    return task;
                }
            }

            private SortedList GetTaskList(TaskPriority priority)
            {
                // Determine SortedList index value based on task priority.
                if (priority == TaskPriority.Normal)
                {
                    return _taskLists[NORMAL_TASK_INDEX];
                }
                if (priority == TaskPriority.High)
                {
                    return _taskLists[IMPORTANT_TASK_INDEX];
                }
                // Any other TaskPriority throws. AddTask calls this outside its try block, so the
                // exception reaches AddTask's caller.
                throw new ArgumentOutOfRangeException("Unsupported TaskPriority");
            }

            /// <summary>
            /// Earliest first key of the two lists, or MaxValue when both are empty; the comm
            /// thread turns this into its wait timeout.
            /// </summary>
            private TimeStamp GetNextTaskTime()
            {
                TimeStamp nextTaskTime = TimeStamp.MaxValue;

                lock (_taskQueueMutex)
                {
                    // Look through all of the priority lists of tasks.
                    foreach (SortedList taskList in _taskLists)
                    {
                        // Is there at least one waiting task in this priority list?
                        if (taskList.Count >= 1)
                        {
                            // Index 0 holds the earliest key because the lists are sorted by
                            // TimeStamp.
                            TimeStamp curTaskTime = (TimeStamp)taskList.GetKey(CONSIDERED_NEXT_TASK_INDEX);
                            if (curTaskTime <= nextTaskTime)
                            {
                                nextTaskTime = curTaskTime;
                            }
                        }
                    }
                }

                return nextTaskTime;
            }

            /// <summary>
            /// Recovery tasks never trigger failure mode or the purge, and the purge removes them
            /// only if they are flagged AbortOnProgrammerFailure.
            /// </summary>
            private bool IsProgrammerRecoveryTask(CommunicationAgent.Task task)
            {
                // TaskCloseProgrammingService is important because we close the comm service to given the programmer
                // a chance to regain access to the programmer port.
                return task is TaskProgrammerRecovery ||
                       task is TaskCloseProgrammingService ||
                       task is TaskNoOperationCompletionMarker ||
                       task is TaskProgrammerDetectProgrammerTypes ||
                       task is TaskProgrammerDetectAll;
            }
            #endregion

            #region Comm Time Stamp / Condition comandments
            /// <summary>
            /// True when any requested side has gone at least span without a recorded successful
            /// communication. Example: a span of 800 ms with the left side last updated 1000 ms ago
            /// gives true, and with Side.Both one stale side is enough. A Side value other than
            /// Left, Right or Both yields no timestamps, so the result is false.
            /// </summary>
            public bool ShouldExecutePingTask(Side side, TimeSpan span)
            {
                TimeDiff duration = TimeDiff.FromMilliseconds(span.TotalMilliseconds);
                TimeStamp current = TimeStamp.Now;

                // Each side's age comes from the wrapping TimeStamp subtraction, so ages stay
                // correct across the clock wrap.
                Func<TimeStamp, bool> timestampCondition = timestamp => ((current - timestamp) >= duration);
                return GetTimeStamps(side).Any(timestampCondition);
            }

            /// <summary>
            /// With both times cleared, GetValueOrDefault substitutes a backdated time, so the next
            /// ping check acts as if the last contact was two polling intervals ago.
            /// </summary>
            public void ResetCommunicationTimeStamps()
            {
                _leftLastCommunicationTime = null;
                _rightLastCommunicationTime = null;
            }

            /// <summary>
            /// Any side other than Left reads the right-side time; GetTimeStamps only passes Left
            /// or Right.
            /// </summary>
            private TimeStamp GetValueOrDefault(Side side)
            {
                TimeStamp timestamp = side == Side.Left ? _leftLastCommunicationTime : _rightLastCommunicationTime;  
                if (timestamp == null)
                {
                    // Example: a polling interval of 500 ms backdates a missing time by 1000 ms,
                    // so a ping check with a span of up to 1000 ms returns true.
                    timestamp = TimeStamp.Now - TimeDiff.FromMilliseconds(SDKAppSettings.AudiologyCommunicationsPollingIntervalInMs * 2);
                }
                return timestamp;
            }

            private IEnumerable<TimeStamp> GetTimeStamps(Side side)
            {
                switch (side)
                {
                    case Side.Both:
                        yield return GetValueOrDefault(Side.Left);
                        yield return GetValueOrDefault(Side.Right);
                        break;
                    case Side.Left:
                        yield return GetValueOrDefault(Side.Left);
                        break;
                    case Side.Right:
                        yield return GetValueOrDefault(Side.Right);
                        break;
                    default:
                        break;
                }
            }
            #endregion

            #region Private Fields
            /// <summary>
            /// The task inside Execute, or the one just picked; set and cleared by the comm thread
            /// and compared by the abort methods under _taskQueueMutex.
            /// </summary>
            private CommunicationAgent.Task _executingTask;
            
            /// <summary>
            /// Set after a programmer failure on a programmer-specific queue; cleared only by
            /// ClearProgrammerFailureMode.
            /// </summary>
            private bool _inProgrammerFailureMode;
            #region Task Queue Data Object
            private object _taskQueueMutex = new object();
            private SortedList[] _taskLists = new SortedList[2];
            /// <summary>
            /// Last successful communication time per side, written by the comm thread outside the
            /// queue lock; null means nothing has been recorded since creation or the last reset.
            /// </summary>
            private TimeStamp _leftLastCommunicationTime = null;
            private TimeStamp _rightLastCommunicationTime = null;

            // The SortedLists, each of which is a task queue, are stored 
            // in an array.  SortedList #0 holds the normal tasks and
            // List #1 holds the "important" tasks.
            private const int NORMAL_TASK_INDEX                 = 0;
            private const int IMPORTANT_TASK_INDEX              = 1;
            /// <summary>
            /// Index of the earliest entry in a sorted list, read by GetNextTaskTime.
            /// </summary>
            private const int CONSIDERED_NEXT_TASK_INDEX        = 0;

            // This is the amount of time, in milliseconds, to add to a task added
            // to a SortedList if that task is scheduled for the same AddTask time
            // as another task.  AddTask() checks see if the caller task time
            // is already in use and if so adds this amount to it to make the
            // time unique and probably later than the "old" one.
            // in the future.
            private static readonly TimeDiff timeIncrement = TimeDiff.FromMilliseconds(1);
            #endregion //TaskQueueVar
            #endregion // Private Fields
        }
        #endregion // TaskList Internal Class

        #region AgentThread Internal Class
        /// <summary>
        /// Owns one background communication thread, its TaskList and its ThreadPrioritizer for a
        /// single programmer handle or the empty handle. AddTask queues a task and wakes the
        /// thread, which runs due tasks and sleeps until the next due time. Shutdown stops the
        /// prioritizer, aborts queued tasks and signals the thread to exit.
        /// </summary>
        internal class AgentThread
        {
            internal AgentThread(string progHandle, TaskExecutive taskExec)
            {
                _programmerHandle = progHandle;
                _taskExecutive = taskExec;

                // The empty handle marks the non-programmer-specific thread; it gets an empty
                // SerialNumber and so never enters programmer failure mode.
                if(_programmerHandle == String.Empty)
                {
                    SerialNumber = string.Empty;
                }
                else
                {
                    SerialNumber = ProgrammerHandleParser.ParseHandle(_programmerHandle, false).SerialNumber;
                }
                _tasks = new TaskList(SerialNumber);
            }
            internal string SerialNumber { get; private set; }
            /// <summary>
            /// Must run before AddTask, which throws until _isRunning is set here. The call blocks
            /// until the new thread has entered its procedure and only then starts the prioritizer,
            /// so bursting never acts on an unstarted thread.
            /// </summary>
            internal void StartThread()
            {
                // Both events are auto-reset; resetting them clears any signal left over from an
                // earlier start.
                _commThreadStartupComplete.Reset();
                _commThreadExitingEvent.Reset();

                _commThread = new Thread(new ThreadStart(CommunicationsThreadProc));
                _commThread.IsBackground = true;

                _isRunning = true;

            
                // A new prioritizer for each start, reading configuration again and targeting the
                // new comm thread.
                _prioritizer = new ThreadPrioritizer(_commThread, false);

                // Thread starts with the lowest priority used by the prioritizer.
                _commThread.Priority = _prioritizer.LowestPriority;
                // Apartment state is set before Start, as SetApartmentState requires.
                _commThread.SetApartmentState(ApartmentState.STA);
                //This is mainly for debugging, so you can tell the different
                //comm threads running by the name
                string name = "CommBGThread_";
                if(_programmerHandle.Length > 0)
                {
                    name += ProgrammerHandleParser.ParseHandle(_programmerHandle, false).DisplayName;
                    name += "_SN";
                    name += ProgrammerHandleParser.ParseHandle(_programmerHandle, false).SerialNumber;
                }
                else
                {
                    name += "NonProgrammerSpecific";
                }
                _commThread.Name = name;
                _commThread.Start();

                // Released by the first statement of CommunicationsThreadProc.
                _commThreadStartupComplete.WaitOne();

                _prioritizer.Start();
            }

            /// <summary>
            /// Loop of the comm thread: run at most one due task, compute the wait until the next
            /// due time, then wait on the wake and shutdown events. An exception escaping the loop
            /// is logged, reported through CommunicationsService.FireSystemFailureEvent, and clears
            /// _isRunning, so later AddTask calls throw. The exiting event is set on both paths, so
            /// the wait in Shutdown returns.
            /// </summary>
            private void CommunicationsThreadProc()
            {
                try
                {
                    _commThreadStartupComplete.Set();
                    // WaitAny returns the lowest signaled index, so with wake at index 0 a pending
                    // wake is handled before shutdown is noticed on a later pass.
                    WaitHandle[] eventArray = { _wakeThreadEvent, _shutdownCommThreadEvent };

                    bool breakLoop = false;

                    // Loop until this thread it to be stopped from a Communication Service Shutdown() operation.
                    while(!breakLoop)
                    {
                        // Execute all of the waiting tasks, if any.
                        TimeStamp nextRunInMilliseconds;


                        _tasks.ExecuteNextWaitingTask(out nextRunInMilliseconds);

                        // forever until someone adds another task
                        TimeDiff timeout;
                        // With nothing queued, the timeout is -1, an infinite wait that ends only
                        // on a wake or shutdown signal.
                        if (nextRunInMilliseconds == TimeStamp.MaxValue)
                        {
                            timeout = timeoutDefault;
                        }
                        else
                        {
                            try
                            {
                                TimeStamp now = TimeStamp.Now;
                                // Example: next task due at 12000 and now 11950 gives a 50 ms
                                // wait. An overdue task gives a negative difference that TimeDiff
                                // clamps to -1, and the check below turns that into 0 instead of
                                // an infinite wait.
                                timeout = nextRunInMilliseconds - now;
                                if (timeout < TimeDiff.Zero)
                                {
                                    timeout = TimeDiff.Zero;
                                }
                            }
                            catch (OverflowException)
                            {
                                // A difference outside the int range counts as due now.
                                timeout = TimeDiff.Zero;
                            }
                        }

                        if (timeout != TimeDiff.Zero)
                        {
                            // Wait until one of three events occurs:
                            //          a new event has arrived
                            //          the timeout has occurred
                            //          we are asked to shutdown - exit this thread
                            int eventIndex = WaitHandle.WaitAny(eventArray, (int)timeout, false);
                            // A timeout or a wake just loops to run the next task. Because the
                            // wake event is auto-reset, a Set made while a task was executing
                            // stays pending and ends the next wait at once.
                            if (eventIndex != WaitHandle.WaitTimeout && eventArray[eventIndex] == _shutdownCommThreadEvent)
                            {
                                // Someone wants us to shutdown.
                                // _shutdownCommThreadEvent gets signalled in the Shutdown()
                                // method. If that happens exit the comm thread loop.
                                breakLoop = true;
                            }
                        }
                        else
                        {
                            // Prevent thrashing, but check to see if there's a shutdown event since
                            // we could be in a tight loop repeatedly executing zero-timeout tasks.
                            if (_shutdownCommThreadEvent.WaitOne((int)TimeDiff.Zero, false))
                            {
                                breakLoop = true;
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    _taskExecutive.LogInfoEntry("Abnormal exit due to an exception.", ex);
                    CommunicationsService.FireSystemFailureEvent(ex);
                    _isRunning = false;
                }

                // Note we are exiting 
                _commThreadExitingEvent.Set();
                
            }

            /// <summary>
            /// Order matters: clearing _isRunning first makes AddTask throw for new tasks, and the
            /// prioritizer is stopped before the thread is told to exit. Queued tasks are aborted
            /// so their callers are notified. The wait on the exiting event has no time limit, so
            /// this blocks until the running task returns; the 5 s Join covers only the thread's
            /// final steps.
            /// </summary>
            internal void Shutdown()
            {
                _isRunning = false;

                TimeSpan timeout = TimeSpan.FromSeconds(5);
                
                //Stop the Prioritizer so that the thread doesn't start doing any thread manipulation during
                //the shutdown process.
                StopPrioritizer();      
          
                
                // If we created the thread, gracefully shut it down
                if(_commThread != null)
                {
                    // Aborting all the tasks *might* help to get the background thread to 
                    // gracefully exit since most if not all tasks eventually call Thread.Sleep().
                    AbortAllTasks();
                    _shutdownCommThreadEvent.Set();

                    //wait till the thread exiting event is set.
                    _commThreadExitingEvent.WaitOne();
                    try
                    {
                        if (!_commThread.Join(timeout))
                        {
                            // No need to abort this thread.  The thread is Backgound so it will be killed
                            // when the application terminates.
                            
                            // This is really just being kept for debug purposes.
                            _taskExecutive.LogInfoEntry("Communication Background thread did not join within the time allocated.");
                            _taskExecutive.LogInfoEntry("Communication Background thread state is -> " + _commThread.ThreadState.ToString());
                            _taskExecutive.LogInfoEntry("Communication Background thread IsAlive state -> " + _commThread.IsAlive.ToString());
                            _taskExecutive.LogInfoEntry("Communication Background thread -> " + _commThread.ToString());
                        }
                    }
                    catch(ArgumentOutOfRangeException ex)
                    {
                        _taskExecutive.LogInfoEntry("Main UI Thread exception while shutting down the Communications Background thread exception.", ex);
                    }
                    catch (ThreadStateException ex)
                    {
                        _taskExecutive.LogInfoEntry("Main UI Thread exception while shuting down the Communication Background thread exception.", ex);
                    }
                    // With the reference cleared, a second Shutdown skips the thread part. Reset
                    // clears a shutdown signal the thread never consumed, e.g. when it had already
                    // left after an exception.
                    _commThread = null;
                    _shutdownCommThreadEvent.Reset();
                }
            }

            private void AbortAllTasks()
            {
                _tasks.AbortAllTasks();
            }

            private void StopPrioritizer()
            {
                if (_prioritizer != null)
                {
                    _prioritizer.Shutdown();
                    _prioritizer = null;
                }
            }

            /// <summary>
            /// Guards the queue operations; _isRunning is true from StartThread until Shutdown,
            /// unless the comm thread ended after an exception.
            /// </summary>
            private void TestPreconditions()
            {
                if (!_isRunning)
                {
                    throw new InvalidOperationException("Communications thread not initialized");
                }
            }

            /// <summary>
            /// When the task is accepted, the wake event lets a thread waiting for a later task, or
            /// waiting indefinitely, re-evaluate at once.
            /// </summary>
            public bool AddTask(CommunicationAgent.Task task)
            {
                TestPreconditions();

                bool status = _tasks.AddTask(task);

              
                if (status == true)
                {
                    _wakeThreadEvent.Set();
                }

                return status;
            }

            public void DeleteAllTaskToneGenerationTasks(bool InvokeCallBack)
            {
                TestPreconditions();

                _tasks.DeleteAllTaskToneGenerationTasks(InvokeCallBack);
            }

            public void ClearProgrammerFailureMode()
            {
                _tasks.ClearProgrammerFailureMode();
            }

            public void AbortTasksForCommunicationAgent(CommunicationAgent commAgent)
            {
                TestPreconditions();

                _tasks.AbortTasksForCommunicationAgent(commAgent);
            }


            /// <summary>
            /// Reads the per-side times without the running check, so it still answers after the
            /// thread has stopped.
            /// </summary>
            public bool ShouldExecutePingTask(Side side, TimeSpan span)
            {
                return _tasks.ShouldExecutePingTask(side, span);
            }

            public void ResetCommunicationTimeStamps()
            {
                _tasks.ResetCommunicationTimeStamps();
            }

            #region Thread Data Object Vars
            // This is the logical handle on the set of programmers for the specific agent
            internal string _programmerHandle;

            // This is the reference to the task executive which spawns the thread
            private TaskExecutive _taskExecutive;

            // This is the thread that does all the agent comm tasks.
            // NOTE: It is only for communicating with a single programmer
            internal Thread _commThread;

            // This event is signaled in order to wake up the task executive thread.  It should be
            // signaled any time new tasks are added and the task executive is inactive. Since the
            // task executive loop will keep running while idle, there is not need to signal new
            // tasks when active.
            internal AutoResetEvent _wakeThreadEvent = new AutoResetEvent(false);

            // This event is signaled when the task executive thread's startup sequence is complete.
            internal AutoResetEvent _commThreadStartupComplete = new AutoResetEvent(false);

            // This event is signaled to shutdown the bacground communications task executive thread.
            internal AutoResetEvent _shutdownCommThreadEvent = new AutoResetEvent(false);

            /// <summary>
            /// Signaled as the comm thread's last step, on normal and exceptional exit alike;
            /// Shutdown waits on it before joining.
            /// </summary>
            internal AutoResetEvent _commThreadExitingEvent = new AutoResetEvent(false);
            // The queued tasks of this thread
            internal TaskList _tasks;

            // Task executive is started and ready to process tasks?
            private bool _isRunning;

            // An instantiation of class used to manage the thread priority bursting model.
            internal ThreadPrioritizer _prioritizer;

            /// <summary>
            /// -1 is an infinite wait for WaitHandle.WaitAny, used when no task is queued.
            /// </summary>
            private static readonly TimeDiff timeoutDefault = TimeDiff.FromMilliseconds(-1);
            #endregion //AgentThreadVar
        }
        #endregion // AgentThread Internal Class

        #region Private TaskExecutive Code

        #region Constructor
        //Deny external contruction, Force to treat this as a singletone class
        private TaskExecutive()
        {
        }
        #endregion

        #region Private TaskExecutive Engineering Data Objects

        /// <summary>
        /// Maps each programmer handle to its AgentThread, with String.Empty for tasks that lack an
        /// agent or a handle; read and replaced only under _syncroot.
        /// </summary>
        private Dictionary<string,AgentThread> _allThreads = new Dictionary<string,AgentThread>();
       

        #endregion // Private TransctionDataObjectVars
        #endregion // Private TaskExecutive Code

        #endregion // TaskExecutive Code

        #region Public TaskExecutive Code
        #region Properties

        // Singleton creation
        public static TaskExecutive Instance
        {
            // Lazy creation under the shared static lock, so concurrent first calls get the same
            // instance.
            get
            {
                lock (_syncroot)
                {
                    if (s_instance == null)
                    {
                        s_instance = new TaskExecutive();
                    }
                    return s_instance;
                }
            }
        }

        // Get accessors for private member variables.
        public bool IsRunning
        {
            // Reflects only Startup and Shutdown calls; the private TestPreconditions below
            // performs no check, so tasks are accepted whatever this flag holds.
            get {return _isRunning;}
        }

        /// <summary>
        /// The TaskExecutive instance.  This object handles all of the scheduling
        /// and execution of tasks in the Communications Service.
        /// </summary>
        private static TaskExecutive s_instance;

        #endregion
        #endregion // TaskExecutive Code

        #region Public TaskExecutive Code
        #region Public Methods

        private bool _isRunning;

        // Starts up the task executive.
        public void Startup()
        {
            // mark the task executive as being started.
            _isRunning = true;
        }

        //Shutdsdown all the threads.
        public void Shutdown()
        {            
            // prepare to kill everything...
            lock (_syncroot)
            {
                // Each AgentThread.Shutdown blocks until its thread finishes the running task, and
                // the lock is held throughout, so AddTask and the other methods wait for the whole
                // shutdown.
                _isRunning = false;
                foreach (AgentThread thread in _allThreads.Values)
                {
                    thread.Shutdown();
                }
                // With a fresh dictionary, a later AddTask creates and starts new threads for the
                // same handles.
                _allThreads = new Dictionary<string, AgentThread>();
            }

        }
        //Add communications tasks.
        public bool AddTask(CommunicationAgent.Task task)
        {
            bool state = false;

            //protect the commAgent Dictionary
            lock (_syncroot)
            {
                TestPreconditions();

                //This will be set to empty string for the non-programmer specific 
                string progHandle = String.Empty;
                
                // Tasks without an agent, or whose agent has a null or empty handle, all go to the
                // shared non-programmer-specific thread under String.Empty.
                if (task.CommunicationAgent != null 
                    && String.IsNullOrEmpty(task.CommunicationAgent.ProgrammerHandle) == false)
                {
                    progHandle = task.CommunicationAgent.ProgrammerHandle;
                }

                AgentThread thread = null;
                if (_allThreads.ContainsKey(progHandle))
                { 
                    thread = _allThreads[progHandle]; 
                    
                }else
                {
                    thread = new AgentThread(progHandle,this);
                    _allThreads.Add(progHandle, thread);
                    // The thread is registered and started on the first task for its handle;
                    // StartThread blocks until the thread is running, with _syncroot still held.
                    thread.StartThread();
                }

                
                // Throws InvalidOperationException if this thread's loop has already ended after
                // an exception.
                state = thread.AddTask(task);
            }
            

            return state;
        }

        public void DeleteAllTaskToneGenerationTasks(bool invokeCallBack)
        {
            
            //protect the commAgent Dictionary,  
            lock (_syncroot)
            {
                TestPreconditions();

                foreach(AgentThread thread in _allThreads.Values)
                {
                    thread.DeleteAllTaskToneGenerationTasks(invokeCallBack );
                }
               
                
            }
           
        }

        /// <summary>
        /// Clears failure mode on every thread whose parsed serial number equals the argument.
        /// </summary>
        public void ClearProgrammerFailureMode(string programmerSerialNumber)
        {
            lock (_syncroot )
            {
                foreach (AgentThread thread in _allThreads.Values)
                {
                    if(thread.SerialNumber == programmerSerialNumber)
                    {
                        thread.ClearProgrammerFailureMode();
                    }
                }
            }
        }

        /// <summary>
        /// The thread is looked up first, and nothing happens when no thread serves the agent.
        /// </summary>
        public void AbortTasksForCommunicationAgent(CommunicationAgent commAgent)
        {
        	AgentThread _agentThread  = GetAgentThreadForCommAgent(commAgent);
        	if(_agentThread != null)
        	{
            	TestPreconditions();
            	_agentThread.AbortTasksForCommunicationAgent(commAgent);
			}	
        }

        /// <summary>
        /// A null agent maps to the String.Empty thread. A non-null agent is matched by exact
        /// equality between a key and its ProgrammerHandle, so an empty handle finds the
        /// String.Empty thread and a null handle finds none.
        /// </summary>
        private AgentThread GetAgentThreadForCommAgent(CommunicationAgent commAgent)
        {
            //protect the commAgent Dictionary
            lock (_syncroot)
            {
                AgentThread agentThread = null;
                if (commAgent == null && _allThreads.ContainsKey(String.Empty))
                {
                    agentThread = _allThreads[String.Empty];
                }
                else if (commAgent != null)
                {
                    foreach (KeyValuePair<string, AgentThread> t in _allThreads)
                    {
                        if (t.Key == commAgent.ProgrammerHandle)
                        {
                            agentThread = t.Value;
                            break;
                        }
                    }
                }
                return agentThread;
            }
        }

        /// <summary>
        /// Answers from the first thread whose serial number matches; when none matches it returns
        /// true, so a ping is advised when no thread exists for that programmer.
        /// </summary>
        public bool ShouldExecutePingTask(Side side, TimeSpan span, string serialNumber)
        {
            lock (_syncroot)
            {
                foreach (AgentThread thread in _allThreads.Values)
                {
                    if(thread.SerialNumber == serialNumber)
                    {
                        return thread.ShouldExecutePingTask(side, span);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Resets the per-side times on every thread, so each ping check acts as if contact was two
        /// polling intervals ago.
        /// </summary>
        public void ResetCommunicationTimeStamps()
        {
            lock (_syncroot)
            {
                foreach (AgentThread thread in _allThreads.Values)
                {
                    thread.ResetCommunicationTimeStamps();
                }
            }
        }

        private void TestPreconditions()
        {
        }
        #endregion // Public Methods

        #endregion // Public TaskExecutive Code
    }
}
