/*
 * Names each kind of instrument content as one bit of a 64-bit flags value. A request can name any
 * mix of areas by OR-ing members, and a handler tests each area with a bitwise AND or HasFlag.
 * Single members take bits 0 through 58, one bit each. The named groups after them are only unions
 * of those bits and add no new areas. Groups with equal values can format under either name.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// The type of content stored in an instrument
    /// </summary>
    [Flags]
    public enum InstrumentContentTypesOld : ulong
    {
        /// <summary>
        /// Zero sets no bit, so HasFlag(None) is true for every value; test for emptiness by
        /// comparing with None instead.
        /// </summary>
        None = 0x0,
        FittingMda = 0x1,
        AudiologyIdentityMda = 0x2,
        EngineeringIdentityMda = 0x4,
        GlobalParameters = 0x8,
        Memory1Parameters = 0x10,
        Memory2Parameters = 0x20,
        Memory3Parameters = 0x40,
        Memory4Parameters = 0x80,
        DataLogParameters = 0x100,
        CalibrationParameters = 0x200,
        DataLogControlParameters = 0x400,
        UserCalibration2Parameters = 0x800,
        FittingSoftwareData = 0x1000,
        SystemPrivateParameters = 0x2000,
        AlgorithmControlArea_A = 0x4000,
        ResponseShaping = 0x8000,
        CriticalBlock_A = 0x10000,
        CalibrationModeControl_A = 0x20000,
        CalibrationModeControl_B = 0x40000,
        ReceiverLinearity = 0x80000,
        UserCalibration2ParametersRAM = 0x100000,
        DataLogControlParametersRAM = 0x200000,
        UserCalibrationParameters = 0x400000,
        HybridParameters = 0x800000,
        WriteArtifact = 0x1000000,
        ManualReceiverCalibration = 0x2000000,
        WriteArtifactDir = 0x4000000,
        ParamSetVersion = 0x8000000,
        RealEarMeasurementData = 0X10000000,
        SelfDiagnosisData = 0X20000000,
        FollowUpTimeData = 0X40000000,
        VoiceNotificationDirectory = 0X80000000,
        /// <summary>
        /// This is the first value above 32 bits, which is why the enum is backed by ulong; a
        /// narrowing cast loses this and every later bit.
        /// </summary>
        VoiceNotificationWaveData = 0x100000000,
        VirtualMemoryRange01 = 0x200000000,
        AcousticDamperResponseShaping = 0x400000000,
        FirmwareFieldUpdate = 0x800000000,
        WirelessDiscoveryMda = 0x1000000000,        
        WirelessMda = 0x2000000000,
        Memory5Parameters = 0x4000000000,
        VirtualMemoryRange02 = 0x8000000000,
        VirtualMemoryRange03 = 0x10000000000,
        VirtualMemoryRange04 = 0x20000000000,
        VirtualMemoryRange05 = 0x40000000000,
        VirtualMemoryRange06 = 0x80000000000,
        VirtualMemoryRange07 = 0x100000000000,
        VirtualMemoryRange08 = 0x200000000000,
        MicAndRecvrCalibExtensionData = 0x400000000000,
        ActiveMemory = 0x800000000000,
        FBCMSGData = 0x1000000000000,
        FittingMda_EEPROM = 0x2000000000000,
        AudiologyIdentityMda_EEPROM = 0x4000000000000,
        FBCStaticFilters = 0x8000000000000,
        OCLMaxThresholdParameters = 0x10000000000000,
        VoiceOCLNotificationDirectory = 0x20000000000000,
        // WARNING: DO NOT CHANGE THE ORDERING OF THE NEW WIRELESS MEMORIES ADDED FOR SIGMA RF TYPE FITTING.
        // LEAVE IN PLACE AND GROW LIST AS NEW MEMORIES ARE NEEDED
        Wireless_Configuration      = 0x40000000000000,
        /// <summary>
        /// The three public address bits take bits 55 to 57, straight after Wireless_Configuration
        /// at bit 54, and AllFittingData carries all four.
        /// </summary>
        WirelessE2EPeerAddrPublic   = 0x80000000000000,
        WirelessLinkedRemoteAddrPublic   = 0x100000000000000,
        WirelessRxMulticastAddrPublic = 0x200000000000000,
        /// <summary>
        /// Bit 58 is the highest used, so the next member would take 0x800000000000000, leaving
        /// bits 59 to 63 free; this bit is in none of the groups below.
        /// </summary>
        SubjectiveSpaceData = 0x400000000000000,

        InitialFittingParameters = GlobalParameters | Memory1Parameters,
        TatraCriticalBlock_A = GlobalParameters | VirtualMemoryRange07 | MicAndRecvrCalibExtensionData,
        /// <summary>
        /// Equals 0xF8, memories 1 to 4 plus global parameters; Memory5Parameters sits at bit 38
        /// and is not included.
        /// </summary>
        FittingParameters = GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters | Memory4Parameters,
        TwoMemoryFittingParameters = GlobalParameters | Memory1Parameters | Memory2Parameters,
        TestModeSetToFullOnGain = FittingMda | GlobalParameters | Memory1Parameters,
        AllMdas = FittingMda | AudiologyIdentityMda | EngineeringIdentityMda,
        /// <summary>
        /// Evaluates to 0x5FF: the three MDAs, global parameters, memories 1 to 4 and both data log
        /// bits, with CalibrationParameters (0x200) left out.
        /// </summary>
        AllData = AllMdas | GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters
                     | Memory4Parameters | DataLogParameters
                     | DataLogParameters | DataLogControlParameters,

        // don't include calibration data here, cuz we never want to setup those params
        // in the instrument when we want to only load Extended EEPROM Data
        TatraAllEEPROMData = AllMdas | GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters
                     | Memory4Parameters | Memory5Parameters,
        /// <summary>
        /// Equals TatraAllEEPROMData (0x40000000FF) plus the two wireless MDA bits, giving
        /// 0x70000000FF.
        /// </summary>
        Tatra2AllEEPROMData = AllMdas | GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters
                     | Memory4Parameters | Memory5Parameters | WirelessDiscoveryMda | WirelessMda,
        /// <summary>
        /// Only the directory half of the voice notification pair is included, not
        /// VoiceNotificationWaveData; UTRoxoAllFittingData is this set without that directory and
        /// the four wireless bits.
        /// </summary>
        AllFittingData = FittingMda | GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters
                     | Memory4Parameters | RealEarMeasurementData | FollowUpTimeData | VoiceNotificationDirectory
                     | AcousticDamperResponseShaping | Wireless_Configuration | WirelessE2EPeerAddrPublic
                     | WirelessLinkedRemoteAddrPublic | WirelessRxMulticastAddrPublic,
        UTRoxoAllFittingData = FittingMda | GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters
                     | Memory4Parameters | RealEarMeasurementData | FollowUpTimeData | AcousticDamperResponseShaping,
        /// <summary>
        /// Compared with AllFittingData it drops AcousticDamperResponseShaping and the address bits
        /// and adds VirtualMemoryRange07 and MicAndRecvrCalibExtensionData, so it covers every bit
        /// of TatraCriticalBlock_A.
        /// </summary>
        UTTatraAllFittingData = FittingMda | GlobalParameters | Memory1Parameters | Memory2Parameters | Memory3Parameters
                     | Memory4Parameters | RealEarMeasurementData | FollowUpTimeData | VoiceNotificationDirectory
                     | VirtualMemoryRange07 | MicAndRecvrCalibExtensionData | Wireless_Configuration,
        AllFittingDataForTwoMemoryDevices = TwoMemoryFittingParameters | FittingMda,
        /// <summary>
        /// Equals 0x500 (bits 8 and 10), the same value as EEPROM_VirtualMemoryRange04Content.
        /// </summary>
        AllDataLog = DataLogParameters | DataLogParameters | DataLogControlParameters,
        
        CalibrationModeControl = CalibrationModeControl_A | CalibrationModeControl_B,
        /// <summary>
        /// Uses the RAM variants of the user calibration 2 and data log control bits, not their
        /// non-RAM counterparts.
        /// </summary>
        Branding = FittingMda | AudiologyIdentityMda | EngineeringIdentityMda | GlobalParameters | Memory1Parameters
            | Memory2Parameters | Memory3Parameters | Memory4Parameters | CalibrationParameters | SystemPrivateParameters
            | ResponseShaping | UserCalibration2ParametersRAM | DataLogControlParametersRAM | ParamSetVersion
            | RealEarMeasurementData,
        /// <summary>
        /// Differs from Branding by adding DataLogParameters, ReceiverLinearity, SelfDiagnosisData
        /// and Memory5Parameters, and by leaving out ResponseShaping.
        /// </summary>
        TatraBranding = FittingMda | AudiologyIdentityMda | EngineeringIdentityMda | GlobalParameters | Memory1Parameters
            | Memory2Parameters | Memory3Parameters | Memory4Parameters | DataLogParameters | CalibrationParameters
            | SystemPrivateParameters | ReceiverLinearity | UserCalibration2ParametersRAM | DataLogControlParametersRAM
            | ParamSetVersion | RealEarMeasurementData | SelfDiagnosisData | Memory5Parameters,
        Tatra2Branding = TatraBranding | WirelessDiscoveryMda | WirelessMda,
        VoiceNotificationSet = VoiceNotificationDirectory | VoiceNotificationWaveData,
        /// <summary>
        /// Combines 0x20000000 and 0x40000000 into 0x60000000; the VirtualMemoryRange01 bit itself
        /// is not part of it, so a range and its content are tested separately.
        /// </summary>
        VirtualMemoryRange01Content = SelfDiagnosisData | FollowUpTimeData,
        VirtualMemoryRange02Content = Memory2Parameters | Memory3Parameters | Memory4Parameters,
        VirtualMemoryRange03Content = Memory2Parameters | Memory3Parameters | Memory4Parameters | Memory5Parameters,
        EEPROM_VirtualMemoryRange04Content = DataLogParameters | DataLogControlParameters,
    }
}
