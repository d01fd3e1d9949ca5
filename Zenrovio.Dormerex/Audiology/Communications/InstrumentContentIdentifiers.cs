/*
 * Byte-sized identifiers for areas of instrument content.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// The byte backing type caps the values at 255.
    /// </summary>
    public enum InstrumentContentIdentifiers : byte
    {
        /// <summary>
        /// Only None has an explicit value; each later member counts up by one, so FittingMda is 1
        /// and AudiologyIdentityMda is 2, and inserting a member anywhere but just before
        /// MaxIdentifiers renumbers everything after it.
        /// </summary>
        None = 0, FittingMda, AudiologyIdentityMda, EngineeringIdentityMda, GlobalParameters, Memory1Parameters, Memory2Parameters, Memory3Parameters,
        Memory4Parameters, DataLogParameters, CalibrationParameters, DataLogControlParameters, UserCalibration2Parameters, FittingSoftwareData,
        SystemPrivateParameters, AlgorithmControlArea_A, ResponseShaping, CriticalBlock_A, CalibrationModeControl_A, CalibrationModeControl_B, 
        ReceiverLinearity, UserCalibration2ParametersRAM, DataLogControlParametersRAM, UserCalibrationParameters, HybridParameters,
        WriteArtifact, ManualReceiverCalibration, WriteArtifactDir, ParamSetVersion,

        RealEarMeasurementData, SelfDiagnosisData, FollowUpTimeData, VoiceNotificationDirectory,

        VoiceNotificationWaveData, VirtualMemoryRange01, AcousticDamperResponseShaping, FirmwareFieldUpdate, WirelessDiscoveryMda, WirelessMda,
        Memory5Parameters, VirtualMemoryRange02, VirtualMemoryRange03, VirtualMemoryRange04, VirtualMemoryRange05, VirtualMemoryRange06,
        VirtualMemoryRange07, VirtualMemoryRange08, MicAndRecvrCalibExtensionData, ActiveMemory, FBCMSGData, FittingMda_EEPROM, AudiologyIdentityMda_EEPROM,
		FBCStaticFilters, OCLMaxThresholdParameters, VoiceOCLNotificationDirectory, Wireless_Configuration,
		WirelessE2EPeerAddrPublic, WirelessLinkedRemoteAddrPublic, WirelessRxMulticastAddrPublic,
		SubjectiveSpaceData, BeamFormFBCInitData, TinnitusSoundPointData,
		FirmwareFeatureVersions,
		WirelessInformation1, WirelessInformation2, CM3_RAM, NVRAM_Parameters, AutoAcclimatizationLog,
		DataLogGlobalDataRAM, DataLogMemoryDataRAM,	AlgorithmStateArea, StaticSection1, StaticSection2,
        MFiAuthenticationPrivateKey, MFiAuthenticationPublicKey, Memory6Parameters, AutoStreamingMemoryBank, AutoStreamEnableFlag,
		DIOConfiguration, IndicatorBlocks, ToneSpecifications, EnvelopeSpecifications, MobileIndicatorBlocks, VirtualMemoryRangeIndicatorBlocks, IMUBlocks, NoiseReduction, NFMIParameters,

        /// <summary>
        /// Being last, its value equals the number of members declared before it, so it can size
        /// arrays indexed by identifier.
        /// </summary>
        MaxIdentifiers
    }
}
