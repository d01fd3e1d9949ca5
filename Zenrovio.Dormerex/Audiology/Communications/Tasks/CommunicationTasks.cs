using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Write task that enables or disables one GATT memory slot on the aid of the given side. Does
    /// nothing if that side has no instrument or handle.
    /// </summary>
    public class TaskRefreshGATTMemoryEnable : CommunicationAgent.Task
    {
        public TaskRefreshGATTMemoryEnable(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, bool enable, int memoryIndex, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
            MemoryIndex = memoryIndex;
            Enable = enable;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Write task in order to prevent the GATT RSSI and remote control address collection
        /// from running during this execution cycle. We want to restrict sharc connection activity during the duration of this task.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// If the write operation failed, then abort the taskExecutionCycle.
        /// It is important that we do not proceed with downstream communication 
        /// activity during the unidirectional advertising period.  Allowing the 
        /// read operations to proceed can have adverse effects on the env's data model..
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return true;
            }
        }

        private bool Enable { get; set; }
        private int MemoryIndex { get; set; }

        public override void ExecuteBodyOnCommThread()
        {
            base.ExecuteBodyOnCommThread();
            // Fetched before the null checks so the service is initialized even when the task ends
            // early.
            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            Instrument instrument = CommunicationAgent._instruments[Side];
            // A missing instrument is a silent no-op, not a failure, so AbortOnWriteFailure is not
            // triggered by it.
            if (instrument == null)
                return;

            IAudiologyInstrumentHandle instrumentHandle = instrument.HiaAudiologyInstrumentHandle;
            if (instrumentHandle == null)
                return;

            // The lock keeps other radio traffic off the programming service while the GATT update
            // is sent.
            using (programmingService.CreateLock())
            {
                programmingService.UpdateGATT_MemoryEnable(instrumentHandle, Enable, MemoryIndex);
            }
        }
    }
    /// <summary>
    /// Write task that sets the aid's GATT volume control level for one side; missing instrument or
    /// handle makes it a silent no-op.
    /// </summary>
    public class TaskRefreshGATTVolumeControl : CommunicationAgent.Task
    {
        public TaskRefreshGATTVolumeControl(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, int volumeControlLevel, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
            VolumeControlLevel = volumeControlLevel;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Write task in order to prevent the GATT RSSI and remote control address collection
        /// from running during this execution cycle. We want to restrict sharc connection activity during the duration of this task.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// If the write operation failed, then abort the taskExecutionCycle.
        /// It is important that we do not proceed with downstream communication 
        /// activity during the unidirectional advertising period.  Allowing the 
        /// read operations to proceed can have adverse effects on the env's data model..
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return true;
            }
        }

        private int VolumeControlLevel { get; set; }

        public override void ExecuteBodyOnCommThread()
        {
            base.ExecuteBodyOnCommThread();
            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            Instrument instrument = CommunicationAgent._instruments[Side];
            if (instrument == null)
                return;

            IAudiologyInstrumentHandle instrumentHandle = instrument.HiaAudiologyInstrumentHandle;
            if (instrumentHandle == null)
                return;

            // Held only around the update so other tasks can use the service straight after.
            using (programmingService.CreateLock())
            {
                programmingService.UpdateGATT_HAVolumeControlLevel(instrumentHandle, VolumeControlLevel);
            }
        }
    }

    /// <summary>
    /// Repeating read task that opens a remote-control address collection window, waits, then
    /// retrieves any address seen. Runs with an unspecified side because collection is not tied to
    /// one aid.
    /// </summary>
    public class TaskRemoteControlAddressCollection : CommunicationAgent.Task
    {
        #region Fields

        private bool _cancelRequest;
        private TimeSpan _collectionDuration = TimeSpan.Zero;
        private object _lock = new object();
        private uint _remoteControlAddress;
        private bool _IsWellKnownAddress;
        #endregion

        #region Constructors

        public TaskRemoteControlAddressCollection(AsyncCallback userCallback,
                                                  object stateObject,
                                                  CommunicationAgent commAgent,
                                                  TimeSpan taskRepeatInterval,
                                                  TimeSpan collectionDuration)
            : base(userCallback, stateObject, commAgent, Side.None)
        {

            // A zero interval leaves the task as one-shot; any other value makes it repeat at that
            // interval until cancelled or an address is found.
            if (taskRepeatInterval != TimeSpan.Zero)
            {
                UseAutoResetEvent = true;
                _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(taskRepeatInterval.TotalMilliseconds);
            }

            _collectionDuration = collectionDuration;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the GATT RSSI and remote control address collection
        /// tasks to run during this execution cycle.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// If the read operation failed, we want to continue with GATT advertising 
        /// activity.  We dont want the failed remote control address collection 
        /// task to prevent the advertising.
        /// </summary>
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
        /// Only sets a flag under the lock; the running body acts on it at its next CheckForCancel,
        /// so this never interrupts a collection already in progress.
        /// </summary>
        public void CancelRemoteControlDetection()
        {
            lock (_lock)
            {
                _cancelRequest = true;
            }
        }

        public override void ExecuteBodyOnCommThread()
        {
            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            bool isWellKnownAddress = false;
            // Checked before starting collection so a cancelled task never opens a collection
            // window.
            CheckForCancel();

            if (!_cancelled)
            {
                programmingService.StartRemoteControlAddressCollection();
                // The comm thread blocks here for the whole collection window; a zero duration
                // stops collection immediately. Cancel requests made during the sleep are only
                // seen by the second CheckForCancel below.
                Thread.Sleep((int)_collectionDuration.TotalMilliseconds);
                
                var remoteAddress = programmingService.StopAndRetrieveRemoteControlAddresses(out isWellKnownAddress);

                // Zero is treated as "no address found": the task keeps its previous address and
                // stays scheduled so the next repeat tries again.
                if (remoteAddress != 0)
                {
                    _remoteControlAddress = remoteAddress;
                    _IsWellKnownAddress = isWellKnownAddress;
                    // A found address ends the repeating task quietly; callers read
                    // RemoteControlAddress and IsWellKnownAddress after completion.
                    SilentCancel();
                }
            }

            // Checked again after collection so a cancel that arrived during the sleep ends the
            // task before it repeats.
            CheckForCancel();
        }

        public uint RemoteControlAddress
        {
            get
            {
                return _remoteControlAddress;
            }
        }

        public bool IsWellKnownAddress
        {
            get
            {
                return _IsWellKnownAddress;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the flag under the same lock CancelRemoteControlDetection writes it with, so a
        /// request from another thread is not missed.
        /// </summary>
        private void CheckForCancel()
        {
            lock (_lock)
            {
                if (_cancelRequest)
                {
                    SilentCancel();
                }
            }
        }
        #endregion
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskResetWiredAidSide : CommunicationAgent.Task
    {
        public string ProgrammerHandle { get; set; }

        private IInstrumentWriteTransaction _writeTransaction = null;

        public TaskResetWiredAidSide(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
            // The programmer handle is copied at construction, so later changes to the agent's
            // handle do not affect this task.
            ProgrammerHandle = _commAgent.ProgrammerHandle;
        }

        /// <summary>
        /// This task "sets" the programmer but only gets executed when a wired programmer is attached/plugged in.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the main thread before the comm-thread body. The side is written into the
        /// instrument first so that the captured write transaction carries the requested side
        /// rather than the one the aid reported.
        /// </summary>
        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            // As we want to override the side information which would exist in the instruments.
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);

            // The left instrument is preferred when both exist; if both are null this throws, so
            // the task assumes at least one wired aid is present.
            Instrument primary = leftInstrument ?? rightInstrument;
            primary.AudiologyInstrument.Side = Side;

            WriteTransactionInstructions instruction = new WriteTransactionInstructions(
                Side,
                InstrumentContentTypes.FittingMda,
                InstrumentWriteOptions.VolatileAndNonVolatile);

            // The transaction is captured here, on the main thread, and only replayed on the comm
            // thread; its content is fixed at queue-processing time.
            _writeTransaction = primary.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(primary.HiaAudiologyInstrumentHandle, instruction);
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Must pick the same instrument as PreProcessOnMainThread, left first, so the
            // transaction is written to the aid it was captured from.
            IAudiologyInstrumentHandle primary = leftInstrumentHandle ?? rightInstrumentHandle;

            // As we injected the side in PreProcessOnMainThread so no need to set it again.

            // Need this programming lock because we are interacting with radio communication.
            using (programmingService.CreateLock())
            {
                // Set the signature, target side, program the aid.
                programmingService.WriteTransaction(primary, _writeTransaction);                
            }
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskSetDiscoveryMode : CommunicationAgent.Task
    {
        DiscoveryMode _discoveryMode;

        public TaskSetDiscoveryMode(DiscoveryMode discoveryMode,
                                    AsyncCallback userCallback,
                                    object stateObject,
                                    CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
            _discoveryMode = discoveryMode;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the GATT RSSI and remote control address collection
        /// tasks to run during this execution cycle.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// If the read operation failed, we want to continue with GATT advertising 
        /// activity.  We dont want the failed remote control address collection 
        /// task to prevent the advertising.
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            programmingService.SetDiscoveryMode(_discoveryMode);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskSetFrequencyBand : CommunicationAgent.Task
    {
        byte _frequencyBand;

        public TaskSetFrequencyBand(AsyncCallback userCallback,
                                    object stateObject,
                                    CommunicationAgent commAgent,
                                    byte FrequencyBand)
            : base(userCallback, stateObject, commAgent)
        {
            _frequencyBand = FrequencyBand;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the required tasks to run.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            programmingService.SetFrequencyBand(_frequencyBand);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskSetHearingAidResponseWaitTime : CommunicationAgent.Task
    {
        uint _hearingAidResponseTime;

        public TaskSetHearingAidResponseWaitTime(uint HARespTime,
                                                        AsyncCallback userCallback,
                                                        object stateObject,
                                                        CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
            _hearingAidResponseTime = HARespTime;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the required tasks to run.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            programmingService.SetHearingAidResponseWaitTime(_hearingAidResponseTime);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskSetWirelessEnabledAndFirmwareLoggingLevel : CommunicationAgent.Task
    {
        private ushort _firmwareLoggingLevel;
        private bool _loggingEnabled;

        public TaskSetWirelessEnabledAndFirmwareLoggingLevel(bool loggingEnabled,
                                                             ushort firmwareLoggingLevel,
                                                             AsyncCallback userCallback,
                                                             object stateObject,
                                                             CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
            _loggingEnabled = loggingEnabled;
            _firmwareLoggingLevel = firmwareLoggingLevel;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the required tasks to run.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            programmingService.EnableWirelessDebugLogging(_loggingEnabled, _firmwareLoggingLevel);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskSetWirelessProtocolErrorControlMask : CommunicationAgent.Task
    {
        private byte _protocolErrorControlMask;

        public TaskSetWirelessProtocolErrorControlMask(byte protocolErrorControlMask,
                                                       AsyncCallback userCallback,
                                                       object stateObject,
                                                       CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
            _protocolErrorControlMask = protocolErrorControlMask;
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the required tasks to run.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            programmingService.SetWirelessProtocolErrorControlMask(_protocolErrorControlMask);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TaskStopSession : CommunicationAgent.Task
    {
        public TaskStopSession(AsyncCallback userCallback,
                               object stateObject,
                               CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        /// <summary>
        /// Read and Write tasks are mutually exclusive, therefore it is important to flag this task
        /// as a Read task in order to allow the required tasks to run.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            if ( CommunicationAgent.IsProgrammerWireless() )
            {
                programmingService.StopSession();

                // Assumes both sides have instrument entries; a missing side here throws after the
                // session has already been stopped.
                CommunicationAgent._instruments[Side.Left].ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                CommunicationAgent._instruments[Side.Right].ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                // Clear the connection status of Programmer Handle
                CommunicationAgent._instruments[Side.Left].InSharcSession = false;
                CommunicationAgent._instruments[Side.Right].InSharcSession = false;
            }
        }
    }
}
