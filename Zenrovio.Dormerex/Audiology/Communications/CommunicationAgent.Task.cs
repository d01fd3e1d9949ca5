/*
 * Runs instrument communication work as asynchronous tasks and adds the agent helpers that drive
 * them. Each Task is its own IAsyncResult. In multi-threaded mode a caller queues it with
 * TaskExecutive and blocks in WaitOne; otherwise it calls Execute inline on its own thread.
 * Execute raises a Started operation event and takes optional wireless statistics, byte counts and
 * a start timestamp, then runs ExecuteBodyOnCommThread. Failures are recorded on the task and can
 * put the programmer into recovery. After that it marks the task complete, signals any waiter,
 * invokes the callback and raises a Completed or failure event, and the caller rethrows through
 * ThrowException. TaskGetInstrumentConnectionStatus is a concrete polling task, and the remaining
 * agent members cover resistive ID, failed write transactions and a single recovery-handle slot.
 */
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Instrument;

using System.Globalization;
using System.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using HardwareProgrammer;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public partial class CommunicationAgent : ICommunicationAgent, IDisposable
    {
        #region Public Members

        /// <summary>
        /// Holds at most one programmer handle that is currently in recovery.
        /// SetProgrammerInRecovery overwrites it, ClearProgrammerInRecovery empties it only for a
        /// matching handle, and Execute consults it so a second failure on the same handle does not
        /// start recovery again.
        /// </summary>
        private string recoveryProgrammerHandle { get; set;}

        /// <summary>
        /// Event args for the InstrumentAttached event
        /// </summary>
        public class InstrumentAttachedEventArgs : EventArgs
        {
            public Zenrovio.Dormerex.Audiology.Instrument.IAudiologyInstrument AttachedInstrument { get; internal set; }
            public Side ToSide { get; internal set; }

            public InstrumentAttachedEventArgs()
            {
            }
        }

        /// <summary>
        /// Task class
        /// 
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)]
        public abstract class Task : System.IAsyncResult
        {
            #region Protected Members

            /// <summary>
            /// The owning agent; the base methods use it for the instrument table, the programming
            /// service, programmer status and event raising.
            /// </summary>
            protected CommunicationAgent _commAgent;
            /// <summary>
            /// Invoked by FireCallbacks after completion with this task as the IAsyncResult
            /// argument.
            /// </summary>
            protected AsyncCallback               _asyncCallback;
            protected AsyncCallback _asyncCallbackForLastWirelessEvent;
            protected AsyncCallback _asyncCallbackForWirelessTransaction;
            protected object                      _stateObject;
            /// <summary>
            /// Cleared at the start of a non-cancelled Execute and set once the body or the abort
            /// path has finished; IsCompleted and WaitOne read it.
            /// </summary>
            protected bool                        _Completed;
            /// <summary>
            /// Either the exception caught from the body or an OperationAbortedException from
            /// Abort; a non-null value is what callers treat as failure.
            /// </summary>
            protected Exception                   _exception;
            /// <summary>
            /// Created lazily by AsyncWaitHandle and guarded by _waitHandleMutex, so a wait request
            /// and the completion signal cannot interleave.
            /// </summary>
            private WaitHandle _waitHandle;
            private object _waitHandleMutex = new object();
            /// <summary>
            /// Passed to ShouldExecutePingTask by the connection-status task; a default TimeSpan is
            /// zero.
            /// </summary>
            internal TimeSpan _pollingInterval;
            

            /// Fields used in CheckWirelessStatistics
            protected bool       _firstTaskInWirelessEvent;
            protected bool       _lastTaskInWirelessEvent;
            /// <summary>
            /// In 100-nanosecond ticks, taken only when the agent's ShouldLogForWireless is set;
            /// see the conversion in Execute.
            /// </summary>
            protected ulong      _timeStarted;
            protected ulong       _timeEnded;
            /// <summary>
            /// Overwritten by the programming service's GetCommunicationStatistics before and again
            /// after the body, so after Execute they hold the counters read after the body ran.
            /// </summary>
            protected ulong        _txBytes;
            protected ulong        _rxBytes;
            protected int        _transactionSequenceNumber;

            /// <summary>
            /// Zero means the task is not repeated. The connection-status constructors give it a
            /// poll period, and SilentCancel zeroes it.
            /// </summary>
            internal TaskExecutive.TimeDiff _repeatDuration = TaskExecutive.TimeDiff.Zero;

            protected Guid _applicationUserEventKey = Guid.Empty;
            protected bool _cancelled = false;
            /// <summary>
            /// Taken by SilentCancel so the repeat duration and the cancelled flag change together.
            /// </summary>
            protected object _CancelledLock = new object(); // lock object when modifying _cancelled variable
            protected Side _side;

            private TaskPriority _priority = TaskPriority.Normal;

            /// <summary>
            /// Set only by the constructor that takes an operation and initiator; it decides
            /// whether Execute raises Started and Completed/failed InstrumentEventArgs.
            /// </summary>
            private bool _sendOperationEvents;
            private InstrumentOperation _operation;
            private readonly InstrumentOperationInitiator _initiator;

            /// <summary>
            /// Together with a recorded exception, this makes Execute report
            /// abortWriteTasksWhenDone as true.
            /// </summary>
            public abstract bool IsWriteTask { get; }
            public abstract bool AbortOnWriteFailure { get; }

            #endregion

            #region Constructors

            [DllImport("kernel32.dll")]
            protected extern static int QueryPerformanceCounter(ref UInt64 x);

            [DllImport("kernel32.dll")]
            protected extern static int QueryPerformanceFrequency(ref UInt64 x);

            /// <summary>
            /// Side.None makes the default Pre/Post/Execute dispatch pass null for both
            /// instruments.
            /// </summary>
            public Task(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
                : this(userCallback, stateObject, commAgent, Side.None)
            {
            }

            public Task(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            {
                this._stateObject    = stateObject;
                this._asyncCallback  = userCallback;
                this._commAgent      = commAgent;
                this._side           = side;
            }

            /// <summary>
            /// The only constructor that enables operation events; the other two leave
            /// _sendOperationEvents false and _operation unset.
            /// </summary>
            public Task(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, InstrumentOperationInitiator initiator, Side side, InstrumentOperation operation)
                : this(userCallback, stateObject, commAgent, side)
            {
                this._sendOperationEvents = true;
                _operation = operation;
                _initiator = initiator;
            }

            #endregion

            #region IAsyncResult Members

            /// <summary>
            /// Chooses the kind of event AsyncWaitHandle creates. An AutoResetEvent releases a
            /// single waiter and then resets itself, while a ManualResetEvent stays set for every
            /// waiter.
            /// </summary>
            protected bool UseAutoResetEvent { get; set; }

            #region IAsyncResult Members

            public object AsyncState
            {
                get { return this._stateObject; }
            }

            /// <summary>
            /// Fixed to false; even an inline Execute on the caller's thread reports asynchronous
            /// completion.
            /// </summary>
            public bool CompletedSynchronously
            {
                get 
                {
                    return false;
                }
            }

            public bool IsCompleted
            {
                get { return this._Completed; }
            }

            /// <summary>
            /// Either event type starts signalled if the task has already completed, so a late
            /// waiter returns at once.
            /// </summary>
            public virtual WaitHandle AsyncWaitHandle
            {
                get
                {
                    // The handle is created lazily and only when someone waits. Execute sets it
                    // only if it exists by then, so one created after the task completed starts set.
                    if (_waitHandle == null)
                    {
                        if (UseAutoResetEvent)
                            _waitHandle = new AutoResetEvent(_Completed);
                        else
                            _waitHandle = new ManualResetEvent(_Completed);
                    }
                    return this._waitHandle;
                }
            }

            /// <summary>
            /// The completion check and the handle creation share the lock that Execute takes to
            /// signal. Waiting happens outside the lock so Execute can still acquire it and call
            /// Set. If the task is already complete it returns without creating a handle.
            /// </summary>
            public void WaitOne()
            {
                WaitHandle wh = null;
                lock (_waitHandleMutex)
                {
                    if (!IsCompleted)
                        wh = AsyncWaitHandle;
                }
                if (wh != null)
                    wh.WaitOne();
            }

            #endregion

            #endregion

            internal TaskPriority Priority
            {
                get
                {
                    return _priority;
                }
                set
                {
                    _priority = value;
                }
            }

            internal TaskExecutive.TimeDiff RepeatDuration
            {
                get
                {
                    return _repeatDuration;
                }
            }

            /// <summary>
            /// The side decides which instruments the default PreProcess, ExecuteBody and
            /// PostProcess dispatch resolves. Right and Left select one instrument, Both selects
            /// two, and any other value selects none.
            /// </summary>
            public Side Side
            {
                get { return _side; }
                set { _side = value; }
            }

            public InstrumentOperationInitiator Initiator
            {
                get { return _initiator; }
            }

            /// <summary>
            /// Determines if operation should be aborted on programmer failure
            /// </summary>
            public virtual bool AbortOnProgrammerFailure { get { return true; } }
            
            /// <summary>
            /// Accessor to the Exception member variable. If this is not null then the task had an error during execution.
            /// </summary>
            public Exception Exception
            {
                get { return _exception; }
            }

            public CommunicationAgent CommunicationAgent
            {
                get { return _commAgent; }
            }

            public Guid ApplicationUserEventKey
            {
                get { return _applicationUserEventKey; }
            }

            public virtual bool ShouldGatherWirelessStatistics { get { return false; } }
            
			/// <summary>
			/// ApplicationUserEventKey != Guid.Empty means that log file is enabled
			/// </summary>
			public bool CanGatherWirelessStatistics { get { return ShouldGatherWirelessStatistics && ApplicationUserEventKey != Guid.Empty; } }
            /// <summary>
            /// Stored in 100-nanosecond units whichever clock Execute uses, so TimeEnded minus
            /// TimeStarted gives the body's duration in those units.
            /// </summary>
            public ulong       TimeStarted                  
            { 
                get { return _timeStarted; }
                set { _timeStarted= value; }
            }
            public ulong       TimeEnded                    
            { 
                get { return _timeEnded; }
                set { _timeEnded = value; }
            }

            public int TransactionSequenceNumber 
            { 
                get { return _transactionSequenceNumber; }
                set {_transactionSequenceNumber =value;}
            }



            public bool IsFirstTaskInWirelessEvent
            {
                get { return _firstTaskInWirelessEvent; }
                set { _firstTaskInWirelessEvent = value; }
            }

            public bool IsLastTaskInWirelessEvent
            {
                get { return _lastTaskInWirelessEvent; }
                set { _lastTaskInWirelessEvent = value; }
            }

            public ulong TxBytes
            {
                get { return _txBytes; }
            }

            public ulong RxBytes
            {
                get { return _rxBytes; }
            }

            /// <summary>
            /// Rethrows the stored failure as a new exception of the same runtime type, with the
            /// original as InnerException, so the caller gets a fresh throw site while the original
            /// stack trace is kept. The constructor arguments are chosen by type: Message, server
            /// type, error and inner for RemoteProgrammerException; side, message and inner for
            /// other CommunicationsException types; message and both side exceptions for
            /// DualRealEarMeasurementException; otherwise message and inner. If the type has no
            /// matching constructor, Activator throws and an InvalidOperationException wrapping the
            /// original is thrown instead. With no stored exception it returns without throwing.
            /// </summary>
            public void ThrowException()
            {
                if (_exception == null)
                {
                    return;
                }
                Exception exception2Throw;

                try
                {
                    if (_exception is CommunicationsException)
                    {
                        object[] arglist;

                        if (_exception is RemoteProgrammerException)
                        {
                            RemoteProgrammerServerType serverType = (_exception as RemoteProgrammerException).ServerType;
                            RemoteProgrammerError remoteProgrammerError = (_exception as RemoteProgrammerException).RemoteProgrammerError;

                            arglist = new object[]
                            {
                                _exception.Message,
                                serverType,
                                remoteProgrammerError,
                                _exception
                            };

                        }
                        else
                        {
                            Side side = (_exception as CommunicationsException).Side;

                            arglist = new object[]
                            {
                                side,
                                _exception.Message,
                                _exception
                            };
                        }
                        // Activator picks the public constructor whose parameters match the
                        // runtime types in arglist; the order here must match that constructor's
                        // signature.
                        exception2Throw = (Exception)Activator.CreateInstance(_exception.GetType(), arglist);
                    }
                    else if (_exception is DualRealEarMeasurementException)
                    {
                        var leftException = (_exception as DualRealEarMeasurementException).LeftException;
                        var rightException = (_exception as DualRealEarMeasurementException).RightException;

                        object[] arglist = new object[]
                            {
                                _exception.Message,
                                leftException,
                                rightException,
                                _exception
                            };
                        exception2Throw = (Exception)Activator.CreateInstance(_exception.GetType(), arglist);


                    }
                    else
                    {
                        object[] arglist = new object[]
                        {
                            _exception.Message,
                            _exception
                        };

                        exception2Throw = (Exception)Activator.CreateInstance(_exception.GetType(), arglist);
                    }
                }
                catch (Exception)
                {
                    // Falls back here whenever the same-type rebuild fails, for example when the
                    // type lacks a constructor with these arguments.
                    exception2Throw = new InvalidOperationException(_exception.Message, _exception);
                }
                throw exception2Throw;
            }

            /// <summary>
            /// Runs the task normally (not as an abort) and reports through the out parameter
            /// whether queued write tasks should be abandoned.
            /// </summary>
            public virtual void Execute(out bool abortWriteTasksWhenDone)
            {
                Execute(false, out abortWriteTasksWhenDone);
            }
            /// <summary>
            /// public interface to Execute(out bool abortWriteTasksWhenDone) for inline execution
            /// </summary>
            public virtual void Execute()
            {
                // Inline execution is refused for multi-threaded agents, which instead queue tasks
                // with TaskExecutive and wait, as GetResistiveIDResults does.
                if (this._commAgent.IsMultiThreaded)
                {
                    throw new InvalidOperationException("Task.Execute() cannot be called from Multi-Threaded Communication Agent");
                }
                bool abortWriteTasksWhenDone;
                this.Execute(out abortWriteTasksWhenDone);
            }

            /// <summary>
            /// The PreProcess method can be implemented to some task-specific logic. 
            /// This method will execute as such:
            /// 1: PreProcess on Main Thread
            /// 2: ExecuteBody on Communications Thread
            /// 3: PostProcess on Main Thread
            /// Specifically, look at any task that inherits from TaskSetInstrumentDefinition for an example. (Note: That task executes the below code with some additional task-specific code)
            /// <code>
            /// public override void PreProcess: 
            ///{
            ///    Instrument rightInstrument = null;
            ///    Instrument leftInstrument = null;
            ///    // determine the correct instrument based on the side
            ///    if (this.Side == Side.Both || this.Side == Side.Right)
            ///    {
            ///        rightInstrument = this.CommunicationAgent._instruments[Side.Right];
            ///    }
            ///    if (this.Side == Side.Both || this.Side == Side.Left)
            ///    {
            ///        leftInstrument = this.CommunicationAgent._instruments[Side.Left];
            ///    }

            ///    // pass it down
            ///    PreProcessOnMainThread(rightInstrument, leftInstrument);
            ///}
            ///</code>
            ///
            /// </summary>

            public virtual void PreProcessOnMainThread()
            {
                Instrument rightInstrument = null;
                Instrument leftInstrument = null;
                // determine the correct instrument based on the side
                if (this.Side == Side.Both || this.Side == Side.Right)
                {
                    rightInstrument = this.CommunicationAgent._instruments[Side.Right];
                }
                if (this.Side == Side.Both || this.Side == Side.Left)
                {
                    leftInstrument = this.CommunicationAgent._instruments[Side.Left];
                }

                // pass it down
                PreProcessOnMainThread(rightInstrument, leftInstrument);
            }

            internal virtual void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
            {
            }

            /// <summary>
            /// Like the pre-process step, but it passes HIA instrument handles and an initialized
            /// programming service to the protected overload, which is empty in the base class. It
            /// reaches into the instrument table for every selected side, so a selected side needs
            /// an entry there.
            /// </summary>
            public virtual void ExecuteBodyOnCommThread()
            {
                IAudiologyInstrumentHandle iHandleRight = null;
                IAudiologyInstrumentHandle iHandleLeft = null;
                // determine the correct instrument based on the side
                if (this.Side == Side.Both || this.Side == Side.Right)
                {
                    iHandleRight = this.CommunicationAgent._instruments[Side.Right].HiaAudiologyInstrumentHandle;
                }
                if (this.Side == Side.Both || this.Side == Side.Left)
                {
                    iHandleLeft = this.CommunicationAgent._instruments[Side.Left].HiaAudiologyInstrumentHandle;
                }

                // pass it down
                ExecuteBodyOnCommThread(
                    this.CommunicationAgent.GetInitializedProgrammingService(),
                    iHandleRight,
                    iHandleLeft);
            }

            protected virtual void ExecuteBodyOnCommThread(
                IProgrammingService programmingService,
                IAudiologyInstrumentHandle rightInstrumentHandle,
                IAudiologyInstrumentHandle leftInstrumentHandle)
            {
            }

            /// <summary>
            /// Mirror of PreProcessOnMainThread, run after the body; the base overload does
            /// nothing.
            /// </summary>
            public virtual void PostProcessOnMainThread()
            {
                Instrument rightInstrument = null;
                Instrument leftInstrument = null;
                // determine the correct instrument based on the side
                if (this.Side == Side.Both || this.Side == Side.Right)
                {
                    rightInstrument = this.CommunicationAgent._instruments[Side.Right];
                }
                if (this.Side == Side.Both || this.Side == Side.Left)
                {
                    leftInstrument = this.CommunicationAgent._instruments[Side.Left];
                }

                // pass it down
                PostProcessOnMainThread(rightInstrument, leftInstrument);
            }

            internal virtual void PostProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
            {
            }

            /// <summary>
            /// Completes the task without running its body. The task ends with an
            /// OperationAbortedException unless the agent is shutting down, and callbacks and
            /// operation events still fire.
            /// </summary>
            public void Abort()
            {
                bool abortWriteTasksWhenDone;
                Execute(true, out abortWriteTasksWhenDone);
            }

            /// <summary>
            /// Allows you to cancel the task. The task will wake up at it's next polling interval 
            /// to realize it has been cancelled and exit. This is useful for things like repeating 
            /// tasks (pings or polling for instrument attach) where polling for a cancel after Abort
            /// could cause the code to wait for the time of a polling event.
            /// </summary>
            public void SilentCancel()
            {
                lock (_CancelledLock)
                {
                    _repeatDuration = TaskExecutive.TimeDiff.Zero;  // if this is a repeating task, have it stop repeating
                    _cancelled = true;
                }
            }

            /// <summary>
            /// Shared body of Run and Abort. The order matters: Started event, then optional
            /// statistics and timestamps, then the body, then failure handling. After that it sets
            /// the completion flag, signals, invokes callbacks, raises the final operation event
            /// and computes the write-abort result. Exceptions from the body are captured rather
            /// than propagated, so callers inspect Exception.
            /// </summary>
            private void Execute(bool abortOperation, out bool abortWriteTasksWhenDone)
            {
                abortWriteTasksWhenDone = false;
                // A cancelled task leaves abortWriteTasksWhenDone false and skips every later
                // step, including completion and callbacks.
                if (_cancelled)
                {
                    return;
                }
                _Completed = false;
                if (abortOperation == false)
                {
                    if (_sendOperationEvents)
                    {
                        InstrumentEventArgs instrumentEventArgs = new InstrumentEventArgs(_operation, InstrumentOperationEvent.Started, _initiator, _side);

                        try
                        {
                            _commAgent.OnInstrumentEvent(instrumentEventArgs);
                        }
                        catch
                        {
                            BasicLogManager.GetLogger(GetType()).SwallowedExceptionDebug(1, ""); //don't let exception in event handler(s) disrupt other processing, very fatal (unexpected exception causes shutdown)
                        }
                    }

                    try
                    {
                        // Takes one wireless snapshot only at the start of a wireless event: on
                        // the first task, with a wireless programmer, and not during shutdown.
                        // Failures are logged and never stop the body from running.
                        if (ShouldGatherWirelessStatistics)
                        {
                            try
                            {
                                if (IsFirstTaskInWirelessEvent && _commAgent.IsProgrammerWireless() && !this.CommunicationAgent.ShutdownInProgress)
                                {
                                    try
                                    {
                                        CommunicationAgent.InitialWirelessInfo = GetWirelessStatistics();
                                    }
                                    catch (Exception ex)
                                    {
                                        BasicLogManager.GetLogger(GetType()).SwallowedExceptionDebug(1, ex.ToString());
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                _commAgent.LogErrorEntry("Failed to gather wireless statistics! - {0}", ex);
                            }
                        }

                        IProgrammingService currentProgrammingService = null;

                        if (CommunicationAgent != null && CommunicationAgent.ShouldLogForWireless)
                        {
                            currentProgrammingService = this.CommunicationAgent.GetCurrentProgrammingService();

                            if (currentProgrammingService != null && currentProgrammingService.IsOpen)
                            {
                                currentProgrammingService.GetCommunicationStatistics(out _txBytes, out _rxBytes, true);
                            }

                            // Converts the Stopwatch count to 100-nanosecond ticks by multiplying
                            // by 10,000,000 and dividing by the frequency. For example, a
                            // timestamp of 3,000,000 at 3,000,000 counts per second becomes
                            // 10,000,000 ticks, one second. The fallback DateTime ticks are
                            // already in those units.
                            if (Stopwatch.IsHighResolution)
                            {
                                TimeStarted = Convert.ToUInt64(Stopwatch.GetTimestamp() * 10000000.0 / Stopwatch.Frequency);
                            }
                            else
                            {
                                TimeStarted = Convert.ToUInt64(DateTime.Now.Ticks);
                            }
                        }

                        try
                        {
                            ExecuteBodyOnCommThread();
                        }
                        finally
                        {
                            if (CommunicationAgent != null && CommunicationAgent.ShouldLogForWireless)
                            {
                                if (Stopwatch.IsHighResolution)
                                {
                                    TimeEnded = Convert.ToUInt64(Stopwatch.GetTimestamp() * 10000000.0 / Stopwatch.Frequency);
                                }
                                else
                                {
                                    TimeEnded = Convert.ToUInt64(DateTime.Now.Ticks);
                                }

                                if (currentProgrammingService != null)
                                {
                                    currentProgrammingService.GetCommunicationStatistics(out _txBytes, out _rxBytes, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // From here on the failure is only recorded and classified; nothing is
                        // rethrown out of Execute.
                        _exception = ex;

                        bool isThisRecoveryTask = this is TaskProgrammerRecovery;
                        bool exceptionIndicatesFailureMode = IsProgrammerInFailureMode(ex);
                        bool programmerInRecovery = CommunicationAgent.IsProgrammerInRecovery(CommunicationAgent.ProgrammerHandle);

                        // A missing programmer only sets Error status. The recovery path needs a
                        // failure-mode exception, a task that is not itself
                        // TaskProgrammerRecovery, and a programmer handle not already in recovery.
                        // That path marks the handle, sets Error, marks both instruments
                        // NotConnected and raises one ProgrammerFailure event. Remote exceptions
                        // are reported as Remote with their error code, everything else as Local
                        // with Unknown.
                        if(ex is ProgrammerNotInstalledException)
                            CommunicationAgent.SetProgrammerStatusIfNecessary(ProgrammerStatus.Error, ex);
                        else if (exceptionIndicatesFailureMode && !isThisRecoveryTask && !programmerInRecovery)
                        {
                            CommunicationAgent.SetProgrammerInRecovery(CommunicationAgent.ProgrammerHandle);

                            CommunicationAgent.SetProgrammerStatusIfNecessary(ProgrammerStatus.Error, ex);

                            Instrument rightInstrument = CommunicationAgent._instruments[Side.Right];
                            Instrument leftInstrument = CommunicationAgent._instruments[Side.Left];
                            if (rightInstrument != null)
                            {
                                rightInstrument.ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                            }
                            if (leftInstrument != null)
                            {
                                leftInstrument.ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                            }

                            ProgrammerFailureType remoteOrLocalFailure = ProgrammerFailureType.Local;
                            RemoteProgrammerError remoteReason = RemoteProgrammerError.Unknown;
                            if (ex is RemoteProgrammerException)
                            {
                                remoteOrLocalFailure = ProgrammerFailureType.Remote;
                                remoteReason = ((RemoteProgrammerException)ex).RemoteProgrammerError;
                            }

                            _commAgent.OnProgrammerFailureEvent(new ProgrammerFailureEventArgs(ex.Message, remoteOrLocalFailure, remoteReason, ex));
                        }

                        // For a wireless programmer, a protocol failure on a single side flags
                        // only that instrument to force a disconnect; Both or None on the
                        // exception changes nothing.
                        if (ex is ProtocolException && !CommunicationAgent.ShouldTreatRecoveryAsConnected && CommunicationAgent.IsProgrammerWireless())
                        {
                            Side exSide = (ex as ProtocolException).Side;
                            if (Side.Right == exSide || Side.Left == exSide)
                            {
                                CommunicationAgent._instruments[exSide].ForceDisconnectOnWirelessIfProtocolException = true;
                            }
                        }
                    }
                }
                else
                {
                    // During shutdown the aborted task completes with no exception, so it is
                    // reported as a normal completion.
                    if (!_commAgent.ShutdownInProgress)
                    {
                        _exception = new OperationAbortedException("The operation was aborted");
                    }                    
                }
                // Completion is set before signalling. A WaitOne that runs later sees it and skips
                // waiting, and one that already holds the handle is released by Set.
                this._Completed = true;
                lock (_waitHandleMutex)
                {
                    if (_waitHandle != null)
                    {
                        if (_waitHandle is ManualResetEvent)
                        {
                            (_waitHandle as ManualResetEvent).Set();
                        }
                        else if (_waitHandle is AutoResetEvent)
                        {
                            (_waitHandle as AutoResetEvent).Set();
                        }

                        else
                        {
                            throw new InvalidOperationException("Unsupported WaitHandle type used in Task object.");
                        }
                    }
                }

                // Once cleared, any later AsyncWaitHandle access creates a new handle that starts
                // signalled, because _Completed is already true.
                _waitHandle = null;

                // Callbacks are queued before the Completed operation event is raised.
                FireCallbacks();

                if (_sendOperationEvents)
                {
                    InstrumentEventArgs instrumentEventArgs;

                    // A failed or aborted task raises the exception-carrying form of the event
                    // instead of Completed.
                    if (_exception == null)
                    {
                        instrumentEventArgs = new InstrumentEventArgs(_operation, InstrumentOperationEvent.Completed, _initiator, _side);
                    }
                    else
                    {
                        instrumentEventArgs = new InstrumentEventArgs(_operation, _initiator, _side, _exception);
                    }

                    try
                    {
                        _commAgent.OnInstrumentEvent(instrumentEventArgs);
                    }
                    catch (Exception ex)
                    {
                        BasicLogManager.GetLogger(GetType()).Info("Exception:", ex); //don't let exception in event handler(s) disrupt other processing, very fatal (unexpected exception causes shutdown)
                    }
                }

                // Only a failed normal run of a write task asks the caller to abandon pending
                // writes; an abort never does.
                if (!abortOperation && IsWriteTask && _exception != null)
                {
                    abortWriteTasksWhenDone = true;
                }
            }

            /// <summary>
            /// Returns true for ProgrammerNotRespondingException, RemoteProgrammerException and
            /// their subclasses, and false for null and any other exception.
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
                if (ex is RemoteProgrammerException)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Creates a Text element for an XML document by using XmlDocument.CreateTextNode
            /// Adds the element with text to the provided parent node.
            /// </summary>
            /// <param name="doc">The document node that the new text element will be rooted within</param>
            /// <param name="parentNode">The node that the new element will be a child of.</param>
            /// <param name="elementName">The name of this element</param>
            /// <param name="elementText">The text data to be added as a child DOM element</param>
            private void CreateTextElement(XmlDocument doc, XmlNode parentNode, string elementName, string elementText)
            {
                XmlElement newElement = doc.CreateElement(elementName);
                XmlText newText = doc.CreateTextNode(elementText);
                parentNode.AppendChild(newElement);
                newElement.AppendChild(newText);
            }



            /// <summary>
            /// Grab the wireless and battery level statistics. 
            /// The XML will be broken into sections<p>
            /// 1. AidLevels - TaskGetWirelessAidLevels <p>
            /// 2. IProgrammingService.GetWirelessAidStatistics() <p>
            /// 3. IProgrammingService.GetWirelessProgrammerStatistics() <p>
            /// 4. IProgrammingService.GetWirelessProgrammerChannelData() <p>
            /// </summary>
            /// <returns>A single XML doc containing the sections above</returns>
            private XmlDocument GetWirelessStatistics()
            {
                XmlDocument itemDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = itemDoc.CreateXmlDeclaration("1.0", "utf-8", null);

                XmlElement wirelessNode = itemDoc.CreateElement("WirelessStatistics");
                itemDoc.InsertBefore(xmldecl, itemDoc.DocumentElement);
                itemDoc.AppendChild(wirelessNode);

                CreateTextElement(itemDoc, wirelessNode, "ApplicationUserEventKey", ApplicationUserEventKey.ToString());

                IProgrammingService currentProgrammingService
                    = this.CommunicationAgent.GetInitializedProgrammingService();

                bool instrumentConnected = currentProgrammingService.IsInstrumentConnected(this.Side);

                if (instrumentConnected)
                {
                    TaskGetWirelessAidLevels levelTask = new TaskGetWirelessAidLevels(null, null, this.CommunicationAgent, this.Side);
                    levelTask.ExecuteBodyOnCommThread();

                    WirelessAidLevels levels = levelTask.GetLevels();

                    XmlNode aidLevelsNode = itemDoc.CreateElement("AidLevels");
                    wirelessNode.AppendChild(aidLevelsNode);
                    CreateTextElement(itemDoc, aidLevelsNode, "BatteryLevel", levels.BatteryLevel.ToString(CultureInfo.InvariantCulture));
                    CreateTextElement(itemDoc, aidLevelsNode, "BatteryPercent", levels.BatteryPercent.ToString(CultureInfo.InvariantCulture));
                    CreateTextElement(itemDoc, aidLevelsNode, "SignalLevel", levels.SignalLevel.ToString(CultureInfo.InvariantCulture));
                    CreateTextElement(itemDoc, aidLevelsNode, "NoiseLevel", levels.NoiseLevel.ToString(CultureInfo.InvariantCulture));
                    CreateTextElement(itemDoc, aidLevelsNode, "WirelessChannel", levels.WirelessChannel.ToString(CultureInfo.InvariantCulture));

                    HIAInstrument instrument = this.CommunicationAgent._instruments[Side].AudiologyInstrument as HIAInstrument;

                    XmlDocument aidXmlStats = currentProgrammingService.GetWirelessAidStatistics(
                        this.CommunicationAgent._instruments[Side].HiaAudiologyInstrumentHandle,
                        this.CommunicationAgent._instruments[Side].AudiologyInstrument,
                        instrument.InstrumentAddress);

                    // Only top-level elements are copied, which drops declarations, comments and
                    // whitespace. ImportNode with deep=true is needed because nodes from another
                    // XmlDocument cannot be appended here directly.
                    foreach (XmlNode curParentNode in aidXmlStats.ChildNodes)
                    {
                        if (curParentNode.NodeType != XmlNodeType.Element) continue;

                        wirelessNode.AppendChild(itemDoc.ImportNode(curParentNode, true));
                    }

                    XmlDocument programmerStats = currentProgrammingService.GetWirelessProgrammerStatistics();

                    foreach (XmlNode curParentNode in programmerStats.ChildNodes)
                    {
                        if (curParentNode.NodeType != XmlNodeType.Element) continue;

                        wirelessNode.AppendChild(itemDoc.ImportNode(curParentNode, true));
                    }

                    XmlDocument programmerChannelData = currentProgrammingService.GetWirelessProgrammerChannelData();

                    foreach (XmlNode curParentNode in programmerChannelData.ChildNodes)
                    {
                        if (curParentNode.NodeType != XmlNodeType.Element) continue;

                        wirelessNode.AppendChild(itemDoc.ImportNode(curParentNode, true));
                    }
                }

                return itemDoc;
            }

            /// <summary>
            /// BeginInvoke queues the callback asynchronously and returns without waiting, so the
            /// callback runs after Execute has moved on. Only exceptions thrown while queuing are
            /// caught here.
            /// </summary>
            protected virtual void FireCallbacks()
            {
                if (_asyncCallback != null)
                {
                    try
                    {
                        _asyncCallback.BeginInvoke(this, null, null);
                    }
                    catch
                    {
                        BasicLogManager.GetLogger(GetType()).SwallowedExceptionDebug(1, ""); //don't let exception in event handler(s) disrupt other processing, very fatal (unexpected exception causes shutdown)
                    }
                }
            }

            internal void LogWirelessStatisticsTransaction(IAsyncResult ar)
            {
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public class TaskGetInstrumentConnectionStatus : Task
        {
            private Dictionary<Side, InstrumentConnectionStatus> _statusDictionary;
            /// <summary>
            /// Null unless a constructor with appId was used; it is passed through to
            /// TaskImplGetInstrumentConnection.
            /// </summary>
            private Nullable<int> _appId;

            public TaskGetInstrumentConnectionStatus(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, TimeSpan pollingInterval = default(TimeSpan))
                : base(userCallback, stateObject, commAgent, side)
            {
                _pollingInterval = pollingInterval;
            }

            /// <summary>
            /// The poll period becomes the repeat duration in milliseconds; for example, two
            /// seconds gives 2000. Chaining through the four-argument constructor sets the interval
            /// to its default first, and the next lines overwrite it.
            /// </summary>
            public TaskGetInstrumentConnectionStatus(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, TimeSpan pollFrequency, TimeSpan pollingInterval = default(TimeSpan))
                : this(userCallback, stateObject, commAgent, side)
            {
                _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(pollFrequency.TotalMilliseconds);
                _pollingInterval = pollingInterval;
            }

            public TaskGetInstrumentConnectionStatus(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, int appId, TimeSpan pollingInterval = default(TimeSpan))
                : base(userCallback, stateObject, commAgent, side)
            {
                _appId = appId;
                _pollingInterval = pollingInterval;
            }

            public TaskGetInstrumentConnectionStatus(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, int appId, TimeSpan pollFrequency, TimeSpan pollingInterval = default(TimeSpan))
                : this(userCallback, stateObject, commAgent, side)
            {
                _appId = appId;
                _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(pollFrequency.TotalMilliseconds);
                _pollingInterval = pollingInterval;
            }

            public override bool IsWriteTask { get { return false; } }
            public override bool AbortOnWriteFailure { get { return false; } }

            public System.Collections.Generic.Dictionary<Side, InstrumentConnectionStatus> StatusDictionary { get { return _statusDictionary; } }

            /// <summary>
            /// Rebuilds the dictionary on every run, so a repeating task never carries entries
            /// over. If ShouldExecutePingTask declines, both requested sides are reported Connected
            /// without contacting them. With the programmer Connected, a single side is queried
            /// alone and any other Side value queries both. Otherwise both instruments are set
            /// NotConnected and both sides are reported, whatever side was requested.
            /// </summary>
            public override void ExecuteBodyOnCommThread()
            {
                _statusDictionary = new Dictionary<Side, InstrumentConnectionStatus>();

                if (CommunicationAgent.ShouldExecutePingTask(this.Side, _pollingInterval))
                {
                    Instrument rightInstrument = this.CommunicationAgent._instruments[Side.Right];
                    Instrument leftInstrument = this.CommunicationAgent._instruments[Side.Left];

                    if (this.CommunicationAgent._lastProgrammerStatus == ProgrammerStatus.Connected)
                    {
                        // For example, Side.Left gives one entry, while Side.Both or Side.None
                        // gives Right and Left entries.
                        if (Side.Left == Side || Side.Right == Side)
                        {
                            _statusDictionary.Add(Side, CommunicationAgent.TaskImplGetInstrumentConnection(Side, _appId));
                        }
                        else
                        {
                            _statusDictionary.Add(Side.Right, CommunicationAgent.TaskImplGetInstrumentConnection(Side.Right, _appId));
                            _statusDictionary.Add(Side.Left, CommunicationAgent.TaskImplGetInstrumentConnection(Side.Left, _appId));
                        }
                    }
                    else
                    {
                        rightInstrument.ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                        leftInstrument.ConnectionStatus = InstrumentConnectionStatus.NotConnected;

                        _statusDictionary.Add(Side.Left, InstrumentConnectionStatus.NotConnected);
                        _statusDictionary.Add(Side.Right, InstrumentConnectionStatus.NotConnected);
                    }
                }
                else
                {
                    CommunicationAgent.m_log.Info("TaskGetInstrumentConnectionStatus: skipping ping task due to polling interval");
                    
                    if (Side.Left == Side || Side.Right == Side)
                    {
                        _statusDictionary.Add(Side, InstrumentConnectionStatus.Connected);
                    }
                    else
                    {
                        _statusDictionary.Add(Side.Right, InstrumentConnectionStatus.Connected);
                        _statusDictionary.Add(Side.Left, InstrumentConnectionStatus.Connected);
                    }
                }
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// One logger shared by every agent instance; TaskGetInstrumentConnectionStatus also writes
        /// through it.
        /// </summary>
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(CommunicationAgent));

        /// <summary>
        /// Created once when the type is initialized and shared by all agents through
        /// GetProgrammerDetector.
        /// </summary>
        private static IProgrammerDetector _programmerDetector = ProgrammerDetectorFactory.Create();

        [System.Reflection.Obfuscation(Exclude = true)]
        internal partial class TaskBrand : CommunicationAgent.Task
        {
            private Zenrovio.Dormerex.Audiology.Instrument.IAudiologyIdentityMda _audiologyIdentityMda;
            private Zenrovio.Dormerex.Audiology.Instrument.IFittingMda _fittingMda;
            private bool _MdasOnly;
            private Engineering.Instrument.IEngineeringIdentityMda _engineeringIdentityMda;
        }

        #endregion

        /// <summary>
        /// Uses the transaction's side to find the instrument and its HIA handle, then asks the
        /// firmware-definition support to restore the instrument state. It does nothing when no
        /// programming service is returned or the instrument has no firmware-definition support.
        /// </summary>
        public void ProcessFailedTransaction(IInstrumentWriteTransaction writeTransaction)
        {
            IProgrammingService iProgrammingService = GetInitializedProgrammingService();

            if (iProgrammingService != null)
            {
                Side tmpArSide = writeTransaction.Instructions.Side;
                var iHandle = _instruments[tmpArSide].HiaAudiologyInstrumentHandle;

                if (_instruments[tmpArSide].FirmwareDefinitionSupport != null)
                {
                    _instruments[tmpArSide].FirmwareDefinitionSupport.RestoreInstrumentStateGivenFailedTransaction(iHandle, writeTransaction);
                }
            }
        }

        /// <summary>
        /// Shaped as an AsyncCallback. It accepts only a TaskWriteTransaction result and throws
        /// ArgumentException for any other IAsyncResult.
        /// </summary>
        private void ProcessFailedTransactionCallback(IAsyncResult ar)
        {
            TaskWriteTransaction writeTransactionTask = ar as TaskWriteTransaction;
            if (writeTransactionTask == null)
            {
                //bailout
                throw new ArgumentException("Invalid IAsyncResult argument for TaskWriteTransaction");
            }

            ProcessFailedTransaction(writeTransactionTask.Transaction);
        }

        /// <summary>
        /// Test the preconditions for all service objects to be instantiate.
        /// </summary>
        protected internal static void TestServicePreconditions()
        {
            
        }

        /// <summary>
        /// Tests to make certain the programming service is instantiated or if the
        /// programming service should be instantiated.
        /// </summary>
        protected internal void TestPreconditions()
        {
                TestPreconditions(IsMultiThreaded);
        }

        /// <summary>
        /// Test the preconditions to make certain the programming service is instantiated or if the
        /// programming service should be instantiated. 
        /// </summary>
        /// <param name="comServiceRequired">This flag determines if the com object should be created.</param>
        protected internal void TestPreconditions(bool comServiceRequired)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name, "Agent is disposed. ProgrammerHandle: \"" + ProgrammerHandle + "\"");
            }
           
            if (comServiceRequired)
            {
                TestServicePreconditions();
            }
        }

        /// <summary>
        /// Guard for members that make sense only when the agent queues work to TaskExecutive.
        /// </summary>
        protected internal void TestMultiThreadedImplementation()
        {
            if (!IsMultiThreaded)
                throw new InvalidOperationException("Method cannot be executed because CommunicationAgent was not created in multi-threaded state..");
        }

        protected internal static IProgrammerDetector GetProgrammerDetector()
        {
            return _programmerDetector;
        }

        /// <summary>
        /// Returns null when the input is null, empty or lacks the first token; otherwise every
        /// occurrence of that token is replaced by the second. The reverse method below instead
        /// returns its input unchanged when there is nothing to replace.
        /// </summary>
        public static string CovertHiProProgrammerHandle(string programmerHandle)
        {
            string ret = null;
            if (!string.IsNullOrEmpty(programmerHandle) && programmerHandle.Contains("HIPRO"))
            {
                ret = programmerHandle.Replace("HIPRO", "TurboHiPro");

            }
            return ret;
        }

        public static string CovertTurboHiProProgrammerHandle(string turboProgrammerHandle)
        {
            string ret = turboProgrammerHandle;
            if (!string.IsNullOrEmpty(turboProgrammerHandle) && turboProgrammerHandle.Contains("TurboHiPro"))
            {
                ret = turboProgrammerHandle.Replace("TurboHiPro", "HIPRO");
            }
            return ret;
        }

        /// <summary>
        /// Performs a Resistive ID operation on the specified instrument.
        /// </summary>
        /// <param name="side">Determines Instrument to apply the operation: Side.Left, Side.Right.</param>
        ///
        /// <returns>The resistive ID results.</returns>
        public Tasks.ResistiveIDResults GetResistiveIDResults(Side side, Tasks.ResistiveIDCatalog ridCatalog)
        {
            TestPreconditions(IsMultiThreaded);
            TaskGetResistiveID task = new TaskGetResistiveID(null, null, this, side, ridCatalog);

            bool taskAdded = true;
            Tasks.ResistiveIDResults rid = null;

            if (IsMultiThreaded)
            {
                taskAdded = TaskExecutive.Instance.AddTask(task);

                if (taskAdded)
                {
                    task.WaitOne();
                }
            }
            else
            {
                bool abortOperations;
                task.Execute(out abortOperations);
            }

            if (taskAdded)
            {
                if (task.Exception != null)
                {
                    task.ThrowException();
                }
                rid = task.ResistiveIDResults;
            }

            return rid;
        }

        /// <summary>
        /// Directs the hearing aid to start its process for measuring resistive ID resistance values
        /// </summary>
        /// <param name="side">Determines Instrument to apply the operation: Side.Left, Side.Right or Side.Both.</param>
        public void StartResistiveIDProcess(Side side)
        {
            TestPreconditions(IsMultiThreaded);
            TaskStartResistiveID task = new TaskStartResistiveID(null, null, this, side);

        
            bool taskAdded = true;
            if (IsMultiThreaded)
            {
                taskAdded = TaskExecutive.Instance.AddTask(task);

                if (taskAdded)
                {
                    task.WaitOne();
                }
            }
            else
            {
                bool abortOperations;
                task.Execute(out abortOperations);
            }
            if (taskAdded)
            {
                if (task.Exception != null)
                {
                    task.ThrowException();
                }
            }
        }

        /// <summary>
        /// Compares by string equality against the single stored handle, so only the handle most
        /// recently set reports recovery.
        /// </summary>
        public bool IsProgrammerInRecovery(string programmerHandle)
        {
            return (recoveryProgrammerHandle == programmerHandle);
        }

        public void SetProgrammerInRecovery(string programmerHandle)
        {
            recoveryProgrammerHandle = programmerHandle;
        }

        /// <summary>
        /// Only the handle that is in recovery can clear it; any other handle leaves the slot
        /// untouched.
        /// </summary>
        public void ClearProgrammerInRecovery(string programmerHandle)
        {
            if (programmerHandle == recoveryProgrammerHandle)
            {
                recoveryProgrammerHandle = String.Empty;
            }
        }
    }
}
