using System;
using System.Globalization;
using Zenrovio.Framework;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// FeatureCommandAgent runs feature commands against the instrument on one side.
    /// </summary>
    public sealed class FeatureCommandAgent
    {
        /// <summary>
        /// Stores the current mute status of the instrument.
        /// </summary>
        private bool m_currentMuteStatus;

        /// <summary>
        /// Stores the current memory selection index of the instrument.
        /// </summary>
        private int m_currentMemoryIndex;

        /// <summary>
        /// Stores the user's success callback for polling functions.
        /// </summary>
        private AsyncCallback _realtimePollingSuccessCallback;
        
        /// <summary>
        /// Stores the user's error callback for polling functions.
        /// </summary>
        private AsyncCallback _realtimePollingErrorCallback;

        /// <summary>
        /// Place holder for the unit test flag setting.
        /// </summary>
        private bool m_checkedForUnitTestFlag;
        private bool m_unitTestFlagIsSet;

        /// <summary>
        /// Reference to the communication agent this feature agent is running under
        /// </summary>
        private readonly CommunicationAgent _commAgent;

        /// <summary>
        /// Indentifies the side this instrument server agent is controlling
        /// </summary>
        private readonly Side _side;

        private readonly bool _isSpeedPort;

        private AdjustmentChangeTransaction _adjustmentChangeTransaction;

        /// <summary>
        /// Constructor for class.
        /// </summary>
        /// <param name="commAgent">Reference to the Communication agent object.</param>
        /// <param name="side">Side to talk to</param>
        /// <exception cref="ArgumentException">Thrown if Side is not supported</exception>
        internal FeatureCommandAgent(CommunicationAgent commAgent, Side side)
        {
            // Only a single side is accepted; BothInstruments is rejected here because every
            // per-side call below indexes _instruments with _side.
            if (side != Side.Right && side != Side.Left)
            {
                throw new ArgumentException("Invalid side specified.");
            }
            _commAgent = commAgent;
            _side = side;
            // The programmer is recognised by a substring of its handle, and the result is passed
            // to every real-time data correction in ApplyCorrections. A null handle counts as not
            // a SpeedPort programmer.
            _isSpeedPort = commAgent.ProgrammerHandle != null && commAgent.ProgrammerHandle.Contains("SpeedPortProgrammer");
        }

        /// <summary>
        /// Blocks until the programming service reports this side's instrument is not busy. Without
        /// a current programming service it returns at once, without waiting.
        /// </summary>
        public void WaitForInstrumentNotBusy()
        {
            IProgrammingService speedPortProgrammingService = _commAgent.GetCurrentProgrammingService();
            if (speedPortProgrammingService != null)
            {
                speedPortProgrammingService.WaitForInstrumentNotBusy(this._commAgent._instruments[this._side].HiaAudiologyInstrumentHandle);
            }
        }

        /// <summary>
        /// Reports whether the device on this side supports a feature. Without a current
        /// programming service every handled command reports false. Any command not listed in the
        /// switch throws, so each new FeatureCommand value needs its own case here.
        /// </summary>
        public bool IsCommandSupported(FeatureCommand featureCommand)
        {
            IProgrammingService ps = _commAgent.GetCurrentProgrammingService();

            switch (featureCommand)
            {
                case FeatureCommand.GenerateToneFW1_17:
                    return (ps != null && ps.IsCommandSupported(this._commAgent._instruments[this._side].HiaAudiologyInstrumentHandle, "StartCustomToneSequence"));
                
                case FeatureCommand.RTDInputAndGainMeasurement:
                    return (ps != null && ps.IsRTDInputAndGainMeasurementSupported(this._commAgent._instruments[this._side].HiaAudiologyInstrumentHandle));

                case FeatureCommand.RealTimeData:
                    return (ps != null && ps.IsRealTimeDataMeasurementSupported(this._commAgent._instruments[this._side].HiaAudiologyInstrumentHandle));

                default:
                    // This throws instead of returning false so that an unhandled command value
                    // fails loudly rather than being reported as unsupported.
                    throw new NotImplementedException("You must manually code support for the type you supplied in this function");
            }
        }

        #region Mute Functions

        /// <summary>
        /// Configures the instrument to be mute or not mute in a synchronous context based on the parameter muteOn.
        /// </summary>
        /// <param name="muteOn">If true the instrument will be muted, if false it will be unmuted.</param>
        public void Mute(bool muteOn)
        {
            // The public entry tests preconditions itself and then calls the private overload with
            // calledExternally false. This keeps the check for an outside caller separate from the
            // check for an internal call.
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginMute(muteOn, null, null, false);

            this.EndMute(task);
        }

        /// <summary>
        /// Configures the instrument to be muted or not muted in an asynchronous context based on the parameter muteOn.
        /// </summary>
        /// <param name="muteOn">If true the instrument will be muted, if false it will be unmuted.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        public IAsyncResult BeginMute(bool muteOn, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginMute(muteOn, userCallback, stateObject, true);
        }

        /// <summary>
        /// Configures the instrument to be muted or not muted in an asynchronous context based on the parameter muteOn.
        /// </summary>
        /// <param name="muteOn">If true the instrument will be muted, if false it will be unmuted.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        private IAsyncResult BeginMute(bool muteOn, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            // Every private Begin overload follows the same steps: test preconditions, require a
            // connected instrument, build the task, and then either queue it or run it inline. A
            // disconnected side throws before any task exists, so no End call is needed in that
            // case.
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskMute(userCallback, stateObject, _commAgent, _side, muteOn);
            // Pre-processing runs on the calling thread before the task is queued, so it is always
            // finished before the worker thread starts Execute.
            task.PreProcessOnMainThread();
            // In single-threaded mode the task runs inline and is already complete on return. That
            // is why every End method waits only when IsMultiThreaded is set.
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginMute.</param>
        public void EndMute(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            // Only a TaskMute returned by BeginMute is accepted; any other IAsyncResult, or null,
            // throws ArgumentException.
            TaskMute task = result as TaskMute;

            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndMute");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            // A failure stored on the task is rethrown here, so the cached mute status below is
            // only updated after a successful command.
            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // If we made it here the instrument was successfully muted or unmuted
            // Set this object's instance variable to the current muteOn status
            // equal to the task's muteOn status.
            this.CurrentMuteStatus = task.MuteOn;
        }

        /// <summary>
        /// Sets mute to its current mute setting.
        /// </summary>
        public void SynchronizeMuteStatus()
        {
            // Re-sends the cached mute state to the device rather than reading it back, for
            // example after the device may have lost it. Before any Mute call succeeds, the cached
            // value is false.
            this.Mute(this.m_currentMuteStatus);
        }

        /// <summary>
        /// Current status of the mute.
        /// </summary>
        public bool CurrentMuteStatus
        {
            get { return m_currentMuteStatus; }
            set { m_currentMuteStatus = value; }
        }

        /// <summary>
        /// Get the mute state of the instrument.
        /// </summary>
        /// <returns>Bool mute state. True indicates input is muted.</returns>
        public bool GetMuteState()
        {
            _commAgent.TestPreconditions();

            // The last argument is true here, which requests the current mute state.
            // GetLastMuteState passes false instead. What differs between the two reads is decided
            // by TaskGetMuteState.
            IAsyncResult task = this.BeginGetMuteState(null, null, false, true);

            return this.EndGetMuteState(task);
        }

        /// <summary>
        /// Get the last mute state of the instrument.
        /// </summary>
        /// <returns>Bool mute state. True indicates input is muted.</returns>
        public bool GetLastMuteState()
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginGetMuteState(null, null, false, false);

            return this.EndGetMuteState(task);
        }

        /// <summary>
        /// Begin async operation to get the mute state.  Result will be returned in the EndGetMuteState call.
        /// </summary>
        /// <param name="userCallback">Optional caller defined delegate.</param>
        /// <param name="stateObject">Optional caller defined object.</param>
        /// <returns>IAsyncResult.</returns>
        public IAsyncResult BeginGetMuteState(AsyncCallback userCallback, object stateObject, bool currentMuteState)
        {
            return this.BeginGetMuteState(userCallback, stateObject, true, currentMuteState);
        }

        /// <summary>
        /// Begin async operation to get the mute state.  Result will be returned in the EndGetMuteState call.
        /// </summary>
        /// <param name="userCallback">Optional caller defined delegate.</param>
        /// <param name="stateObject">Optional caller defined object.</param>
        /// <returns>IAsyncResult.</returns>
        private IAsyncResult BeginGetMuteState(AsyncCallback userCallback, object stateObject, bool calledExternally, bool currentMuteState)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskGetMuteState(userCallback, stateObject, _commAgent, _side, currentMuteState);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// End async operation to get the mute state.
        /// </summary>
        /// <param name="result">Handle to return results from.</param>
        public bool EndGetMuteState(IAsyncResult result)
        {
            // This stays false only when the task failed, and in that case ThrowException is
            // expected to leave the method before the return is reached.
            bool muteState = false;

            _commAgent.TestPreconditions();

            TaskGetMuteState task = result as TaskGetMuteState;

            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetMuteState");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
            else
            {
                muteState = task.MuteState;
            }

            // Perform task completion processing.
            task.PostProcessOnMainThread();

            return muteState;
        }

        #endregion

        #region Data Log Functions

        public void ClearDataLog()
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginClearDataLog(null, null, false);

            this.EndClearDataLog(task);
        }

        /// <summary>
        /// Erases the data log in an asynchronous context.  To wait for completion call EndClearDataLog or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginClearDataLog(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginClearDataLog(userCallback, stateObject, true);
        }

        /// <summary>
        /// Erases the data log in an asynchronous context.  To wait for completion call EndClearDataLog or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginClearDataLog(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            // This task is queued without a PreProcessOnMainThread call, but EndClearDataLog still
            // runs PostProcessOnMainThread on it.
            CommunicationAgent.Task task = new CommunicationAgent.TaskClearDataLog(userCallback, stateObject, this._commAgent, this._side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginClearDataLog.</param>
        public void EndClearDataLog(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskClearDataLog task = result as CommunicationAgent.TaskClearDataLog;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndClearDataLog");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // Make sure the passed task is complete then do PostProcessing.
            task.PostProcessOnMainThread();
        }

        #endregion

        #region Set CROS Mode

        /// <summary>
        /// Sets the device in CROS/BiCROS mode.
        /// </summary>
        /// <param name="crosBiCrosDeviceType">CROS Device Type.</param>
        public void SetCrosBiCrosDeviceType(CrosBiCrosDeviceType crosBiCrosDeviceType)
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginSetCrosBiCrosDeviceType(crosBiCrosDeviceType, null, null, false);

            this.EndSetCrosBiCrosDeviceType(task);
        }

        /// <summary>
        /// Sets the device in CROS/BiCROS mode through an asynchronous call.
        /// </summary>
        /// <param name="crosBiCrosDeviceType">CROS Device Type.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginSetCrosBiCrosDeviceType(CrosBiCrosDeviceType crosBiCrosDeviceType, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginSetCrosBiCrosDeviceType(crosBiCrosDeviceType, userCallback, stateObject, true);
        }

        /// <summary>
        /// Sets the device in CROS/BiCROS mode through an asynchronous call.
        /// </summary>
        /// <param name="crosBiCrosDeviceType">CROS Device Type.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginSetCrosBiCrosDeviceType(CrosBiCrosDeviceType crosBiCrosDeviceType, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            // There is no pre-processing step for this task. Its post-processing runs in
            // EndSetCrosBiCrosDeviceType.
            CommunicationAgent.TaskSetCrosBiCrosDeviceType task = new CommunicationAgent.TaskSetCrosBiCrosDeviceType(userCallback, stateObject, _commAgent, _side, crosBiCrosDeviceType);
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="asyncResult">IAsyncResult reference returned from a call to BeginSetCrosBiCrosDeviceType.</param>
        public void EndSetCrosBiCrosDeviceType(IAsyncResult asyncResult)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskSetCrosBiCrosDeviceType task = asyncResult as CommunicationAgent.TaskSetCrosBiCrosDeviceType;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndSetCrosBiCrosDeviceType");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // Make sure the passed task is complete then do PostProcessing
            task.PostProcessOnMainThread();
        }

        #endregion

        #region Clear Self Learning

        public void ClearSelfLearning()
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginClearSelfLearning(null, null, false);

            this.EndClearSelfLearning(task);
        }

        /// <summary>
        /// Clears self learning in an asynchronous context.  To wait for completion call EndClearSelfLearning or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginClearSelfLearning(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginClearSelfLearning(userCallback, stateObject, true);
        }

        /// <summary>
        /// Clears self learning in an asynchronous context.  To wait for completion call EndClearSelfLearning or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginClearSelfLearning(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskClearSelfLearning(userCallback, stateObject, _commAgent, _side);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginClearSelfLearning.</param>
        public void EndClearSelfLearning(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskClearSelfLearning task = result as TaskClearSelfLearning;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndClearSelfLearning");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        #endregion

        #region Data Log Enable

        public void EnableDataLogInEEPROM(bool dataLogOn)
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginEnableDataLogInEEPROM(dataLogOn, null, null, false);

            this.EndEnableDataLogInEEPROM(task);
        }

        /// <summary>
        /// Enables or disables the data log recording in EEPROM in an asynchronous context. 
        /// To wait for completion call EndEnableDataLogInEEPROM or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="dataLogOn">If true the data log recording will be enabled, if false it will be disabled.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginEnableDataLogInEEPROM(bool dataLogOn, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginEnableDataLogInEEPROM(dataLogOn, userCallback, stateObject, true);
        }

        /// <summary>
        /// Enables or disables the data log recording in EEPROM in an asynchronous context. 
        /// To wait for completion call EndEnableDataLogInEEPROM or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="dataLogOn">If true the data log recording will be enabled, if false it will be disabled.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginEnableDataLogInEEPROM(bool dataLogOn, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskEnableDataLogInEEPROM(userCallback, stateObject, _commAgent, _side, dataLogOn);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginEnableDataLogInEEPROM.</param>
        public void EndEnableDataLogInEEPROM(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskEnableDataLogInEEPROM task = result as TaskEnableDataLogInEEPROM;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndEnableDataLogInEEPROM");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void EnableDataLogInRAM(bool dataLogOn)
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = this.BeginEnableDataLogInRAM(dataLogOn, null, null, false);

            this.EndEnableDataLogInRAM(task);
        }

        /// <summary>
        /// Enables or disables the data log recording in RAM in an asynchronous context. 
        /// To wait for completion call EndEnableDataLogInRAM or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="dataLogOn">If true the data log recording will be enabled, if false it will be disabled.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginEnableDataLogInRAM(bool dataLogOn, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginEnableDataLogInRAM(dataLogOn, userCallback, stateObject, true);
        }

        /// <summary>
        /// Enables or disables the data log recording in RAM in an asynchronous context. 
        /// To wait for completion call EndEnableDataLogInRAM or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="dataLogOn">If true the data log recording will be enabled, if false it will be disabled.</param>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginEnableDataLogInRAM(bool dataLogOn, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskEnableDataLogInRAM(userCallback, stateObject, _commAgent, _side, dataLogOn);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginEnableDataLogInRAM.</param>
        public void EndEnableDataLogInRAM(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskEnableDataLogInRAM task = result as TaskEnableDataLogInRAM;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndEnableDataLogInRAM");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }
        #endregion

        #region Enable/Disable Aid Controls
        /// <summary>
        /// Unlike most synchronous wrappers, this one does not test preconditions before the
        /// private Begin. The check happens inside BeginEnableAidControls with calledExternally
        /// false.
        /// </summary>
        public void EnableAidControls(bool enable)
        {
            IAsyncResult task = this.BeginEnableAidControls(null, null, enable, false);

            this.EndEnableAidControls(task);
        }

        public IAsyncResult BeginEnableAidControls(AsyncCallback userCallback, object stateObject, bool enable)
        {
            return this.BeginEnableAidControls(userCallback, stateObject, enable, true);
        }

        private IAsyncResult BeginEnableAidControls(AsyncCallback userCallback, object stateObject, bool enable, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskEnableAidControls(userCallback, stateObject, _commAgent, _side, enable);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndEnableAidControls(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskEnableAidControls task = result as TaskEnableAidControls;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }
        #endregion
        

        #region Feedback Cancel Configurator

        public void ConfigureFBCInitialization()
        {
            IAsyncResult task = this.BeginConfigureFBCInitialization(null, null, false);

            this.EndConfigureFBCInitialization(task);
        }

        /// <summary>
        /// Configures the feedback canceller initialization in an asynchronous context.
        /// To wait for completion call EndConfigureFBCInitialization or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginConfigureFBCInitialization(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginConfigureFBCInitialization(userCallback, stateObject, true);
        }

        /// <summary>
        /// Configures the feedback canceller initialization in an asynchronous context.
        /// To wait for completion call EndConfigureFBCInitialization or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginConfigureFBCInitialization(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskConfigureFBCInitialization(userCallback, stateObject, _commAgent, _side);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginConfigureFBCInitialization.</param>
        public void EndConfigureFBCInitialization(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskConfigureFBCInitialization task = result as TaskConfigureFBCInitialization;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void ResetFBCInitialization()
        {
            IAsyncResult task = this.BeginResetFBCInitialization(null, null, false);

            this.EndResetFBCInitialization(task);
        }

        /// <summary>
        /// Resets the feedback canceller initialization in an asynchronous context.
        /// To wait for completion call EndResetFBCInitialization or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginResetFBCInitialization(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginResetFBCInitialization(userCallback, stateObject, true);
        }

        /// <summary>
        /// Resets the feedback canceller initialization in an asynchronous context.
        /// To wait for completion call EndResetFBCInitialization or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginResetFBCInitialization(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskResetFBCInitialization(userCallback, stateObject, _commAgent, _side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginResetFBCInitialization.</param>
        public void EndResetFBCInitialization(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskResetFBCInitialization task = result as CommunicationAgent.TaskResetFBCInitialization;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public bool GetRebootStatus()
        {
            IAsyncResult task = this.BeginGetRebootStatus(null, null, false);

            return this.EndGetRebootStatus(task);
        }

        /// <summary>
        /// Reads whether the aid has been rebooted in an asynchronous context.
        /// To wait for completion call EndGetRebootStatus or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        public IAsyncResult BeginGetRebootStatus(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGetRebootStatus(userCallback, stateObject, true);
        }

        /// <summary>
        /// Reads whether the aid has been rebooted in an asynchronous context.
        /// To wait for completion call EndGetRebootStatus or WaitHandle.WaitOne on the property AsyncWaitHandle in the IAsyncResult.
        /// </summary>
        /// <param name="userCallback">Optional program to execute when the process completes.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling code.</param>
        /// <returns></returns>
        private IAsyncResult BeginGetRebootStatus(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskGetRebootStatus(userCallback, stateObject, _commAgent, _side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Waits for asynchronous execution to completes or returns if it has already completed.
        /// </summary>
        /// <param name="result">IAsyncResult reference returned from a call to BeginGetRebootStatus.</param>
        public bool EndGetRebootStatus(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskGetRebootStatus task = result as TaskGetRebootStatus;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            return task.AidHasBeenRebooted;
        }

        #endregion

        #region Read/Write

        /// <summary>
        /// Gets the index number of the current memory that an audiology instrument is using.
        /// The memory may have been activated either via a command from HiA or via a mechanical switch.
        /// </summary>
        public int CurrentMemoryIndex
        {
            get { return m_currentMemoryIndex; }
        }

        /// <summary>
        /// Calls Activate Memory commandm to set the active memory to a specific 
        /// indexed memory slot (One is always selected, but the command determines a specific memory to show).
        /// </summary>
        /// <param name="memoryIndex">Index of the memory to show.</param>
        public void ActivateMemory(int memoryIndex)
        {            
           _commAgent.TestPreconditions();

                try
                {
                    // The activated index is cached only by EndActivateMemory after success. A
                    // failed activation therefore leaves CurrentMemoryIndex at the previous value.
                    ActivateSpecificMemory(memoryIndex);
                
                }
                catch (CommunicationsException cce)
                {
                    throw cce;
                }
        }

        /// <summary>
        /// Provides an abstraction for setting the active memory pointer
        /// to keep it in sync with the part.
        /// </summary>
        public void SynchronizeActiveMemory()
        {
            _commAgent.TestPreconditions();

            try
            {
                // Re-sends the cached memory index. Before any successful activation this is index
                // 0.
                this.ActivateSpecificMemory(this.m_currentMemoryIndex);
                
            }
            catch (CommunicationsException cce)
            {
                throw cce;
            }
        }

        /// <summary>
        /// Helper function to activate the memory.
        /// </summary>
        /// <param name="memoryIndex">Index of the memory to show.</param>
        private void ActivateSpecificMemory(int memoryIndex)
        {
            try
            {
                // This calls the public Begin, which tests preconditions again with its default
                // behaviour rather than as an internal call.
                IAsyncResult task = BeginActivateMemory(memoryIndex, null, null);

                EndActivateMemory(task);
            }
            catch (CommunicationsException cce)
            {
                throw cce;
            }
        }

        /// <summary>
        /// Begin asynchronous call to activate memory to an indexed memory slot.
        /// This defines which memory is showing. To wait for completion
        /// call one of the End methods or WaitHandle.WaitOne on IAsyncResult.AsyncWaitHandle.
        /// </summary>
        /// <param name="memoryIndex">Index of the memory to show.</param>
        /// <param name="userCallback">Optional caller defined delegate.</param>
        /// <param name="stateObject">Optional caller defined object.</param>
        /// <returns>IAsyncResult.</returns>
        public IAsyncResult BeginActivateMemory(int memoryIndex, AsyncCallback userCallback, object stateObject)
        {
            _commAgent.TestPreconditions();

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            Instrument instrument = _commAgent._instruments[_side];

            // Memory activation needs the audiology instrument model, which exists only after the
            // instrument has been read. Without it the call throws before any task is created.
            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }
           
            CommunicationAgent.Task task = new TaskActivateMemory(userCallback, stateObject, _commAgent, instrument.AudiologyInstrument, _side, memoryIndex);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Completes asynchronous activate memory to the indexed memory slot started with the 
        /// BeginActivateMemory call. If asynchronous operation has already completed 
        /// this method will return otherwise it will wait for asynchronous operation 
        /// to complete then returns.
        /// </summary>
        /// <param name="result">IAsyncResult holding samples and event to wait on. Created by 
        /// ActivateMemory.</param>
        public void EndActivateMemory(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskActivateMemory task = result as TaskActivateMemory;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndActivateMemory");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // Store the index of the activated memory.
            m_currentMemoryIndex = task.MemoryIndex;         

        }

        /// <summary>
        /// Provides an asynchronous call to set the RAM_Active settings.
        /// </summary>
        /// <param name="userCallback">Callback to execute when the command is complete.</param>
        /// <param name="stateObject">Optional object to be passed back to the calling program.</param>
        /// <returns>An AsyncResult Identifier.</returns>
        public IAsyncResult BeginActivateRAMActive(AsyncCallback userCallback, object stateObject)
        {
            _commAgent.TestPreconditions();

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            Instrument instrument = _commAgent._instruments[_side];

            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }

            CommunicationAgent.Task task = new TaskActivateRAMActive(userCallback, stateObject, instrument.AudiologyInstrument, _commAgent, _side);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        
        /// <summary>
        /// Terminates the asynchronous request of the BeginActiveRAMActive call by 
        /// waiting for it to complete (if it hasn't already terminated).
        /// </summary>
        /// <param name="result">AsyncResult Identifier.</param>
        public void EndActivateRAMActive(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskActivateRAMActive task = result as TaskActivateRAMActive;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndActivateRAMActive");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Writes the blank productline ID.
        /// </summary>
        /// <param name="side"></param>
        public void WriteBlankProductLineID(Side side)
        {
            // This delegates to the communication agent using the side argument rather than this
            // agent's own side.
            _commAgent.ChangeManufacturer(side, 0);
        }

        #endregion

        #region Tone/SPK Generation

        /// <summary>
        /// Call to generate a custom tone or turns off generation of the tone.
        /// </summary>
        /// <param name="turnOn">Determines whether or not the tone should play.</param>
        /// <param name="frequency">Only available when turnOn = true.  Frequency the tone should resonate at, in Hz.</param>
        /// <param name="level">Only available when turnOn = true.  Level of the tone, in dB-SPL as measured by a 2cc or HA-1 coupler.</param>
        public void GenerateTone(bool turnOn, int frequency, double level)
        {
            IAsyncResult task = this.BeginGenerateTone(turnOn, frequency, level, null, null, false);

            this.EndGenerateTone(task);
        }

        public IAsyncResult BeginGenerateTone(bool turnOn, int frequency, double level, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGenerateTone(turnOn, frequency, level, userCallback, stateObject, true);
        }

        private IAsyncResult BeginGenerateTone(bool turnOn, int frequency, double level, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            Instrument instrument = _commAgent._instruments[_side];

            // For the tone methods, the audiology instrument is checked before the connection, the
            // reverse of the order used in the other Begin methods. So an unread instrument
            // reports InvalidOperationException even while it is disconnected.
            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }

            if (instrument.ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskToneGeneration(userCallback, stateObject, _commAgent, _side, turnOn, frequency, level);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndGenerateTone(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskToneGeneration task = result as TaskToneGeneration;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGenerateTone");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Call to generate a custom tone or turns off generation of the tone.
        /// This version does not return until the sequence has been written to the device.
        /// </summary>
        /// <param name="toneSequence"></param>
        public void GenerateToneSequence(ToneSequence toneSequence)
        {
            IAsyncResult task = this.BeginGenerateToneSequence(toneSequence, null, null, false);

            this.EndGenerateToneSequence(task);
        }

        /// <summary>
        /// Generates a custom tone sequence.
        /// </summary>
        /// <param name="toneSequence"></param>
        /// <param name="userCallback"></param>
        /// <param name="stateObject"></param>
        /// <returns></returns>
        public IAsyncResult BeginGenerateToneSequence(ToneSequence toneSequence, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGenerateToneSequence(toneSequence, userCallback, stateObject, true);
        }

        /// <summary>
        /// Generates a custom tone sequence.
        /// </summary>
        /// <param name="toneSequence"></param>
        /// <param name="userCallback"></param>
        /// <param name="stateObject"></param>
        /// <param name="calledExternally"></param>
        /// <returns></returns>
        private IAsyncResult BeginGenerateToneSequence(ToneSequence toneSequence, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                // This overload names the side in the exception, unlike the plain
                // InstrumentNotRespondingException used elsewhere in this region.
                throw new InstrumentNotRespondingException(_side);
            }

            CommunicationAgent.TaskToneSequenceGeneration task = new CommunicationAgent.TaskToneSequenceGeneration(userCallback, stateObject, _commAgent, _side, toneSequence);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndGenerateToneSequence(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskToneSequenceGeneration task = result as CommunicationAgent.TaskToneSequenceGeneration;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGenerateToneSequence");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// ToneDuration and RampDuration are being deprecated and replaced with default values used in the MDO. See MDO Code GenerateCustomToneTaskListV1
        /// </summary>
        [Obsolete("Tone duration and ramp duration are deprecated and not available in newer devices. Use the version of the method that does not contain those parameters (which is hard-coded to 192 ms and 32 ms respectively).")]
        public void GenerateCustomTone(double toneDuration, double rampDuration, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed)
        {
            IAsyncResult task = this.BeginGenerateCustomTone(toneDuration, rampDuration, frequency, level, interStimulusTime, minSeqCount, pulsed, null, null, false);

            this.EndGenerateCustomTone(task);
        }

        /// <summary>
        /// This overload lets the task use its own fixed tone and ramp durations, which the
        /// Obsolete message gives as 192 ms and 32 ms.
        /// </summary>
        public void GenerateCustomTone(int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed)
        {
            IAsyncResult task = this.BeginGenerateCustomTone(frequency, level, interStimulusTime, minSeqCount, pulsed, null, null, false);
            this.EndGenerateCustomTone(task);
        }

        /// <summary>
        /// ToneDuration and RampDuration are being deprecated and replaced with default values. See MDO Code GenerateCustomToneTaskListV1
        /// </summary>
        [Obsolete("Tone duration and ramp duration are deprecated and not available in newer devices. Use the version of the method that does not contain those parameters (which is hard-coded to 192 ms and 32 ms respectively).")]
        public IAsyncResult BeginGenerateCustomTone(double toneDuration, double rampDuration, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGenerateCustomTone(toneDuration, rampDuration, frequency, level, interStimulusTime, minSeqCount, pulsed, userCallback, stateObject, true);
        }

        public IAsyncResult BeginGenerateCustomTone(int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGenerateCustomTone(frequency, level, interStimulusTime, minSeqCount, pulsed, userCallback, stateObject, true);
        }

        /// <summary>
        /// ToneDuration and RampDuration are being deprecated and replaced with default values. See MDO Code GenerateCustomToneTaskListV1
        /// </summary>
        [Obsolete("Tone duration and ramp duration are deprecated and not available in newer devices. Use the version of the method that does not contain those parameters (which is hard-coded to 192 ms and 32 ms respectively).")]
        private IAsyncResult BeginGenerateCustomTone(double toneDuration, double rampDuration, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            Instrument instrument = _commAgent._instruments[_side];

            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }

            if (instrument.ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskCustomToneGeneration(userCallback, stateObject, _commAgent, _side, toneDuration, rampDuration, frequency, level, interStimulusTime, minSeqCount, pulsed);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// ToneDuration and RampDuration are being deprecated and replaced with default values. See MDO Code GenerateCustomToneTaskListV1
        /// </summary>
        private IAsyncResult BeginGenerateCustomTone(int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            Instrument instrument = _commAgent._instruments[_side];

            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }

            if (instrument.ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskCustomToneGeneration(userCallback, stateObject, _commAgent, _side, frequency, level, interStimulusTime, minSeqCount, pulsed);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndGenerateCustomTone(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskCustomToneGeneration task = result as TaskCustomToneGeneration;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGenerateCustomTone");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void GenerateCustomToneSequence(CustomToneSequence customToneSequence)
        {
            IAsyncResult task = this.BeginGenerateCustomToneSequence(customToneSequence, null, null, false);

            this.EndGenerateCustomToneSequence(task);
        }

        

        public IAsyncResult BeginGenerateCustomToneSequence(CustomToneSequence customToneSequence, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGenerateCustomToneSequence(customToneSequence, userCallback, stateObject, true);
        }

        private IAsyncResult BeginGenerateCustomToneSequence(CustomToneSequence customToneSequence, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            Instrument instrument = _commAgent._instruments[_side];

            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }

            if (instrument.ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new TaskCustomToneSequenceGeneration(userCallback, stateObject, _commAgent, _side, customToneSequence);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndGenerateCustomToneSequence(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskCustomToneSequenceGeneration task = result as TaskCustomToneSequenceGeneration;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGenerateCustomToneSequence");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void StopCustomTone()
        {
            IAsyncResult task = this.BeginStopCustomTone(null, null, false);

            this.EndStopCustomTone(task);
        }

        public IAsyncResult BeginStopCustomTone(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginStopCustomTone(userCallback, stateObject, true);
        }

        private IAsyncResult BeginStopCustomTone(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            Instrument instrument = _commAgent._instruments[_side];

            if (instrument.AudiologyInstrument == null)
            {
                throw new InvalidOperationException("Audiology instrument has not been read.");
            }

            if (instrument.ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskStopCustomToneGeneration(userCallback, stateObject, _commAgent, _side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndStopCustomTone(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskStopCustomToneGeneration task = result as CommunicationAgent.TaskStopCustomToneGeneration;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndStopCustomTone");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        #endregion

        #region Realtime Data
        public void RealtimeDataStartStop(bool turnOn, RealTimeDataFlags realTimeDataFlags)
        {
            IAsyncResult task = this.BeginRealtimeDataStartStop(turnOn, realTimeDataFlags, null, null, false);

            this.EndRealtimeDataStartStop(task);
        }

        /// <summary>
        /// Initiates a sequence in the instrument to collect real-time data on its present state.
        /// </summary>
        /// <param name="turnOn"></param>
        /// <param name="realTimeDataFlags"></param>
        /// <param name="userCallback"></param>
        /// <param name="stateObject"></param>
        /// <returns></returns>
        public IAsyncResult BeginRealtimeDataStartStop(bool turnOn, RealTimeDataFlags realTimeDataFlags, AsyncCallback userCallback, object stateObject)
        {
            // External callers are always recorded as InstrumentOperationInitiator.Consumer. The
            // initiator overload is private, so only code in this class can choose another value.
            return this.BeginRealtimeDataStartStop(turnOn, realTimeDataFlags, userCallback, stateObject, InstrumentOperationInitiator.Consumer, true);
        }

        private IAsyncResult BeginRealtimeDataStartStop(bool turnOn, RealTimeDataFlags realTimeDataFlags, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            return this.BeginRealtimeDataStartStop(turnOn, realTimeDataFlags, userCallback, stateObject, InstrumentOperationInitiator.Consumer, calledExternally);
        }

        /// <summary>
        /// Initiates a sequence in the instrument to collect real-time data on its present state.
        /// </summary>
        /// <param name="turnOn"></param>
        /// <param name="realTimeDataFlags"></param>
        /// <param name="userCallback"></param>
        /// <param name="stateObject"></param>
        /// <returns></returns>
        private IAsyncResult BeginRealtimeDataStartStop(bool turnOn, RealTimeDataFlags realTimeDataFlags, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            TaskRealtimeStartStop task = new TaskRealtimeStartStop(userCallback, stateObject, _commAgent, _side, turnOn, realTimeDataFlags, initiator);
            
            // Pre-processing runs before the task is queued. The matching post-processing happens
            // in EndRealtimeDataStartStop after the result is checked.
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// End the RealTime sequence in the instrument.
        /// </summary>
        /// <param name="asyncResult">IAsyncResult to wait on.</param>
        public void EndRealtimeDataStartStop(IAsyncResult asyncResult)
        {
            _commAgent.TestPreconditions();

            TaskRealtimeStartStop task = asyncResult as TaskRealtimeStartStop;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // Make sure the passed task is complete then do PostProcessing
            task.PostProcessOnMainThread();
        }

        /// <summary>
        /// Initiate a realtime polling task.
        /// </summary>
        /// <param name="pollFrequency"></param>
        /// <param name="successCallback"></param>
        /// <param name="errorCallback"></param>
        /// <param name="stateObject"></param>
        /// <returns></returns>
        public IAsyncResult BeginRealtimeDataPolling(TimeSpan pollFrequency, AsyncCallback successCallback, AsyncCallback errorCallback, object stateObject)
        {
            _commAgent.TestPreconditions();

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException();
            }

            // The task reports to RealtimePollingCallback, not to the caller. The caller's two
            // callbacks are kept in fields and dispatched from there according to the task's
            // Exception.
            TaskRealtimeDataPolling task = new TaskRealtimeDataPolling(RealtimePollingCallback, stateObject, _commAgent, _side, pollFrequency);

            // The callbacks are stored once per agent, so starting a second poll on this side
            // replaces the callbacks of the first one.
            _realtimePollingSuccessCallback = successCallback;
            _realtimePollingErrorCallback = errorCallback;

            task.PreProcessOnMainThread();
            // Polling is always queued on the TaskExecutive, even in single-threaded mode, because
            // it repeats at pollFrequency and cannot run inline.
            TaskExecutive.Instance.AddTask(task);

            return task;
        }

        /// <summary>
        /// RealTime polling callback to be executed on success or failure of polling.
        /// </summary>
        /// <param name="ar"></param>
        internal void RealtimePollingCallback(IAsyncResult ar)
        {
            // The direct cast throws if the result is not a TaskRealtimeDataPolling. Only tasks
            // built in BeginRealtimeDataPolling are routed here.
            TaskRealtimeDataPolling task = (TaskRealtimeDataPolling)ar;

            if (task.Exception == null)
            {
                try
                {
                    if (_realtimePollingSuccessCallback != null)
                    {
                        _realtimePollingSuccessCallback(ar);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the caller's callback are logged and then swallowed, so a
                    // faulty callback cannot break the polling task that invoked it.
                    BasicLogManager.GetLogger(GetType()).Info("RTD polling success callback threw an exception", e);
                }
            }
            else
            {
                // The polling error is logged before the error callback runs, so it is recorded
                // even when no error callback was supplied.
                BasicLogManager.GetLogger(GetType()).Info("RTD polling error:", task.Exception);
                try
                {
                    if (_realtimePollingErrorCallback != null)
                    {
                        _realtimePollingErrorCallback(ar);
                    }
                }
                catch (Exception e)
                {
                    BasicLogManager.GetLogger(GetType()).Info("RTD polling error callback threw an exception", e);
                }
            }
        }

        /// <summary>
        /// Takes the collected real-time data from a request made using the BeginRTDPolling function.
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns></returns>
        public IRealTimeData[] GetPendingRealtimeData(IAsyncResult asyncResult)
        {
            // By default the unit-test substitution may apply. Pass bUseActual true to always get
            // the device data.
            return GetPendingRealtimeData(asyncResult, false);
        }

        /// <summary>
        /// Takes the collected real-time data from a request made using the BeginRTDPolling function.
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns></returns>
        public IRealTimeData[] GetPendingRealtimeData(IAsyncResult asyncResult, bool bUseActual)
        {
            TaskRealtimeDataPolling task = asyncResult as TaskRealtimeDataPolling;

            if (!(asyncResult is TaskRealtimeDataPolling))
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            // The data is taken while polling continues. Each call returns what has been collected
            // so far, with model corrections applied.
            IRealTimeData[] returnArray = task.GetCollectedData();
            if (!bUseActual)
            {
                PerformUnitTestModifications(ref returnArray);
            }
            return ApplyCorrections(returnArray);
        }

        /// <summary>
        /// Each sample is corrected in place using the current memory index and the programmer
        /// type, so both must be up to date. Without a current programming service the samples are
        /// returned uncorrected.
        /// </summary>
        private IRealTimeData[] ApplyCorrections(IRealTimeData[] realTimeData)
        {
            IProgrammingService progService = this._commAgent.GetCurrentProgrammingService();
            if (progService != null)
            {
                for (int i = 0; i < realTimeData.Length; i++)
                {
                    realTimeData[i] = progService.ApplyModelCorrectionsToRealTimeData(_side, this._commAgent._instruments[this._side].AudiologyInstrument, realTimeData[i], m_currentMemoryIndex, _isSpeedPort);
                }
            }
            return realTimeData;
        }

        /// <summary>
        /// When the UnitTestRealTimeDisplay app setting equals "true" (in any letter case), every
        /// collected sample is replaced with a fixed test sample. The sample's shape depends on the
        /// firmware generation: 12 bands with 8 flags for v1, and 16 flags and values otherwise. If
        /// no audiology instrument has been read, nothing is replaced.
        /// </summary>
        private void PerformUnitTestModifications(ref IRealTimeData[] collectedData)
        {
            IAudiologyInstrument ai = this._commAgent._instruments[this._side].AudiologyInstrument;
            if (ai != null)
            {
                if (ai.Definition.AudiologyInstrumentConfig.Firmware == Definition.Firmware.v1)
                {
                    RealTimeData_v2 testData = new RealTimeData_v2(
                     new double[] { -40, -41, -42, -43, -44, -45, -46, -47, -48, -49, -50, -51 },
                     new double[] { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 },
                     -30.0, new bool[] { true, true, true, true, false, false, false, false },
                     null, 0.5, true, false, false, false,
                     new double[] {-10, -9, -8, -7, -6, -5, -4, -3},
                     new double[] {-2, -3, -4, -5, -6, -7, -8, -9 });

                    // The app setting is read only once per agent and then cached, so changing it
                    // later has no effect on this instance.
                    if (!m_checkedForUnitTestFlag)
                    {
                        m_unitTestFlagIsSet = (String.Compare(ConfigurationManager.AppSettings["UnitTestRealTimeDisplay"], "true", true, CultureInfo.InvariantCulture)) == 0;
                        m_checkedForUnitTestFlag = true;
                    }
                    if (m_unitTestFlagIsSet)
                    {
                        for (int i = 0; i < collectedData.Length; i++)
                        {
                            collectedData[i] = testData;
                        }
                    }
                }
                else
                {
                    TatraRealTimeData testData = new TatraRealTimeData(
                    new double[] { -40, -41, -42, -43, -44, -45, -46, -47, -48, -49, -50, -51 },
                    new double[] { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 },
                    -30.0, new bool[] { true, true, true, true, true, true, true, true, false, false, false, false, false, false, true, true },
                    null, 0.5,
                     new double[] {-10, -9, -8, -7, -6, -5, -4, -3, -10, -9, -8, -7, -6, -5, -4, -3},
                     new double[] {-2, -3, -4, -5, -6, -7, -8, -9, -2, -3, -4, -5, -6, -7, -8, -9 },
                     true, false, false, false, false, false, false, false);

                    if (!m_checkedForUnitTestFlag)
                    {
                        m_unitTestFlagIsSet = (String.Compare(ConfigurationManager.AppSettings["UnitTestRealTimeDisplay"], "true", true, CultureInfo.InvariantCulture)) == 0;
                        m_checkedForUnitTestFlag = true;
                    }
                    if (m_unitTestFlagIsSet)
                    {
                        for (int i = 0; i < collectedData.Length; i++)
                        {
                            collectedData[i] = testData;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Waits for all polled IRealTimeData objects to be communicated from the instrument
        /// and stops the RTD polling.
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns></returns>
        public IRealTimeData[] EndRealtimeDataPolling(IAsyncResult asyncResult)
        {
            return EndRealtimeDataPolling(asyncResult, false);
        }

        /// <summary>
        /// Waits for all polled IRealTimeData objects to be communicated from the instrument
        /// and stops the RTD polling.
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns></returns>
        public IRealTimeData[] EndRealtimeDataPolling(IAsyncResult asyncResult, bool bUseActual)
        {
            _commAgent.TestPreconditions();

            TaskRealtimeDataPolling task = asyncResult as TaskRealtimeDataPolling;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument");
            }

            // A repeating poll never completes on its own, so it is cancelled silently instead of
            // being waited on. A one-shot poll, with RepeatDuration zero, is waited on.
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // Unlike GetPendingRealtimeData, this always returns the real device data with
            // corrections and never the unit-test substitute. The bUseActual argument is not used
            // here.
            IRealTimeData[] collectedData = task.GetCollectedData();

            return ApplyCorrections(collectedData);
        }

        #endregion

        #region Feedback Cancel Initialization

        public void CancelFBCInitialization(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskFeedbackCanceller2 t = result as CommunicationAgent.TaskFeedbackCanceller2;
            // The is-check rejects both null and a task of the wrong type, although the message
            // mentions only null.
            if (!(result is CommunicationAgent.TaskFeedbackCanceller2))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CancelFBCInitialization - input is NULL");
            }
            t.FBCInitializationCancel();
        }
        public void PerformFBCInitialization(Side side)
        {
            IAsyncResult task = this.BeginPerformFBCInitialization(side, null, null, false, null, null);

            this.EndPerformFBCInitialization(task);
        }

        public IAsyncResult BeginPerformFBCInitialization(Side side, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginPerformFBCInitialization(side, userCallback, stateObject, null, null);

        }

        public IAsyncResult BeginPerformFBCInitialization(Side side, AsyncCallback userCallback, object stateObject, double[] frontMicResponseOverride, double[] rearMicResponseOverride)
        {
            return this.BeginPerformFBCInitialization(side, userCallback, stateObject, true, frontMicResponseOverride, rearMicResponseOverride);
        }

        /// <summary>
        /// This method takes its own side, which may be BothInstruments, and checks each affected
        /// side's connection separately. The exception names the side that is not connected,
        /// checking right before left.
        /// </summary>
        private IAsyncResult BeginPerformFBCInitialization(Side side, AsyncCallback userCallback, object stateObject, bool calledExternally, double[] frontMicResponseOverride, double[] rearMicResponseOverride)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (side == Side.Right || side == Side.Both)
            {
                if (this._commAgent._instruments[Side.Right].ConnectionStatus != InstrumentConnectionStatus.Connected)
                {
                    throw new InstrumentNotRespondingException(Side.Right);
                }
            }

            if (side == Side.Left || side == Side.Both)
            {
                if (this._commAgent._instruments[Side.Left].ConnectionStatus != InstrumentConnectionStatus.Connected)
                {
                    throw new InstrumentNotRespondingException(Side.Left);
                }
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskFeedbackCanceller2(userCallback, stateObject, this._commAgent, side
                , frontMicResponseOverride, rearMicResponseOverride);
            // The task is always queued, regardless of IsMultiThreaded.
            TaskExecutive.Instance.AddTask(task);
            return task;
        }

        public void EndPerformFBCInitialization(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskFeedbackCanceller2 task = result as CommunicationAgent.TaskFeedbackCanceller2;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndPerformFBCInitialization - Result is NULL");
            }
            // End runs Execute on the calling thread instead of waiting on a wait handle.
            // Pre-processing is never called for this task, but post-processing is.
            task.Execute();

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        /// <summary>
        /// Clears existing Feedback Cancellation data to force a new one to be read from the device.
        /// </summary>
        public void ClearFBCInitialization()
        {
            IAsyncResult task = this.BeginClearFBCInitialization(null, null, false);

            this.EndClearFBCInitialization(task);
        }

        /// <summary>
        /// Clears existing Feedback Cancellation data to force a new one to be read from the device.
        /// </summary>
        public IAsyncResult BeginClearFBCInitialization(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginClearFBCInitialization(userCallback, stateObject, true);
        }

        /// <summary>
        /// Clears existing Feedback Cancellation data to force a new one to be read from the device.
        /// </summary>
        private IAsyncResult BeginClearFBCInitialization(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                // This overload passes a message string instead of the side.
                throw new InstrumentNotRespondingException("No instrument connected");
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskClearFeedbackCancellerData(userCallback, stateObject, _commAgent, _side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndClearFBCInitialization(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskClearFeedbackCancellerData task = result as CommunicationAgent.TaskClearFeedbackCancellerData;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndClearFBCInitialization - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            // Make sure the passed task is complete then do PostProcessing
            task.PostProcessOnMainThread();
        }
        #endregion

        #region Real Ear Measurement
        public void CancelRealEarMeasurement(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskRealEarMeasurement t = result as CommunicationAgent.TaskRealEarMeasurement;
            if (!(result is CommunicationAgent.TaskRealEarMeasurement))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CancelRealEarMeasurment - input is NULL");
            }
            t.RealEarMeasurementCancel();
        }

        /// <summary>
        /// Basic call to perfom a real ear measurement, no argumants are required as values are 
        /// all read from the FirmwareDeviceConfiguration object.
        /// </summary>
        public void PerformRealEarMeasurement(Side side)
        {
            IAsyncResult task = BeginPerformRealEarMeasurement(side, null, null, false);

            EndPerformRealEarMeasurement(task);
        }

        public IAsyncResult BeginPerformRealEarMeasurement(Side side, AsyncCallback userCallback, object stateObject)
        {
            return BeginPerformRealEarMeasurement(side, userCallback, stateObject, true);
        }

        /// <summary>
        /// This method uses the side argument and not _side, and it performs no connection check
        /// before creating the task.
        /// </summary>
        private IAsyncResult BeginPerformRealEarMeasurement(Side side, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            CommunicationAgent.Task task = new CommunicationAgent.TaskRealEarMeasurement(userCallback, stateObject, _commAgent, side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndPerformRealEarMeasurement(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            CommunicationAgent.TaskRealEarMeasurement task = result as CommunicationAgent.TaskRealEarMeasurement;
            if (task == null)
            {
                throw new NullReferenceException("Invalid IAsyncResult argument for EndPerformRealEarMeasurement - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void CancelAdvancedRealEarMeasurement(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskAdvancedRealEarMeasurement t = result as TaskAdvancedRealEarMeasurement;
            if (!(result is TaskAdvancedRealEarMeasurement))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CancelAdvancedRealEarMeasurment - input is NULL");
            }
            t.AdvancedRealEarMeasurementCancel();
        }

        /// <summary>
        /// Basic call to perform an advanced real ear measurement. Arguments are only provided for options.
        /// </summary>
        /// <param name="side"></param>
        /// <param name="softLevelEnable"></param>
        /// <param name="averageLevelEnable"></param>
        /// <param name="loudLevelEnable"></param>
        public void PerformAdvancedRealEarMeasurement(Side side, bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable, double softLevel, double averageLevel)
        {
            IAsyncResult task = BeginPerformAdvancedRealEarMeasurement(side, null, null, false, softLevelEnable, averageLevelEnable, loudLevelEnable, softLevel, averageLevel);

            EndPerformAdvancedRealEarMeasurement(task);
        }

        public IAsyncResult BeginPerformAdvancedRealEarMeasurement(Side side, AsyncCallback userCallback, object stateObject, bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable, double softLevel, double averageLevel)
        {
            return BeginPerformAdvancedRealEarMeasurement(side, userCallback, stateObject, true, softLevelEnable, averageLevelEnable, loudLevelEnable, softLevel, averageLevel);
        }

        private IAsyncResult BeginPerformAdvancedRealEarMeasurement(Side side, AsyncCallback userCallback, object stateObject, bool calledExternally, bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable,
            double softLevel, double averageLevel)
        {
            _commAgent.TestPreconditions(calledExternally);

            CommunicationAgent.Task task = new TaskAdvancedRealEarMeasurement(userCallback, stateObject, _commAgent, side, softLevelEnable, averageLevelEnable, loudLevelEnable, softLevel, averageLevel);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndPerformAdvancedRealEarMeasurement(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskAdvancedRealEarMeasurement task = result as TaskAdvancedRealEarMeasurement;
            if (task == null)
            {
                throw new NullReferenceException("Invalid IAsyncResult argument for EndPerformAdvancedRealEarMeasurement - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        #endregion

        #region Self-diagnostics

        /// <summary>
        /// Run the Self Diagnostics Baseline Command in synchronous mode
        /// </summary>
        public void RunSelfDiagnosticsBaseline()
        {
            IAsyncResult result = BeginSelfDiagnosticsBaseline(null, null, false);

            EndSelfDiagnosticsBaseline(result);
        }

        /// <summary>
        /// Synchroonous/non-thread interface.
        /// </summary>
        public void ValidateSelfDiagnosticsBaseline()
        {
            // The preconditions are tested as an external call, because this method is public and
            // has no Begin/End pair. It performs the Begin and End steps inline.
            this._commAgent.TestPreconditions(true);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new TaskValidateSelfDiagnosticsData(null, null, this._commAgent, this._side);
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            // And wait for it complete..., for non-threaded instance just returns
            this._commAgent.TestPreconditions();
            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        /// <summary>
        /// Run the Firmware SelfDiagnosticsBaseline command as an asynchronous/threaded call
        /// </summary>
        /// <param name="userCallback"></param>
        /// <param name="stateObject"></param>
        /// <returns></returns>
        public IAsyncResult BeginSelfDiagnosticsBaseline(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginSelfDiagnosticsBaseline(userCallback, stateObject, true);
        }
        private IAsyncResult BeginSelfDiagnosticsBaseline(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            this._commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskSelfDiagnosticsBaseline(userCallback, stateObject, _commAgent, _side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndSelfDiagnosticsBaseline(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskSelfDiagnosticsBaseline task = result as CommunicationAgent.TaskSelfDiagnosticsBaseline;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndSelfDiagnosticsBaseline - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        public void CancelSelfDiagnosticBaseline(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskSelfDiagnosticsBaseline t = result as CommunicationAgent.TaskSelfDiagnosticsBaseline;
            if (!(result is CommunicationAgent.TaskSelfDiagnosticsBaseline))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CancelSelfDiagnosticBaseline - input is NULL");
            }

            t.SelfDiagnosticsBaselineCancel();
        }

        public void RunSelfDiagnosticsTest()
        {
            IAsyncResult result = this.BeginSelfDiagnosticsTest(null, null, false);

            this.EndSelfDiagnosticsTest(result);
        }

        public IAsyncResult BeginSelfDiagnosticsTest(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginSelfDiagnosticsTest(userCallback, stateObject, true);
        }
        private IAsyncResult BeginSelfDiagnosticsTest(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            this._commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskSelfDiagnosticsTest(userCallback, stateObject, _commAgent, _side);

            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndSelfDiagnosticsTest(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskSelfDiagnosticsTest task = result as CommunicationAgent.TaskSelfDiagnosticsTest;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndSelfDiagnosticsTest - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        public void CancelSelfDiagnosticTest(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskSelfDiagnosticsTest t = result as CommunicationAgent.TaskSelfDiagnosticsTest;
            if (!(result is CommunicationAgent.TaskSelfDiagnosticsTest))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CancelSelfDiagnosticTest - input is NULL");
            }

            t.SelfDiagnosticsTestCancel();
        }

        public void RunSelfDiagnosticsClear()
        {
            IAsyncResult result = this.BeginSelfDiagnosticsClear(null, null, false);

            this.EndSelfDiagnosticsClear(result);
        }

        public IAsyncResult BeginSelfDiagnosticsClear(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginSelfDiagnosticsClear(userCallback, stateObject, true);
        }
        private IAsyncResult BeginSelfDiagnosticsClear(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            this._commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskSelfDiagnosticsClear(userCallback, stateObject, _commAgent, _side);

            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndSelfDiagnosticsClear(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskSelfDiagnosticsClear task = result as CommunicationAgent.TaskSelfDiagnosticsClear;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndSelfDiagnosticsClear - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }
        #endregion

        #region Firmware field upgrade

        public void RunHAFirmwareFieldUpgrade()
        {
            // Passing 0 for productUpgradeRequest and tierUpdateRequest makes both requests use
            // their default value of 0.
            IAsyncResult result = this.BeginHAFirmwareFieldUpgrade(null, null, false, 0, 0);

            this.EndHAFirmwareFieldUpgrade(result);
        }

        public void RunHAFirmwareFieldUpgrade(uint productUpgradeRequest)
        {

            IAsyncResult result = this.BeginHAFirmwareFieldUpgrade(null, null, false, productUpgradeRequest, 0);

            this.EndHAFirmwareFieldUpgrade(result);
        }


        public IAsyncResult BeginHAFirmwareFieldUpgrade(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginHAFirmwareFieldUpgrade(userCallback, stateObject, true, 0, 0);
        }

        public IAsyncResult BeginHAFirmwareFieldUpgrade(AsyncCallback userCallback, object stateObject, uint productUpgradeRequest, uint tierUpdateRequest = 0)
        {
            return this.BeginHAFirmwareFieldUpgrade(userCallback, stateObject, true, productUpgradeRequest, tierUpdateRequest);
        }

        private IAsyncResult BeginHAFirmwareFieldUpgrade(AsyncCallback userCallback, object stateObject, bool calledExternally, uint productUpgradeRequest, uint tierUpdateRequest = 0)
        {
            this._commAgent.TestPreconditions(calledExternally);

            if (this._commAgent._instruments[this._side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            // The upgrade info is read from the device model at Begin time. The tier request is
            // stored on it before the task takes it.
            HAFirmwareFieldUpgradeInfo upgradeInfo = GetHAFirmwareFieldUpgradeInfo();
            upgradeInfo.TierUpdateSelected = tierUpdateRequest;

            CommunicationAgent.Task task = new CommunicationAgent.TaskHAFirmwareUpgrade(userCallback, stateObject, this._commAgent,
                this._side, upgradeInfo, productUpgradeRequest);

            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }
            return task;
        }

        public void EndHAFirmwareFieldUpgrade(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskHAFirmwareUpgrade task = result as CommunicationAgent.TaskHAFirmwareUpgrade;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndHAFirmwareFieldUpgrade - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        public void CancelHAFirmwareFieldUpgrade(IAsyncResult result)
        {
            this._commAgent.TestPreconditions();

            CommunicationAgent.TaskHAFirmwareUpgrade t = result as CommunicationAgent.TaskHAFirmwareUpgrade;
            if (!(result is CommunicationAgent.TaskHAFirmwareUpgrade))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CancelHAFirmwareFieldUpgrade - input is NULL");
            }

            t.HAFirmwareUpgradeCancel();
        }

        /// <summary>
        /// Returns null when the handle, identity or fitting data has not been read, or when no
        /// initialised programming service exists. FirmwareVersionInfo is passed on even when it is
        /// null.
        /// </summary>
        public HAFirmwareFieldUpgradeInfo GetHAFirmwareFieldUpgradeInfo()
        {
            Instrument instrument = _commAgent._instruments[_side];
            IAudiologyInstrumentHandle deviceHandle = instrument.HiaAudiologyInstrumentHandle;
            IAudiologyIdentityMda identity = instrument.AudiologyIdentity;
            IFittingMda fitting = instrument.FittingMda;
            Version versionInfo = instrument.FirmwareVersionInfo;

            //These should never legitimately be null for properly initialzed instrument.
            if (deviceHandle == null || identity == null || fitting == null)
            {
                return null;
            }

            IProgrammingService ps = _commAgent.GetInitializedProgrammingService();
            if (ps == null)
            {
                return null;
            }

            AudiologyInstrumentConfig instrumentConfig = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(identity, fitting);

            return ps.GetHAFirmwareFieldUpgradeInfo(deviceHandle, fitting, instrumentConfig, versionInfo);
        }

        public HAFirmwareFieldUpgradeInfo GetWirelessDiscoveryFFUInfo(Version versionInfo, AudiologyInstrumentConfig instrumentConfig)
        {
            return _commAgent.GetInitializedProgrammingService().GetWirelessDiscoveryFFUInfo(versionInfo, instrumentConfig);
        }

        #endregion

        #region Restore Factory Settings

        /// <summary>
        /// Resets the aid to factory settings.
        /// </summary>
        public IAsyncResult BeginClearSettingsResetDevice(AsyncCallback userCallback, object stateObject)
        {
            return BeginClearSettingsResetDevice_Impl(userCallback, stateObject, true);
        }

        public IAsyncResult BeginReceiverGainChangeWithoutPreservingSettings(AsyncCallback userCallback, object stateObject, RICReceiverMatrix matrix, RICReceiverMatrix sessionMatrix, ModelingVent vent, EarpieceType earpiece, EarbudType earbud)
        {
            return BeginReceiverGainChangeWithoutPreservingSettings_Impl(userCallback, stateObject, true, matrix, sessionMatrix, vent, earpiece, earbud);
        }

        /// <summary>
        /// Resets the aid to factory settings.
        /// </summary>
        private IAsyncResult BeginClearSettingsResetDevice_Impl(AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (_commAgent._instruments[_side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            // Without receiver arguments the task restores factory settings. The receiver-gain
            // overload below uses the same task type with the receiver, vent and earpiece data, so
            // both are finished by EndRestoreFactorySettings.
            CommunicationAgent.Task task = new TaskRestoreFactorySettings(userCallback, stateObject, _commAgent, _side);

            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        private IAsyncResult BeginReceiverGainChangeWithoutPreservingSettings_Impl(AsyncCallback userCallback, object stateObject, bool calledExternally, RICReceiverMatrix matrix, RICReceiverMatrix sessionMatrix, ModelingVent vent, EarpieceType earpiece,
            EarbudType earbud)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (_commAgent._instruments[_side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new TaskRestoreFactorySettings(userCallback, stateObject, _commAgent, _side, matrix, sessionMatrix, vent, earpiece, earbud);

            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndRestoreFactorySettings(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskRestoreFactorySettings task = result as TaskRestoreFactorySettings;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndRestoreFactorySettings  - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        #endregion

        #region Swap Fit

        public IAsyncResult BeginSwapFit(AsyncCallback userCallback, object stateObject, bool calledExternally, IAudiologyInstrument source,
            Matrix newMatrix, ModelingVent vent, int apiId, EarpieceType earpiece, EarbudType earbud, Connector connector, String tubeSize, IProgressObserver progressObserver, bool attemptInlineReceiverChange = false)
        {
            // The receiver type is read from the source's fitting data, which must be an
            // IFittingMdaV1. Any other fitting type makes the cast throw before any precondition
            // check.
            RICReceiverTypeEnum ricReceiverType = ((IFittingMdaV1)source.FittingMDA).RICReceiverType;

            // This overload always passes false for ignoreCurrentMatrixAndForceReceiverChange.
            return BeginSwapFit(userCallback, stateObject, calledExternally, source, newMatrix, vent, apiId, earpiece, earbud, connector, tubeSize, ricReceiverType, progressObserver, attemptInlineReceiverChange, false);

        }

        public IAsyncResult BeginSwapFit(AsyncCallback userCallback, object stateObject, bool calledExternally, IAudiologyInstrument source, 
            Matrix newMatrix, ModelingVent vent, int apiId, EarpieceType earpiece, EarbudType earbud, Connector connector, String tubeSize, RICReceiverTypeEnum ricReceiverType, IProgressObserver progressObserver, bool attemptInlineReceiverChange = false, bool ignoreCurrentMatrixAndForceReceiverChange = false)
        {
            // calledExternally is public on this overload, so callers choose which precondition
            // rule applies.
            _commAgent.TestPreconditions(calledExternally);

            if (_commAgent._instruments[_side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new TaskSwapFit(userCallback, stateObject, source, _commAgent, _side, newMatrix, vent, apiId, earpiece, earbud, connector, tubeSize, ricReceiverType, progressObserver, attemptInlineReceiverChange, ignoreCurrentMatrixAndForceReceiverChange);
            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndSwapFit(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskSwapFit task = result as TaskSwapFit;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndSwapFit  - Result is NULL");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }

            task.PostProcessOnMainThread();
        }

        public void DoSwapFit(AsyncCallback userCallback, object stateObject, bool calledExternally, IAudiologyInstrument source,
            Matrix newMatrix, ModelingVent vent, int apiId, EarpieceType earpiece, EarbudType earbud, Connector connector, String tubeSize, RICReceiverTypeEnum ricReceiverType, IProgressObserver progressObserver, bool attemptInlineReceiverChange = false, bool ignoreCurrentMatrixAndForceReceiverChange = false)
        {
            IAsyncResult task = BeginSwapFit(userCallback, stateObject, calledExternally, source, newMatrix, vent, apiId, earpiece, earbud, connector, tubeSize, ricReceiverType, progressObserver, attemptInlineReceiverChange, ignoreCurrentMatrixAndForceReceiverChange);
            EndSwapFit(task);
        }

        #endregion

        #region Speech Indicators

        public void UpdateSpeechIndicatorDirectory()
        {
            // This runs synchronously on the calling thread, with no precondition or connection
            // check.
            IProgrammingService progService = this._commAgent.GetInitializedProgrammingService();
            IAudiologyInstrument audiologyInstrument = this._commAgent._instruments[this._side].AudiologyInstrument;
            IAudiologyInstrumentHandle instrumentHandle = this._commAgent._instruments[this._side].HiaAudiologyInstrumentHandle;
            progService.UpdateSpeechIndicatorDirectory(_side, instrumentHandle, audiologyInstrument);
        }


        public void DownloadSpeechNotifications(int VoiceSetID)
        {
            IAsyncResult task = BeginDownloadSpeechNotifications(null, null, VoiceSetID, false);

            EndDownloadSpeechNotifications(task);
        }

        public IAsyncResult BeginDownloadSpeechNotifications(AsyncCallback userCallback, object stateObject, int VoiceSetID)
        {
            return BeginDownloadSpeechNotifications(userCallback, stateObject, VoiceSetID, true);
        }

        private IAsyncResult BeginDownloadSpeechNotifications(AsyncCallback userCallback, object stateObject, int VoiceSetID, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            if (_commAgent._instruments[_side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                throw new InstrumentNotRespondingException(this._side);
            }

            CommunicationAgent.Task task = new CommunicationAgent.TaskSpeechIndicatorsDownload(userCallback, stateObject, _commAgent, _side, VoiceSetID);
            // The adjustment-change transaction is opened before the task runs, and
            // EndDownloadSpeechNotifications always disposes it, even on failure. A Begin call
            // must therefore always be matched by its End, and a second Begin before End replaces
            // the stored transaction.
            _adjustmentChangeTransaction = _commAgent._instruments[_side].AudiologyInstrument.BeginAdjustmentChangeTransaction();

            task.PreProcessOnMainThread();
            if (this._commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndDownloadSpeechNotifications(IAsyncResult result)
        {
            try
            {
                _commAgent.TestPreconditions();

                CommunicationAgent.TaskSpeechIndicatorsDownload task = result as CommunicationAgent.TaskSpeechIndicatorsDownload;
                if (task == null)
                {
                    throw new ArgumentException("Invalid IAsyncResult argument");
                }

                if (this._commAgent.IsMultiThreaded)
                {
                    task.WaitOne();
                }

                if (task.Exception != null)
                {
                    task.ThrowException();
                }

                task.PostProcessOnMainThread();
            }
            finally
            {
                // The transaction is disposed in finally, so it also closes when the argument is
                // invalid or the task failed.
                _adjustmentChangeTransaction.Dispose();
            }
        }

        #endregion

        #region Acoustic Plumbing
        public void AcousticPlumbingItemChangePreActions()
        {
            // The order matters here: self-diagnostic data is cleared only when the device
            // supports the test, and the feedback-canceller data is then always cleared. Both
            // steps run synchronously and are skipped when no audiology instrument has been read.
            if (_commAgent.GetAudiologyInstrument(_side) != null)
            {
                if (_commAgent.GetAudiologyInstrument(_side).Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnosticTest))
                {
                    RunSelfDiagnosticsClear();
                }
                ClearFBCInitialization();
            }
        }
        #endregion

        #region Wireless 

        public void InitiateWirelessConnection(Side side, WirelessProtocol Protocol, string Address)
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = BeginInitiateWirelessConnection(side, Protocol, Address, null, null, false);

            EndInitiateWirelessConnection(task);
        }

        public IAsyncResult BeginInitiateWirelessConnection(Side side, WirelessProtocol Protocol, string Address, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginInitiateWirelessConnection(side, Protocol, Address, userCallback, stateObject, true);
        }

        private IAsyncResult BeginInitiateWirelessConnection(Side side, WirelessProtocol Protocol, string Address, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            // The task is built for _side even though a side argument is taken. The Protocol
            // argument is not passed on, and there is no connection check before the task is
            // created.
            CommunicationAgent.Task task = new TaskInitiateWirelessConnection(userCallback, stateObject, _commAgent, _side, Address);

            if (_commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void CancelTaskInitiateWirelessConnection(IAsyncResult result)
        {
            TaskInitiateWirelessConnection task = result as TaskInitiateWirelessConnection;
            if (!(result is TaskInitiateWirelessConnection))
            {
                throw new ArgumentException("result should be implemented as a concrete class of TaskInitiateWirelessConnection.", "result");
            }
            // Abort is called directly on the task without a precondition test, so a connection
            // attempt can be cancelled in any state.
            task.Abort();
        }

        public void EndInitiateWirelessConnection(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskInitiateWirelessConnection task = result as TaskInitiateWirelessConnection;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndInitiateWirelessConnection");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Get Wireless Levels
        /// </summary>
        /// <param name="side"></param>
        /// <returns>Wireless Aid levels</returns>
        public WirelessAidLevels GetWirelessAidLevels(Side side)
        {
            _commAgent.TestPreconditions();

            IAsyncResult task = BeginGetWirelessAidLevels(side, null, null, false);
            EndGetWirelessAidLevels(task);

            // The levels are read after End has rethrown any failure, so this line runs only after
            // success.
            return ((TaskGetWirelessAidLevels)task).GetLevels();
        }

        public WirelessAidLevels GetWirelessAidLevels(IAsyncResult taskHandle)
        {
            TaskGetWirelessAidLevels m_task = taskHandle as TaskGetWirelessAidLevels;

            if (!(taskHandle is TaskGetWirelessAidLevels))
            {
                throw new ArgumentException("Invalid IAsyncResult argument for GetWirelessAidLevels");
            }

            return m_task.GetLevels();
        }

        public IAsyncResult BeginGetWirelessAidLevels(Side side, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGetWirelessAidLevels(side, userCallback, stateObject, true);
        }

        private IAsyncResult BeginGetWirelessAidLevels(Side side, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            _commAgent.TestPreconditions(calledExternally);

            // The levels task uses the side argument rather than _side, and there is no connection
            // check before it is created.
            CommunicationAgent.Task task = new TaskGetWirelessAidLevels(userCallback, stateObject, _commAgent, side);

            if (_commAgent.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndGetWirelessAidLevels(IAsyncResult result)
        {
            _commAgent.TestPreconditions();

            TaskGetWirelessAidLevels task = result as TaskGetWirelessAidLevels;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndGetWirelessAidLevels");
            }

            if (this._commAgent.IsMultiThreaded)
            {
                task.WaitOne();
            }

            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        #endregion
    }
}
