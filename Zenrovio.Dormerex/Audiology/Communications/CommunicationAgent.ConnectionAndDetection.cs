/*
 * Exposes the wireless-programmer, instrument-connection, programmer-detection, identify,
 * manufacturer-change and service-close operations of the agent, mostly as Begin/End/synchronous
 * triplets. Each Begin method checks preconditions, builds a task object that is also the returned
 * IAsyncResult, and either queues it on the shared TaskExecutive or, on single-threaded paths,
 * runs it inline. The matching End method casts the IAsyncResult back to the same task type,
 * cancels it if it repeats or else waits for it, rethrows any exception the task captured, and
 * reads the task's result property. The synchronous forms call Begin then End.
 * TaskImplGetInstrumentConnection works out a side's connection status from the programming
 * service and stores it on _instruments[side], which GetLastInstrumentConnectionStatus and
 * GetCurrentInstrumentConnectionStatus then read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public partial class CommunicationAgent : ICommunicationAgent, IDisposable
    {
        #region public methods

        #region Get Programmer Channel Data

        /// <summary>
        /// Overload with no completion callback; the result must still be collected with
        /// EndGetWirelessProgrammerChannelData.
        /// </summary>
        public IAsyncResult BeginGetWirelessProgrammerChannelData()
        {
            return BeginGetWirelessProgrammerChannelData(null);
        }

        /// <summary>
        /// The task is handed null as its state object, so AsyncState carries nothing
        /// caller-supplied. The same task instance is returned as the IAsyncResult, and that object
        /// is what the End method expects.
        /// </summary>
        public IAsyncResult BeginGetWirelessProgrammerChannelData(AsyncCallback userCallback)
        {
            TestPreconditions();

            TaskGetWirelessProgrammerChannelData task = new TaskGetWirelessProgrammerChannelData(userCallback, null, this);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        public XmlDocument EndGetWirelessProgrammerChannelData(IAsyncResult asyncResult)
        {
            TestPreconditions();

            // Only an IAsyncResult from BeginGetWirelessProgrammerChannelData passes this cast; a
            // result from any other Begin method, or null, yields the ArgumentException below.
            TaskGetWirelessProgrammerChannelData task = asyncResult as TaskGetWirelessProgrammerChannelData;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetWirelessProgrammerChannelData");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                // A task with a nonzero RepeatDuration is cancelled without waiting for another
                // run, so the result read below is whatever the task held at this point.
                task.SilentCancel();
            }
            else
            {
                // A one-shot task is waited on, so the result below is read only after the task
                // has finished.
                task.WaitOne();
            }

            // An exception captured on the communication thread is rethrown here on the caller's
            // thread, so no result is returned for a failed task.
            if (null != task.Exception)
            {
                task.ThrowException();
            }

            return task.GetProgrammerChannelData();
        }

        /// <summary>
        /// Blocking form: Begin followed at once by End on the same thread. The precondition test
        /// receives IsMultiThreaded, unlike the Begin and End methods, which call it with no
        /// argument.
        /// </summary>
        public XmlDocument GetWirelessProgrammerChannelData()
        {
            TestPreconditions(IsMultiThreaded);

            IAsyncResult asyncResult = BeginGetWirelessProgrammerChannelData();
            return EndGetWirelessProgrammerChannelData(asyncResult);
        }
        #endregion

        #region Get Wireless Discovery Channel Quality

        /// <summary>
        /// Starts a task that reads the discovery channel quality as a byte; the task instance is
        /// also the IAsyncResult that EndGetWirelessDiscoveryChannelQuality expects.
        /// </summary>
        public IAsyncResult BeginGetWirelessDiscoveryChannelQuality(AsyncCallback userCallback)
        {
            TestPreconditions();

            TaskGetWirelessDiscoveryChannelQuality task= new TaskGetWirelessDiscoveryChannelQuality(userCallback, null, this);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Uses the same cancel-or-wait and rethrow sequence as the other End methods, then reads
        /// the task's Quality byte.
        /// </summary>
        public byte EndGetWirelessDiscoveryChannelQuality(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TaskGetWirelessDiscoveryChannelQuality task = asyncResult as TaskGetWirelessDiscoveryChannelQuality;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetWirelessDiscoveryChannelQuality");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            return task.Quality;
        }

        /// <summary>
        /// Blocking form with no callback; returns the quality byte or throws the exception the
        /// task captured.
        /// </summary>
        public byte GetWirelessDiscoveryChannelQuality()
        {
            TestPreconditions(IsMultiThreaded);

            IAsyncResult asyncResult =  BeginGetWirelessDiscoveryChannelQuality(null);
            return EndGetWirelessDiscoveryChannelQuality(asyncResult);
        }
        #endregion

        #region Get Wireless Programming Channel Quality

        /// <summary>
        /// Same pattern as the discovery-channel query, but builds
        /// TaskGetWirelessProgrammingChannelQuality for the programming channel.
        /// </summary>
        public IAsyncResult BeginGetWirelessProgrammingChannelQuality(AsyncCallback userCallback)
        {
            TestPreconditions();

            TaskGetWirelessProgrammingChannelQuality task = new TaskGetWirelessProgrammingChannelQuality(userCallback, null, this);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Rejects an IAsyncResult from the discovery-channel Begin method even though both tasks
        /// expose a Quality byte, because the cast names this specific task type.
        /// </summary>
        public byte EndGetWirelessProgrammingChannelQuality(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TaskGetWirelessProgrammingChannelQuality task = asyncResult as TaskGetWirelessProgrammingChannelQuality;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetWirelessProgrammingChannelQuality");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            return task.Quality;
        }

        /// <summary>
        /// Blocking form of the programming-channel quality query.
        /// </summary>
        public byte GetWirelessProgrammingChannelQuality()
        {
            TestPreconditions(IsMultiThreaded);

            IAsyncResult asyncResult = BeginGetWirelessProgrammingChannelQuality(null);
            return EndGetWirelessProgrammingChannelQuality(asyncResult);
        }
        #endregion

        #region Connect and Create Instrument

        /// <summary>
        /// Queues a task that connects to the aid described by aidDiscoveryInfo within
        /// connectionTimeOut; oneTimeCallback is passed to the task separately from userCallback,
        /// and stateObject becomes the task's state.
        /// </summary>
        public IAsyncResult BeginConnectAndCreateInstrumentFromDiscovery(AsyncCallback userCallback, object stateObject, WirelessAidDiscoveryInfo aidDiscoveryInfo,
                                                                 TimeSpan connectionTimeOut, AsyncCallback oneTimeCallback)
        {
            TestPreconditions();

            TaskConnectAndCreateInstrumentFromDiscovery task = new TaskConnectAndCreateInstrumentFromDiscovery(userCallback, stateObject, this, aidDiscoveryInfo, connectionTimeOut, oneTimeCallback);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Returns the instrument created by the task once it finishes or is cancelled; a captured
        /// connection failure is rethrown rather than returned.
        /// </summary>
        public IAudiologyInstrument EndConnectAndCreateInstrumentFromDiscovery(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TaskConnectAndCreateInstrumentFromDiscovery task = asyncResult as TaskConnectAndCreateInstrumentFromDiscovery;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult for EndConnectAndCreateInstrumentFromDiscovery");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            // If the task ended without creating an instrument and captured no exception, this is
            // whatever the task's Instrument property holds.
            return task.Instrument;
        }

        /// <summary>
        /// Blocking form; passes null for both userCallback and stateObject, so only
        /// oneTimeCallback can observe the task.
        /// </summary>
        public IAudiologyInstrument ConnectAndCreateInstrumentFromDiscovery(WirelessAidDiscoveryInfo aidDiscoveryInfo, TimeSpan connectionTimeOut, AsyncCallback oneTimeCallback)
        {
            TestPreconditions(IsMultiThreaded);

            IAsyncResult asyncResult =  BeginConnectAndCreateInstrumentFromDiscovery(null, null, aidDiscoveryInfo, connectionTimeOut, oneTimeCallback);
            return EndConnectAndCreateInstrumentFromDiscovery(asyncResult);
        }
        #endregion

        #region Check wireless communications

        /// <summary>
        /// Queues a check of wireless communication with one instrument, given an interval and a
        /// total duration; the task instance is returned as the IAsyncResult.
        /// </summary>
        public IAsyncResult BeginCheckWirelessCommunications(AsyncCallback userCallback, object stateObject, IAudiologyInstrument audiologyInstrument, TimeSpan interval, TimeSpan duration,
                AsyncCallback oneTimeCallback)
        {
            TestPreconditions();

            TaskCheckWirelessCommunications task = new TaskCheckWirelessCommunications(userCallback, stateObject, this, audiologyInstrument, interval, duration, oneTimeCallback);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Collects a TaskCheckWirelessCommunications result; note the method name is singular,
        /// while the Begin method is plural.
        /// </summary>
        public byte EndCheckWirelessCommunication(IAsyncResult asyncResult)
        {
            TestPreconditions();

            TaskCheckWirelessCommunications task = asyncResult as TaskCheckWirelessCommunications;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndCheckWirelessCommunication");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            // The check's outcome is a single byte named as a percentage of failed transactions.
            return task.FailedTransactionPercentage;
        }
        #endregion

        #region Wireless Statistics

        /// <summary>
        /// The task type here is spelled TastGetInstrumentConnectionStatusForStatsUpdate; End casts
        /// to the same spelling, so both must change together.
        /// </summary>
        public IAsyncResult BeginRefreshUpdatedWirelessStatistics(AsyncCallback ac, object stateObject, Side side)
        {
            TestPreconditions();

            TastGetInstrumentConnectionStatusForStatsUpdate task = new TastGetInstrumentConnectionStatusForStatsUpdate(ac, stateObject, this, side);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Returns nothing: the task only refreshes state, and completion or a rethrown exception
        /// is the whole result.
        /// </summary>
        public void EndRefreshUpdatedWirelessStatistics(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TastGetInstrumentConnectionStatusForStatsUpdate task = asyncResult as TastGetInstrumentConnectionStatusForStatsUpdate;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndRefreshUpdatedWirelessStatistics");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Blocking form; it calls TestPreconditions with no argument, unlike the other synchronous
        /// wrappers in this file.
        /// </summary>
        public void RefreshUpdatedWirelessStatistics(Side side)
        {
            TestPreconditions();

            IAsyncResult asyncResult = BeginRefreshUpdatedWirelessStatistics(null, null, side);
            EndRefreshUpdatedWirelessStatistics(asyncResult);
        }
        #endregion

        #region InstrumentConnectionStatus

        /// <summary>
        /// Uses no app ID, so the task builds its status query from the side alone.
        /// </summary>
        public InstrumentConnectionStatus GetCurrentInstrumentConnectionStatus(Side side)
        {
            return GetCurrentInstrumentConnectionStatus(side, null);
        }

        /// <summary>
        /// Runs a one-shot status task and then returns the status stored on the instrument for
        /// that side. If the task is not run or waited on, the cached status read first is returned
        /// unchanged.
        /// </summary>
        public InstrumentConnectionStatus GetCurrentInstrumentConnectionStatus(Side side, int? appID)
        {
            // Seeded with the cached value so there is a result even when the multithreaded
            // AddTask call returns false.
            InstrumentConnectionStatus resultStatus = GetLastInstrumentConnectionStatus(side);

            // Stays true on the single-threaded path, where the task always runs inline below.
            bool isAlreadyExecut = true;
            CommunicationAgent.Task task = null;
            if (appID == null)
            {
                // new TimeSpan() is zero, so this is a non-repeating task, the same as
                // TimeSpan.Zero used elsewhere.
                task = new TaskGetInstrumentConnectionStatus(null, null, this, side, new TimeSpan());
            }
            else
            {
                // The nullable appID is unwrapped here; this branch only runs when it has a value.
                task = new TaskGetInstrumentConnectionStatus(null, null, this, side, (int)appID, new TimeSpan());
            }
            
            // Multithreaded: the task is queued and waited on only if AddTask returns true.
            // Single-threaded: it is executed directly on the calling thread.
            if (IsMultiThreaded)
            {
                TestPreconditions();
                // If AddTask returns false, the method skips both the wait and the exception check
                // and returns the cached status from before.
                isAlreadyExecut = TaskExecutive.Instance.AddTask(task);
                if (isAlreadyExecut)
                {
                    task.WaitOne();
                }
            }
            else
            {
                TestPreconditions(false);
                bool firstExecution;
                // The firstExecution output is not used here.
                task.Execute(out firstExecution);
            }

            if (isAlreadyExecut)
            {
                if (null != task.Exception)
                {
                    task.ThrowException();
                }

                // Read from the instrument rather than from the task, so the value is whatever was
                // stored on _instruments[side] by the time the task finished.
                resultStatus = _instruments[side].ConnectionStatus;               
            }

            return resultStatus;
        }

        /// <summary>
        /// Returns the cached status without any communication; _instruments must contain an entry
        /// for side or the indexer fails.
        /// </summary>
        public InstrumentConnectionStatus GetLastInstrumentConnectionStatus(Side side)
        {
            return _instruments[side].ConnectionStatus;
        }

        #region Task implementation

        /// <summary>
        /// Task implementation for getting the instrument connection status. This currently:
        /// 1. Checks if the instrument is connected or not.
        /// 2. Gets the last UI enable state. If this is 0, the instrument was removed from
        ///    ear with the programmer connected. This needs to be reported.
        /// 3. Detects the instrument if the connection status changes to "connected". An
        ///    instrument could be detected via real time preview or NFC with
        ///    the same device handle, which causes DSP protocol failures. We detect then avoid
        ///    this. Detecting the instrument initializes the handle with instrument specific
        ///    communication information.
        /// </summary>
        private InstrumentConnectionStatus TaskImplGetInstrumentConnection(Side side, int? appId)
        {
            // Computes the new status in three stages (ping, classify, detect on a new
            // connection), writes it to the instrument, and only then rethrows any ping or detect
            // failure. The caller therefore sees the updated cached status even when an exception
            // escapes.
            TestPreconditions(IsMultiThreaded);
            IProgrammingService progService = GetInitializedProgrammingService();
            Instrument instrument = _instruments[side];
            // Both flags start false, so any path that does not set them reads as not connected
            // and UI flag not set.
            bool connected = false;
            bool UIenable = false;

            InstrumentConnectionStatus newStatus;
            // The status before this ping; it is compared with newStatus to spot a change from
            // NotConnected to Connected.
            InstrumentConnectionStatus currentStatus = instrument.ConnectionStatus;
            Exception pingException = null;
            try
            {
                // We need this to force connection status to try to see the instrument. We want
                // to try and re-save to the aid right away, and this will get set in 2 places,
                // at the G2 protocol exception, and at the pipe exception 
                if (instrument.ForceDisconnectOnWirelessIfProtocolException)
                {
                    // The flag is one-shot: it is cleared as it is consumed, so the next ping
                    // queries the programming service normally. Example: with the flag set, this
                    // ping reports NotConnected even if the aid is present, and the following ping
                    // can report Connected and trigger Detect.
                    connected = false;
                    instrument.ForceDisconnectOnWirelessIfProtocolException = false;
                }
                else
                {
                    // Exceptions from this call reach the outer catch, which records them and
                    // leads to Error status.
                    connected = progService.IsInstrumentConnected(side, instrument.HiaAudiologyInstrumentHandle);

                    // If the instrument is connected, check to see if the UI was disabled. This check is
                    // skipped on SA&SSI firmware, where disabling the UI would interrupt other features.
                    if (connected && instrument.HiaAudiologyInstrumentHandle != null && instrument.AudiologyInstrument != null)
                    {
                        try
                        {
                            // The cast and the chain down to FirmwareConfig sit inside the inner
                            // try, so any failure here, including a null anywhere along the chain,
                            // is swallowed and leaves UIenable false.
                            if (!((instrument.AudiologyInstrument as HIAInstrument).EngineeringInstrument.FirmwareData.FirmwareConfig.IsSaSSI))
                            {
                                // Only reached for connected, non-SA&SSI aids that have both a
                                // handle and an audiology instrument; in all other cases UIenable
                                // stays false.
                                UIenable = progService.GetLastUIEnableState(instrument.HiaAudiologyInstrumentHandle);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and kept so it can be rethrown after the status has been
                // stored.
                BasicLogManager.GetLogger(this.GetType()).SwallowedExceptionDebug(ex);
                pingException = ex;
                connected = false;
            }

            // Check for a failure to communicate with the instrument. This should never happen.
            if (pingException != null)
            {
                // Error is used only when the ping itself threw; a later detect failure maps to
                // NotConnected instead.
                newStatus = InstrumentConnectionStatus.Error;
            }
            else if (connected)
            {
                newStatus = InstrumentConnectionStatus.Connected;

                // We need to check the UI enable flag. Otherwise we could have an unvalidated instrument.
                // Prgramming board has a flag it uses for disconnected program and that disables the remote.
                if (instrument.IsInstrumentCompletelyRead && instrument.IsReadComplete)
                {
                    // Applies only when the instrument is marked both completely read and read
                    // complete. Example: connected, both read flags true, UIenable true gives
                    // NotConnected; the same aid with UIenable false stays Connected.
                    if (UIenable)
                    {
                        LogInfoEntry("Pinging task found an aid that has been read but has the UI enable flag cleared!");
                        newStatus = InstrumentConnectionStatus.NotConnected;
                    }
                }
            }
            else
            {
                // Covers both a service report of not connected and the forced disconnect above.
                newStatus = InstrumentConnectionStatus.NotConnected;
            }

            // Detect the instrument/pair since are connection status as just changed from 
            // disconnected to connected. At present this only done with NFC connections.
            if (pingException == null && currentStatus == InstrumentConnectionStatus.NotConnected &&
                newStatus == InstrumentConnectionStatus.Connected)
            {
                try
                {
                    // An explicit appId from the caller takes precedence. The discovery info for
                    // the side is used only when no appId was passed, and a discovery AppId of 0
                    // is treated as absent, so Detect then gets null.
                    if (appId == null && WirelessAidDiscoveryInfos != null)
                    {
                        var wiDiscoveryInfo = WirelessAidDiscoveryInfos.GetValue(side);
                        if (wiDiscoveryInfo != null && wiDiscoveryInfo.AppId != 0)
                        {
                            appId = wiDiscoveryInfo.AppId;
                        }
                    }

                    HybridIdNotFoundException appIDNotFoundException = null;
                    // Detect can report a missing hybrid ID through its out parameter instead of
                    // throwing. That case and the thrown form below are both treated as a
                    // successful connection with a recorded exception, and the status stays
                    // Connected.
                    instrument.FirmwareDefinitionHandle = progService.Detect(side, appId, out appIDNotFoundException);
                    BasicLogManager.GetLogger(this.GetType()).Info("Detect succeeded. FirwareDefinitionHandle is " + instrument.FirmwareDefinitionHandle);
                    // Overwritten on every detect attempt, so a null here clears an exception left
                    // by an earlier detect.
                    instrument.ExceptionDuringDetect = appIDNotFoundException;
                }
                catch (HybridIdNotFoundException appIDException)
                {
                    BasicLogManager.GetLogger(this.GetType()).Info("Detect succeeded. FirwareDefinitionHandle is " + instrument.FirmwareDefinitionHandle);
                    // A thrown HybridIdNotFoundException is stored on the instrument and not
                    // rethrown, so newStatus remains Connected.
                    instrument.ExceptionDuringDetect = appIDException;
                }
                catch (Exception ex)
                {
                    BasicLogManager.GetLogger(this.GetType()).SwallowedExceptionDebug(ex);
                    pingException = ex;
                    // Any other detect failure downgrades the status to NotConnected and is
                    // rethrown below. Because the status is saved as NotConnected, the next ping
                    // that sees the aid connected runs Detect again.
                    newStatus = InstrumentConnectionStatus.NotConnected;
                }
            }

            BasicLogManager.GetLogger(this.GetType()).Info("Ping - OrigConnectionStatus = " + currentStatus + ": NewConnectionStatus = " + newStatus + ":" + side);
            // Stored before any rethrow, so GetLastInstrumentConnectionStatus reflects this ping
            // even when it failed.
            instrument.ConnectionStatus = newStatus;

            if (pingException != null)
            {
                // Rethrows the same exception object that was caught.
                throw pingException;
            }

            return newStatus;
        }
        #endregion


        /// <summary>
        /// Begin Get Programmer Connection Status. Polls the programming interface every pollFrequency 
        /// seconds IAsyncResult.AsyncState will hold TaskGetProgrammerStatus on completion
        /// </summary>
        /// <param name="pollFrequency">Frequency at which programmer is polled</param>
        /// <returns>IAsyncResult</returns>
        public IAsyncResult BeginGetProgrammerConnectionStatus(TimeSpan pollFrequency)
        {
            // The task is given ProgrammerStatusAsyncCallback as its callback, so each completed
            // poll goes through that method; the caller cannot supply its own callback.
            TestPreconditions();

            // A nonzero pollFrequency makes this a repeating task;
            // EndGetProgrammerConnectionStatus cancels such a task rather than waiting for it.
            TaskGetProgrammerStatus task = new TaskGetProgrammerStatus(ProgrammerStatusAsyncCallback, null, this, pollFrequency);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Used both by callers and by ProgrammerStatusAsyncCallback to stop polling once the
        /// programmer is no longer connected.
        /// </summary>
        public void EndGetProgrammerConnectionStatus(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TaskGetProgrammerStatus task = asyncResult as TaskGetProgrammerStatus;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetProgrammerConnectionStatus");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Begin Get Programmer Connection Status. Polls the programming interface once
        /// Poll occurs once usign default 
        /// </summary>
        /// <returns>IAsyncResult</returns>
        public IAsyncResult BeginGetProgrammerConnectionStatus()
        {
            // One-shot form: no callback and TimeSpan.Zero, so the task runs once and
            // ProgrammerStatusAsyncCallback is not involved.
            TestPreconditions();

            TaskGetProgrammerStatus task = new TaskGetProgrammerStatus(null,null, this, TimeSpan.Zero);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Ends BeginGetProgrammerConnectionStatus request, returns the state of the Programming board connection
        /// </summary>
        public ProgrammerStatus EndGetProgrammerStatus(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TaskGetProgrammerStatus task = asyncResult as TaskGetProgrammerStatus;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetProgrammerConnectionStatus");
            }

            // Unlike EndGetProgrammerConnectionStatus, this always waits and never checks
            // RepeatDuration before reading ProgrammerStatus.
            task.WaitOne();

            if (null != task.Exception)
            {
                task.ThrowException();
            }
            return task.ProgrammerStatus;
        }
        #endregion


        #region Task related public methods

        /// <summary>
        /// Execute a task on the main thread. This is a shorthand for BeginX to PreProcess, PostProcess, 
        /// EndX and PreProcess, PostProcess.
        /// </summary>
        /// <typeparam name="T">CommunicationAgent.Task</typeparam>
        /// <param name="task">The task to be executed.</param>
        public void ExecuteTask<T>(T task) where T : CommunicationAgent.Task
        {
            // Order matters: pre-processing runs on the calling thread before the task is queued,
            // and post-processing runs only after a successful wait. If the task captured an
            // exception, it is rethrown and PostProcessOnMainThread is skipped.
            TestPreconditions();

            task.PreProcessOnMainThread();

            // The task is queued and waited on regardless of IsMultiThreaded, and the AddTask
            // return value is ignored.
            TaskExecutive.Instance.AddTask(task);
            task.WaitOne();

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        /// <summary>
        /// BeginExecuteTask and PreProcessOnMainThread. This will initiate a task on the comm sessions 
        /// communication thread and call PreProcessOnMainThread to perform any tasks that must be done on the 
        /// calling thread.
        /// </summary>
        /// <typeparam name="T">CommunicationAgent.Task</typeparam>
        /// <param name="task">The task to be executed.</param>
        public IAsyncResult BeginExecuteTask<T>(T task) where T : CommunicationAgent.Task
        {
            // Pre-processing runs on the calling thread before queueing; the caller must later
            // call EndExecuteTask with the same type T to get the post-processing step.
            TestPreconditions();

            task.PreProcessOnMainThread();

            TaskExecutive.Instance.AddTask(task);

            return task;
        }

        /// <summary>
        /// EndExecutTask and PostProcessOnMainThread. This Waits for the task to complete then 
        /// calls PostProcessOnMainThread to perform post task operations on the calling thread.
        /// </summary>
        /// <typeparam name="T">CommunicationAgent.Task</typeparam>
        public void EndExecuteTask<T>(IAsyncResult asyncResult) where T : CommunicationAgent.Task
        {
            // T must be the task's actual type or a base of it; otherwise the cast yields null and
            // the ArgumentException is thrown.
            TestPreconditions();

            T task = asyncResult as T;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for task");
            }

            // The wait happens only in multithreaded mode, while BeginExecuteTask queues the task
            // in either mode.
            if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            // Reached only when the task captured no exception.
            task.PostProcessOnMainThread();
        }

        /// <summary>
        /// Cancels the task on the comm session communication thread. keep in mind, the task may not be 
        /// immediately cancelled.
        /// </summary>
        /// <typeparam name="T">CommunicationAgent.Task</typeparam>
        /// <param name="task">The task to be cancelled.</param>
        public void CancelTask<T>(T task) where T : CommunicationAgent.Task
        {
            // Calls both SilentCancel and Abort in that order, so one call stops a queued,
            // scheduled or repeating task whichever state it is in.
            TestPreconditions();

            // This will cancel the task if it is currently in the queue or has a scheduled repetition.
            // If the task is repeating and cancellation has already occurred, then no harm and no foul.
            task.SilentCancel();

            // This will cancel a repeating task. If the task is not repeating and cancellation has already
            // occurred, then no harm and no foul.
            task.Abort();
        }
        #endregion

        #region Connection status
        #region Notes on BeginGetInstrumentConnectionStatus
        // These would seem superfluous because they are being called without an object
        // supplied for stateObject.  However, all of these methods are being called
        // by the UI.  Work is just now beginning on Task Parallel Library for the .NET
        // framework to include some heuristics of when to start or stop creating new
        // threads, but for now there's no way to give the framework a hint regarding 
        // how long a task will take to complete.  The only thing that we really need
        // here is to have each of these called on a thread that isn't the UI thread
        // so that we don't become non-responsive waiting in a Begin method for Ping.
        // If we didn't add these similar methods, we'd have to supply our own stateObject
        // and that would be just as ugly. We don't want to add a stateObject generic to
        // the entire FittingSoftware.UI.
        #endregion
        public IAsyncResult BeginGetInstrumentConnectionStatus(AsyncCallback ac, object stateObject)
        {
            // Defaults to both sides.
            return BeginGetInstrumentConnectionStatus(ac, stateObject, Side.Both);
        }

        public IAsyncResult BeginGetInstrumentConnectionStatus(AsyncCallback ac, object stateObject, Side side)
        {
            // Defaults to a zero poll frequency, which gives a one-shot query.
            return BeginGetInstrumentConnectionStatus(ac, stateObject, side, TimeSpan.Zero);
        }

        /// <summary>
        /// A nonzero pollFrequency creates a repeating status task that stays active until
        /// EndGetInstrumentConnectionStatus or CancelTask cancels it.
        /// </summary>
        public IAsyncResult BeginGetInstrumentConnectionStatus(AsyncCallback ac, object stateObject, Side side, TimeSpan pollFrequency)
        {
            TestPreconditions();

            TaskGetInstrumentConnectionStatus task = new TaskGetInstrumentConnectionStatus(ac, stateObject, this, side, pollFrequency);
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Returns nothing; callers read the resulting status through
        /// GetLastInstrumentConnectionStatus or through the task itself.
        /// </summary>
        public void EndGetInstrumentConnectionStatus(IAsyncResult asyncResult)
        {
            TestPreconditions();
            TaskGetInstrumentConnectionStatus task = asyncResult as TaskGetInstrumentConnectionStatus;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetInstrumentConnectionStatus");
            }

            // If this was a repeated operation, cancel it.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Passes the agent itself as the state object, with no callback and both sides.
        /// </summary>
        public IAsyncResult BeginGetInstrumentConnectionStatus()
        {
            return BeginGetInstrumentConnectionStatus(null, this);
        }

        /// <summary>
        /// Always waits, with no repeat check, and returns the task's per-side status dictionary.
        /// </summary>
        public IDictionary<Side, InstrumentConnectionStatus> EndGetInstrumentConnStatus(IAsyncResult asyncResult)
        {
            TestPreconditions();

            TaskGetInstrumentConnectionStatus task = asyncResult as TaskGetInstrumentConnectionStatus;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetInstrumentConnStatus");
            }

            task.WaitOne();

            if (null != task.Exception)
            {
                task.ThrowException();
            }

            return task.StatusDictionary;
        }

        /// <summary>
        /// Blocking query over both sides; the local variable name has no bearing on what the task
        /// does.
        /// </summary>
        public IDictionary<Side, InstrumentConnectionStatus> GetInstrumentConnectionStatus()
        {
            TestPreconditions();

            IAsyncResult instrumentPreviewData = BeginGetInstrumentConnectionStatus();
            return EndGetInstrumentConnStatus(instrumentPreviewData);
        }

        /// <summary>
        /// Completion callback for each programmer-status poll. When the programmer is connected it
        /// may start an instrument-status query; when it is not, it ends the polling task through
        /// EndGetProgrammerConnectionStatus.
        /// </summary>
        private void ProgrammerStatusAsyncCallback(IAsyncResult iar)
        {
            TaskGetProgrammerStatus Task = iar as TaskGetProgrammerStatus;
            // The IAsyncResult is cast to TaskGetProgrammerStatus and the result is used without a
            // null check.
            if (Task.ProgrammerStatus == ProgrammerStatus.Connected)
            {
                IProgrammingService programService = GetInitializedProgrammingService();

                if (programService != null)
                {
                    bool foundInstrument = false;
                    Side calcSide = Task.Side;

                    // For a wireless programmer, the side to query is rebuilt from the cached
                    // statuses instead of being taken from the task's Side.
                    if (programService.IsProgrammerWireless())
                    {
                        // The helper starts at Side.None and gets each side whose last cached
                        // status is Connected added to it; its resulting Side is what gets
                        // queried.
                        SideHelper helper = new SideHelper(Side.None);
                        {
                            if (GetLastInstrumentConnectionStatus(Side.Right) == InstrumentConnectionStatus.Connected)
                                helper.Add(Side.Right);
                        }
                        {
                            if (GetLastInstrumentConnectionStatus(Side.Left) == InstrumentConnectionStatus.Connected)
                                helper.Add(Side.Left);
                        }
                        // Example: only Right last reported Connected, so only Right is added and
                        // calcSide is what the helper reports for Right alone.
                        calcSide = helper.Side;

                        foundInstrument = calcSide == Side.None;
                    }

                    // foundInstrument is true only when neither side was added. In that case no
                    // status query is started, so with a wireless programmer this callback queries
                    // only sides that were already connected. For a wired programmer the task's
                    // own Side is always queried.
                    if (!foundInstrument)
                        BeginGetInstrumentConnectionStatus(new AsyncCallback(ConnectionStatusCallback), null, calcSide);
                }
            }
            else
                // If instrument or programmer disconnects, end the task.
                EndGetProgrammerConnectionStatus(iar);

            // Checked after the branches above, so a captured exception is rethrown from this
            // callback even after polling was ended.
            if (null != Task.Exception)
                throw Task.Exception;
        }

        /// <summary>
        /// Completion callback for the status queries started above; it collects the result and
        /// lets any captured exception propagate.
        /// </summary>
        private void ConnectionStatusCallback(IAsyncResult iar)
        {
            EndGetInstrumentConnectionStatus(iar);
        }
        #endregion

        #region Detect Programmer
        /// <summary>
        /// Multithreaded default of the static programmer scan.
        /// </summary>
        public static string[] DetectAllProgrammers(CommunicationsLibrary commLibrary)
        {
            return DetectAllProgrammers(commLibrary, CommunicationAgentThreadedState.MultiThreaded);
        }

        /// <summary>
        /// Service preconditions are checked only in multithreaded mode; the single-threaded path
        /// skips them and runs the scan inline.
        /// </summary>
        public static string[] DetectAllProgrammers(CommunicationsLibrary commLibrary, CommunicationAgentThreadedState threadedState)
        {
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                TestServicePreconditions();
            }
            bool taskAdded = false;
            // taskAdded reports whether TaskExecutive accepted the task; in single-threaded mode
            // it is always true.
            IAsyncResult asyncResult = BeginDetectAllProgrammers(commLibrary, null, null, out taskAdded, threadedState);

            string[] programmers = null;
            // If the task was not added, null is returned instead of an empty array.
            if (taskAdded)
            {
                programmers = EndDetectAllProgrammers(asyncResult, threadedState);
            }

            return programmers;
        }

        public static IAsyncResult BeginDetectAllProgrammers(CommunicationsLibrary commLibrary, AsyncCallback userCallback, object stateObject, out bool taskAdded)
        {
            return BeginDetectAllProgrammers(commLibrary, userCallback, stateObject, out taskAdded, CommunicationAgentThreadedState.MultiThreaded);
        }

        /// <summary>
        /// Builds a TaskProgrammerDetectAll and either queues it or runs it to completion on the
        /// calling thread; either way the task is returned as the IAsyncResult.
        /// </summary>
        protected static IAsyncResult BeginDetectAllProgrammers(CommunicationsLibrary commLibrary, AsyncCallback userCallback, object stateObject,
            out bool taskAdded, CommunicationAgentThreadedState threadedState)
        {
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                TestServicePreconditions();
            }

            CommunicationAgent.Task task = new TaskProgrammerDetectAll(commLibrary, userCallback, stateObject);
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                // The caller should call End only when this is true; the synchronous wrapper above
                // does exactly that.
                taskAdded = TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                taskAdded = true;
                bool isFirstExceution;
                // The first-execution output from Execute is ignored.
                task.Execute(out isFirstExceution);
            }
            return task;
        }

        public static string[] EndDetectAllProgrammers(IAsyncResult asyncResult)
        {
            return EndDetectAllProgrammers(asyncResult, CommunicationAgentThreadedState.MultiThreaded);
        }

        /// <summary>
        /// The wait is skipped in single-threaded mode because Begin has already executed the task
        /// inline.
        /// </summary>
        protected static string[] EndDetectAllProgrammers(IAsyncResult asyncResult, CommunicationAgentThreadedState threadedState)
        {
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                TestServicePreconditions();
            }

            TaskProgrammerDetectAll task = asyncResult as TaskProgrammerDetectAll;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndDetectAllProgrammers");
            }

            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }
            // Returns the handles the task collected.
            return task.ProgrammerHandles;
        }

        #region Detect Programmer Types
        public static string[] DetectAllProgrammerTypes(CommunicationsLibrary commLibrary, ProgrammerType[] programmerTypes)
        {
            return DetectAllProgrammerTypes(commLibrary, CommunicationAgentThreadedState.MultiThreaded, programmerTypes);
        }

        /// <summary>
        /// Same flow as DetectAllProgrammers, but the scan is limited to the given programmer types
        /// and returns null when the task is not added.
        /// </summary>
        public static string[] DetectAllProgrammerTypes(CommunicationsLibrary commLibrary, CommunicationAgentThreadedState threadedState, ProgrammerType[] programmerTypes)
        {
            bool taskAdded = false;
            string[] programmers = null;

            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                TestServicePreconditions();
            }
            IAsyncResult asyncResult = BeginDetectAllProgrammerTypes(commLibrary, null, null, out taskAdded, threadedState, programmerTypes);
            if (taskAdded)
            {
                programmers = EndDetectAllProgrammerTypes(asyncResult, threadedState);
            }

            return programmers;
        }

        public static IAsyncResult BeginDetectAllProgrammerTypes(CommunicationsLibrary commLibrary, AsyncCallback userCallback, object stateObject, out bool taskAdded, ProgrammerType[] programmerTypes)
        {
            return BeginDetectAllProgrammerTypes(commLibrary, userCallback, stateObject, out taskAdded, CommunicationAgentThreadedState.MultiThreaded, programmerTypes);
        }

        /// <summary>
        /// The programmer types are passed straight to TaskProgrammerDetectProgrammerTypes; the
        /// threading choice works the same way as in BeginDetectAllProgrammers.
        /// </summary>
        protected static IAsyncResult BeginDetectAllProgrammerTypes(
            CommunicationsLibrary commLibrary, AsyncCallback userCallback, object stateObject,
            out bool taskAdded, CommunicationAgentThreadedState threadedState, ProgrammerType[] programmreType)
        {
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                TestServicePreconditions();
            }
            CommunicationAgent.Task task = new TaskProgrammerDetectProgrammerTypes(commLibrary, userCallback, stateObject, programmreType);
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                taskAdded = TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                taskAdded = true;
                bool isFirstExceution;
                task.Execute(out isFirstExceution);
            }
            return task;
        }

        public static string[] EndDetectAllProgrammerTypes(IAsyncResult asyncResult)
        {
            return EndDetectAllProgrammerTypes(asyncResult, CommunicationAgentThreadedState.MultiThreaded);
        }

        /// <summary>
        /// Expects a TaskProgrammerDetectProgrammerTypes, so a result from
        /// BeginDetectAllProgrammers is rejected here.
        /// </summary>
        protected static string[] EndDetectAllProgrammerTypes(IAsyncResult asyncResult, CommunicationAgentThreadedState threadedState)
        {
            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                TestServicePreconditions();
            }
            TaskProgrammerDetectProgrammerTypes task = asyncResult as TaskProgrammerDetectProgrammerTypes;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndDetectAllProgrammerTypes");
            }

            if (threadedState == CommunicationAgentThreadedState.MultiThreaded)
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }
            return task.ProgrammerHandles;
        }
        #endregion

        #endregion

        #region Detect Instrument
        /// <summary>
        /// Public entry point: marks the operation as consumer-initiated and as called externally
        /// for the precondition test.
        /// </summary>
        public IAsyncResult BeginIdentify(Side side, AsyncCallback userCallback, object stateObject)
        {
            return BeginIdentify(side, userCallback, stateObject, InstrumentOperationInitiator.Consumer);
        }

        protected IAsyncResult BeginIdentify(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            return BeginIdentify(side, userCallback, stateObject, initiator, true);
        }

        /// <summary>
        /// calledExternally is passed to TestPreconditions. In multithreaded mode the task is
        /// queued; otherwise it runs inline before this method returns.
        /// </summary>
        protected IAsyncResult BeginIdentify(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            TestPreconditions(calledExternally);
            CommunicationAgent.Task task = new TaskIdentify(userCallback, stateObject, this, side, initiator);
            if (IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                // This Execute overload has no output parameter, unlike the calls in the detect
                // and status methods.
                task.Execute();
            }
            return task;
        }

        /// <summary>
        /// Waits only in multithreaded mode, matching BeginIdentify's choice to queue the task or
        /// run it inline, then returns the task's MDA.
        /// </summary>
        public IAudiologyIdentityMda EndIdentify(IAsyncResult asyncResult)
        {
            TestPreconditions(IsMultiThreaded);
            TaskIdentify task = asyncResult as TaskIdentify;
            if (null == task)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for TaskIdentify");
            }

            if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (null != task.Exception)
            {
                task.ThrowException();
            }
            return task.MDA;
        }

        public IAudiologyIdentityMda Identify(Side side)
        {
            TestPreconditions(IsMultiThreaded);
            // Passes false for calledExternally, so the precondition test inside BeginIdentify
            // gets false rather than the value this method already tested with.
            IAsyncResult asyncResult = BeginIdentify(side, null, null, InstrumentOperationInitiator.Consumer, false);
            return EndIdentify(asyncResult);
        }
        #endregion
        #region Change Manufacturer
        /// <summary>
        /// Blocking call through ExecuteTask, which supplies the precondition test, pre- and
        /// post-processing and exception rethrow.
        /// </summary>
        public void ChangeManufacturer(Side side, int productLineID)
        {
            CommunicationAgent.Task task = new TaskChangeManufacturer(null, null, this, side, productLineID);
            ExecuteTask(task);
        }
        #endregion Change Manufacturer

        #region Close Programming Service
        /// <summary>
        /// Blocking close: service preconditions are checked only in multithreaded mode, and
        /// keepProgrammerOpen is passed through to the task.
        /// </summary>
        public IProgrammingService CloseProgrammingService(bool keepProgrammerOpen)
        {
            if (IsMultiThreaded)
            {
                TestServicePreconditions();
            }
            // The agent itself is passed as the task's CommunicationAgent, and calledExternally is
            // false.
            IAsyncResult asyncResult = BeginCloseProgrammingService(this, null, null, false, keepProgrammerOpen);
            return EndCloseProgrammingService(asyncResult);
        }

        /// <summary>
        /// Public asynchronous close; it always passes false for keepProgrammerOpen.
        /// </summary>
        public IAsyncResult BeginCloseProgrammingService(AsyncCallback userCallback, object stateObject)
        {
            return BeginCloseProgrammingService(this, userCallback, stateObject, true, false);
        }

        /// <summary>
        /// Begin closing the programming service
        /// </summary>
        private IAsyncResult BeginCloseProgrammingService(CommunicationAgent commAgent, AsyncCallback userCallback, object stateObject, bool calledExternally, bool keepProgrammerOpen)
        {
            // The same IsMultiThreaded test decides both whether service preconditions are checked
            // and whether the task is queued or run inline.
            if (IsMultiThreaded)
            {
                TestServicePreconditions();
            }
            // Unlike the other tasks in this file, this constructor takes the agent first,
            // followed by the callback and state.
            CommunicationAgent.Task task = new TaskCloseProgrammingService(commAgent, userCallback, stateObject, keepProgrammerOpen);
            if (IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                // In single-threaded mode the close has finished before the IAsyncResult is
                // returned.
                task.Execute();
            }
            return task;
        }
        #endregion
        #endregion
    }


}
