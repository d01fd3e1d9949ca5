/*
 * Declares the contract for a service that opens a hardware programmer and works with the hearing
 * instruments reached through it, addressed by Side, by programmer channel or by wireless address.
 * A caller opens the service, uses a Detect overload to get an IAudiologyInstrumentHandle, and
 * passes that handle to most other members to identify, read, brand, program, write, measure or
 * play tones on that instrument. Longer jobs (FBC initialization, real-ear measurement, field
 * firmware upgrade) are grouped as create, validity check, run and cancel members, and the three
 * progress events sit beside them. Wireless notifications come through the separate
 * IWirelessEvents object. The service is IDisposable, so Dispose is the final call alongside
 * Close.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Framework;


namespace Zenrovio.Dormerex.Audiology.Communications
{
    #region Delegates and Associated Eventhandlers

    /// <summary>
    /// Standard sender-plus-arguments shape, with InitialReadProgressEventArgs carrying the step
    /// counts, message and time text.
    /// </summary>
    public delegate void InitialReadProgressEventHandler(Object source, InitialReadProgressEventArgs e);
    /// <summary>
    /// Unlike the handler above, this one gets the Side and the Exception directly, with no sender
    /// or EventArgs object.
    /// </summary>
    public delegate void InitialReadExceptionEventHandler(Side side, Exception ex);

    #endregion Delegates and Associated Eventhandlers


    public interface IProgrammingService : IDisposable
    {
        #region Event Handlers
		/// <summary>
		/// Progress events are declared on the service itself, while battery, channel, power and
		/// system notifications are reached through WirelessEvents instead.
		/// </summary>
		event FBCInitProgressEventHandler FBCInitProgressEvent;
        event REMProgressEventHandler REMProgressEvent;
        event HAFirmwareUpgradeProgressEventHandler HAFirmwareUpgradeProgressEvent;

        #endregion

        #region Methods

        /// <summary>
        /// Open, IsOpen and Close form the connection lifecycle, and Dispose from IDisposable is a
        /// separate member, so an implementation decides how the two relate.
        /// </summary>
        void Open();

        bool IsOpen { get; }

        /// <summary>
        /// Returns a uint value; nothing in this contract says what a zero value means.
        /// </summary>
        uint GetProgrammerLoginHandle();

        /// <summary>
        /// Subscribe this to wireless specific events on the programmer
        /// </summary>
        IWirelessEvents WirelessEvents { get; }
        
        /// <summary>
        /// The true flag in Obsolete makes any call through this overload a compile error, yet
        /// implementers must still provide it because it remains an interface member.
        /// </summary>
        [Obsolete("Use the overload that takes int? appId. This is necessary to support wireless Tesla devices.", true)]
        IAudiologyInstrumentHandle Detect(Side side);
        /// <summary>
        /// appId is a nullable int, so null is a legal argument; the obsolete overload above has no
        /// appId at all.
        /// </summary>
        IAudiologyInstrumentHandle Detect(Side side, int? appId);
        [Obsolete("Use the overload that takes int? appId. This is necessary to support wireless Tesla devices.", true)]
        IFirmwareDefinitionHandle Detect(Side side, out HybridIdNotFoundException notFoundException);
        /// <summary>
        /// The not-found case comes back as an out value rather than only as a thrown exception,
        /// and C# requires the implementation to assign it on every normal return path.
        /// </summary>
        IFirmwareDefinitionHandle Detect(Side side, int? appId, out HybridIdNotFoundException notFoundException);
        [Obsolete("Use the overload that takes int? appId. This is necessary to support wireless Tesla devices.", true)]
        IAudiologyInstrumentHandle DetectByProgrammerChannel(UInt32 channel);
        /// <summary>
        /// Channel-based counterpart of Detect(Side, int?); it yields the same handle type, so the
        /// rest of the interface treats both kinds of handle alike.
        /// </summary>
        IAudiologyInstrumentHandle DetectByProgrammerChannel(UInt32 channel, int? appId);
        /// <summary>
        /// The optional arguments take the defaults written here whenever the call goes through
        /// IProgrammingService, because C# binds default values from the static type at the call
        /// site.
        /// </summary>
        Audiology.Instrument.IAudiologyInstrument Brand(Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle,
            Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Audiology.Instrument.IFittingMda fittingMda = null, bool MdasOnly = false, Engineering.Instrument.IEngineeringIdentityMda engineeringIdentityMda = null);

        /// <summary>
        /// Returns nothing; it links an existing instrument object with a handle, the same pair
        /// that Brand takes as separate arguments.
        /// </summary>
        void AttachInstrument(Audiology.Instrument.IAudiologyInstrument instrument, IAudiologyInstrumentHandle instrumentHandle);

        bool IsInstrumentCompatible(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument,
            IAudiologyInstrumentHandle audiologyInstrumentHandle, Audiology.Instrument.IAudiologyIdentityMda audiologyInstrumentMda);
        /// <summary>
        /// Unlike IsInstrumentCompatible above, this check needs no Side and no identity MDA, only
        /// the connected handle and the instrument to test.
        /// </summary>
        bool IsPlatformCompatbile(IAudiologyInstrumentHandle connectedAidHandle, Audiology.Instrument.IAudiologyInstrument instrumentToTest);

        /// <summary>
        /// Returns the identity MDA and also hands back a fitting MDA and a Version through out
        /// parameters, so one call gives all three.
        /// </summary>
        Audiology.Instrument.IAudiologyIdentityMda Identify(IAudiologyInstrumentHandle instrumentHandle, out Audiology.Instrument.IFittingMda fittingMda, out Version versionInfo, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.NotApplicable);

        /// <summary>
        /// The handle is passed by ref, so the implementation may replace the caller's handle
        /// variable; the caller must pass an assigned variable.
        /// </summary>
        Version IdentifyEngineering(ref IAudiologyInstrumentHandle audiologyHandle, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.NotApplicable);

        /// <summary>
        /// Builds a new read transaction from the instructions, while ReadTransaction below fills
        /// one the caller already has.
        /// </summary>
        IInstrumentReadTransaction ReadAndCreateTransaction(IAudiologyInstrumentHandle audiologyHandle, ReadTransactionInstructions readInstructions);

        void ReadTransaction(IAudiologyInstrumentHandle audiologyHandle, IInstrumentReadTransaction readTransaction, bool verify);

        /// <summary>
        /// Takes the same read transaction type as ReadTransaction and reports its outcome as a
        /// bool.
        /// </summary>
        bool ApplyGeneratedData(IAudiologyInstrumentHandle audiologyHandle, IInstrumentReadTransaction readTransaction, bool verify);

        /// <summary>
        /// Checks by Side alone; the overload below also takes a handle.
        /// </summary>
        bool IsInstrumentConnected(Side side);
        bool IsInstrumentConnected(Side side, IAudiologyInstrumentHandle audiologyHandle);
        bool IsProgrammerConnected();
        /// <summary>
        /// The command is named by a plain string, so a misspelled name is not caught by the
        /// compiler.
        /// </summary>
        bool IsCommandSupported(IAudiologyInstrumentHandle audiologyHandle, string command);

        void WaitForInstrumentNotBusy(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// Compares two handles, for example a left and a right instrument, without going through
        /// Side.
        /// </summary>
        bool HybridIdsMatch(IAudiologyInstrumentHandle instrumentHandle1, IAudiologyInstrumentHandle instrumentHandle2);

        /// <summary>
        /// Takes both MDAs together, while ProgramToEEPROM below takes only the handle.
        /// </summary>
        void Program(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentity, Audiology.Instrument.IFittingMda fittingMDA);

        void ProgramToEEPROM(IAudiologyInstrumentHandle audiologyHandle);

        void Close();

        /// <summary>
        /// Returns an IProgrammingService, unlike Dispose which returns nothing; whether that is
        /// this instance or another one is left to the implementation.
        /// </summary>
        IProgrammingService DisposeButKeepProgrammerOpen();

        #endregion

        #region Realtime Data & Measurement

        // Real-time data
        bool IsRTDInputAndGainMeasurementSupported(IAudiologyInstrumentHandle iAudiologyInstrumentHandle);
        /// <summary>
        /// Separate from the input-and-gain check above, so a handle can pass one check and fail
        /// the other.
        /// </summary>
        bool IsRealTimeDataMeasurementSupported(IAudiologyInstrumentHandle iAudiologyInstrumentHandle);

        /// <summary>
        /// Start and stop take both the handle and the Side, so a caller must pass a matching pair.
        /// </summary>
        void StartRealtimeMeasurement(IAudiologyInstrumentHandle audiologyHandle, Side side);
        void StopRealtimeMeasurement(IAudiologyInstrumentHandle audiologyHandle, Side side);

        /// <summary>
        /// Has the (object, EventArgs-derived) shape of an event handler, so it can be attached
        /// directly to a left or right model-changed event; being public on the interface, it can
        /// also be called directly.
        /// </summary>
        void RealTimeData_rightModelChanged(object sender, Audiology.Instrument.ModelChangedEventArgs e);

        void RealTimeData_leftModelChanged(object sender, Audiology.Instrument.ModelChangedEventArgs e);

        /// <summary>
        /// Returns IRealTimeData from the framework namespace, the same type that
        /// ApplyModelCorrectionsToRealTimeData takes and returns.
        /// </summary>
        Zenrovio.Framework.IRealTimeData GetRealtimeData(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// Start returns nothing; the counts come back as an int array from GetResistiveIDCounts
        /// below.
        /// </summary>
        void StartResistiveID(IAudiologyInstrumentHandle audiologyHandle);
        int[] GetResistiveIDCounts(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// Takes uncorrected real-time data and returns an IRealTimeData result, driven by the
        /// side, the instrument model, the current memory index and the speed-port flag.
        /// </summary>
        Zenrovio.Framework.IRealTimeData ApplyModelCorrectionsToRealTimeData(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, Zenrovio.Framework.IRealTimeData uncorrectedRTD, int currentMemoryIndex, bool isSpeedPort);

        #endregion Realtime Data & Measurement

        #region Volume & Mute Control

        /// <summary>
        /// Mute the the hearing instrument audio output (mute = ON)
        /// Unmute the hearing instrument audio output (mute = OFF)
        /// </summary>
        /// <param name="audiologyHandle"></param>
        /// <param name="muteOn"></param>
        void MuteOutput(IAudiologyInstrumentHandle audiologyHandle, bool muteOn);
        /// <summary>
        /// Two getters sit beside MuteOutput: GetMuteState and GetLastMuteState, whose difference
        /// is defined by the implementation.
        /// </summary>
        bool GetMuteState(IAudiologyInstrumentHandle audiologyHandle);
        bool GetLastMuteState(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// Like GetLastMuteState, this returns a bool for the given handle.
        /// </summary>
        bool GetLastUIEnableState(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// Getter and setter pair for the same DSP enabled state of one handle.
        /// </summary>
        bool GetDSPEnabledState(IAudiologyInstrumentHandle audiologyHandle);
        void SetDSPEnabledState(IAudiologyInstrumentHandle audiologyHandle, bool DSPEnabledState);

        /// <summary>
        /// DataLoggingInRAM can be enabled in RAM / part 1 AND 2 on the instrument
        /// </summary>
        /// <param name="dataLoggingOn"></param>
        /// <param name="audiologyHandle"></param>
        /// <param name="writeTransaction"></param>
        void EnableDataLogInRAM(bool dataLoggingOn, IAudiologyInstrumentHandle audiologyHandle, IInstrumentWriteTransaction writeTransaction);

        /// <summary>
        /// The CROS/BiCROS type is a value from the Audiology.Definition namespace, set for one
        /// side through both the handle and the instrument object.
        /// </summary>
        void SetCrosBiCrosDeviceType(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, Audiology.Definition.CrosBiCrosDeviceType crosBiCrosDeviceType);

        void ClearDataLog(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Works from the instrument object alone; no handle is needed.
        /// </summary>
        AFIStateCorrectionStatus GetAFIState(Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Also needs only the instrument object, so it can be called before any handle is used.
        /// </summary>
        bool IsFBCInitializationConfigurationNeeded(Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Takes the same side, handle and instrument triple as ClearDataLog and the FBC reset
        /// members.
        /// </summary>
        void SetCalFBCFilterDelay(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Takes no handle, so it works on the instrument object for the given side.
        /// </summary>
        void ValidateREM2ccData(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        #endregion


        #region GATT Client

        /// <summary>
        /// Sets aid controls on or off for one handle.
        /// </summary>
        void EnableAidControls(IAudiologyInstrumentHandle audiologyHandle, bool enable);

        /// <summary>
        /// The volume level is a plain int and this contract gives no range for it.
        /// </summary>
        void UpdateGATT_HAVolumeControlLevel(IAudiologyInstrumentHandle audiologyInstrumentHandle, int level);

        /// <summary>
        /// Enables or disables one memory, chosen by its index.
        /// </summary>
        void UpdateGATT_MemoryEnable(IAudiologyInstrumentHandle audiologyInstrumentHandle, bool enable, int memoryIndex);

        #endregion GATT Client

        /// <summary>
        /// Reports a bool reboot status for one handle.
        /// </summary>
        bool GetRebootStatus(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// The memory is chosen by index, as in UpdateGATT_MemoryEnable above.
        /// </summary>
        void ActivateMemory(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, int memoryIndex);
		
        #region Tone

        /// <summary>
        /// When aiOverride is left at null the call needs only the handle and the on/off flag.
        /// </summary>
        void GenerateTone(IAudiologyInstrumentHandle audiologyHandle, bool turnOn, Audiology.Instrument.IAudiologyInstrument aiOverride = null);

        /// <summary>
        /// The frequency is an int and the level a double; no units or ranges are fixed here.
        /// </summary>
        void WirelessPresentTone(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, bool turnOn, int frequency, double level);

        /// <summary>
        /// Plays a prepared ToneSequence object, while GenerateDemoMemoryToneSequence below picks
        /// one by an int index.
        /// </summary>
        void GenerateToneSequence(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, ToneSequence toneSequence);

        void GenerateDemoMemoryToneSequence(Side side, IAudiologyInstrumentHandle audiologyHandle,
            Audiology.Instrument.IAudiologyInstrument audiologyInstrument, int memoryToneIndex);

        /// <summary>
        /// This Obsolete has no error flag, so calls still compile and give only a warning.
        /// </summary>
        [Obsolete("Tone duration and ramp duration are deprecated and not available in newer devices. Use the version of the method that does not contain those parameters (which is hard-coded to 192 ms and 32 ms respectively).")]
        void GenerateCustomTone(IAudiologyInstrumentHandle audiologyHandle, double toneDuration, double rampDuration, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed);
        /// <summary>
        /// Current overload: the same as the one above without the two duration arguments.
        /// </summary>
        void GenerateCustomTone(IAudiologyInstrumentHandle audiologyHandle, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed);

        /// <summary>
        /// Takes a whole CustomToneSequence object instead of separate arguments.
        /// </summary>
        void GenerateCustomToneSequence(IAudiologyInstrumentHandle audiologyHandle, CustomToneSequence customtone);

        /// <summary>
        /// Stop takes side, handle and instrument, more than the custom-tone start calls, which
        /// need only the handle.
        /// </summary>
        void StopCustomTone(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);


        #endregion Tone

        #region Write Transactions

        /// <summary>
        /// Each write form comes in a pair, one with a verify flag and one without; what verify
        /// defaults to in the shorter form is set by the implementation.
        /// </summary>
        void WriteTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction);
        void WriteTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction, bool verify);

        /// <summary>
        /// Same overload pattern, limited by its name to the active memory.
        /// </summary>
        void WriteActiveMemoryTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction);
        void WriteActiveMemoryTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction, bool verify);

        /// <summary>
        /// Same pair again, for writes combined with muting.
        /// </summary>
        void WriteTransactionWithMute(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction);
        void WriteTransactionWithMute(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction, bool verify);

        #endregion Write Transactions

        #region Information & Version

        /// <summary>
        /// Reports the kind of programmer as a ProgrammerType value.
        /// </summary>
        ProgrammerType GetProgrammerType();

        void ResetProgrammer();

        /// <summary>
        /// Returns the firmware configuration for one instrument through its handle.
        /// </summary>
        Audiology.Definition.IFirmwareConfiguration GetFirmwareConfiguration(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// The development version and the firmware version are separate Version values from two
        /// separate calls.
        /// </summary>
        Version GetInstrumentFirmwareDevelopmentVersion(IAudiologyInstrumentHandle audiologyHandle);

        Version GetInstrumentFirmwareVersion(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// The hybrid is returned as a string rather than a typed value.
        /// </summary>
        string GetInstrumentHybrid(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// Like the two getters below, it reports the programmer's own details as a string.
        /// </summary>
        string GetProgrammerSerialNumber();

        string GetProgrammerFirmwareVersion();

        string GetProgrammerHardwareVersion();

        /// <summary>
        /// Gathers version details into a dictionary keyed by string.
        /// </summary>
        Dictionary<string, Version> GetProgrammerVersionInfo();

        /// <summary>
        /// Both bootloader checks take a firmware version and a bootloader Version; the second also
        /// narrows the check by firmware configuration type.
        /// </summary>
        bool IsBootloaderProduction(Engineering.FirmwareVersion firmwareVersion, Version bootLoader);

        bool IsBootloaderForFirmwareConfigType(Engineering.FirmwareVersion firmware, Version bootLoader, FirmwareConfigType config);

        /// <summary>
        /// Reads the bootloader version through an instrument handle.
        /// </summary>
        Version GetBootloaderFirmwareVersion(IAudiologyInstrumentHandle audiologyHandle);

        /// <summary>
        /// DateTime getter paired with UpdateBrandTime below.
        /// </summary>
        DateTime GetBrandTimeOfAidOnWire(Audiology.Instrument.IAudiologyInstrument ai);

        /// <summary>
        /// Sets the brand time on the instrument object to the DateTime given.
        /// </summary>
        void UpdateBrandTime(Audiology.Instrument.IAudiologyInstrument ai, DateTime brandTime);

        /// <summary>
        /// WriteOnly counterpart of InstrumentContentTypes512KInstrument further down, which takes
        /// the same engineering instrument type.
        /// </summary>
        InstrumentContentTypes InstrumentContentTypes512KInstrumentWriteOnly(Engineering.Instrument.EngineeringInstrument engineeringInstrument);

        /// <summary>
        /// WriteOnly counterpart of InstrumentContentTypesTopaz, both taking an HIAInstrument.
        /// </summary>
        InstrumentContentTypes InstrumentContentTypesTopazWriteOnly(Audiology.InstrumentBase.Hia.HIAInstrument ai);

        #endregion Information & Version

        #region Firmware download

        /// <summary>
        /// Returns a firmware definition handle; the overload below adds a FirmwareBlockImageType.
        /// </summary>
        IFirmwareDefinitionHandle DownloadFirmware(Audiology.Instrument.FirmwareInfo firmwareInfo, Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, FirmwareConfigType config);

        /// <summary>
        /// Same as the overload above with an explicit image type.
        /// </summary>
        IFirmwareDefinitionHandle DownloadFirmware(Audiology.Instrument.FirmwareInfo firmwareInfo, Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, FirmwareBlockImageType imageType, FirmwareConfigType config);

        /// <summary>
        /// Same arguments as the first DownloadFirmware overload, with a name that adds a hybrid
        /// lab image.
        /// </summary>
        IFirmwareDefinitionHandle DownloadFirmwareAndHybridLabImage(Audiology.Instrument.FirmwareInfo firmwareInfo, Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, FirmwareConfigType config);

        #endregion Firmware download

        #region FBC initialization

        /// <summary>
        /// FBC initialization follows a create, check with ValidFBCInitializationOrch, run and
        /// cancel sequence; only the create call takes a single handle.
        /// </summary>
        void CreateFBCInitializationOrch(IAudiologyInstrumentHandle AudiologyInstrumentHandle);

        bool ValidFBCInitializationOrch();

		/// <summary>
		/// Takes both the left and right handles in one call; when the two microphone response
		/// overrides stay null, no override arrays are supplied.
		/// </summary>
		void RunFBCInitializationOrch (IAudiologyInstrumentHandle leftAudiologyInstrument,
		                               IAudiologyInstrumentHandle rightAudiologyInstrument,
		                               double[] frontMicResponseOverride = null,
		                               double[] rearMicResponseOverride = null);

        /// <summary>
        /// Takes no arguments, so it acts on whatever orchestrator the service currently holds.
        /// </summary>
        void CancelFBCInitializationOrch();


        /// <summary>
        /// Works from the instrument object alone, like UpdateMusicAdaptationSettings below.
        /// </summary>
        void AdjustFBCInitializationTaper(Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        void UpdateMusicAdaptationSettings(Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Reset and clear both take side, handle and instrument, the same triple as
        /// SetCalFBCFilterDelay.
        /// </summary>
        void ResetFBCInitialization(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        void ClearFeedbackCancellerData(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        #endregion FBC initialization

        #region Validate / Clear / Get REM2ccFBCMSGData
        /// <summary>
        /// Argument order differs from the FBC members above: instrument comes before handle here.
        /// </summary>
        void ClearFBCMSGData(Side side, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument, IAudiologyInstrumentHandle audiologyHandle);
        #endregion


        #region REM Orchestrator
        /// <summary>
        /// REM follows the same create, run, check with ValidREMOrchestrator and cancel pattern as
        /// FBC initialization.
        /// </summary>
        void CreateREMOrchestrator(IAudiologyInstrumentHandle instrumentHandle);

        /// <summary>
        /// Takes both sides' instruments and handles plus a Side argument.
        /// </summary>
        void RunRealEarMeasurementOperation(Side side, Audiology.Instrument.IAudiologyInstrument leftAudiologyInstrument,
                                            IAudiologyInstrumentHandle leftInstrumentHandle,
                                            Audiology.Instrument.IAudiologyInstrument rightAudiologyInstrument,
                                            IAudiologyInstrumentHandle rightInstrumentHandle);

        /// <summary>
        /// Each of the three levels (soft, average, loud) has its own enable flag and double value;
        /// the result is a GenericPair of AudiologyException values.
        /// </summary>
        GenericPair<AudiologyException> RunAdvancedRealEarMeasurementOperation(Side side,
                                            IAudiologyInstrumentHandle leftInstrumentHandle,
                                            IAudiologyInstrumentHandle rightInstrumentHandle, bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable, double softLevel,
                                            double averageLevel, double loudLevel);

        bool ValidREMOrchestrator();

        /// <summary>
        /// Takes no arguments, acting on the current REM orchestrator.
        /// </summary>
        void CancelREMOrchestrator();

        #endregion REM Orchestrator

        #region Field Firmware Upgrade

        /// <summary>
        /// Combines a handle, fitting MDA, instrument configuration and version into upgrade info,
        /// which RunHAFirmwareUpgradeOperation below takes.
        /// </summary>
        Audiology.Instrument.HAFirmwareFieldUpgradeInfo GetHAFirmwareFieldUpgradeInfo(IAudiologyInstrumentHandle aiHandle, 
            Audiology.Instrument.IFittingMda fittingMda, Audiology.Definition.AudiologyInstrumentConfig instrumentConfig, Version instrumentVersion);
        
        /// <summary>
        /// Builds upgrade info from only a version and a configuration, with no handle.
        /// </summary>
        Audiology.Instrument.HAFirmwareFieldUpgradeInfo GetWirelessDiscoveryFFUInfo(Version versionInfo,
            Audiology.Definition.AudiologyInstrumentConfig instrumentConfig);

        /// <summary>
        /// BestFitPrefs is typed as Object, so the compiler does not check what is passed there.
        /// </summary>
        Audiology.Instrument.PostFirmwareUpgradeAidInfo RunHAFirmwareUpgradeOperation(Side side, 
            Audiology.Instrument.HAFirmwareFieldUpgradeInfo upgradeInfo, Instrument instrument, int? sourceFirmwareWirelessAppId, 
             UInt32 productUpgradeRequest, Object BestFitPrefs);

        /// <summary>
        /// Same shape as the upgrade operation, with a tier update request in place of the product
        /// request and no preferences object.
        /// </summary>
        Audiology.Instrument.PostFirmwareUpgradeAidInfo RunHATierUpdateOperation(Side side,
            Audiology.Instrument.HAFirmwareFieldUpgradeInfo upgradeInfo, Instrument instrument, int? sourceFirmwareWirelessAppId,
            UInt32 TierUpdateRequest);

        InstrumentContentTypes InstrumentContentTypes512KInstrument(Engineering.Instrument.EngineeringInstrument ei);
        
        InstrumentContentTypes InstrumentContentTypesTopaz(Audiology.InstrumentBase.Hia.HIAInstrument ai);
        
        /// <summary>
        /// Reads the given content types for one side; the two flags control whether the EEPROM
        /// state is updated and whether adjustments are synced.
        /// </summary>
        void ReadByInstrumentContentType(InstrumentContentTypes content, Side side,
         IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument ai, bool updateEEPromState, bool syncAdjustments);

        bool ValidHAFirmwareUpgradeOrchestrator();

        /// <summary>
        /// Validity check and cancel pair for the firmware upgrade orchestrator.
        /// </summary>
        void CancelHAFirmwareUpgradeOrchestrator();

        /// <summary>
        /// newMatrix comes with a matrixChanged flag, so callers say whether the matrix actually
        /// changed.
        /// </summary>
        void UpdateParamsForFactorySettings(Audiology.Instrument.IAudiologyInstrument ai, RestoreFactorySettingsProcessType processType, bool matrixChanged, Audiology.Definition.Matrix newMatrix);

        void SetToFOGAndFactoryEnvironments(Audiology.Instrument.IAudiologyInstrument ai);
        #endregion Field Firmware Upgrade

        #region AidHardware

        /// <summary>
        /// Checks one FirmwareDefinitionSupportedFeatures value against the connected aid.
        /// </summary>
        bool AidSupportsFWDefinitionFeature(IAudiologyInstrumentHandle audiologyHandle, FirmwareDefinitionSupportedFeatures supportedFeature);

        void ApplyEmergencyCorrections(IAudiologyInstrumentHandle audiologyHandle);

        #endregion

        #region Sound Calibration Control
        /// <summary>
        /// Its two out values have the same names and types as the parameters of
        /// RestoreSoundCalibrationInputLevelTimeConstants, so a caller can keep them and pass them
        /// back after calling Set.
        /// </summary>
        void GetSoundCalibrationInputLevelTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, out double powerTimeConstantParameterValue, out double powerLimitParameterValue);

        void RestoreSoundCalibrationInputLevelTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, double powerTimeConstantParameterValue, double powerLimitParameterValue);

        void SetSoundCalibrationInputLevelTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, SoundCalibrationInputLevelTimeConstants timeConstants);
        #endregion Sound Calibration Control

        #region Subjective Space

        /// <summary>
        /// The returned untyped list is what RestoreSubjectiveSpaceTimeConstants takes back, so
        /// callers should hand it over unchanged.
        /// </summary>
        List<object> SetSubjectiveSpaceTimeConstants(int memoryIndex, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        void RestoreSubjectiveSpaceTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, List<object> timeConstants);

        #endregion Subjective Space

        /// <summary>
        /// Returns nothing, while PowerOffInstrument below returns a bool.
        /// </summary>
        void RebootHearingInstrument(IAudiologyInstrumentHandle iAudiologyInstrumentHandle);

        /// <summary>
        /// Power off the hearing instrument immediately if the programmer and the instrument are still connected.
        /// </summary>
        /// <param name="iAudiologyInstrumentHandle"></param>
        bool PowerOffInstrument(IAudiologyInstrumentHandle iAudiologyInstrumentHandle);

        /// <summary>
        /// TRUE: will always do a checksum on read, but will take longer to read.
        /// FALSE: Will only check the checksum if the device is in a FOG state or is set to Factory default settings
        /// </summary>
        bool ChecksumOnRead { get; set; }

        /// <summary>
        /// Get the default acoustic plumbing id based on instrument configuration and firmware configuration.
        ///  This default id is the id associated with closed acoustic plumbing.
        /// </summary>
        /// <param name="instrumentConfig"></param>
        /// <param name="firmwareConfig"></param>
        /// <returns></returns>
        int GetDefaultAcousticPlumbingItemID(Audiology.Definition.AudiologyInstrumentConfig instrumentConfig, Audiology.Definition.IFirmwareConfiguration firmwareConfig);

        #region In-situ Self-Diagnostics and Baseline

        /// <summary>
        /// Both initiate calls return a TimeSpan and take side and handle; cancel needs only the
        /// handle.
        /// </summary>
        TimeSpan InitiateSelfDiagnosticsBaseline(Side side, IAudiologyInstrumentHandle audiologyHandle);
        TimeSpan InitiateSelfDiagnosticsTest(Side side, IAudiologyInstrumentHandle audiologyHandle);
        void CancelSelfDiagnostics(IAudiologyInstrumentHandle audiologyHandle);

        #region Detection & IA Indicator

        /// <summary>
        /// Works on the instrument object for one side, with no handle.
        /// </summary>
        void VerifyBaseLineResult(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        #endregion Detection & IA Indicator

        #region Clear Out Self-Diagnostics Data
        /// <summary>
        /// SyncAdjustmentsAfterSelfDiagnosticsClear takes the same instrument type, so it can
        /// follow this clear.
        /// </summary>
        void ClearSelfDiagnosisData(Side side, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument);

        void SyncAdjustmentsAfterSelfDiagnosticsClear(Audiology.Instrument.IAudiologyInstrument instrument);

        /// <summary>
        /// Takes the side and a handle rather than the instrument object.
        /// </summary>
        void ValidateSelfCheckIsConsistent(Side side, IAudiologyInstrumentHandle aiHandle);

        #endregion Clear Out Self-Diagnostics Data

        #endregion In-situ Self-Diagnostics and Baseline

        #region Speech Indicator

        /// <summary>
        /// The overload below adds setEnvironmentDefaults; in this shorter form that choice is left
        /// to the implementation.
        /// </summary>
        void DownloadSpeechIndicators(Side side, IAudiologyInstrumentHandle AudiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument, int VoiceSetID);
        
        void DownloadSpeechIndicators(Side side, IAudiologyInstrumentHandle AudiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument, int VoiceSetID, bool setEnvironmentDefaults);

        /// <summary>
        /// Same side, handle and instrument arguments as the download calls, without a voice set
        /// ID.
        /// </summary>
        void UpdateSpeechIndicatorDirectory(Side side, IAudiologyInstrumentHandle AudiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument);

        #endregion

        /// <summary>
        /// Sets the side for an aid using both its handle and its instrument object.
        /// </summary>
        void SetAidSide(IAudiologyInstrumentHandle audiologyHandle, Zenrovio.Dormerex.Audiology.Instrument.IAudiologyInstrument ai, Side side);

        #region Programmer Control

        /// <summary>
        /// Reports whether the programmer is wireless.
        /// </summary>
        bool IsProgrammerWireless();

        /// <summary>
        /// Frequency band values are plain bytes; the permanent and temporary bands each have their
        /// own setter and getter.
        /// </summary>
        void SetFrequencyBand(byte FrequencyBand);
        void SetTemporaryFrequencyBand(byte FrequencyBand);
        byte GetFrequencyBand();
        byte GetTemporaryFrequencyBand();

        #endregion Programmer Control

        #region Wireless Control

        /// <summary>
        /// Returns an array of discovery results; the flush flag is passed on to the
        /// implementation.
        /// </summary>
        WirelessAidDiscoveryInfo[] DiscoverWirelessAids(bool flush);

        /// <summary>
        /// Addresses are strings here and in DiscoverOneAid, AssignAidToASide and
        /// StopOneConnection, so the same string identifies one aid across these calls.
        /// </summary>
        List<string> GetAllBLEAddresses();

        WirelessAidDiscoveryInfo DiscoverOneAid(string addr);

        /// <summary>
        /// One aid is bound either to a Side here or to a numeric programmer channel below,
        /// matching the two ways Detect finds handles.
        /// </summary>
        void AssignAidToASide(Side side, string Address);

        void AssignAidToAProgrammerChannel(UInt32 channel, string Address);

        /// <summary>
        /// StopSession takes nothing, while StopOneConnection below is limited to one address.
        /// </summary>
        void StopSession();

        void StopOneConnection(string Address);

        /// <summary>
        /// All six readings come back through out parameters in one call for the given side.
        /// </summary>
        void GetWirelessAidLevels(Side side, out Byte SignalLevel, out Byte NoiseLevel, out double BatteryLevel, out Byte BatteryPercent, out UInt16 WirelessChannel, out Byte Antenna);

        /// <summary>
        /// Statistics calls return XmlDocument objects rather than typed results.
        /// </summary>
        System.Xml.XmlDocument GetWirelessAidStatistics(IAudiologyInstrumentHandle audiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, String aidAddress);

        System.Xml.XmlDocument GetWirelessProgrammerStatistics();
        System.Xml.XmlDocument GetWirelessProgrammerChannelData();
        /// <summary>
        /// Like GetWirelessProgrammerChannelData but limited to one UInt16 channel, the same type
        /// GetWirelessAidLevels reports.
        /// </summary>
        System.Xml.XmlDocument GetWirelessProgrammerChannelDataByChannel(UInt16 WirelessChannel);

        /// <summary>
        /// Discovery and programming channels are listed by separate calls, each returning a UInt16
        /// array.
        /// </summary>
        UInt16[] GetWirelessDiscoveryChannels();

        UInt16[] GetWirelessProgrammingChannels();

        void ResetWirelessProgrammerStatistics();

        String GetWirelessProtocolAddressFromChannel(Side side);

        /// <summary>
        /// Getter and setter pair for one UInt32 wait time.
        /// </summary>
        UInt32 GetHearingAidResponseWaitTime();

        void SetHearingAidResponseWaitTime(UInt32 HARespWaitTime);

        /// <summary>
        /// Getter and setter pair for a DiscoveryMode value.
        /// </summary>
        void SetDiscoveryMode(DiscoveryMode discoveryMode);

        DiscoveryMode GetDiscoveryMode();

        /// <summary>
        /// Turns discovery age-out on or off; IsDiscoveryAgeOutEnabled below reads it back.
        /// </summary>
        void EnableDiscoveryAgeOut(Boolean enableAgeOut);

        Boolean IsDiscoveryAgeOutEnabled();

        bool AreOtherSharcsDetected();

        /// <summary>
        /// Start and stop form a pair: collection begins here, and
        /// StopAndRetrieveRemoteControlAddresses ends it and returns a UInt32 plus an out flag.
        /// </summary>
        void StartRemoteControlAddressCollection();

        UInt32 StopAndRetrieveRemoteControlAddresses(out Boolean IsWellKnownAddress);

        /// <summary>
        /// Byte counts are UInt64; resetCounts lets the same call read the counts and clear them.
        /// </summary>
        void GetCommunicationStatistics(out UInt64 txBytes, out UInt64 rxBytes, bool resetCounts);

        /// <summary>
        /// Read-only here; both logging values are set through EnableWirelessDebugLogging.
        /// </summary>
        bool IsWirelessFirmwareLoggingEnabled { get; }

        UInt16 WirelessFirmwareLoggingLevel { get; }

        void EnableWirelessDebugLogging(bool EnableLogging);

        /// <summary>
        /// Overload that also sets the firmware logging level reported by
        /// WirelessFirmwareLoggingLevel.
        /// </summary>
        void EnableWirelessDebugLogging(bool EnableLogging, UInt16 FirmwareLoggingLevel);

        /// <summary>
        /// Returns the programmer configuration as an XmlDocument, like the statistics calls.
        /// </summary>
        System.Xml.XmlDocument GetUSBWirelesssProgrammerConfiguration();

        /// <summary>
        /// The mask is a single byte whose bit meanings this contract does not define.
        /// </summary>
        void SetWirelessProtocolErrorControlMask(Byte protocolErrorControlMask);

        /// <summary>
        ///     Power cycle the instrument immediately and restart wireless link establishment. 
        ///     The side parameter specifies which clear the persisted Hearing Aid Address. If an 
        ///     olympus and wireless instrument fail to communicate over wifi and return to the
        ///     SecureBond screen, this command is required to restart the bonding process.
        /// </summary>
        /// <param name="side"></param>
        void PowerCycleInstrument(Side side);

        /// <summary>
        /// Reports whether the programmer is remote.
        /// </summary>
        bool IsProgrammerRemote();

        #endregion Wireless Control

        #region Core hardware programmer
        /// <summary>
        /// 
        /// Acquire an exclusive lock to Pentagon communications.  This will block asynchronous firmware loggin responses and allow you to talk
        /// with the programmer synchronously.  The lock will be acquired until the IDisposable object returned by this method is disposed.
        /// 
        /// Example:
        /// 
        ///   using(programmingService.CreateLock())
        ///   {
        ///       programmingService.Programmer.SomePentagonSyncCall();
        ///       byte b = programmingService.Programmer.AnotherPentagonSyncCall();
        ///   }
        ///   
        ///   When this declaration completes programmingService will release its lock and release all calls.
        ///   This lock is based on firmware logging being enabled or disabled and is only required when
        ///   Enable firmware logging is enabled.  (This logging does not mean engineering only logging)
        /// </summary>
        /// <returns></returns>
        System.IDisposable CreateLock();


        /// <summary>
        /// Low level pentagon communication API object.  
        /// WARNING Using this instance is dangerous as the HardwareProgrammerCore has checks in place to maintain the integrity of the Pentagon communications
        /// API.  Most object from programmer service wrap these lower level calls in writes, reads and transactions that have been verified
        /// for safe communications.  Only users that know the Pentagon API and know how to implement appropriate timeouts and handshakes
        /// should ever use this API object.
        /// </summary>
        Zenrovio.Dormerex.HardwareProgrammer.IProgrammer Programmer { get; }
        #endregion
    
        #region Programmer Firmware
        
        /// <summary>
        /// Update the programmers firmware definition with the sharc's handle in case high speed communications
        /// should be invalidated
        /// </summary>
        /// <param name="firmwareDefinitionHandle"></param>
        void UpdateProgrammerFirmwareDefinitionProgrammerReference(IFirmwareDefinitionHandle firmwareDefinitionHandle);
        #endregion

        /// <summary>
        /// OnBeforeWrite and OnAfterWrite form a pair around a write on one handle, so callers
        /// should make both calls.
        /// </summary>
        void OnBeforeWrite(IAudiologyInstrumentHandle aiHandle);

        void OnAfterWrite(IAudiologyInstrumentHandle aiHandle);

        #region BLE Pairs

        /// <summary>
        /// B20-980 - share code to check for valid BLE pairs between aid and programmer companion app
        /// </summary>
        /// <param name="audiologyHandle"></param>
        /// <param name="audiologyInstrument"></param>
        /// <returns></returns>
        int GetBLEPairCount(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// B20-980 - in cs mode incorrectly importing fittings from one app could cause 
        /// incorrectly paired remote stuck in a btle suspend loop.  Check for those incorrect pairing and reset them.
        /// </summary>
        /// <param name="audiologyHandle"></param>
        /// <param name="audiologyInstrument"></param>
        /// <param name="value808"></param>
        void ClearInvalidBLEPairs(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, UInt64 value808);

        /// <summary>
        /// B20-980 - calls above are rolled into one.
        /// </summary>
        /// <param name="audiologyHandle"></param>
        /// <param name="audiologyInstrument"></param>
        /// <returns></returns>
        int CheckAndFixInvalidBLEPairingData(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument);

        #endregion

        /// <summary>
        /// Checks one handle and instrument for the content types given.
        /// </summary>
        bool VerifyChecksum(IAudiologyInstrumentHandle instrumentHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, InstrumentContentTypes instrumentContentTypes);
    }
}
