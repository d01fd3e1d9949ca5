// Stand-in for the maker's CommunicationsBase.Hia assembly (the HIA programming service), which
// is not among the project's parts: the SDK's communications load it by name (ProgrammingServiceFactory,
// ProgrammerDetectorFactory, ManufacturerUpdateServiceFactory) and the app's InstrumentWriter
// creates it. It opens and closes the programmer it is given (the app's BLE programmer, AndroidBLEProgrammer) and
// hands it out, and tells whether an aid is connected on a side from that programmer's channels; the
// instrument protocol it would run over that programmer is absent, so it detects no instrument, reads
// and writes nothing and reports defaults.
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Communications;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology.CommunicationsBase.Hia
{
    using DiscoveryMode = Zenrovio.Dormerex.Audiology.Communications.DiscoveryMode;
    using Instrument = Zenrovio.Dormerex.Audiology.Communications.Instrument;
    using ProgrammerType = Zenrovio.Dormerex.Audiology.Communications.ProgrammerType;

    /// <summary>
    /// Implements the programming-service interface by wrapping one programmer object, built in the
    /// constructor from the handle string through the two factories and held for the service's
    /// whole life. Open and Close call the programmer first and only then set or clear the open
    /// flag, so if the programmer's call throws, IsOpen keeps its previous value. Dispose goes
    /// through Close, which closes the programmer even if it was never opened.
    /// DisposeButKeepProgrammerOpen returns this same object without closing anything. Serial
    /// number, firmware and hardware versions, version info, login handle and traffic counters are
    /// passed straight through from the programmer. The events are declared but never raised here,
    /// and most other members return their type's default or do nothing.
    /// </summary>
    public class HIAProgrammingService : IProgrammingService
    {
        private readonly IProgrammer _programmer;
        private bool _isOpen;

        public HIAProgrammingService(string programmerHandle)
        {
            _programmer = ProgrammerFactory.Create(ProgrammerHandleFactory.Create(programmerHandle));
        }

        public void Dispose()
        {
            Close();
        }

        public void PlayToneRepeat(IAudiologyInstrumentHandle audiologyHandle, ToneSequence toneSequence)
        {
        }

        public event FBCInitProgressEventHandler FBCInitProgressEvent;

        public event REMProgressEventHandler REMProgressEvent;

        public event HAFirmwareUpgradeProgressEventHandler HAFirmwareUpgradeProgressEvent;

        public void Open()
        {
            _programmer.Open();
            _isOpen = true;
        }

        public bool IsOpen { get { return _isOpen; } }

        public uint GetProgrammerLoginHandle()
        {
            return _programmer.LoginHandle;
        }

        public IWirelessEvents WirelessEvents { get { return default(IWirelessEvents); } }

        public IAudiologyInstrumentHandle Detect(Side side)
        {
            return default(IAudiologyInstrumentHandle);
        }

        public IAudiologyInstrumentHandle Detect(Side side, int? appId)
        {
            return default(IAudiologyInstrumentHandle);
        }

        public IFirmwareDefinitionHandle Detect(Side side, out HybridIdNotFoundException notFoundException)
        {
            notFoundException = default;
            return default(IFirmwareDefinitionHandle);
        }

        public IFirmwareDefinitionHandle Detect(Side side, int? appId, out HybridIdNotFoundException notFoundException)
        {
            notFoundException = default;
            return default(IFirmwareDefinitionHandle);
        }

        public IAudiologyInstrumentHandle DetectByProgrammerChannel(UInt32 channel)
        {
            return default(IAudiologyInstrumentHandle);
        }

        public IAudiologyInstrumentHandle DetectByProgrammerChannel(UInt32 channel, int? appId)
        {
            return default(IAudiologyInstrumentHandle);
        }

        public Audiology.Instrument.IAudiologyInstrument Brand(Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Audiology.Instrument.IFittingMda fittingMda = null, bool MdasOnly = false, Engineering.Instrument.IEngineeringIdentityMda engineeringIdentityMda = null)
        {
            return default(Audiology.Instrument.IAudiologyInstrument);
        }

        public void AttachInstrument(Audiology.Instrument.IAudiologyInstrument instrument, IAudiologyInstrumentHandle instrumentHandle)
        {
        }

        public bool IsInstrumentCompatible(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, IAudiologyInstrumentHandle audiologyInstrumentHandle, Audiology.Instrument.IAudiologyIdentityMda audiologyInstrumentMda)
        {
            return default(bool);
        }

        public bool IsPlatformCompatbile(IAudiologyInstrumentHandle connectedAidHandle, Audiology.Instrument.IAudiologyInstrument instrumentToTest)
        {
            return default(bool);
        }

        public Audiology.Instrument.IAudiologyIdentityMda Identify(IAudiologyInstrumentHandle instrumentHandle, out Audiology.Instrument.IFittingMda fittingMda, out Version versionInfo, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.NotApplicable)
        {
            fittingMda = default;
            versionInfo = default;
            return default(Audiology.Instrument.IAudiologyIdentityMda);
        }

        public Version IdentifyEngineering(ref IAudiologyInstrumentHandle audiologyHandle, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.NotApplicable)
        {
            return default(Version);
        }

        public IInstrumentReadTransaction ReadAndCreateTransaction(IAudiologyInstrumentHandle audiologyHandle, ReadTransactionInstructions readInstructions)
        {
            return default(IInstrumentReadTransaction);
        }

        public void ReadTransaction(IAudiologyInstrumentHandle audiologyHandle, IInstrumentReadTransaction readTransaction, bool verify)
        {
        }

        public bool ApplyGeneratedData(IAudiologyInstrumentHandle audiologyHandle, IInstrumentReadTransaction readTransaction, bool verify)
        {
            return default(bool);
        }

        /// <summary>Whether the programmer holds an aid on the side's channel (the BLE programmer's
        /// channel map, filled when the app connects its aids to it: InstrumentWriter.ConnectWithAids
        /// puts a right aid on the first channel and a left aid on the second).</summary>
        public bool IsInstrumentConnected(Side side)
        {
            return (side == Side.Left || side == Side.Right) && _programmer.IsProgrammerConnected()
                && _programmer.IsInstrumentConnected((ulong)(side == Side.Right ? ProgrammerChannel.Channel_1 : ProgrammerChannel.Channel_2));
        }

        public bool IsInstrumentConnected(Side side, IAudiologyInstrumentHandle audiologyHandle)
        {
            return IsInstrumentConnected(side);
        }

        public bool IsProgrammerConnected()
        {
            return _programmer.IsProgrammerConnected();
        }

        public bool IsCommandSupported(IAudiologyInstrumentHandle audiologyHandle, string command)
        {
            return default(bool);
        }

        public void WaitForInstrumentNotBusy(IAudiologyInstrumentHandle audiologyHandle)
        {
        }

        public bool HybridIdsMatch(IAudiologyInstrumentHandle instrumentHandle1, IAudiologyInstrumentHandle instrumentHandle2)
        {
            return default(bool);
        }

        public void Program(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyIdentityMda audiologyIdentity, Audiology.Instrument.IFittingMda fittingMDA)
        {
        }

        public void ProgramToEEPROM(IAudiologyInstrumentHandle audiologyHandle)
        {
        }

        public void Close()
        {
            _programmer.Close();
            _isOpen = false;
        }

        public IProgrammingService DisposeButKeepProgrammerOpen()
        {
            return this;
        }

        public bool IsRTDInputAndGainMeasurementSupported(IAudiologyInstrumentHandle iAudiologyInstrumentHandle)
        {
            return default(bool);
        }

        public bool IsRealTimeDataMeasurementSupported(IAudiologyInstrumentHandle iAudiologyInstrumentHandle)
        {
            return default(bool);
        }

        public void StartRealtimeMeasurement(IAudiologyInstrumentHandle audiologyHandle, Side side)
        {
        }

        public void StopRealtimeMeasurement(IAudiologyInstrumentHandle audiologyHandle, Side side)
        {
        }

        public void RealTimeData_rightModelChanged(object sender, Audiology.Instrument.ModelChangedEventArgs e)
        {
        }

        public void RealTimeData_leftModelChanged(object sender, Audiology.Instrument.ModelChangedEventArgs e)
        {
        }

        public Zenrovio.Framework.IRealTimeData GetRealtimeData(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(Zenrovio.Framework.IRealTimeData);
        }

        public void StartResistiveID(IAudiologyInstrumentHandle audiologyHandle)
        {
        }

        public int[] GetResistiveIDCounts(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(int[]);
        }

        public Zenrovio.Framework.IRealTimeData ApplyModelCorrectionsToRealTimeData(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, Zenrovio.Framework.IRealTimeData uncorrectedRTD, int currentMemoryIndex, bool isSpeedPort)
        {
            return default(Zenrovio.Framework.IRealTimeData);
        }

        public void MuteOutput(IAudiologyInstrumentHandle audiologyHandle, bool muteOn)
        {
        }

        public bool GetMuteState(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(bool);
        }

        public bool GetLastMuteState(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(bool);
        }

        public bool GetLastUIEnableState(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(bool);
        }

        public bool GetDSPEnabledState(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(bool);
        }

        public void SetDSPEnabledState(IAudiologyInstrumentHandle audiologyHandle, bool DSPEnabledState)
        {
        }

        public void EnableDataLogInRAM(bool dataLoggingOn, IAudiologyInstrumentHandle audiologyHandle, IInstrumentWriteTransaction writeTransaction)
        {
        }

        public void SetCrosBiCrosDeviceType(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, Audiology.Definition.CrosBiCrosDeviceType crosBiCrosDeviceType)
        {
        }

        public void ClearDataLog(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public AFIStateCorrectionStatus GetAFIState(Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
            return default(AFIStateCorrectionStatus);
        }

        public bool IsFBCInitializationConfigurationNeeded(Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
            return default(bool);
        }

        public void SetCalFBCFilterDelay(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void ValidateREM2ccData(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void EnableAidControls(IAudiologyInstrumentHandle audiologyHandle, bool enable)
        {
        }

        public void UpdateGATT_HAVolumeControlLevel(IAudiologyInstrumentHandle audiologyInstrumentHandle, int level)
        {
        }

        public void UpdateGATT_MemoryEnable(IAudiologyInstrumentHandle audiologyInstrumentHandle, bool enable, int memoryIndex)
        {
        }

        public bool GetRebootStatus(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(bool);
        }

        public void ActivateMemory(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, int memoryIndex)
        {
        }

        public void GenerateTone(IAudiologyInstrumentHandle audiologyHandle, bool turnOn, Audiology.Instrument.IAudiologyInstrument aiOverride = null)
        {
        }

        public void WirelessPresentTone(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, bool turnOn, int frequency, double level)
        {
        }

        public void GenerateToneSequence(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, ToneSequence toneSequence)
        {
        }

        public void GenerateDemoMemoryToneSequence(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, int memoryToneIndex)
        {
        }

        public void GenerateCustomTone(IAudiologyInstrumentHandle audiologyHandle, double toneDuration, double rampDuration, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed)
        {
        }

        public void GenerateCustomTone(IAudiologyInstrumentHandle audiologyHandle, int frequency, double level, double interStimulusTime, int minSeqCount, bool pulsed)
        {
        }

        public void GenerateCustomToneSequence(IAudiologyInstrumentHandle audiologyHandle, CustomToneSequence customtone)
        {
        }

        public void StopCustomTone(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void WriteTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction)
        {
        }

        public void WriteTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction, bool verify)
        {
        }

        public void WriteActiveMemoryTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction)
        {
        }

        public void WriteActiveMemoryTransaction(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction, bool verify)
        {
        }

        public void WriteTransactionWithMute(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction)
        {
        }

        public void WriteTransactionWithMute(IAudiologyInstrumentHandle instrumentHandle, IInstrumentWriteTransaction writeTransaction, bool verify)
        {
        }

        public ProgrammerType GetProgrammerType()
        {
            // The two programmer type enums share names but not values.
            ProgrammerType type;
            return Enum.TryParse(_programmer.Type.ToString(), out type) ? type : ProgrammerType.Undefined;
        }

        public void ResetProgrammer()
        {
        }

        public Audiology.Definition.IFirmwareConfiguration GetFirmwareConfiguration(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(Audiology.Definition.IFirmwareConfiguration);
        }

        public Version GetInstrumentFirmwareDevelopmentVersion(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(Version);
        }

        public Version GetInstrumentFirmwareVersion(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(Version);
        }

        public string GetInstrumentHybrid(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(string);
        }

        public string GetProgrammerSerialNumber()
        {
            return _programmer.GetSerialNumber();
        }

        public string GetProgrammerFirmwareVersion()
        {
            return _programmer.GetFirmwareVersion();
        }

        public string GetProgrammerHardwareVersion()
        {
            return _programmer.GetHardwareVersion();
        }

        public Dictionary<string, Version> GetProgrammerVersionInfo()
        {
            return _programmer.GetProgrammerVersionInfo();
        }

        public bool IsBootloaderProduction(Engineering.FirmwareVersion firmwareVersion, Version bootLoader)
        {
            return default(bool);
        }

        public bool IsBootloaderForFirmwareConfigType(Engineering.FirmwareVersion firmware, Version bootLoader, FirmwareConfigType config)
        {
            return default(bool);
        }

        public Version GetBootloaderFirmwareVersion(IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(Version);
        }

        public DateTime GetBrandTimeOfAidOnWire(Audiology.Instrument.IAudiologyInstrument ai)
        {
            return default(DateTime);
        }

        public void UpdateBrandTime(Audiology.Instrument.IAudiologyInstrument ai, DateTime brandTime)
        {
        }

        public InstrumentContentTypes InstrumentContentTypes512KInstrumentWriteOnly(Engineering.Instrument.EngineeringInstrument engineeringInstrument)
        {
            return default(InstrumentContentTypes);
        }

        public InstrumentContentTypes InstrumentContentTypesTopazWriteOnly(Audiology.InstrumentBase.Hia.HIAInstrument ai)
        {
            return default(InstrumentContentTypes);
        }

        public IFirmwareDefinitionHandle DownloadFirmware(Audiology.Instrument.FirmwareInfo firmwareInfo, Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, FirmwareConfigType config)
        {
            return default(IFirmwareDefinitionHandle);
        }

        public IFirmwareDefinitionHandle DownloadFirmware(Audiology.Instrument.FirmwareInfo firmwareInfo, Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, FirmwareBlockImageType imageType, FirmwareConfigType config)
        {
            return default(IFirmwareDefinitionHandle);
        }

        public IFirmwareDefinitionHandle DownloadFirmwareAndHybridLabImage(Audiology.Instrument.FirmwareInfo firmwareInfo, Side sideProgrammer, IAudiologyInstrumentHandle audiologyHandle, FirmwareConfigType config)
        {
            return default(IFirmwareDefinitionHandle);
        }

        public void CreateFBCInitializationOrch(IAudiologyInstrumentHandle AudiologyInstrumentHandle)
        {
        }

        public bool ValidFBCInitializationOrch()
        {
            return default(bool);
        }

        public void RunFBCInitializationOrch(IAudiologyInstrumentHandle leftAudiologyInstrument, IAudiologyInstrumentHandle rightAudiologyInstrument, double[] frontMicResponseOverride = null, double[] rearMicResponseOverride = null)
        {
        }

        public void CancelFBCInitializationOrch()
        {
        }

        public void AdjustFBCInitializationTaper(Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void UpdateMusicAdaptationSettings(Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void ResetFBCInitialization(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void ClearFeedbackCancellerData(Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void ClearFBCMSGData(Side side, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument, IAudiologyInstrumentHandle audiologyHandle)
        {
        }

        public void CreateREMOrchestrator(IAudiologyInstrumentHandle instrumentHandle)
        {
        }

        public void RunRealEarMeasurementOperation(Side side, Audiology.Instrument.IAudiologyInstrument leftAudiologyInstrument, IAudiologyInstrumentHandle leftInstrumentHandle, Audiology.Instrument.IAudiologyInstrument rightAudiologyInstrument, IAudiologyInstrumentHandle rightInstrumentHandle)
        {
        }

        public GenericPair<AudiologyException> RunAdvancedRealEarMeasurementOperation(Side side, IAudiologyInstrumentHandle leftInstrumentHandle, IAudiologyInstrumentHandle rightInstrumentHandle, bool softLevelEnable, bool averageLevelEnable, bool loudLevelEnable, double softLevel, double averageLevel, double loudLevel)
        {
            return default(GenericPair<AudiologyException>);
        }

        public bool ValidREMOrchestrator()
        {
            return default(bool);
        }

        public void CancelREMOrchestrator()
        {
        }

        public Audiology.Instrument.HAFirmwareFieldUpgradeInfo GetHAFirmwareFieldUpgradeInfo(IAudiologyInstrumentHandle aiHandle, Audiology.Instrument.IFittingMda fittingMda, Audiology.Definition.AudiologyInstrumentConfig instrumentConfig, Version instrumentVersion)
        {
            return default(Audiology.Instrument.HAFirmwareFieldUpgradeInfo);
        }

        public Audiology.Instrument.HAFirmwareFieldUpgradeInfo GetWirelessDiscoveryFFUInfo(Version versionInfo, Audiology.Definition.AudiologyInstrumentConfig instrumentConfig)
        {
            return default(Audiology.Instrument.HAFirmwareFieldUpgradeInfo);
        }

        public Audiology.Instrument.PostFirmwareUpgradeAidInfo RunHAFirmwareUpgradeOperation(Side side, Audiology.Instrument.HAFirmwareFieldUpgradeInfo upgradeInfo, Instrument instrument, int? sourceFirmwareWirelessAppId, UInt32 productUpgradeRequest, Object BestFitPrefs)
        {
            return default(Audiology.Instrument.PostFirmwareUpgradeAidInfo);
        }

        public Audiology.Instrument.PostFirmwareUpgradeAidInfo RunHATierUpdateOperation(Side side, Audiology.Instrument.HAFirmwareFieldUpgradeInfo upgradeInfo, Instrument instrument, int? sourceFirmwareWirelessAppId, UInt32 TierUpdateRequest)
        {
            return default(Audiology.Instrument.PostFirmwareUpgradeAidInfo);
        }

        public InstrumentContentTypes InstrumentContentTypes512KInstrument(Engineering.Instrument.EngineeringInstrument ei)
        {
            return default(InstrumentContentTypes);
        }

        public InstrumentContentTypes InstrumentContentTypesTopaz(Audiology.InstrumentBase.Hia.HIAInstrument ai)
        {
            return default(InstrumentContentTypes);
        }

        public void ReadByInstrumentContentType(InstrumentContentTypes content, Side side, IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument ai, bool updateEEPromState, bool syncAdjustments)
        {
        }

        public bool ValidHAFirmwareUpgradeOrchestrator()
        {
            return default(bool);
        }

        public void CancelHAFirmwareUpgradeOrchestrator()
        {
        }

        public void UpdateParamsForFactorySettings(Audiology.Instrument.IAudiologyInstrument ai, RestoreFactorySettingsProcessType processType, bool matrixChanged, Audiology.Definition.Matrix newMatrix)
        {
        }

        public void SetToFOGAndFactoryEnvironments(Audiology.Instrument.IAudiologyInstrument ai)
        {
        }

        public bool AidSupportsFWDefinitionFeature(IAudiologyInstrumentHandle audiologyHandle, FirmwareDefinitionSupportedFeatures supportedFeature)
        {
            return default(bool);
        }

        public void ApplyEmergencyCorrections(IAudiologyInstrumentHandle audiologyHandle)
        {
        }

        public void GetSoundCalibrationInputLevelTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, out double powerTimeConstantParameterValue, out double powerLimitParameterValue)
        {
            powerTimeConstantParameterValue = default;
            powerLimitParameterValue = default;
        }

        public void RestoreSoundCalibrationInputLevelTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, double powerTimeConstantParameterValue, double powerLimitParameterValue)
        {
        }

        public void SetSoundCalibrationInputLevelTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, SoundCalibrationInputLevelTimeConstants timeConstants)
        {
        }

        public List<object> SetSubjectiveSpaceTimeConstants(int memoryIndex, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
            return default(List<object>);
        }

        public void RestoreSubjectiveSpaceTimeConstants(Audiology.Instrument.IAudiologyInstrument audiologyInstrument, List<object> timeConstants)
        {
        }

        public void RebootHearingInstrument(IAudiologyInstrumentHandle iAudiologyInstrumentHandle)
        {
        }

        public bool PowerOffInstrument(IAudiologyInstrumentHandle iAudiologyInstrumentHandle)
        {
            return default(bool);
        }

        public bool ChecksumOnRead { get; set; }

        public int GetDefaultAcousticPlumbingItemID(Audiology.Definition.AudiologyInstrumentConfig instrumentConfig, Audiology.Definition.IFirmwareConfiguration firmwareConfig)
        {
            return default(int);
        }

        public TimeSpan InitiateSelfDiagnosticsBaseline(Side side, IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(TimeSpan);
        }

        public TimeSpan InitiateSelfDiagnosticsTest(Side side, IAudiologyInstrumentHandle audiologyHandle)
        {
            return default(TimeSpan);
        }

        public void CancelSelfDiagnostics(IAudiologyInstrumentHandle audiologyHandle)
        {
        }

        public void VerifyBaseLineResult(Side side, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
        }

        public void ClearSelfDiagnosisData(Side side, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument)
        {
        }

        public void SyncAdjustmentsAfterSelfDiagnosticsClear(Audiology.Instrument.IAudiologyInstrument instrument)
        {
        }

        public void ValidateSelfCheckIsConsistent(Side side, IAudiologyInstrumentHandle aiHandle)
        {
        }

        public void DownloadSpeechIndicators(Side side, IAudiologyInstrumentHandle AudiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument, int VoiceSetID)
        {
        }

        public void DownloadSpeechIndicators(Side side, IAudiologyInstrumentHandle AudiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument, int VoiceSetID, bool setEnvironmentDefaults)
        {
        }

        public void UpdateSpeechIndicatorDirectory(Side side, IAudiologyInstrumentHandle AudiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument AudiologyInstrument)
        {
        }

        public void SetAidSide(IAudiologyInstrumentHandle audiologyHandle, Zenrovio.Dormerex.Audiology.Instrument.IAudiologyInstrument ai, Side side)
        {
        }

        public bool IsProgrammerWireless()
        {
            return default(bool);
        }

        public void SetFrequencyBand(byte FrequencyBand)
        {
        }

        public void SetTemporaryFrequencyBand(byte FrequencyBand)
        {
        }

        public byte GetFrequencyBand()
        {
            return default(byte);
        }

        public byte GetTemporaryFrequencyBand()
        {
            return default(byte);
        }

        public WirelessAidDiscoveryInfo[] DiscoverWirelessAids(bool flush)
        {
            return default(WirelessAidDiscoveryInfo[]);
        }

        public List<string> GetAllBLEAddresses()
        {
            return default(List<string>);
        }

        public WirelessAidDiscoveryInfo DiscoverOneAid(string addr)
        {
            return default(WirelessAidDiscoveryInfo);
        }

        public void AssignAidToASide(Side side, string Address)
        {
        }

        public void AssignAidToAProgrammerChannel(UInt32 channel, string Address)
        {
        }

        public void StopSession()
        {
        }

        public void StopOneConnection(string Address)
        {
        }

        public void GetWirelessAidLevels(Side side, out Byte SignalLevel, out Byte NoiseLevel, out double BatteryLevel, out Byte BatteryPercent, out UInt16 WirelessChannel, out Byte Antenna)
        {
            SignalLevel = default;
            NoiseLevel = default;
            BatteryLevel = default;
            BatteryPercent = default;
            WirelessChannel = default;
            Antenna = default;
        }

        public System.Xml.XmlDocument GetWirelessAidStatistics(IAudiologyInstrumentHandle audiologyInstrumentHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, String aidAddress)
        {
            return default(System.Xml.XmlDocument);
        }

        public System.Xml.XmlDocument GetWirelessProgrammerStatistics()
        {
            return default(System.Xml.XmlDocument);
        }

        public System.Xml.XmlDocument GetWirelessProgrammerChannelData()
        {
            return default(System.Xml.XmlDocument);
        }

        public System.Xml.XmlDocument GetWirelessProgrammerChannelDataByChannel(UInt16 WirelessChannel)
        {
            return default(System.Xml.XmlDocument);
        }

        public UInt16[] GetWirelessDiscoveryChannels()
        {
            return default(UInt16[]);
        }

        public UInt16[] GetWirelessProgrammingChannels()
        {
            return default(UInt16[]);
        }

        public void ResetWirelessProgrammerStatistics()
        {
        }

        public String GetWirelessProtocolAddressFromChannel(Side side)
        {
            return default(String);
        }

        public UInt32 GetHearingAidResponseWaitTime()
        {
            return default(UInt32);
        }

        public void SetHearingAidResponseWaitTime(UInt32 HARespWaitTime)
        {
        }

        public void SetDiscoveryMode(DiscoveryMode discoveryMode)
        {
        }

        public DiscoveryMode GetDiscoveryMode()
        {
            return default(DiscoveryMode);
        }

        public void EnableDiscoveryAgeOut(Boolean enableAgeOut)
        {
        }

        public Boolean IsDiscoveryAgeOutEnabled()
        {
            return default(Boolean);
        }

        public bool AreOtherSharcsDetected()
        {
            return default(bool);
        }

        public void StartRemoteControlAddressCollection()
        {
        }

        public UInt32 StopAndRetrieveRemoteControlAddresses(out Boolean IsWellKnownAddress)
        {
            IsWellKnownAddress = default;
            return default(UInt32);
        }

        public void GetCommunicationStatistics(out UInt64 txBytes, out UInt64 rxBytes, bool resetCounts)
        {
            _programmer.GetCommunicationStatistics(out txBytes, out rxBytes, resetCounts);
        }

        public bool IsWirelessFirmwareLoggingEnabled { get { return default(bool); } }

        public UInt16 WirelessFirmwareLoggingLevel { get { return default(UInt16); } }

        public void EnableWirelessDebugLogging(bool EnableLogging)
        {
        }

        public void EnableWirelessDebugLogging(bool EnableLogging, UInt16 FirmwareLoggingLevel)
        {
        }

        public System.Xml.XmlDocument GetUSBWirelesssProgrammerConfiguration()
        {
            return default(System.Xml.XmlDocument);
        }

        public void SetWirelessProtocolErrorControlMask(Byte protocolErrorControlMask)
        {
        }

        public void PowerCycleInstrument(Side side)
        {
        }

        public bool IsProgrammerRemote()
        {
            return default(bool);
        }

        public System.IDisposable CreateLock()
        {
            return default(System.IDisposable);
        }

        public Zenrovio.Dormerex.HardwareProgrammer.IProgrammer Programmer { get { return _programmer; } }

        public void UpdateProgrammerFirmwareDefinitionProgrammerReference(IFirmwareDefinitionHandle firmwareDefinitionHandle)
        {
        }

        public void OnBeforeWrite(IAudiologyInstrumentHandle aiHandle)
        {
        }

        public void OnAfterWrite(IAudiologyInstrumentHandle aiHandle)
        {
        }

        public int GetBLEPairCount(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
            return default(int);
        }

        public void ClearInvalidBLEPairs(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, UInt64 value808)
        {
        }

        public int CheckAndFixInvalidBLEPairingData(IAudiologyInstrumentHandle audiologyHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument)
        {
            return default(int);
        }

        public bool VerifyChecksum(IAudiologyInstrumentHandle instrumentHandle, Audiology.Instrument.IAudiologyInstrument audiologyInstrument, InstrumentContentTypes instrumentContentTypes)
        {
            return default(bool);
        }
    }
}
