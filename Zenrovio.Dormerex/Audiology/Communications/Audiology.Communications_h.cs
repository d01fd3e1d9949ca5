/*
 * Declares the shared vocabulary of the hearing-aid communications layer: option and progress
 * enums, progress event delegates, the ICommunicationAgent contract that callers drive programmers
 * and instruments through, the IFirmwareDefinitionSupport contract for firmware-specific reads,
 * writes and factory restores, and small transaction and detector interfaces. Many agent
 * operations come in up to three forms: a blocking call, a Begin method returning an IAsyncResult,
 * and an End method that takes that same IAsyncResult to finish the call and yield its result.
 * Instruments are addressed per Side throughout. Read and write transactions pass between the two
 * interfaces as IInstrumentReadTransaction and IInstrumentWriteTransaction objects.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
	/// <summary>
	/// Members are numbered implicitly, so SingleThreaded is 0 and is the value an unassigned field
	/// of this type holds.
	/// </summary>
	public enum CommunicationAgentThreadedState
	{
		SingleThreaded,
		MultiThreaded,
	}
	/// <summary>
	/// Implicitly numbered, so Hia is 0 and BLEProgrammerLib is 1; inserting a member before them
	/// shifts any stored integer value.
	/// </summary>
	public enum CommunicationsLibrary
	{
		Hia,
		BLEProgrammerLib,
	}
	/// <summary>
	/// Passed to SetWirelessDiscoveryMode and BeginSetWirelessDiscoveryMode; Off is 0, so a
	/// default-initialized DiscoveryMode reads as Off.
	/// </summary>
	public enum DiscoveryMode
	{
		Off,
		CallForAllAids,
		CallForAllAidsPeriodic,
		ListenForSelfAnnouncePeriodic,
	}
	/// <summary>
	/// Follows the usual sender-plus-arguments event shape; ICommunicationAgent raises it through
	/// FBCInitProgressEvent.
	/// </summary>
	public delegate void FBCInitProgressEventHandler(object source, FBCInitProgressEventArgs e);
	/// <summary>
	/// Values follow declaration order from 0 (InitializingAid) to 4 (SavingFBCInitFilter), so
	/// reordering members changes the numbers any listener compares against.
	/// </summary>
	public enum FBCInitProgressIDs
	{
		InitializingAid,
		PerformingFBCInitialization,
		ReadingFBCInitResults,
		GeneratingFBCInitFilter,
		SavingFBCInitFilter,
	}
	/// <summary>
	/// Numbered explicitly from 1, so default(FBCOperation) is 0, which matches no named member; an
	/// unset field of this type is not Initiate.
	/// </summary>
	public enum FBCOperation
	{
		Initiate = 1,
		Finalize = 2,
		Cancel = 3,
	}
	/// <summary>
	/// Implicitly numbered 0 through 5 in declaration order, with Mute as 0 and the default.
	/// </summary>
	public enum FeatureCommand
	{
		Mute,
		GenerateTone,
		GenerateToneFW1_17,
		FeedbackCanceller,
		RealTimeData,
		RTDInputAndGainMeasurement,
	}
	/// <summary>
	/// Starts at 1, so 0 is not a named image type; the DownloadFirmwareTransaction overloads that
	/// take a FirmwareBlockImageType receive one of these three values.
	/// </summary>
	public enum FirmwareBlockImageType
	{
		Code = 1,
		Bootloader = 2,
		Params = 3,
	}
	/// <summary>
	/// Production is 0 and therefore the default; download methods and
	/// IsBootloaderForFirmwareConfigType take this to choose between the two configurations.
	/// </summary>
	public enum FirmwareConfigType
	{
		Production,
		Development,
	}
	/// <summary>
	/// Queried one member at a time through ICommunicationAgent.AidSupportsFWDefinitionFeature; the
	/// values are plain 0 to 11 rather than bit flags, so they cannot be combined with bitwise OR
	/// into one query.
	/// </summary>
	public enum FirmwareDefinitionSupportedFeatures
	{
		InsertionGainSmoothing,
		SoundCalibrationTimeConstants,
		ReceiverLinearity,
		FastOCLTimeConstant,
		VirtualMemoryRange01,
		OCLAndVoiceNotificationDirectory,
		WirelessE2EPeerAddressPublic,
		SelfLearning,
		FirmwareFeatureVersionsExists,
		WirelessInformation,
		NVRAM_Parameters,
		VirtualMemoryRangeIndicatorBlocks,
	}
	/// <summary>
	/// DoNotCare is 0, UnitedStates 1 and Europe 2; SetFrequencyBand takes a byte, so a caller
	/// holding this enum casts it, for example Europe becomes (byte)2.
	/// </summary>
	public enum FrequencyBand : int
	{
		DoNotCare,
		UnitedStates,
		Europe,
	}
	/// <summary>
	/// Raised through ICommunicationAgent.HAFirmwareUpgradeProgressEvent with the usual
	/// sender-plus-arguments shape.
	/// </summary>
	public delegate void HAFirmwareUpgradeProgressEventHandler(object source, HAFirmwareUpgradeProgressEventArgs e);
	/// <summary>
	/// Numbered 0 to 10 in declaration order, so UpgradeComplete is 10; the order of members is
	/// part of the numeric contract.
	/// </summary>
	public enum HAFirmwareUpgradeProgressIDs
	{
		SavingHearingAidSettings,
		ProductUpdateInProgress,
		InitializingDownload,
		DownloadingBootloader,
		DownloadingFirmware,
		RestoringBinaryData,
		RestoringParameters,
		PerformingPostProcessing,
		TestingReadDeviceAfter,
		FinalReboot,
		UpgradeComplete,
	}
	/// <summary>
	/// Extends IDisposable; DisposeButKeepProgrammerOpen and the CloseProgrammingService pair are
	/// further ways to end use of an agent, and each of them hands back an IProgrammingService.
	/// </summary>
	public interface ICommunicationAgent : System.IDisposable
	{
		bool ShouldTreatRecoveryAsConnected { get; }
		/// <summary>
		/// Unlike the other flags this one has a setter, so code outside the agent can mark a
		/// shutdown as under way.
		/// </summary>
		bool ShutdownInProgress { get; set; }
		string ProgrammerHandle { get; }
		string ProgrammerFirmwareVersion { get; }
		IWirelessEvents WirelessEvents { get; }
		DiscoveryManager DiscoveryManager { get; }
		bool IsMultiThreaded { get; }
		bool ChecksumOnRead { get; }
		bool ShouldLogForWireless { get; }
		/// <summary>
		/// Settable along with WirelessAidDiscoveryInfos, so discovery data can be seeded or
		/// replaced from outside the agent.
		/// </summary>
		System.Xml.XmlDocument InitialWirelessInfo { get; set; }
		GenericPair<WirelessAidDiscoveryInfo> WirelessAidDiscoveryInfos { get; set; }
		bool FirmwareUpgradeHasBeenStarted { get; }
		/// <summary>
		/// Returns a per-side agent, so left and right instruments are driven through separate
		/// FeatureCommandAgent objects.
		/// </summary>
		FeatureCommandAgent GetFeatureCommandAgent(Side side);
		void CloseProgrammingServiceCleanup();
		/// <summary>
		/// Returns the IProgrammingService, so the caller takes it over after the agent is
		/// disposed.
		/// </summary>
		IProgrammingService DisposeButKeepProgrammerOpen();
		/// <summary>
		/// Progress, status, discovery and failure notifications all come through these events
		/// rather than through return values.
		/// </summary>
		event FBCInitProgressEventHandler FBCInitProgressEvent;
		event REMProgressEventHandler REMProgressEvent;
		event HAFirmwareUpgradeProgressEventHandler HAFirmwareUpgradeProgressEvent;
		event ProgressEventHandler ProgressEvent;
		event System.EventHandler<WirelessAidsDiscoveredEventArgs> WirelessAidsDiscoveredStatusChanged;
		event ProgrammerStatusEventHandler ProgrammerStatusChanged;
		/// <summary>
		/// Changed and Updated share one delegate type, so a handler written for one can be
		/// attached to both.
		/// </summary>
		event InstrumentConnectionStatusEventHandler InstrumentConnectionStatusChanged;
		event InstrumentConnectionStatusEventHandler InstrumentConnectionStatusUpdated;
		event WirelessAidLevelsUpdatedEventHandler WirelessAidLevelsUpdated;
		event InstrumentEventHandler InstrumentEvent;
		event ProgrammerFailureEventHandler ProgrammerFailureEvent;
		void DeleteTaskToneGenerationTasks(bool InvokeCallBack);
		Side GetUnconnectedSide();
		/// <summary>
		/// Current and Last both return ProgrammerStatus; the pair mirrors
		/// GetCurrentInstrumentConnectionStatus and GetLastInstrumentConnectionStatus for
		/// instruments.
		/// </summary>
		ProgrammerStatus GetCurrentProgrammerStatus();
		ProgrammerStatus GetLastProgrammerStatus();
		Instrument GetInstrument(Side side);
		/// <summary>
		/// The overload without a frequency has no Nullable&lt;int&gt; parameter; the second
		/// overload adds it, and the Begin form always takes it, where null is a valid argument.
		/// </summary>
		void PresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, System.TimeSpan interval, System.TimeSpan duration, System.TimeSpan connectionTimeout, byte count, int additionalLevel, Audiogram officeSystemAudiogram);
		void PresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, System.TimeSpan interval, System.TimeSpan duration, System.TimeSpan connectionTimeout, byte count, int additionalLevel, System.Nullable<int> frequency, Audiogram officeSystemAudiogram);
		/// <summary>
		/// Takes two callbacks: userCallback in the usual asynchronous-pattern slot, plus
		/// oneTimeSuccessFailCallback as a separate argument.
		/// </summary>
		System.IAsyncResult BeginPresentTone(WirelessAidDiscoveryInfo aidDiscoveryInfo, System.TimeSpan interval, System.TimeSpan duration, System.TimeSpan connectionTimeout, byte count, int additionalLevel, System.Nullable<int> frequency, Audiogram officeSystemAudiogram, System.AsyncCallback userCallback, System.AsyncCallback oneTimeSuccessFailCallback, object stateObject);
		/// <summary>
		/// Cancel and End both take the IAsyncResult returned by BeginPresentTone, so the caller
		/// keeps that object to stop or finish the tone.
		/// </summary>
		void CancelPresentTone(System.IAsyncResult result);
		void EndPresentTone(System.IAsyncResult result);
		/// <summary>
		/// The calledExternally flag recurs on several Begin methods here and separates calls made
		/// from outside the agent from its own use of them.
		/// </summary>
		System.IAsyncResult BeginStopWirelessSessionBySide(System.AsyncCallback userCallBack, object stateObject, Side side, bool calledExternally);
		void EndStopWirelessSessionBySide(System.IAsyncResult result);
		void StopWirelessSessionBySide(Side side);
		/// <summary>
		/// End returns void; the discovered aids are read by passing the same IAsyncResult to
		/// GetDiscoveryResults. flushDiscoveryInfoOnFirstCollection controls only the first
		/// collection pass.
		/// </summary>
		System.IAsyncResult BeginCollectDiscoveryResults(System.TimeSpan pollFrequency, bool flushDiscoveryInfoOnFirstCollection);
		void EndCollectDiscoveryResults(System.IAsyncResult asyncResult);
		WirelessAidDiscoveryInfo[] GetDiscoveryResults(System.IAsyncResult iar);
		void SetWirelessDiscoveryMode(DiscoveryMode discoveryMode);
		System.IAsyncResult BeginSetWirelessDiscoveryMode(System.AsyncCallback userCallback, object stateObject, DiscoveryMode discoveryMode);
		void EndSetWirelessDiscoveryMode(System.IAsyncResult result);
		/// <summary>
		/// Offered both blocking and as a Begin/End pair whose Begin also takes calledExternally.
		/// </summary>
		void EnableDiscoveryAgeOut(bool enableDiscoveryAgeOut);
		System.IAsyncResult BeginEnableDiscoveryAgeOut(System.AsyncCallback userCallback, object stateObject, bool calledExternally, bool enableDiscoveryAgeOut);
		void EndEnableDiscoveryAgeOut(System.IAsyncResult result);
		bool AreOtherSharcsDetected();
		System.IAsyncResult BeginAreOtherSharcsDetected(System.AsyncCallback userCallback, object stateObject, bool calledExternally);
		bool EndAreOtherSharcsDetected(System.IAsyncResult result);
		/// <summary>
		/// Only this blocking form returns a uint; EndRemoteControlAddressCollection returns void,
		/// and the Begin form adds a taskRepeatInterval that this form does not take.
		/// </summary>
		uint RemoteControlAddressCollection(System.TimeSpan collectionDuration);
		System.IAsyncResult BeginRemoteControlAddressCollection(System.AsyncCallback userCallback, object stateObject, System.TimeSpan taskRepeatInterval, System.TimeSpan collectionDuration, bool calledExternally);
		void EndRemoteControlAddressCollection(System.IAsyncResult result);
		/// <summary>
		/// This Begin overload takes no callback or state, so the caller must keep the IAsyncResult
		/// and pass it to EndGetUSBWirelessProgrammerConfig to get the XmlDocument.
		/// </summary>
		System.IAsyncResult BeginGetUSBWirelessProgrammerConfig();
		System.Xml.XmlDocument EndGetUSBWirelessProgrammerConfig(System.IAsyncResult asyncResult);
		System.Xml.XmlDocument GetUSBWirelessProgrammerConfig();
		System.IAsyncResult BeginSetWirelessEnabledAndFirmwareLoggingLevel(bool enableLogging, ushort firmwareLoggingLevel);
		void EndSetWirelessEnabledAndFirmwareLoggingLevel(System.IAsyncResult asyncResult);
		void SetWirelessEnabledAndFirmwareLoggingLevel(bool enableLogging, ushort firmwareLoggingLevel);
		System.IAsyncResult BeginGetWirelessEnabledAndFirmwareLoggingLevel();
		/// <summary>
		/// Results come back through out parameters, matching the blocking
		/// GetWirelessEnabledAndFirmwareLoggingLevel.
		/// </summary>
		void EndGetWirelessEnabledAndFirmwareLoggingLevel(System.IAsyncResult asyncResult, out bool enableLogging, out ushort firmwareLoggingLevel);
		void GetWirelessEnabledAndFirmwareLoggingLevel(out bool enableLogging, out ushort firmwareLoggingLevel);
		System.IAsyncResult BeginSetWirelessProtocolErrorControlMask(byte protocolErrorControlMask);
		void EndSetWirelessProtocolErrorControlMask(System.IAsyncResult asyncResult);
		void SetWirelessProtocolErrorControlMask(byte protocolErrorControlMask);
		System.IAsyncResult BeginGetWirelessProgrammerStatistics();
		System.Xml.XmlDocument EndGetWirelessProgrammerStatistics(System.IAsyncResult asyncResult);
		System.Xml.XmlDocument GetWirelessProgrammerStatistics();
		bool IsProgrammerWireless();
		bool IsProgrammerRemote();
		bool IsProgrammerOpen();
		System.IAsyncResult BeginGetHearingAidResponseWaitTime();
		uint EndGetHearingAidResponseWaitTime(System.IAsyncResult asyncResult);
		uint GetHearingAidResponseWaitTime();
		/// <summary>
		/// The wait time is a uint in both getter and setter, so it is never negative.
		/// </summary>
		System.IAsyncResult BeginSetHearingAidResponseWaitTime(uint HARespTime);
		void EndSetHearingAidResponseWaitTime(System.IAsyncResult asyncResult);
		void SetHearingAidResponseWaitTime(uint HARespTime);
		System.IAsyncResult BeginGetWirelessAidLevels(Side side);
		WirelessAidLevels EndGetWirelessAidLevels(System.IAsyncResult asyncResult);
		WirelessAidLevels GetWirelessAidLevels(Side side);
		/// <summary>
		/// Takes both the asynchronous-pattern callback and a separate oneTimeCallback, as the
		/// blocking ResetAidSide does.
		/// </summary>
		System.IAsyncResult BeginResetAidSide(System.AsyncCallback userCallback, object stateObject, WirelessAidDiscoveryInfo aidDiscoveryInfo, Side newSide, System.TimeSpan connectionTimeOut, System.AsyncCallback oneTimeCallback);
		void EndResetAidSide(System.IAsyncResult asyncResult);
		void ResetAidSide(WirelessAidDiscoveryInfo aidDiscoveryInfo, Side newSide, System.TimeSpan connectionTimeOut, System.AsyncCallback oneTimeCallback);
		System.IAsyncResult BeginGetWirelessAidStatistics(Side side);
		System.Xml.XmlDocument EndGetWirelessAidStatistics(System.IAsyncResult asyncResult);
		System.Xml.XmlDocument GetWirelessAidStatistics(Side side);
		/// <summary>
		/// The parameter is a byte named FrequencyBand, which hides the enum of that name inside
		/// this signature; GetFrequencyBand also returns a byte.
		/// </summary>
		void SetFrequencyBand(byte FrequencyBand);
		System.IAsyncResult BeginSetFrequencyBand(System.AsyncCallback userCallback, object stateObject, byte FrequencyBand);
		void EndSetFrequencyBand(System.IAsyncResult result);
		byte GetFrequencyBand();
		System.IAsyncResult BeginGetFrequencyBand(System.AsyncCallback userCallback, object stateObject);
		byte EndGetFrequencyBand(System.IAsyncResult result);
		/// <summary>
		/// The pause length is an int in milliseconds, unlike the TimeSpan durations used elsewhere
		/// in this interface.
		/// </summary>
		System.IAsyncResult BeginPause(int pauseMS, System.AsyncCallback userCallback, object stateObject);
		void EndPause(System.IAsyncResult result);
		void StopSession();
		System.IAsyncResult BeginStopSession(System.AsyncCallback userCallback, object stateObject);
		void EndStopSession(System.IAsyncResult result);
		System.IAsyncResult BeginGetWirelessProgrammerChannelData();
		/// <summary>
		/// The second overload only adds a callback; both finish through
		/// EndGetWirelessProgrammerChannelData.
		/// </summary>
		System.IAsyncResult BeginGetWirelessProgrammerChannelData(System.AsyncCallback userCallback);
		System.Xml.XmlDocument EndGetWirelessProgrammerChannelData(System.IAsyncResult asyncResult);
		System.Xml.XmlDocument GetWirelessProgrammerChannelData();
		System.IAsyncResult BeginGetWirelessDiscoveryChannelQuality(System.AsyncCallback userCallback);
		byte EndGetWirelessDiscoveryChannelQuality(System.IAsyncResult asyncResult);
		byte GetWirelessDiscoveryChannelQuality();
		/// <summary>
		/// Takes a concrete CommunicationAgent rather than this interface, and
		/// EndSetMandarinParameters also needs that agent passed back in.
		/// </summary>
		void SetMandarinParameters(CommunicationAgent commAgent, Side side);
		/// <summary>
		/// calledExternally defaults to true, and C# fills that default in at each call site that
		/// leaves it out.
		/// </summary>
		System.IAsyncResult BeginSetMandarinParameters(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool calledExternally = true);
		void EndSetMandarinParameters(System.IAsyncResult result, CommunicationAgent commAgent);
		System.IAsyncResult BeginGetWirelessProgrammingChannelQuality(System.AsyncCallback userCallback);
		byte EndGetWirelessProgrammingChannelQuality(System.IAsyncResult asyncResult);
		byte GetWirelessProgrammingChannelQuality();
		/// <summary>
		/// The End method returns the new IAudiologyInstrument, so the instrument created from a
		/// discovery entry is obtained only on completion.
		/// </summary>
		System.IAsyncResult BeginConnectAndCreateInstrumentFromDiscovery(System.AsyncCallback userCallback, object stateObject, WirelessAidDiscoveryInfo aidDiscoveryInfo, System.TimeSpan connectionTimeOut, System.AsyncCallback oneTimeCallback);
		Audiology.Instrument.IAudiologyInstrument EndConnectAndCreateInstrumentFromDiscovery(System.IAsyncResult asyncResult);
		Audiology.Instrument.IAudiologyInstrument ConnectAndCreateInstrumentFromDiscovery(WirelessAidDiscoveryInfo aidDiscoveryInfo, System.TimeSpan connectionTimeOut, System.AsyncCallback oneTimeCallback);
		/// <summary>
		/// Finishes through EndCheckWirelessCommunication, whose name is singular, and which
		/// returns a byte.
		/// </summary>
		System.IAsyncResult BeginCheckWirelessCommunications(System.AsyncCallback userCallback, object stateObject, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, System.TimeSpan interval, System.TimeSpan duration, System.AsyncCallback oneTimeCallback);
		byte EndCheckWirelessCommunication(System.IAsyncResult asyncResult);
		System.IAsyncResult BeginRefreshUpdatedWirelessStatistics(System.AsyncCallback ac, object stateObject, Side side);
		void EndRefreshUpdatedWirelessStatistics(System.IAsyncResult asyncResult);
		void RefreshUpdatedWirelessStatistics(Side side);
		InstrumentConnectionStatus GetCurrentInstrumentConnectionStatus(Side side);
		/// <summary>
		/// The overload with a nullable appID accepts null; the single-argument form has no appID
		/// parameter.
		/// </summary>
		InstrumentConnectionStatus GetCurrentInstrumentConnectionStatus(Side side, System.Nullable<int> appID);
		InstrumentConnectionStatus GetLastInstrumentConnectionStatus(Side side);
		/// <summary>
		/// End returns nothing; programmer status is read through GetCurrentProgrammerStatus,
		/// GetLastProgrammerStatus or ProgrammerStatusChanged.
		/// </summary>
		System.IAsyncResult BeginGetProgrammerConnectionStatus(System.TimeSpan pollFrequency);
		void EndGetProgrammerConnectionStatus(System.IAsyncResult asyncResult);
		/// <summary>
		/// Three overloads narrow the request from no side, to one side, to one side polled at
		/// pollFrequency; all finish through the one End method.
		/// </summary>
		System.IAsyncResult BeginGetInstrumentConnectionStatus(System.AsyncCallback ac, object stateObject);
		System.IAsyncResult BeginGetInstrumentConnectionStatus(System.AsyncCallback ac, object stateObject, Side side);
		System.IAsyncResult BeginGetInstrumentConnectionStatus(System.AsyncCallback ac, object stateObject, Side side, System.TimeSpan pollFrequency);
		void EndGetInstrumentConnectionStatus(System.IAsyncResult asyncResult);
		/// <summary>
		/// Returns an identity MDA rather than a full instrument; CreateInstrument and
		/// GetInstrument are the members that yield instrument objects.
		/// </summary>
		System.IAsyncResult BeginIdentify(Side side, System.AsyncCallback userCallback, object stateObject);
		Audiology.Instrument.IAudiologyIdentityMda EndIdentify(System.IAsyncResult asyncResult);
		Audiology.Instrument.IAudiologyIdentityMda Identify(Side side);
		void ChangeManufacturer(Side side, int productLineID);
		/// <summary>
		/// Ending the close returns the IProgrammingService, as DisposeButKeepProgrammerOpen does.
		/// </summary>
		System.IAsyncResult BeginCloseProgrammingService(System.AsyncCallback userCallback, object stateObject);
		IProgrammingService EndCloseProgrammingService(System.IAsyncResult asyncResult);
		System.IAsyncResult BeginNoOperationCompletionMarker(System.AsyncCallback userCallback, object stateObject);
		void EndNoOperationCompletionMarker(System.IAsyncResult asyncResult);
		/// <summary>
		/// A read goes from ReadTransactionInstructions to an IInstrumentReadTransaction, which is
		/// then passed to ApplyReadTransaction; reading and applying are separate calls.
		/// </summary>
		System.IAsyncResult BeginReadTransaction(ReadTransactionInstructions readInstructions, System.AsyncCallback userCallback, object stateObject);
		IInstrumentReadTransaction EndReadTransaction(System.IAsyncResult asyncResult);
		IInstrumentReadTransaction ReadTransaction(ReadTransactionInstructions readInstructions);
		void ApplyReadTransaction(IInstrumentReadTransaction readTransaction);
		/// <summary>
		/// The bool overload lets adjustment syncing be chosen per call;
		/// SyncAdjustmentsSeparateFromApplyReadTransaction does that syncing as its own step.
		/// </summary>
		void ApplyReadTransaction(IInstrumentReadTransaction readTransaction, bool SyncAdjustments);
		void SyncAdjustmentsSeparateFromApplyReadTransaction(IInstrumentReadTransaction readTransaction);
		bool VerifyChecksum(Side side, InstrumentContentTypes instrumentContentTypes);
		Audiology.Instrument.IAudiologyInstrument CreateInstrument(Side side);
		/// <summary>
		/// Attaches an instrument the caller supplies to a side, while CreateInstrument builds one
		/// from the side alone.
		/// </summary>
		void AttachInstrument(Side side, Audiology.Instrument.IAudiologyInstrument instrument);
		bool IsPlatformCompatbile(Audiology.Instrument.IAudiologyInstrument instrumentToTest, Side side);
		bool AidSupportsFWDefinitionFeature(Side side, FirmwareDefinitionSupportedFeatures supportedFeature);
		void ApplyFastOCLTimeConstantCorrection(Side side);
		/// <summary>
		/// The two out values are the ones RestoreSoundCalibrationInputLevelTimeConstants takes
		/// back, so a caller can save them before SetSoundCalibrationInputLevelTimeConstants and
		/// restore them afterward.
		/// </summary>
		void GetSoundCalibrationInputLevelTimeConstants(Side side, out double powerTimeConstantParameterValue, out double powerLimitParameterValue);
		void RestoreSoundCalibrationInputLevelTimeConstants(Side side, double powerTimeConstantParameterValue, double powerLimitParameterValue);
		void SetSoundCalibrationInputLevelTimeConstants(Side side, SoundCalibrationInputLevelTimeConstants timeConstants);
		/// <summary>
		/// The returned List&lt;object&gt; is what RestoreSubjectiveSpaceTimeConstants takes, so
		/// the caller keeps it between the set and the restore.
		/// </summary>
		System.Collections.Generic.List<object> SetSubjectiveSpaceTimeConstants(Side side, int memoryIndex);
		void RestoreSubjectiveSpaceTimeConstants(Side side, System.Collections.Generic.List<object> timeConstantsToRestore);
		Audiology.Instrument.IAudiologyInstrument GetAudiologyInstrument(Side side);
		System.IAsyncResult BeginDownloadFirmwareTransaction(Side side, Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareConfigType config, System.AsyncCallback userCallback, object stateObject);
		/// <summary>
		/// This overload adds a FirmwareBlockImageType so that a single image type can be chosen;
		/// the shorter overload takes only the config type.
		/// </summary>
		System.IAsyncResult BeginDownloadFirmwareTransaction(Side side, Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareBlockImageType firmwareImageType, FirmwareConfigType firmwareConfigType, System.AsyncCallback userCallback, object stateObject);
		void EndDownloadFirmwareTransaction(System.IAsyncResult ar);
		System.IAsyncResult BeginDownloadFirmwareAndHybridLabImageTransaction(Side side, Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareConfigType config, System.AsyncCallback userCallback, object stateObject);
		void EndDownloadFirmwareAndHybridLabImageTransaction(System.IAsyncResult ar);
		void DownloadFirmwareTransaction(Side side, Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareConfigType config);
		void DownloadFirmwareTransaction(Side side, Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareBlockImageType firmwareImageType, FirmwareConfigType firmwareConfigType);
		void DownloadFirmwareAndHybridLabImageTransaction(Side side, Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareConfigType config);
		AFIStateCorrectionStatus GetAFIState(Side side);
		void ValidateREM2ccDataIfApplicable(Side side);
		System.IAsyncResult BeginRebootHearingInstrument(Side side, System.AsyncCallback userCallback, object stateObject);
		void EndRebootHearingInstrument(System.IAsyncResult ar);
		void RebootHearingInstrument(Side side);
		/// <summary>
		/// The blocking PowerCycleInstrument has a Begin form that takes no callback, so its
		/// IAsyncResult must be kept for EndPowerCycleInstrument.
		/// </summary>
		void PowerCycleInstrument(Side side);
		System.IAsyncResult BeginPowerCycleInstrument(Side side);
		void EndPowerCycleInstrument(System.IAsyncResult asyncResult);
		void SetCalFBCFilterDelay(Side side);
		System.IAsyncResult BeginSetCalFBCFilterDelay(System.AsyncCallback userCallback, object stateObject, Side side);
		void EndSetCalFBCFilterDelay(System.IAsyncResult result);
		IProgrammingService GetCurrentProgrammingService();
		void WriteTransaction(IInstrumentWriteTransaction writeTransaction);
		void WriteActiveMemoryTransaction(Side side, bool force);
		Audiology.Instrument.IAudiologyInstrument Brand_Unsafe(Side side, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Audiology.Instrument.IFittingMda fittingMda, bool MdasOnly, Engineering.Instrument.IEngineeringIdentityMda engineeringIdentityMda);
		/// <summary>
		/// The two Brand overloads differ only in the trailing engineering identity MDA; BeginBrand
		/// takes it too and EndBrand returns the instrument.
		/// </summary>
		Audiology.Instrument.IAudiologyInstrument Brand(Side side, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Audiology.Instrument.IFittingMda fittingMda, bool MdasOnly);
		Audiology.Instrument.IAudiologyInstrument Brand(Side side, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Audiology.Instrument.IFittingMda fittingMda, bool MdasOnly, Engineering.Instrument.IEngineeringIdentityMda engineeringMDA);
		string ReadHybrid(Side side);
		string EndReadHybrid(System.IAsyncResult ar);
		System.Version ReadFirmwareDevelopmentVersion(Side side);
		System.Version EndReadFirmwareDevelopmentVersion(System.IAsyncResult ar);
		System.Version ReadFirmwareVersion(Side side);
		System.Version EndReadFirmwareVersion(System.IAsyncResult ar);
		string ReadProgrammerFirmwareVersion();
		System.IAsyncResult BeginReadProgrammerFirmwareVersion(System.AsyncCallback userCallback, object stateObject);
		string EndReadProgrammerFirmwareVersion(System.IAsyncResult ar);
		string ReadProgrammerHardwareVersion();
		System.IAsyncResult BeginReadProgrammerHardwareVersion(System.AsyncCallback userCallback, object stateObject);
		string EndReadProgrammerHardwareVersion(System.IAsyncResult ar);
		/// <summary>
		/// The useCache overloads sit beside parameterless ones; the parameterless forms leave the
		/// caching choice to the implementation.
		/// </summary>
		string ReadProgrammerSerialNumber(bool useCache);
		string ReadProgrammerSerialNumber();
		string EndReadProgrammerSerialNumber(System.IAsyncResult ar);
		System.Collections.Generic.Dictionary<string, System.Version> ReadProgrammerVersionInfo(bool useCache);
		System.Collections.Generic.Dictionary<string, System.Version> ReadProgrammerVersionInfo();
		System.Collections.Generic.Dictionary<string, System.Version> EndReadProgrammerVersionInfo(System.IAsyncResult ar);
		System.Version ReadBootloaderFirmwareVersion(Side side);
		/// <summary>
		/// Unlike most Begin methods, this one takes an InstrumentOperationInitiator; it finishes
		/// through EndReadBootloaderFirmwareVersion.
		/// </summary>
		System.IAsyncResult BeginBootloaderReadFirmwareVersion(Side side, System.AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator);
		System.Version EndReadBootloaderFirmwareVersion(System.IAsyncResult ar);
		bool IsBootloaderProduction(Engineering.FirmwareVersion firmwareVersion, System.Version bootLoader);
		/// <summary>
		/// Takes the config type directly, where IsBootloaderProduction covers only the Production
		/// case by name.
		/// </summary>
		bool IsBootloaderForFirmwareConfigType(Engineering.FirmwareVersion firmware, System.Version bootLoader, FirmwareConfigType config);
		System.IAsyncResult BeginWriteTransaction(IInstrumentWriteTransaction writeTransaction, System.AsyncCallback userCallback, object stateObject);
		void EndWriteTransaction(System.IAsyncResult ar);
		System.IAsyncResult BeginWriteActiveMemoryTransaction(IInstrumentWriteTransaction writeTransaction, System.AsyncCallback userCallback, object stateObject);
		void EndWriteActiveMemoryTransaction(System.IAsyncResult ar);
		System.IAsyncResult BeginBrand(Side side, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Audiology.Instrument.IFittingMda fittingMda, bool MdasOnly, Engineering.Instrument.IEngineeringIdentityMda engineeringIdentityMda, System.AsyncCallback userCallback, object stateObject);
		Audiology.Instrument.IAudiologyInstrument EndBrand(System.IAsyncResult ar);
		/// <summary>
		/// Captures a write transaction from instructions; ProcessFailedTransaction takes such a
		/// transaction back when a write does not succeed.
		/// </summary>
		IInstrumentWriteTransaction CaptureInstrumentWriteTransaction(WriteTransactionInstructions transactionInstructions);
		void ProcessFailedTransaction(IInstrumentWriteTransaction writeTransaction);
	}
	/// <summary>
	/// Adds only FirmwareDefinitionSupport to the base handle, so firmware-specific behavior is
	/// reached through the handle.
	/// </summary>
	public interface IFirmwareDefinitionHandle : IAudiologyInstrumentHandle
	{
		IFirmwareDefinitionSupport FirmwareDefinitionSupport { get; }
	}
	/// <summary>
	/// Most operations come in pairs: one without a handle and one taking an
	/// IAudiologyInstrumentHandle, so the same work can be aimed at a handle the caller supplies.
	/// </summary>
	public interface IFirmwareDefinitionSupport
	{
		Audiology.Instrument.IAudiologyInstrument AudiologyInstrument { get; set; }
		/// <summary>
		/// One content type can map to several memory types, which is why an array is returned.
		/// </summary>
		Engineering.Firmware.Memory.MemoryTypeID[] MapInstrumentContentTypeToMemoryTypes(InstrumentContentTypes contentType);
		IInstrumentReadTransaction CreateReadTransaction(ReadTransactionInstructions readInstructions);
		IInstrumentReadTransaction CreateReadTransaction(IAudiologyInstrumentHandle instrumentHandle, ReadTransactionInstructions readInstructions);
		bool IsBlockStateKnown(IAudiologyInstrumentHandle instrumentHandle, Engineering.Firmware.Memory.Interfaces.IMemoryBlockData memoryBlock);
		void ApplyReadTransaction(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument instrument, IInstrumentReadTransaction instrumentTransaction);
		void ApplyReadTransaction(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument instrument, IInstrumentReadTransaction instrumentTransaction, bool SyncAdjustments);
		/// <summary>
		/// This overload applies raw bytes instead of an IInstrumentReadTransaction, with the same
		/// SyncAdjustments choice.
		/// </summary>
		void ApplyReadTransaction(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument instrument, byte[] data, bool SyncAdjustments);
		void SyncAdjustmentsSeparateFromApplyReadTransaction(Audiology.Instrument.IAudiologyInstrument instrument, InstrumentContentTypes contentTypes);
		Audiology.Instrument.IAudiologyInstrument CreateInstrument(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyIdentityMda audiologyInstrumentIdentity);
		IInstrumentWriteTransaction CaptureInstrumentWriteTransaction(WriteTransactionInstructions transactionInstructions);
		IInstrumentWriteTransaction CaptureInstrumentWriteTransaction(IAudiologyInstrumentHandle instrumentHandle, WriteTransactionInstructions transactionInstructions);
		/// <summary>
		/// Counterpart of CaptureInstrumentWriteTransaction: it takes the write transaction that
		/// was captured, with or without a handle.
		/// </summary>
		void RestoreInstrumentStateGivenFailedTransaction(IInstrumentWriteTransaction writeTransaction);
		void RestoreInstrumentStateGivenFailedTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction);
		void PopulateAdvancedREMDataManager(Audiology.Instrument.AREInputStimulusCurveTrackers curveTrackers);
		void TrackAdvancedREMInputStimulus(Audiology.Instrument.AREInputStimulusCurveTrackers curveTrackers);
		bool TestAdvancedREMResponseQuality(bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable);
		void SetFrequencyAndLevel(int Frequency, double Level);
		void EnableDataLogInRAM(double DataLoggingValueToSet);
		/// <summary>
		/// The EEPROM variant returns an InstrumentContentTypes value, while the RAM variant
		/// returns nothing.
		/// </summary>
		InstrumentContentTypes EnableDataLogInEEPROM(double DataLoggingValueToSet);
		/// <summary>
		/// The handle parameter is optional and defaults to null when omitted.
		/// </summary>
		IInstrumentWriteTransaction ClearSelfLearning(Side side, IAudiologyInstrumentHandle audiologyInstrumentHandle = null);
		/// <summary>
		/// Pre, Execute and Post all take the state object by ref, so an implementation may replace
		/// the caller's variable itself, and a caller passing the same variable to each step sees
		/// that replacement.
		/// </summary>
		void RestoreFactorySettingsPre(CommunicationAgent agent, Side side, ref RestoreFactorySettingsStateObject state, Audiology.Instrument.IAudiologyInstrument originalInstrument);
		void RestoreFactorySettingsExecute(Audiology.Instrument.IAudiologyInstrument ai, ref RestoreFactorySettingsStateObject state);
		void RestoreFactorySettingsPost(Audiology.Instrument.IAudiologyInstrument ai, ref RestoreFactorySettingsStateObject state);
		int GetDefaultAcousticPlumbingItemMdaIndex(Audiology.Definition.AudiologyInstrumentConfig instrumentConfig, Audiology.Definition.IFirmwareConfiguration firmwareConfig);
		void RestoreFactorySettingsReadInExecute(CommunicationAgent agent, Side side, ref RestoreFactorySettingsStateObject state, Instrument instrument);
		/// <summary>
		/// Unlike the other restore steps, this one takes the state by value, so reassigning it
		/// inside has no effect on the caller's variable.
		/// </summary>
		void WriteRestoreFactorySettingsExecute(CommunicationAgent agent, Side side, RestoreFactorySettingsStateObject state, Instrument instrument);
		/// <summary>
		/// The bExecuteOnCommThread flag leaves the choice of which thread does the work to the
		/// caller.
		/// </summary>
		void WriteRestoreFactorySettingsPost(CommunicationAgent agent, Side side, int defaultVoiceLanguagePosition, Instrument instrument, bool bExecuteOnCommThread);
		/// <summary>
		/// Returns an InstrumentContentTypes value, while ClearSelfCheck returns nothing.
		/// </summary>
		InstrumentContentTypes ClearFBC(Audiology.Instrument.IAudiologyInstrument ai);
		void ClearSelfCheck(Audiology.Instrument.IAudiologyInstrument ai);
		Audiology.Instrument.IAudiologyInstrument CreateNewInstrumentFromFWDef(Audiology.Instrument.IAudiologyInstrument ai, Audiology.Instrument.IAudiologyIdentityMdaV1 identityMda);
		bool IsFBCInitializationConfigurationNeeded();
		bool MuteBeforeWrite(int memoryIndex);
	}
	/// <summary>
	/// Pairs the instructions that produced the read with the engineering-layer memory read
	/// transaction that carries it out.
	/// </summary>
	public interface IInstrumentReadTransaction
	{
		ReadTransactionInstructions Instructions { get; }
		Engineering.Firmware.Memory.IMemoryReadTransaction MemoryReadTransaction { get; }
	}
	/// <summary>
	/// Mirrors IInstrumentReadTransaction for writes and is what the capture, write and
	/// failed-transaction members pass around.
	/// </summary>
	public interface IInstrumentWriteTransaction
	{
		WriteTransactionInstructions Instructions { get; }
		Engineering.Firmware.Memory.IMemoryWriteTransaction MemoryWriteTransaction { get; }
	}
	/// <summary>
	/// The first overload checks one programmer handle and returns a bool; the other two return
	/// arrays of strings, one of them limited to the given ProgrammerType list.
	/// </summary>
	public interface IProgrammerDetector
	{
		bool Detect(string programmerHandle);
		string[] Detect();
		string[] Detect(ProgrammerType[] programmerList);
	}
}
