/// <summary>
/// Provides flags to represent the identifiers used to describe content packets.
/// 
/// Some header or identification structures in the file are repeated as duplicates of themselves.
/// This is described, and allows serializing/deserializing member values, while copying a string
/// representation of the object (the InstrumentContentIdentifier member) when required
/// </summary>
using System;
using System.Collections;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Provides flags to represent the identifiers used to describe content packets.
    /// 
    /// Some header or identification structures in the file are repeated as duplicates of themselves.
    /// This is described, and allows serializing/deserializing member values, while copying a string
    /// representation of the object (the InstrumentContentIdentifier member) when required
    /// </summary>
    public class InstrumentContentTypes
    {
        #region privateData

        // member variable for the flags
        private BitArray _contentFlags;

        #endregion privateData

        #region properties

        /// <summary>
        /// Gets the ContentTypeFlags variable that represents the set of 
        /// flags that are set (true) within the structure.
        /// </summary>
        public BitArray ContentFlags { get { return _contentFlags; } }

        /// <summary>
        /// Return a set of flags all set to false (0);
        /// </summary>
        public static InstrumentContentTypes None { get { return new InstrumentContentTypes(); } }

        /// <summary>
        /// Return a flag set to "fitting Mda"
        /// </summary>
        public static InstrumentContentTypes FittingMda { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FittingMda); } }

        /// <summary>
        /// Return a flag set to "Audiology Identity Mda"
        /// </summary>
        public static InstrumentContentTypes AudiologyIdentityMda { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AudiologyIdentityMda); } }

        /// <summary>
        /// Return a flag set to "Engineering Identity Mda"
        /// </summary>
        public static InstrumentContentTypes EngineeringIdentityMda { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.EngineeringIdentityMda); } }

        /// <summary>
        /// Return a flag set to "Global Parameters"
        /// </summary>
        public static InstrumentContentTypes GlobalParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.GlobalParameters); } }

        /// <summary>
        /// Return a flag set to "Memory 1 Parameters"
        /// </summary>
        public static InstrumentContentTypes Memory1Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Memory1Parameters); } }

        /// <summary>
        /// Return a flag set to "Memory 2 Parameters"
        /// </summary>
        public static InstrumentContentTypes Memory2Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Memory2Parameters); } }

        /// <summary>
        /// Return a flag set to "Memory 3 Parameters"
        /// </summary>
        public static InstrumentContentTypes Memory3Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Memory3Parameters); } }

        /// <summary>
        /// Return a flag set to "Memory 4 Parameters"
        /// </summary>
        public static InstrumentContentTypes Memory4Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Memory4Parameters); } }

        /// <summary>
        /// Return a flag set to "data log parameters"
        /// </summary>
        public static InstrumentContentTypes DataLogParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.DataLogParameters); } }

        /// <summary>
        /// Return a flag set to "calibration parameters"
        /// </summary>
        public static InstrumentContentTypes CalibrationParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.CalibrationParameters); } }

        /// <summary>
        /// Return a flag set to "Data Log Control Parameters"
        /// </summary>
        public static InstrumentContentTypes DataLogControlParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.DataLogControlParameters); } }

        /// <summary>
        /// Return a flag set to "User Calibration 2 Parameters"
        /// </summary>
        public static InstrumentContentTypes UserCalibration2Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.UserCalibration2Parameters); } }

        /// <summary>
        /// Return a flag set to "Fitting software data"
        /// </summary>
        public static InstrumentContentTypes FittingSoftwareData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FittingSoftwareData); } }

        /// <summary>
        /// Return a flag set to "System Private Parameters"
        /// </summary>
        public static InstrumentContentTypes SystemPrivateParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.SystemPrivateParameters); } }

        /// <summary>
        /// Return a flag set to "Algorihtm Control Area A"
        /// </summary>
        public static InstrumentContentTypes AlgorithmControlArea_A { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AlgorithmControlArea_A); } }

        /// <summary>
        /// Return a flag set to "Response Shaping"
        /// </summary>
        public static InstrumentContentTypes ResponseShaping { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.ResponseShaping); } }

        /// <summary>
        /// Return a flag set to "Critical Block A"
        /// </summary>
        public static InstrumentContentTypes CriticalBlock_A { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.CriticalBlock_A); } }

        /// <summary>
        /// Return a flag set to "Calibration Mode Control A"
        /// </summary>
        public static InstrumentContentTypes CalibrationModeControl_A { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.CalibrationModeControl_A); } }

        /// <summary>
        /// Return a flag set to "Calibration Mode Control B"
        /// </summary>
        public static InstrumentContentTypes CalibrationModeControl_B { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.CalibrationModeControl_B); } }

        /// <summary>
        /// Return a flag set to "Receiver Linearity"
        /// </summary>
        public static InstrumentContentTypes ReceiverLinearity { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.ReceiverLinearity); } }

        /// <summary>
        /// Return a flag set to "User Calibration 2 Parameters RAM"
        /// </summary>
        public static InstrumentContentTypes UserCalibration2ParametersRAM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.UserCalibration2ParametersRAM); } }

        /// <summary>
        /// Return a flag set to "Datalog Controle Parameters RAM"
        /// </summary>
        public static InstrumentContentTypes DataLogControlParametersRAM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.DataLogControlParametersRAM); } }

        /// <summary>
        /// Return a flag set to "User Calibration Parameters"
        /// </summary>
        public static InstrumentContentTypes UserCalibrationParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.UserCalibrationParameters); } }

        /// <summary>
        /// Return a flag set to "Hybrid Parameters"
        /// </summary>
        public static InstrumentContentTypes HybridParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.HybridParameters); } }

        /// <summary>
        /// Return a flag set to "Write Artifact"
        /// The Write Artifact content is used to create a special content in a datalog file,
        /// whose "custom instruction" directs the instrument to execute a write of test stereotype data.
        /// NOTE - it only has meaning as a content for the instrument.
        /// </summary>
        public static InstrumentContentTypes WriteArtifact { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WriteArtifact); } }

        /// <summary>
        /// Return a flag set to "Manual receiver calibration" - used with hybrid parameters and Applies to Zonith and GLOW++ and beyond
        /// </summary>
        public static InstrumentContentTypes ManualReceiverCalibration { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.ManualReceiverCalibration); } }

        /// <summary>
        /// Return a flag set to "Write Artifact Dir"
        /// The directory of test artifacts - used to catalogue the most recent data written in particular formats
        /// </summary>
        public static InstrumentContentTypes WriteArtifactDir { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WriteArtifactDir); } }

        /// <summary>
        /// Return a flag set to "Parameter Set Version"
        /// </summary>
        public static InstrumentContentTypes ParamSetVersion { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.ParamSetVersion); } }

        /// <summary>
        /// Return a flag set to "Real Ear Measurement Data"
        /// </summary>
        public static InstrumentContentTypes RealEarMeasurementData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.RealEarMeasurementData); } }

        /// <summary>
        /// Return a flag set to "Self Diagnosis Data"
        /// </summary>
        public static InstrumentContentTypes SelfDiagnosisData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.SelfDiagnosisData); } }

        /// <summary>
        /// Return a flag set to "Follow Up Time Data"
        /// </summary>
        public static InstrumentContentTypes FollowUpTimeData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FollowUpTimeData); } }

        /// <summary>
        /// Return a flag set to "Voice Notification Directory"
        /// </summary>
        public static InstrumentContentTypes VoiceNotificationDirectory { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VoiceNotificationDirectory); } }

        /// <summary>
        /// Return a flag set to "Voice Notification Wave Data"
        /// </summary>
        public static InstrumentContentTypes VoiceNotificationWaveData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VoiceNotificationWaveData); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange01"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange01 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange01); } }

        /// <summary>
        /// Return a flag set to "Acoustic Damper Response Shaping"
        /// </summary>
        public static InstrumentContentTypes AcousticDamperResponseShaping { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AcousticDamperResponseShaping); } }

        /// <summary>
        /// Return a flag set to "Firmware Field Update"
        /// </summary>
        public static InstrumentContentTypes FirmwareFieldUpdate { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FirmwareFieldUpdate); } }

        /// <summary>
        /// Return a flag set to "WirelessDiscoveryMda"
        /// </summary>
        public static InstrumentContentTypes WirelessDiscoveryMda { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessDiscoveryMda); } }

        /// <summary>
        /// Return a flag set to "WirelessMda"
        /// </summary>
        public static InstrumentContentTypes WirelessMda { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessMda); } }

        /// <summary>
        /// Return a flag set to "Memory 5 Parameters"
        /// </summary>
        public static InstrumentContentTypes Memory5Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Memory5Parameters); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange02"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange02 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange02); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange03"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange03 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange03); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange04"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange04 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange04); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange05"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange05 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange05); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange06"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange06 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange06); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange07"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange07 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange07); } }

        /// <summary>
        /// Return a flag set to "VirtualMemoryRange08"
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange08 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRange08); } }

        /// <summary>
        /// Return a flag set to "MicAndRecvrCalibExtensionData"
        /// </summary>
        public static InstrumentContentTypes MicAndRecvrCalibExtensionData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.MicAndRecvrCalibExtensionData); } }

        /// <summary>
        /// Return a flag set to "ActiveMemory"
        /// </summary>
        public static InstrumentContentTypes ActiveMemory { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.ActiveMemory); } }

        /// <summary>
        /// Return a flag set to "FBCMSGData"
        /// </summary>
        public static InstrumentContentTypes FBCMSGData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FBCMSGData); } }

        /// <summary>
        /// Return a flag set to "FittingMDAEEPROM"
        /// </summary>
        public static InstrumentContentTypes FittingMda_EEPROM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FittingMda_EEPROM); } }

        /// <summary>
        /// Return a flag set to "AudiologyIdentityMdaEEPROM"
        /// </summary>
        public static InstrumentContentTypes AudiologyIdentityMda_EEPROM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AudiologyIdentityMda_EEPROM); } }

        /// <summary>
        /// Return a flag set to "FBCStaticFilters"
        /// </summary>
        public static InstrumentContentTypes FBCStaticFilters
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FBCStaticFilters); }
        }

        /// <summary>
        /// Return a flag set to "OCLMaxThreshold"
        /// </summary>
        public static InstrumentContentTypes OCLMaxThresholdParameters
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.OCLMaxThresholdParameters); }
        }

        /// <summary>
        /// Return a flag set to "VoiceOCLNotificationDirectory"
        /// </summary>
        public static InstrumentContentTypes VoiceOCLNotificationDirectory
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VoiceOCLNotificationDirectory); }
        }

        /// <summary>
        /// Return a flag set to "WirelessConfiguration"
        /// </summary>
        public static InstrumentContentTypes Wireless_Configuration
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Wireless_Configuration); }
        }

        /// <summary>
        /// Return a flag set to "Wireless_E2EPeerAddrPublic"
        /// </summary>
        public static InstrumentContentTypes WirelessE2EPeerAddrPublic
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessE2EPeerAddrPublic); }
        }

        /// <summary>
        /// Return a flag set to "Wireless_LinkedRemoteAddrPublic"
        /// </summary>
        public static InstrumentContentTypes WirelessLinkedRemoteAddrPublic
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessLinkedRemoteAddrPublic); }
        }

        /// <summary>
        /// Return a flag set to "Wireless_RxMulticastAddrPublic"
        /// </summary>
        public static InstrumentContentTypes WirelessRxMulticastAddrPublic
        {
            get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessRxMulticastAddrPublic); }
        }

        /// <summary>
        /// Return a flag set to "Subjective Space Data"
        /// </summary>
        public static InstrumentContentTypes SubjectiveSpaceData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.SubjectiveSpaceData); } }

        /// <summary>
        /// Return a flag set to "BeamFormFbc init data"
        /// </summary>
        public static InstrumentContentTypes BeamFormFBCInitData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.BeamFormFBCInitData); } }

        /// <summary>
        /// Return a flag set to TinnitusSoundPointData
        /// </summary>
        public static InstrumentContentTypes TinnitusSoundPointData { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.TinnitusSoundPointData); } }

        /// <summary>
        /// Return a flag set to FirmwareFeatureVersions
        /// </summary>
        public static InstrumentContentTypes FirmwareFeatureVersions { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.FirmwareFeatureVersions); } }

        /// <summary>
        /// Return a flag set to WirelessInformation1
        /// </summary>
        public static InstrumentContentTypes WirelessInformation1 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessInformation1); } }

        /// <summary>
        /// Return a flag set to WirelessInformation2
        /// </summary>
        public static InstrumentContentTypes WirelessInformation2 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.WirelessInformation2); } }

        /// <summary>
        /// Return a flag set to CM3_RAM
        /// </summary>
        public static InstrumentContentTypes CM3_RAM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.CM3_RAM); } }

        /// <summary>
        /// Return a flag set to NVRAM_Parameters
        /// </summary>
        public static InstrumentContentTypes NVRAM_Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.NVRAM_Parameters); } }

        /// <summary>
        /// Return a flag set to AutoAcclimatizationLog
        /// </summary>
        public static InstrumentContentTypes AutoAcclimatizationLog { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AutoAcclimatizationLog); } }


        /// <summary>
        /// Return a flag set to DataLogGlobalDataRAM
        /// </summary>
        public static InstrumentContentTypes DataLogGlobalDataRAM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.DataLogGlobalDataRAM); } }


        /// <summary>
        /// Return a flag set to DataLogMemoryDataRAM
        /// </summary>
        public static InstrumentContentTypes DataLogMemoryDataRAM { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.DataLogMemoryDataRAM); } }

        /// <summary>
        /// Return a flag set to AlgorithmStateArea
        /// </summary>
        public static InstrumentContentTypes AlgorithmStateArea { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AlgorithmStateArea); } }

        /// <summary>
        /// Return a flag set to StaticSection1
        /// </summary>
        public static InstrumentContentTypes StaticSection1 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.StaticSection1); } }

        /// <summary>
        /// Return a flag set to StaticSection2
        /// </summary>
        public static InstrumentContentTypes StaticSection2 { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.StaticSection2); } }

        /// <summary>
        /// Return a flag set to MFiAuthenticationPrivateKey
        /// </summary>
        public static InstrumentContentTypes MFiAuthenticationPrivateKey { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.MFiAuthenticationPrivateKey); } }

        /// <summary>
        /// Return a flag set to MFiAuthenticationPublicKey
        /// </summary>
        public static InstrumentContentTypes MFiAuthenticationPublicKey { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.MFiAuthenticationPublicKey); } }

        /// <summary>
        /// Return a flag set to Memory6Parameters
        /// </summary>
        public static InstrumentContentTypes Memory6Parameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.Memory6Parameters); } }

        /// <summary>
        /// Return a flag set to AutoStreamingMemoryBank
        /// </summary>
        public static InstrumentContentTypes AutoStreamingMemoryBank { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AutoStreamingMemoryBank); } }

        /// <summary>
        /// Return a flag set to AutoStreamEnableFlag
        /// </summary>
        public static InstrumentContentTypes AutoStreamEnableFlag { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.AutoStreamEnableFlag); } }


        /// <summary>
        /// Return a flag set to DIOConfiguration
        /// </summary>
        public static InstrumentContentTypes DIOConfiguration { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.DIOConfiguration); } }

        /// <summary>
        /// Return a flag set to IndicatorBlocks
        /// </summary>
        public static InstrumentContentTypes IndicatorBlocks { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.IndicatorBlocks); } }
 
        /// <summary>
        /// Return a flag set to Rodeo Indicator Area - Tone Specification
        /// </summary>
        public static InstrumentContentTypes ToneSpecifications { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.ToneSpecifications); } }

        /// <summary>
        /// Return a flag set to Rodeo Indicator Area - Envelope Specification
        /// </summary>
        public static InstrumentContentTypes EnvelopeSpecifications { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.EnvelopeSpecifications); } }

        /// <summary>
        /// Return a flag set to Horizon Indicator Area - Notification Specification
        /// </summary>
        public static InstrumentContentTypes MobileIndicatorBlocks { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.MobileIndicatorBlocks); } }

        /// <summary>
        /// Return a flag set to Indicators_VirtualMemoryRangeIndicatorBlocks
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRangeIndicatorBlocks { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.VirtualMemoryRangeIndicatorBlocks); } }

        /// <summary>
        /// Return a flag set to Indicators_IMUBlocks
        /// </summary>
        public static InstrumentContentTypes IMUBlocks { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.IMUBlocks); } }

        /// <summary>
        /// Return a flag set to NoiseReduction
        /// </summary>
        public static InstrumentContentTypes NoiseReduction { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.NoiseReduction); } }

        /// <summary>
        /// Return a flag set to NFMI Parameters
        /// </summary>
        public static InstrumentContentTypes NFMIParameters { get { return new InstrumentContentTypes(InstrumentContentIdentifiers.NFMIParameters); } }

        /// <summary>
        /// Return a union flag set to contain "Global params and Memory 1 params" 
        /// </summary>
        public static InstrumentContentTypes InitialFittingParameters { get { return (GlobalParameters | Memory1Parameters); } }

        /// <summary>
        /// Return a union flag set to contain "Virtual Memory Range 07, Mic and Receiver calibration extension and Global params" 
        /// </summary>
        public static InstrumentContentTypes TatraCriticalBlock_A { get { return (VirtualMemoryRange07 | MicAndRecvrCalibExtensionData | GlobalParameters); } }

        /// <summary>
        /// Return a union flag set to contain "Global, Memory 1->6 Parameters and the auto streaming memory bank" 
        /// </summary>
        public static InstrumentContentTypes FittingParameters { get { return (InitialFittingParameters | Memory2Parameters | Memory3Parameters | Memory4Parameters | Memory5Parameters | Memory6Parameters | AutoStreamingMemoryBank); } }

        /// <summary>
        /// Return a union flag set to contain "Memory 1 & 2 Parameters" 
        /// </summary>
        public static InstrumentContentTypes TwoMemoryFittingParameters { get { return (InitialFittingParameters | Memory2Parameters); } }

        /// <summary>
        /// Return a by flag set to contain "Global, Memory 1 & fitting mda"
        /// </summary>
        public static InstrumentContentTypes TestModeSetToFullOnGain { get { return (GlobalParameters | Memory1Parameters | FittingMda); } }

        /// <summary>
        /// Return a union flag set to contain "fitting, audiology identity & engineering identity mda's"
        /// </summary>
        public static InstrumentContentTypes AllMdas { get { return (FittingMda | AudiologyIdentityMda | EngineeringIdentityMda); } }

        /// <summary>
        /// Return a union flag set to contain "all FittingMda, all Mda, and data log content"
        /// </summary>
        public static InstrumentContentTypes AllData { get { return (AllMdas | FittingParameters | DataLogParameters | DataLogControlParameters); } }

        /// <summary>
        /// Return a union flag set to contain "all Mda, and all memory content"
        /// </summary>
        public static InstrumentContentTypes TatraAllEEPROMData { get { return AllMdas | FittingParameters; } }
        /// <summary>
        /// Return a union flag set to contain "all Mda, all memory content, wireless Mda, wireless discovery Mda - for tatra2 products
        /// </summary>
        public static InstrumentContentTypes Tatra2AllEEPROMData { get { return (AllMdas | FittingParameters | WirelessMda | WirelessDiscoveryMda | BeamFormFBCInitData); } }
        
        /// <summary>
        /// Return a union flag set to contain "fitting np, memory, functionality and wireless areas"
        /// </summary>
        public static InstrumentContentTypes AllFittingData { get { return (FittingParameters | FittingMda | RealEarMeasurementData | FollowUpTimeData | AcousticDamperResponseShaping | VoiceNotificationDirectory | Wireless_Configuration | WirelessE2EPeerAddrPublic | WirelessLinkedRemoteAddrPublic | WirelessRxMulticastAddrPublic | WirelessInformation1 | WirelessInformation2 | AutoAcclimatizationLog); } }
        /// <summary>
        /// UT firmware only wants to restore what was backed up from the device
        /// </summary>
        public static InstrumentContentTypes UTRoxoAllFittingData { get { return (FittingParameters | FittingMda | RealEarMeasurementData | FollowUpTimeData | AcousticDamperResponseShaping); } }
        /// <summary>
        /// Take what was on the device, and add any required features that couldnt have been backed up before.
        /// </summary>
        public static InstrumentContentTypes UTTatraAllFittingData { get { return (FittingParameters | FittingMda | RealEarMeasurementData | FollowUpTimeData | VoiceNotificationDirectory | TatraCriticalBlock_A | Wireless_Configuration | InstrumentContentTypes.AutoAcclimatizationLog); } }
        /// <summary>
        /// Return a union flag set to contain "fitting mda & Memory 1 & 2 for 2 memory devices"
        /// </summary>
        public static InstrumentContentTypes AllFittingDataForTwoMemoryDevices { get { return (TwoMemoryFittingParameters | FittingMda); } }

        /// <summary>
        /// Return a union flag set to contain "data log and data log control"
        /// </summary>
        public static InstrumentContentTypes AllDataLog { get { return (DataLogParameters | DataLogControlParameters); } }

        /// <summary>
        /// Return a union flag set that includes Calibration Mode Control A & B
        /// </summary>
        public static InstrumentContentTypes CalibrationModeControl { get { return (CalibrationModeControl_A | CalibrationModeControl_B); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device.
        /// </summary>
        public static InstrumentContentTypes Branding { get { return (AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM | ResponseShaping | ParamSetVersion | RealEarMeasurementData); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Tatra Product
        /// - now includes the DataLog control structures as they will no longer be patched by ECC after device installation
        /// </summary>
        public static InstrumentContentTypes TatraBranding
        {
            get
            {
                return (AllMdas | FittingParameters | CalibrationParameters | InstrumentContentTypes.ReceiverLinearity |
                    SystemPrivateParameters |  ParamSetVersion | RealEarMeasurementData | DataLogParameters |
                    DataLogControlParametersRAM | UserCalibration2ParametersRAM | InstrumentContentTypes.SelfDiagnosisData);
            }
        }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Tatra2 Product
        /// - now includes the wireless structures, Wireless MDA and Wireless discovery Mda
        /// </summary>
        public static InstrumentContentTypes Tatra2Branding { get { return (TatraBranding | WirelessDiscoveryMda | WirelessMda); } }

        
        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Geneva Tatra2 Product
        /// </summary>
        public static InstrumentContentTypes GenevaTatra2Branding { get { return (AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters | ParamSetVersion | RealEarMeasurementData | DataLogParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM | SelfDiagnosisData | WirelessDiscoveryMda | WirelessMda); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Innsbruck Tatra2 Product
        /// </summary>
        public static InstrumentContentTypes InnsbruckTatra2Branding { get { return (AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters | ParamSetVersion | RealEarMeasurementData | DataLogParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM | SelfDiagnosisData | WirelessDiscoveryMda | WirelessMda | InstrumentContentTypes.BeamFormFBCInitData | InstrumentContentTypes.ReceiverLinearity); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Istanbul Tatra2 Product
        /// </summary>
        public static InstrumentContentTypes IstanbulTatra2Branding { get { return (AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters | ParamSetVersion | RealEarMeasurementData | DataLogParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM | SelfDiagnosisData | WirelessDiscoveryMda | WirelessMda | InstrumentContentTypes.BeamFormFBCInitData | InstrumentContentTypes.ReceiverLinearity | InstrumentContentTypes.AutoAcclimatizationLog); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Tatra3 Product,
        /// now adding the NVRAM and WI1/WI2 tables.  NOTE for EEPROM writes the 
        /// WI1 and WI2 tables wouldnt be called....
        /// </summary>
        public static InstrumentContentTypes Tatra3Branding { get { return (AllMdas | FittingParameters | CalibrationParameters | InstrumentContentTypes.ReceiverLinearity | SystemPrivateParameters | ParamSetVersion | DataLogParameters |  DataLogControlParametersRAM | UserCalibration2ParametersRAM | InstrumentContentTypes.WirelessInformation1 | InstrumentContentTypes.WirelessInformation2 | InstrumentContentTypes.NVRAM_Parameters | InstrumentContentTypes.WirelessDiscoveryMda); } }
        
        
        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for Tesla Product
        /// Which include BeamForm FBC Init data from Rio Grande
        /// </summary>
        public static InstrumentContentTypes TeslaBranding { get { return (AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters | ParamSetVersion | RealEarMeasurementData | DataLogParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM | SelfDiagnosisData | WirelessDiscoveryMda | WirelessMda | InstrumentContentTypes.BeamFormFBCInitData | InstrumentContentTypes.ReceiverLinearity | InstrumentContentTypes.AutoAcclimatizationLog); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for T Product
        /// 
        /// merging WI1/WI2 and NVRAM 
        /// </summary>
        public static InstrumentContentTypes TuringBranding
        {
            get { return (
                    AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters | 
                    ParamSetVersion | RealEarMeasurementData | DataLogParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM | 
                    SelfDiagnosisData | WirelessDiscoveryMda | WirelessMda | BeamFormFBCInitData | ReceiverLinearity | 
                    InstrumentContentTypes.AutoAcclimatizationLog | InstrumentContentTypes.WirelessInformation1 | InstrumentContentTypes.WirelessInformation2 | InstrumentContentTypes.NVRAM_Parameters); } }

        /// <summary>
        /// This combination of flags is used for a "brand new" (e.g., out of the box) device, for F Product
        /// Faraday merging WI1/WI2 and NVRAM 
        /// </summary>
        public static InstrumentContentTypes FaradayBranding
        {
            get { return (AllMdas | FittingParameters | CalibrationParameters | SystemPrivateParameters |
                    ParamSetVersion | RealEarMeasurementData | DataLogParameters | DataLogControlParametersRAM | UserCalibration2ParametersRAM |
                    SelfDiagnosisData | WirelessDiscoveryMda | WirelessMda | BeamFormFBCInitData | ReceiverLinearity |
                    AutoAcclimatizationLog | WirelessInformation1 | WirelessInformation2 | NVRAM_Parameters); }
        }

        /// <summary>
        /// This combination of flags is used to identify the voice notification directory and voice notification wave data
        /// </summary>
        public static InstrumentContentTypes VoiceNotificationSet { get { return (VoiceNotificationDirectory | VoiceNotificationWaveData); } }
        
        /// <summary>
        /// This combination of flags is used to identify the polyphonic indicators - containing all the Indicator parameters
        /// </summary>
        public static InstrumentContentTypes PolyphonicIndicators { get { return (IndicatorBlocks | ToneSpecifications | EnvelopeSpecifications); } }

        /// <summary>
        /// This combination of flags is used to identify the content located in Virtual Memory Range 01
        ///  i.e., the SelfDiag and the Follow Up Time
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange01Content { get { return (SelfDiagnosisData | FollowUpTimeData); } }

        /// <summary>
        /// This combination of flags is used to identify the content located in Virtual Memory Range 02
        ///  i.e., memories 2 -> 4
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange02Content { get { return (Memory2Parameters | Memory3Parameters | Memory4Parameters); } }

        /// <summary>
        /// This combination of flags is used to identify the content located in Virtual Memory Range 03
        ///  i.e., memories 2 -> 5
        /// </summary>
        public static InstrumentContentTypes VirtualMemoryRange03Content { get { return (Memory2Parameters | Memory3Parameters | Memory4Parameters | Memory5Parameters); } }

        /// <summary>
        /// This combination of flags is used to identify the content located in Virtual Memory Range 04
        /// </summary>
        public static InstrumentContentTypes EEPROM_VirtualMemoryRange04Content { get { return (DataLogParameters | DataLogControlParameters); } }

        #endregion properties

        /// <summary>
        /// Display the Content type
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each flag that is set adds its identifier name on its own line, and bit 0 is never
            // listed because hasFlagSet rejects index 0.
            string printString = "ContentTypes includes: \n";

            // go through the list and see which ones are marked
            for (int i = 0; i < this._contentFlags.Count; i++)
            {
                if (this.hasFlagSet(i))
                {
                    printString += ((InstrumentContentIdentifiers)i).ToString() + ", " + "\r\n";
                }
            }

            return printString;
        }

        #region operators

        // | operator
        public static InstrumentContentTypes operator | (InstrumentContentTypes ICT1, InstrumentContentTypes ICT2)
        {
            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT1 == null) ICT1 = InstrumentContentTypes.None;

            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT2 == null) ICT2 = InstrumentContentTypes.None;

            // bitArrays ‘OR’ function does a bit wise OR between the flags..
            InstrumentContentTypes retVal = new InstrumentContentTypes();
            // A fresh instance is built and filled, so neither operand's BitArray is changed by
            // the operator.
            retVal.ContentFlags.Or(ICT1.ContentFlags);
            retVal.ContentFlags.Or(ICT2.ContentFlags);
            return retVal;
        }

        // & operator
        public static InstrumentContentTypes operator & (InstrumentContentTypes ICT1, InstrumentContentTypes ICT2)
        {
            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT1 == null) ICT1 = InstrumentContentTypes.None;

            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT2 == null) ICT2 = InstrumentContentTypes.None;

            InstrumentContentTypes retVal = new InstrumentContentTypes();
            // Copying ICT1 first and then applying And keeps both operands unchanged, because
            // BitArray.And works in place on the left array.
            retVal.ContentFlags.Or(ICT1.ContentFlags);
            retVal.ContentFlags.And(ICT2.ContentFlags);
            return retVal;
        }

        // ^ operator
        public static InstrumentContentTypes operator ^ (InstrumentContentTypes ICT1, InstrumentContentTypes ICT2)
        {
            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT1 == null) ICT1 = InstrumentContentTypes.None;

            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT2 == null) ICT2 = InstrumentContentTypes.None;

            InstrumentContentTypes retVal = new InstrumentContentTypes();
            // The first operand is copied so that the in-place Xor changes only the result.
            retVal.ContentFlags.Or(ICT1.ContentFlags);
            retVal.ContentFlags.Xor(ICT2.ContentFlags);
            return retVal;
        }

        // ~ operator
        public static InstrumentContentTypes operator ~ (InstrumentContentTypes ICT1)
        {
            // Check for any nulls - unallocated structures - should NOT happen - but if it does - treat
            //  unallocated structure as None
            if (ICT1 == null) ICT1 = InstrumentContentTypes.None;

            InstrumentContentTypes retVal = new InstrumentContentTypes();
            retVal.ContentFlags.Or(ICT1.ContentFlags);

            // Not flips every bit up to MaxIdentifiers, and that includes bit 0 (None), so ~None
            // has every bit set, None included.
            retVal.ContentFlags.Not();
            return retVal;
        }

        // == 
        public static bool operator == (InstrumentContentTypes ICT1, InstrumentContentTypes ICT2)
        {
            // A reference check first handles the case where both are null, and the object casts
            // below keep the null test from calling this operator again.
            if (Object.ReferenceEquals(ICT1, ICT2))
            {
                return true;
            }

            if (((object)ICT1 == null) || ((object)ICT2 == null))
            {
                return false;
            }

            // All arrays are allocated with MaxIdentifiers bits, so both have the same Count and
            // indexing ICT2 by ICT1's count stays in range.
            for (int i = 0; i < ICT1.ContentFlags.Count; i++)
            {
                if (ICT1.ContentFlags[i] != ICT2.ContentFlags[i])
                {
                    return false;

                }
            }

            return true;
        }

        // !=
        public static bool operator !=(InstrumentContentTypes ICT1, InstrumentContentTypes ICT2)
        {
            return (!(ICT1 == ICT2));
        }

        // overrided Equals operator
        // uses our overloaded == to perform the check.
        public override bool Equals(object obj)
        {
            // ensure obj is an InstrumentContentTypes object
            if (!(obj is InstrumentContentTypes))
            {
                // This returns false for null as well, because the is test fails on null.
                return false;
            }

            return (this == (InstrumentContentTypes)obj);
        }

        // overrided GetHashCode operator
        public override int GetHashCode()
        {
            int hashCode = 0;

            // xor all the bits with the index of a flag that is set to build up the hash code
            // this also ensures identical classes return the same hash code 
            for (int i = 0; i < this.ContentFlags.Count; i++)
            {
                if (this.ContentFlags[i] == true) // if the bit is set - use it as part of the hash code..
                {
                    // Each set index is XOR-ed in, so equal flag sets give equal hashes, but
                    // different sets can collide; for example bits {1,2} and bit {3} both hash to
                    // 3.
                    hashCode ^= i;
                }
            }

            return hashCode;
        }

        #endregion operators

        #region publicFunctions

        /// <summary>
        /// Verify if this structure has a particular flag set
        /// </summary>
        /// <param name="index">This is a bit within this structure - 1 - > ContentFlags.Count</param>
        /// <returns>Is the bit asked for, set?</returns>
        public bool hasFlagSet(int index)
        {
            // Index 0 (None) and anything past the array always read as false, so None can never
            // be reported as a set flag.
            if ((index <= 0) || (index >= this.ContentFlags.Count))
            {
                return false;
            }

            return this.ContentFlags[index];
        }

        /// <summary>
        /// Verify if this structure contains all the flags within the contentTypes structure provided.
        /// Note that this structure may contain other flags beyond the ones in contentTypes, this
        /// function will only ensure that all the flags in contentTypes are contained in this structure.
        /// </summary>
        /// <param name="contentTypes">Structure of bits - may have one or many flags set</param>
        /// <returns>Does this structure contain all the bits to be found in contentTypes</returns>
        public bool ContainsContent(InstrumentContentTypes contentTypes)
        {
            // flag it as being contained only if ALL the marked bits in contentTypes
            // are all marked in "this" structure - i.e., this test is an "indicator"
            // only - it is possible that this contains some of the content in contentTypes
            // namely the instance returns all the requested flags that are advertised
            // from contentTypes, this flag will not be set..
            return ((this & contentTypes) == contentTypes);
        }

        #endregion publicFunctions

        #region privateFunctions

        /// <summary>
        /// Constructor for a flag set that has all bits set to "false"
        /// </summary>
        public InstrumentContentTypes()
        {
            // The array is always allocated with MaxIdentifiers bits, so every instance has the
            // same length, and the operators and == depend on that.
            this.SetFlags(InstrumentContentIdentifiers.None);
        }

        /// <summary>
        /// Constructor for a particular flag - initialized and then set to "true"
        /// </summary>
        /// <param name="contentID">This is an InstrumentContentIdentifier</param>
        public InstrumentContentTypes(InstrumentContentIdentifiers contentID)
        {
            this.SetFlags(contentID);
        }

        /// <summary>
        /// Initializer member - when contructed by the InstrumentContentID
        /// </summary>
        /// <param name="contentID">This is an InstrumentContentIdentifier</param>
        private void SetFlags(InstrumentContentIdentifiers contentID)
        {
            // allocate an array of flags - this is the total number of identifiers
            // e.g., Fitting, global, memory1.....
            this._contentFlags = new System.Collections.BitArray((int)InstrumentContentIdentifiers.MaxIdentifiers, false);

            // set the given flag to "true" - corresponds with the "content identifier" flag, e.g., "DataLogParameters header"
            if (contentID != InstrumentContentIdentifiers.None)
            {
                // An identifier at or beyond MaxIdentifiers leaves an all-false set and only
                // writes to the console, so the caller gets None and no exception.
                if (contentID >= InstrumentContentIdentifiers.MaxIdentifiers)
                {
                    System.Console.WriteLine("ContentID {0} exceeds limits of bitArray {1}", contentID, InstrumentContentIdentifiers.MaxIdentifiers);
                    return;
                }

                this.ContentFlags.Set((int)contentID, true);
            }
        }

        /// <summary>
        /// Print out the values of the underlying content flags array.
        /// </summary>
        public void PrintValues()
        {
            int width = 10;

            // Prints ten values per line, each right-aligned in eight characters.
            foreach (var v in this._contentFlags)
            {
                if (width <= 0)
                {
                    width = 10;
                    System.Console.WriteLine();
                }
                width--;
                System.Console.Write("{0,8}", v);
            }
            System.Console.WriteLine();
        }
        #endregion privateFunctions
    }
}
