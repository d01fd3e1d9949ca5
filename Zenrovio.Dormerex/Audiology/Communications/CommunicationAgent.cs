using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using Zenrovio.Framework;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// This is a concrete instrument communication implementation based upon the hia hardware communication library
    /// that levereges task management to allow multiple threads to call methods simultaneously.  The task management
    /// approach also facilitates asynchronous method calls.
    /// 
    /// Developers: This class should be the only class that does communication instrument related activities such
    /// as reading, writing, etc.  Also, this class is not responsible for the configuration manager settings such
    /// as how many fit ranges there are, how many entries in the programing flow, etc.  The audiology instrument
    /// object will maintain this configuration settings in the constants section which is mapped in driver firmware.
    /// The methodology that will perform the updates will reside in the generic audiology instrument methods 
    /// InitializeTables and UpdateConfigurationManagerAssembly.  
    /// 
    /// </summary>
    public partial class CommunicationAgent : ICommunicationAgent, IDisposable
    {
        private string getPreamble()
        {
            return "CommunicationAgent:";
        }

        private void LogInfoEntry(string message)
        {
            if (m_log.IsInfoEnabled)
            {
                m_log.Info(getPreamble() + message);
            }
        }

        private void LogInfoEntry(string message, Exception e)
        {
            if (m_log.IsInfoEnabled)
            {
                m_log.Info(getPreamble() + message, e);
            }
        }

        private void LogDebugEntry(string message)
        {
            if (m_log.IsDebugEnabled)
            {
                m_log.Debug(getPreamble() + message);
            }
        }

        private void LogDebugEntry(string message, Exception e)
        {
            if (m_log.IsDebugEnabled)
            {
                m_log.Debug(getPreamble() + message, e);
            }
        }

        private void LogErrorEntry(string message)
        {
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(getPreamble() + message);
            }
        }


        private void LogErrorEntry(string message, Exception e)
        {
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(getPreamble() + message, e);
            }
        }
        #region Memmers

        protected internal Instruments _instruments;

        private CommunicationAgentThreadedState _threadedState = CommunicationAgentThreadedState.MultiThreaded;

        private bool _ChecksumOnRead; 

        

        private XmlDocument _initialWirelessInfo;
        

        private IAudiologyInstrumentHandle _wirelessDiagnosticsInstrumentHandle;

        private bool? _shouldLogForWireless;

        private Dictionary<string, Dictionary<string, Version>> _programmerInfoCache =
                                                                new Dictionary<string, Dictionary<string, Version>>();

        private Dictionary<string, string> _programmerSerialNumberCache = new Dictionary<string, string>();

        private string _programmerFirmwareVersion = string.Empty;

        // commlib handle
        private CommunicationsLibrary _commLibrary;

        private string _programmerHandle;

        // The IProgramming service is an interface or proxy to either the native or networked hardware programmer

        private IProgrammingService _programmingService;

        // firmware data services per side
        private IDictionary _featureCommandAgents = new Hashtable();

        private FirmwareDefinitionType _firmwareDefinitionType = Zenrovio.Framework.FirmwareDefinitionType.REMUrsa;

        // we must cache the last programmer status during programmer recovery so we can return it on non-requeued
        // recoveries.
        private ProgrammerStatus _lastProgrammerStatus;

        private bool _firmwareUpgradeHasBeenStarted = false;

        private bool _RestoreFactorySettingsHasBeenStarted = false;

        private bool _shutdownInProgress;

        #endregion
	 
        #region Constructors

        /// <summary>
        /// communication constructor 
        /// </summary>
        /// <param name="commLibrary">Handle to communication library</param>
        /// <param name="programmerHandle">programmer handle</param>
        public CommunicationAgent(CommunicationsLibrary commLibrary, string programmerHandle, 
                                  CommunicationAgentThreadedState threadedImplementationState) 
            : this(commLibrary, programmerHandle, threadedImplementationState, true)
        {
       
        }

        /// <summary>
        /// communication constructor 
        /// </summary>
        /// <param name="commLibrary">Handle to communication library</param>
        /// <param name="programmerHandle">programmer handle</param>
        /// <param name="ChecksumOnRead">how to use Zenrovio.Hia.Engineering.Firmware.Memory namespace to read memory from instrument</param>
        public CommunicationAgent(CommunicationsLibrary commLibrary, string programmerHandle, CommunicationAgentThreadedState threadedImplementationState, 
            bool ChecksumOnRead) : this(commLibrary, programmerHandle, threadedImplementationState, ChecksumOnRead, null, FirmwareDefinitionType.REMUrsa)
        {
        }

        /// <summary>
        /// communication constructor 
        /// </summary>
        /// <param name="commLibrary">Handle to communication library</param>
        /// <param name="programmerHandle">programmer handle</param>
        /// <param name="ChecksumOnRead">how to use Zenrovio.Hia.Engineering.Firmware.Memory namespace to read memory from instrument</param>
        /// <param name="programmingService">a programming service object</param>
        /// <param name="firmwareDefinitionType">the type to be used in the APR/DPR/CM xml files</param>
        public CommunicationAgent(CommunicationsLibrary commLibrary, string programmerHandle,
                    CommunicationAgentThreadedState threadedImplementationState, bool ChecksumOnRead,
                    IProgrammingService programmingService,
                    FirmwareDefinitionType firmwareDefinitionType = Zenrovio.Framework.FirmwareDefinitionType.REMUrsa)
        {
            _threadedState = threadedImplementationState;
            
            // NOTE: We have derived classes that need this member variable set prior to this constructor call.
            _ChecksumOnRead = ChecksumOnRead;

            LogInfoEntry("ChecksumOnRead is " + _ChecksumOnRead.ToString(CultureInfo.InvariantCulture));

            _firmwareDefinitionType = firmwareDefinitionType;

            // if this is mult-threaded, then it is not only OK to create the event thread, it is expected
            if (IsMultiThreaded)
            {
                // Precondition checks run only in multi-threaded mode; a single-threaded agent is
                // built without touching the task executive checks here.
                TestServicePreconditions();
            }

            // set local member variables
            _commLibrary = commLibrary;
            _programmerHandle = programmerHandle;
            _instruments = new Instruments(this);

            // initialize the last programmer state instance variable first, as this
            // will be used by the programming service when checking if the programmer is
            // initialized or not and potentially setting this variable to the last programmer status
            // known prior to a potential programmer status change.
            _lastProgrammerStatus = ProgrammerStatus.NotConnected;

            // create the native or networked programming service
            _programmingService = programmingService ?? ProgrammingServiceFactory.Create(_programmerHandle);
            // Applied to both injected and factory-created services, so a passed-in service always
            // takes this agent's setting.
            _programmingService.ChecksumOnRead = ChecksumOnRead;

            // subscribe to relevant programmer events
            SubscribeToProgrammingServiceEvents();

            // set the backward compatibility bool
            bool shouldTreatRecoveryAsConnected;
            // A missing or unparsable "ShouldTreatRecoveryAsConnected" setting falls back to false
            // rather than throwing.
            if( !bool.TryParse(ConfigurationManagerProxy.GetConfigurationValue("ShouldTreatRecoveryAsConnected"), out shouldTreatRecoveryAsConnected ) )
                shouldTreatRecoveryAsConnected = false;
            ShouldTreatRecoveryAsConnected = shouldTreatRecoveryAsConnected;

            // reset the comm timestamps before starting ping task
            TaskExecutive.Instance.ResetCommunicationTimeStamps();
        }

        /// <summary>
        /// communication constructor 
        /// </summary>
        /// <param name="commLibrary">Handle to communication library</param>
        /// <param name="programmerHandle">programmer handle</param>
        public CommunicationAgent(CommunicationsLibrary commLibrary, string programmerHandle) :
            this(commLibrary, programmerHandle, CommunicationAgentThreadedState.MultiThreaded)
        {
        }

        /// <summary>
        /// communication constructor 
        /// </summary>
        /// <param name="commLibrary">Handle to communication library</param>
        /// <param name="programmerHandle">programmer handle</param>
        /// <param name="ChecksumOnRead">how to use Zenrovio.Hia.Engineering.Firmware.Memory namespace to read memory from instrument</param>
        public CommunicationAgent(CommunicationsLibrary commLibrary, string programmerHandle, bool ChecksumOnRead) :
            this(commLibrary, programmerHandle, CommunicationAgentThreadedState.MultiThreaded, ChecksumOnRead)
        {
        }

        public bool ShouldTreatRecoveryAsConnected { get; private set; }

        public bool IsInSharcSession(Side side)
        {
            switch (side)
            {
                case Side.Both:
                    // Binaural is true only when both sides are in a session; any other side
                    // value, including NONE, returns false.
                    return _instruments[Side.Left].InSharcSession && _instruments[Side.Right].InSharcSession;
                case Side.Left:
                    return _instruments[Side.Left].InSharcSession;
                case Side.Right:
                    return _instruments[Side.Right].InSharcSession;
                default:
                    return false;
            }
        }

        #endregion

        #region Properties

        public bool ShutdownInProgress
        {
            get { return _shutdownInProgress; }
            set { _shutdownInProgress = value; }
        }

        /// <summary>
        /// Returns the programmer handle currently associated with this agent
        /// </summary>
        public string ProgrammerHandle
        {
            get { return _programmerHandle; }
        }

        /// <summary>
        /// Returns the version of the programmer firmware
        /// </summary>
        public string ProgrammerFirmwareVersion
        {
            get { return _programmerFirmwareVersion; }
        }

        internal void SetProgrammerFirmwareVersion(string fwVersion)
        {
            _programmerFirmwareVersion = fwVersion;
        }
        internal bool IsSpeedPort
        {
            // A null handle counts as not SpeedPort rather than throwing.
            get { return (_programmerHandle != null && _programmerHandle.Contains("SpeedPortProgrammer")); }
        }

        /// <summary>
        /// Returns the wireless events.
        /// </summary>
        public IWirelessEvents WirelessEvents
        {
            get
            {
                IWirelessEvents r = null;
                if (_programmingService != null)
                {
                    r = _programmingService.WirelessEvents;
                }
                return r;
            }
        }

        public DiscoveryManager DiscoveryManager
        {
            get
            {
                // Created only once the programmer reports wireless; for a wired programmer this
                // returns null, and a later call re-checks.
                if (_discoveryManager == null && IsProgrammerWireless())
                {
                    _discoveryManager = new DiscoveryManager(this);
                }
                return _discoveryManager;
            }
        }

        /// <summary>
        /// Returns true if this instance is of type CommunicationAgentThreadedState.MultiThreaded
        /// </summary>
        public bool IsMultiThreaded
        {
            get { return _threadedState == CommunicationAgentThreadedState.MultiThreaded; }
        }

        /// <summary>
        /// This member variable indicates if the programmer system should be used for memory access:
        /// False directs the library to use the fast path, true will direct using the slow path
        /// </summary>
        public bool ChecksumOnRead
        {
            get { return _ChecksumOnRead; }
        }

        internal FirmwareDefinitionType FirmwareDefinitionTypeToUse
        {
            get { return _firmwareDefinitionType; }
        }

        public bool ShouldLogForWireless
        {
            get
            {
                // The "CommunicationStatistics" setting is read once and cached; a missing or
                // unparsable value means false, and later setting changes are not picked up.
                if (!_shouldLogForWireless.HasValue)
                {
                    bool shouldLogForWireless;
                    if (!bool.TryParse(ConfigurationManagerProxy.GetConfigurationValue("CommunicationStatistics"), out shouldLogForWireless))
                    {
                        shouldLogForWireless = false;
                    }

                    _shouldLogForWireless = shouldLogForWireless;
                }

                return _shouldLogForWireless.Value;
            }
        }
        #endregion
        #region Methods
        public XmlDocument InitialWirelessInfo
        {
            get
            {
                // InitialWirelessInfo and WirelessDiagnosticsInstrumentHandle lock on this
                // instance, so outside code locking the agent contends with these accessors.
                lock (this)
                {
                    return _initialWirelessInfo;
                }
            }
            set
            {
                lock (this)
                {
                    _initialWirelessInfo = value;
                }
            }
        }
        public GenericPair<WirelessAidDiscoveryInfo> WirelessAidDiscoveryInfos { get; set; }

        internal IAudiologyInstrumentHandle WirelessDiagnosticsInstrumentHandle
        {
            get
            {
                lock (this)
                {
                    return _wirelessDiagnosticsInstrumentHandle;
                }
            }
            set
            {
                lock (this)
                {
                    _wirelessDiagnosticsInstrumentHandle = value;
                }

            }
        }

        public bool FirmwareUpgradeHasBeenStarted { get { return _firmwareUpgradeHasBeenStarted; } internal set { _firmwareUpgradeHasBeenStarted = value; } }

        public bool RestoreFactorySettingsHasBeenStarted { get { return _RestoreFactorySettingsHasBeenStarted; } internal set { _RestoreFactorySettingsHasBeenStarted = value; } }

    #endregion
    #region Adapators

        public FeatureCommandAgent GetFeatureCommandAgent(Side side)
        {
            // Binaural requests share the right-side agent, so at most one agent exists per key of
            // LEFT and RIGHT.
            Side keySide = side == Side.Both ? Side.Right : side;

            FeatureCommandAgent featureCommandAgent = (FeatureCommandAgent)_featureCommandAgents[keySide];
            // Created lazily on first request and cached; the Hashtable is not locked, so
            // concurrent first calls for one side can each create an agent.
            if (featureCommandAgent == null)
            {
                featureCommandAgent = new FeatureCommandAgent( this, keySide );
                _featureCommandAgents[keySide] = featureCommandAgent;
            }

            return featureCommandAgent;
        }

        #endregion
    #region Implementation

        /// <summary>
        /// Closes down and cleans up the programming service.
        /// </summary>
        public void CloseProgrammingServiceCleanup()
        {
            // close the programming service and unsubscribe from events fired there
            if (_programmingService != null)
            {
                // Events are detached before the service is dropped so no progress callbacks reach
                // this agent once it holds no service.
                UnsubscribeFromProgrammingServiceEvents();
                _programmingService = null;

                    //close our communication channels to the programmer clear the program. 
                SetProgrammerStatusIfNecessary(ProgrammerStatus.NotConnected, null);
            }
            
        }

        /// <summary>
        /// Provides public access to remove everything and close the programmer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this instance but keeps the programmer open, returning the programming service
        /// </summary>
        /// <returns></returns>
        public IProgrammingService DisposeButKeepProgrammerOpen()
        {
            // The returned service is captured before Dispose runs; Dispose then finds the agent
            // not yet disposed and runs DisposeImpl(false) again, so the order of these two calls
            // matters.
            IProgrammingService rVal = DisposeImpl(true);
            Dispose();
            return rVal;
        }

        /// <summary>
        /// Allows the derived class to have access and keep the communication library alive
        /// </summary>
        /// <param name="isDisposing"></param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Makes Dispose idempotent; a second call returns without unsubscribing or aborting
            // tasks again.
            if (_isDisposed)
                return;

            if (isDisposing)
            {
                // Runs only for explicit disposal; with isDisposing false only the disposed flag
                // is set, so managed members are not touched.
                DisposeImpl(false);
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Does the implementation work associated with disposing this instance
        /// </summary>
        /// <param name="keepProgrammerOpen"></param>
        /// <returns></returns>
        private IProgrammingService DisposeImpl(bool keepProgrammerOpen)
        {
            // unsibscribe from the programmer events
            UnsubscribeFromProgrammingServiceEvents();

            // make sure all of the associated task are completed
            if (IsMultiThreaded)
            {
                // Single-threaded agents skip this, since their tasks ran inline and nothing is
                // queued.
                TaskExecutive.Instance.AbortTasksForCommunicationAgent( this );
            }

            // close the programming service and unsubscribe from events fired there
            return CloseProgrammingService(keepProgrammerOpen);
        }


        protected bool _isDisposed;
        #endregion

        #region Programming service events

        /// <summary>
        /// Caches and subscribes to the programming service events
        /// </summary>
        private void SubscribeToProgrammingServiceEvents()
        {
            _programmingService.FBCInitProgressEvent += OnFBCInitProgressEvent;
            _programmingService.REMProgressEvent += OnREMProgressEvent;
            _programmingService.HAFirmwareUpgradeProgressEvent += OnHAFirmwareUpgradeProgressEvent;
        }

        /// <summary>
        /// Unsubscribes from the programming service events
        /// </summary>
        private void UnsubscribeFromProgrammingServiceEvents()
        {
            // The null check lets disposal run after CloseProgrammingServiceCleanup has already
            // dropped the service.
            if (_programmingService != null)
            {
                _programmingService.FBCInitProgressEvent -= OnFBCInitProgressEvent;
                _programmingService.REMProgressEvent -= OnREMProgressEvent;
                _programmingService.HAFirmwareUpgradeProgressEvent -= OnHAFirmwareUpgradeProgressEvent;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Declares the InitFwbCompleteEvent with access to associated properties
        /// </summary>
        public event FBCInitProgressEventHandler FBCInitProgressEvent;

        /// <summary>
        /// Fires the InitFwbCompleteEvent that's being relayed from the programming service.
        /// Think of it like a pass through, we just want to provide decoupling of this 
        /// utility from the HardwareProgrammer.dll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnFBCInitProgressEvent(object sender, FBCInitProgressEventArgs eventArgs)
        {
            FireFBCInitProgressEvent(eventArgs);
        }

        /// <summary>
        /// Fires the InitFwbCompleteEvent to all subscribers
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void FireFBCInitProgressEvent(FBCInitProgressEventArgs eventArgs)
        {
            // The delegate is copied first so an unsubscribe on another thread between the check
            // and the call cannot leave a null to invoke.
            var handler = FBCInitProgressEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Declares the REMProgressCompleteEvent with access to associated properties
        /// </summary>
        public event REMProgressEventHandler REMProgressEvent;
        /// <summary>
        /// Fires the InitFwbCompleteEvent that's being relayed from the programming service.
        /// Think of it like a pass through, we just want to provide decoupling of this 
        /// utility from the HardwareProgrammer.dll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnREMProgressEvent(object sender, REMProgressEventArgs eventArgs)
        {
            FireREMProgressEvent(eventArgs);
        }
        /// <summary>
        /// Fires the InitFwbCompleteEvent to all subscribers
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void FireREMProgressEvent(REMProgressEventArgs eventArgs)
        {
            var handler = REMProgressEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Declares the HAFirmwareUpgradeCompleteEvent with access to associated properties
        /// </summary>
        public event HAFirmwareUpgradeProgressEventHandler HAFirmwareUpgradeProgressEvent;
        /// <summary>
        /// Fires the InitFwbCompleteEvent that's being relayed from the programming service.
        /// Think of it like a pass through, we just want to provide decoupling of this 
        /// utility from the HardwareProgrammer.dll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnHAFirmwareUpgradeProgressEvent(object sender, HAFirmwareUpgradeProgressEventArgs eventArgs)
        {
            FireHAFirmwareUpgradeProgressEvent(eventArgs);
        }
        /// <summary>
        /// Fires the InitFwbCompleteEvent to all subscribers
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void FireHAFirmwareUpgradeProgressEvent(HAFirmwareUpgradeProgressEventArgs eventArgs)
        {
            var handler = HAFirmwareUpgradeProgressEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Declares the CommunicationAgentProgressEvent with access to associated properties
        /// </summary>
        public event ProgressEventHandler ProgressEvent;

        /// <summary>
        /// Fires the CommunicationAgentProgress to all subscribers
        /// </summary>
        /// <param name="eventArgs"></param>
        internal virtual void FireProgressEvent(ProgressEventArgs eventArgs)
        {
            var handler = ProgressEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #region Instrument Attached

        public event EventHandler<InstrumentAttachedEventArgs> InstrumentAttached;

        public void OnInstrumentAttached(Side toSide, IAudiologyInstrument attachedInstrument)
        {
            // fire the event
            if (InstrumentAttached != null)
            {
                InstrumentAttached(this, new InstrumentAttachedEventArgs() { AttachedInstrument = attachedInstrument, ToSide = toSide });
            }
        }
        #endregion


        /// <summary>
        /// Declares the WirelessAidsDiscoveredStatus with access to associated properties
        /// </summary>
        public event EventHandler<WirelessAidsDiscoveredEventArgs> WirelessAidsDiscoveredStatusChanged;

        /// <summary>
        /// Fires the FireWirelessAidsDiscoveredStatus to all subscribers
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnWirelessAidsDiscovered(WirelessAidsDiscoveredEventArgs eventArgs)
        {
            if (WirelessAidsDiscoveredStatusChanged != null)
            {
                WirelessAidsDiscoveredStatusChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Prepares the EndProgrammerStatusChanged event
        /// </summary>
        public event ProgrammerStatusEventHandler ProgrammerStatusChanged;

        /// <summary>
        /// Fires the EndProgrammerStatusChanged event
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnProgrammerStatusChanged(ProgrammerStatusEventArgs eventArgs)
        {
            ProgrammerStatusEventHandler handler = ProgrammerStatusChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Prepares the InstrumentConnectionStatusEventArgs event
        /// </summary>
        public event InstrumentConnectionStatusEventHandler InstrumentConnectionStatusChanged;

        public event InstrumentConnectionStatusEventHandler InstrumentConnectionStatusUpdated;

        public event WirelessAidLevelsUpdatedEventHandler WirelessAidLevelsUpdated;

        /// <summary>
        /// Fires the InstrumentConnectionStatusEventArgs event
        /// </summary>
        /// <param name="eventArgs"></param>
        protected internal virtual void OnInstrumentConnectionStatusChanged(InstrumentConnectionStatusEventArgs eventArgs)
        {
            InstrumentConnectionStatusEventHandler handler = InstrumentConnectionStatusChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected internal void OnInstrumentConnectionStatusUpdated(InstrumentConnectionStatusEventArgs eventArgs)
        {
            InstrumentConnectionStatusEventHandler handler = InstrumentConnectionStatusUpdated;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected internal void OnWirelessAidLevelsUpdated(Side side, WirelessAidLevels wirelessAidLevels)
        {
            if (WirelessAidLevelsUpdated != null)
            {
                // The side, not this agent, is passed as the sender.
                WirelessAidLevelsUpdated(side, wirelessAidLevels);
            }
        }

        /// <summary>
        /// Prepares the EndInstrumentEvent event
        /// </summary>
        public event InstrumentEventHandler InstrumentEvent;


        /// <summary>
        /// Fires the EndInstrumentEvent event
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnInstrumentEvent(InstrumentEventArgs eventArgs)
        {
            InstrumentEventHandler handler = InstrumentEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Prepares the ProgrammerFailureEvent event
        /// </summary>
        public event ProgrammerFailureEventHandler ProgrammerFailureEvent;

        /// <summary>
        /// Fires the ProgrammerFailureEvent event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnProgrammerFailureEvent(ProgrammerFailureEventArgs e)
        {
            var handler = ProgrammerFailureEvent;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region Task Tone Generation

        public void DeleteTaskToneGenerationTasks(bool InvokeCallBack)
        {
            this.TestPreconditions();
            TaskExecutive.Instance.DeleteAllTaskToneGenerationTasks(InvokeCallBack);
        }

        #endregion

        #region Programmer Recovery Task
        public IAsyncResult BeginProgrammerRecovery(AsyncCallback ac, object stateObject)
        {
            TestPreconditions();

            TaskProgrammerRecovery task = new TaskProgrammerRecovery(ac, stateObject, this);
            TaskExecutive.Instance.AddTask(task);

            return task;
        }

        public void EndProgrammerRecovery(IAsyncResult asyncResult)
        {
            // ensure that we can execute the method
            TestPreconditions();

            // Validate that the AsyncResult is a concrete Task
            TaskProgrammerRecovery task = asyncResult as TaskProgrammerRecovery;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndProgrammerRecovery");
            }

            // now wait for the task to complete
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else
            {
                task.WaitOne();
            }

            // check if there was an exception and throw
            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void ProgrammerRecovery()
        {
            // ensure that we can execute the method
            TestPreconditions();

            // simply begin and end the command
            IAsyncResult tempVar = BeginProgrammerRecovery(null, null);
            this.EndProgrammerRecovery(tempVar);
        }
        #endregion

        #region Programmer Status API

        public Side GetUnconnectedSide()
        {
            // Right is checked before left, so when both are unconnected RIGHT is returned; NONE
            // means both sides report a status other than NotConnected.
            return _instruments[Side.Right].ConnectionStatus == InstrumentConnectionStatus.NotConnected ? Side.Right :
                _instruments[Side.Left].ConnectionStatus == InstrumentConnectionStatus.NotConnected ? Side.Left :
                Side.None;
        }

        /// <summary>
        /// Obtains the current programmer status
        /// </summary>
        /// <returns></returns>
        public ProgrammerStatus GetCurrentProgrammerStatus()
        {
            TestPreconditions( IsMultiThreaded );

            // cache the last programmer status before creating our query status task, this is important
            // because the task could fly around and hit the thread guard case and return early BEFORE
            // changing any state (in which case GetCurrentProgrammerStatus would return some erroneous status)
            ProgrammerStatus rVal = GetLastProgrammerStatus();

            // A zero interval makes this a one-shot query rather than a repeating poll.
            TaskGetProgrammerStatus task = new TaskGetProgrammerStatus(null, null, this, TimeSpan.Zero);
            // Stays true on the single-threaded path, where the task runs inline on the caller's
            // thread and its result is always used.
            bool addTaskSucceeded = true;  // If there is no TaskExecutive, everything succeeds
            if (IsMultiThreaded)
            {
                // When the executive rejects the task it is never waited on and its status is
                // ignored; the cached status above is returned.
                addTaskSucceeded = TaskExecutive.Instance.AddTask(task);
                if (addTaskSucceeded)
                {
                    task.WaitOne();
                }
            }
            else
            {
                bool continuePolling;
                task.Execute(out continuePolling);
            }

            if (addTaskSucceeded)
            {
                // check for exceptions
                if (task.Exception != null)
                {
                    task.ThrowException();
                }
                rVal = task.ProgrammerStatus;
            }

            return rVal;
        }

        /// <summary>
        /// Gets the last programmer status.
        /// </summary>
        /// <returns>The last programmer status.</returns>
        public ProgrammerStatus GetLastProgrammerStatus()
        {
            return _lastProgrammerStatus;
        }

        public Instrument GetInstrument(Side side)
        {
            return _instruments[side];
        }

        public bool ShouldExecutePingTask(Side side, TimeSpan span)
        {
            bool b = TaskExecutive.Instance.ShouldExecutePingTask(side, span,
                                                                   ProgrammerHandleParser.ParseHandle(
                                                                       this.ProgrammerHandle, false).SerialNumber);
            return b;
        }

        internal void RemoveInstrument(Side side)
        {
            // Clearing state and marking the side NotConnected happen under one lock so readers
            // holding the same lock never see only half of it.
            lock (_instruments)
            {
                ClearCurrentInstrumentState(side);
                _instruments[side].ConnectionStatus = InstrumentConnectionStatus.NotConnected;
            }
        }

        #endregion


        #region Present/Cancel tone methods

        public void PresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, TimeSpan interval, TimeSpan duration,
                            TimeSpan connectionTimeout, byte count, int additionalLevel, Audiogram officeSystemAudiogram)
        {
            PresentTone(aidDiscoveryInfo, interval, duration, connectionTimeout, count, additionalLevel, null, officeSystemAudiogram);
        }

        public void PresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, TimeSpan interval, TimeSpan duration,
                                TimeSpan connectionTimeout, byte count, int additionalLevel, int? frequency, Audiogram officeSystemAudiogram)
        {
            // Internal call: calledExternally is false and no callbacks are given, and
            // EndPresentTone blocks until the tone task finishes.
            IAsyncResult iar = BeginPresentTone(aidDiscoveryInfo, interval, duration, connectionTimeout, count, additionalLevel, frequency, null, null, officeSystemAudiogram, null, false);   // Doesn't need to be completed
            EndPresentTone(iar);
        }

        public IAsyncResult BeginPresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, TimeSpan interval, TimeSpan duration,
                                             TimeSpan connectionTimeout, byte count, int additionalLevel, int? frequency, Audiogram officeSystemAudiogram,
                                             AsyncCallback userCallback, AsyncCallback oneTimeSuccessFailCallback, object stateObject)
        {
            return BeginPresentTone(aidDiscoveryInfo, interval, duration, connectionTimeout, count, additionalLevel, frequency, userCallback, stateObject, officeSystemAudiogram, oneTimeSuccessFailCallback, true);
        }

        public void CancelPresentTone(IAsyncResult result)
        {
            var pt = result as TaskPresentTone;
            // Only tasks produced by BeginPresentTone can be cancelled; any other IAsyncResult is
            // rejected.
            if (pt == null)
                throw new ArgumentException("result should be implemented as a concrete class of TaskPresentTone.", "result");
            pt.PresentToneCancel();
        }

        protected IAsyncResult  BeginPresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, TimeSpan interval, TimeSpan duration,
                                             TimeSpan connectionTimeOut, byte count, int additionalLevel, int? frequency, AsyncCallback userCallback,
                                             object stateObject, Audiogram officeSystemAudiogram, AsyncCallback oneTimeSuccessFailCallback, 
                                             bool calledExternally)
        {
            // Ensure that we can execute the method
            TestPreconditions( calledExternally);
            // Checked after the preconditions and before any task is built, so a null aid queues
            // nothing.
            if (aidDiscoveryInfo == null)
            {
                throw new ArgumentNullException("aidDiscoveryInfo");
            }

            var task = new TaskPresentTone(userCallback, stateObject, this, aidDiscoveryInfo, interval, duration, connectionTimeOut, count, additionalLevel, frequency, officeSystemAudiogram, oneTimeSuccessFailCallback);

            if (IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                // Single-threaded agents run the task inline, so End only needs to check for a
                // stored exception.
                task.Execute();
            }
            return task;
        }

        public void EndPresentTone(IAsyncResult result)
        {
            // Ensure that we can execute the method
            TestPreconditions();

            // Validate that the AsyncResult is a concrete Task
            TaskPresentTone task = result as TaskPresentTone;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndPresentTone");
            }

            // Now wait for the task to complete
            if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            // Check if there was an exception and throw
            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }
        #endregion

        #region Wireless session stop by side methods
        /// <summary>
        /// This method is a smart wrapper around WirelessAgentStopSession.  This method guarantees that if someone
        /// is actively modifying and wireless programming session that their work is allowed to successfully complete
        /// prior to stopping who was previously in control.
        /// </summary>
        /// <param name="userCallBack"></param>
        /// <param name="stateObject"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        public IAsyncResult BeginStopWirelessSessionBySide(AsyncCallback userCallBack, Object stateObject, Side side, bool calledExternally)
        {
            // Ensure that we can execute the method
            TestPreconditions(calledExternally);

            // Create the task
            TaskWirelessStopSessionBySide task = new TaskWirelessStopSessionBySide(userCallBack, stateObject, this, side);

            if (IsMultiThreaded)
            {
                // Add the task
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }
            return task;

        }

        /// <summary>
        /// This method completes a previously invoked call to BeginStopWirelessSessionBySide.  The
        /// asyncResult is a previously obtained IAsyncResult object obtained from
        /// a previously invoked BeginStopWirelessSessionBySide method.  This service call
        /// will throw an exception if the programming session was not receient to 
        /// begin with.
        /// </summary>
        /// <param name="asyncResult"></param>
        public void EndStopWirelessSessionBySide(IAsyncResult result)
        {
            // Ensure that we can execute the method
            TestPreconditions();

            // Validate that the AsyncResult is a concrete Task
            TaskWirelessStopSessionBySide task = result as TaskWirelessStopSessionBySide;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndStopWirelessSessionBySide");
            }

            // Now wait for the task to complete
            if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            // Check if there was an exception and throw
            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        /// <summary>
        /// Blocking method.  The CA ensures that if someone is actively modifying and wireless programming session that their 
        /// work is allowed to successfully complete in the event that we are stopping/cancelling that session.
        /// </summary>
        /// <param name="side"></param>
        public void StopWirelessSessionBySide(Side side)
        {
            // Passes calledExternally as false so the precondition check is the internal variant
            // for this blocking wrapper.
            IAsyncResult iar = this.BeginStopWirelessSessionBySide(null, null, side, false);
            this.EndStopWirelessSessionBySide(iar);
        }
        #endregion

        #region Discovery

        public WirelessAidDiscoveryInfo[] CollectDiscoveryResults(bool flushDiscoveryInfoOnCollection)
        {
            TestPreconditions();

            // A zero poll interval makes this a single collection that EndCollectDiscoveryResults
            // waits for instead of cancelling.
            IAsyncResult iar = BeginCollectDiscoveryResults(new TimeSpan(0L),
                                                            flushDiscoveryInfoOnCollection);
            EndCollectDiscoveryResults(iar);

            // Read after End so the nodes reflect a finished collection; errors are logged by
            // GetDiscoveryResults rather than thrown there.
            WirelessAidDiscoveryInfo[] rVal = GetDiscoveryResults(iar);

            return rVal;
        }

        public IAsyncResult BeginCollectDiscoveryResults(TimeSpan pollFrequency, bool flushDiscoveryInfoOnFirstCollection)
        {
            // Ensure that we can execute the method
            TestPreconditions();

            // Always uses this agent's own callback, so results reach SetWirelessAidsDiscovered
            // whatever the caller does with the returned task.
            TaskCollectDiscoveryResults task = new TaskCollectDiscoveryResults(CollectDiscoveryResultsAsyncCallback, null, this, pollFrequency, flushDiscoveryInfoOnFirstCollection, null);

            if (IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }
            return task;
        }

        public void EndCollectDiscoveryResults(IAsyncResult asyncResult)
        {
            // Ensure that we can execute the method
            TestPreconditions();

            // Validate that the AsyncResult is a concrete Task
            TaskCollectDiscoveryResults task = asyncResult as TaskCollectDiscoveryResults;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndCollectDiscoveryResults");
            }

            // Now wait for the task to complete
            if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
            {
                task.SilentCancel();
            }
            else if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            // Check if there was an exception and throw
            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public WirelessAidDiscoveryInfo[] GetDiscoveryResults(IAsyncResult iar)
        {
            TaskCollectDiscoveryResults task = iar as TaskCollectDiscoveryResults;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for GetDiscoveryResults");
            }

            // Errors are logged and not rethrown, so callers receive whatever nodes the task holds
            // even after a failure.
            if (task.Exception != null)
            {
                LogErrorEntry("GetDiscoveryResults Error", task.Exception);
            }

            return task.Nodes;
        }

        private void CollectDiscoveryResultsAsyncCallback(IAsyncResult iar)
        {
            TaskCollectDiscoveryResults task = iar as TaskCollectDiscoveryResults;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for CollectDiscoveryResultsAsyncCallback");
            }

            if (task.Exception != null)
            {
                LogErrorEntry("CollectDiscoveryResultsAsyncCallback Error", task.Exception);
            }

            // Every completed collection, failed or not, pushes its nodes and exception to
            // SetWirelessAidsDiscovered.
            SetWirelessAidsDiscovered(task.Nodes, task.Exception);
        }

        public TaskCollectBLEAddresses CreateAndQueueCollectBLEAddressesTask(AsyncCallback callback)
        {
            TestPreconditions();

            TaskCollectBLEAddresses task = new TaskCollectBLEAddresses(callback, null, this);

            // Queued unconditionally, unlike the Begin methods, so these tasks rely on the task
            // executive even for a single-threaded agent.
            TaskExecutive.Instance.AddTask(task);

            return task;
        }

        public TaskDiscoverOneAid CreateAndQueueDiscoverOneAidTask(AsyncCallback callback, string connectionAddr)
        {
            TestPreconditions();

            TaskDiscoverOneAid task = new TaskDiscoverOneAid(callback, null, this, connectionAddr);

            TaskExecutive.Instance.AddTask(task);

            return task;
        }

        public void SetWirelessDiscoveryMode(DiscoveryMode discoveryMode)
        {
            // Ensure that we can execute the method
            TestPreconditions();

            IAsyncResult iar = this.BeginSetWirelessDiscoveryMode(null, null, false, discoveryMode);
            this.EndSetWirelessDiscoveryMode(iar);
        }

        public IAsyncResult BeginSetWirelessDiscoveryMode(AsyncCallback userCallback, Object stateObject, DiscoveryMode discoveryMode)
        {
			// The public overload always marks the call as external; the blocking wrappers use the
			// protected overload with false.
			return BeginSetWirelessDiscoveryMode(userCallback, stateObject, true, discoveryMode);
        }

        protected IAsyncResult BeginSetWirelessDiscoveryMode(AsyncCallback userCallback, Object stateObject, bool calledExternally, DiscoveryMode discoveryMode)
        {
            // Ensure that we can execute the method
            TestPreconditions(calledExternally);

            Task task = new TaskSetDiscoveryMode(discoveryMode, userCallback, stateObject, this);

            if (IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndSetWirelessDiscoveryMode(IAsyncResult result)
        {
            // Ensure that we can execute the method
            TestPreconditions();

            // Validate that the IAsyncResult is a concrete TaskSetDiscoveryMode
            TaskSetDiscoveryMode task = result as TaskSetDiscoveryMode;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndSetWirelessDiscoveryMode");
            }

            // Now wait for the task to complete
            if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            // Check if there was an exception and throw
            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public void EnableDiscoveryAgeOut(bool enableDiscoveryAgeOut)
        {
            // Ensure that we can execute the method
            this.TestPreconditions();

            IAsyncResult iar = this.BeginEnableDiscoveryAgeOut(null, null, false, enableDiscoveryAgeOut);
            this.EndEnableDiscoveryAgeOut(iar);
        }

        public IAsyncResult BeginEnableDiscoveryAgeOut(AsyncCallback userCallback, object stateObject, bool calledExternally, bool enableDiscoveryAgeOut)
        {
            // Ensure that we can execute the method
            this.TestPreconditions(calledExternally);

            Task task = new TaskEnableDiscoveryAgeOut(enableDiscoveryAgeOut, userCallback, stateObject, this);

            if (IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndEnableDiscoveryAgeOut(IAsyncResult result)
        {
            // Ensure that we can execute the method
            this.TestPreconditions();

            // Validate that the IAsyncResult is a concrete TaskEnableDiscoveryAgeOut
            TaskEnableDiscoveryAgeOut task = result as TaskEnableDiscoveryAgeOut;
            if (task == null)
            {
                throw new ArgumentException("Invalid IAsyncResult argument for EndEnableDiscoveryAgeOut");
            }

            // Now wait for the task to complete
            if (IsMultiThreaded)
            {
                task.WaitOne();
            }

            // Check if there was an exception and throw
            if (task.Exception != null)
            {
                task.ThrowException();
            }
        }

        public bool AreOtherSharcsDetected()
        {
            TestPreconditions();

            IAsyncResult iar = this.BeginAreOtherSharcsDetected(null, null, false);

            // Blocks until the detection task finishes and returns its result.
            return this.EndAreOtherSharcsDetected(iar);

        }

        private DiscoveryManager _discoveryManager;

        #endregion
    }
}
