/*
 * Collects the Bluetooth identifiers and payload layouts used to talk to the hearing aids. GATT
 * service and characteristic UUID strings sit in private fields and are exposed through read-only
 * properties. Index and length values describe the tinnitus and HA configuration byte arrays. The
 * UUIDs are returned exactly as stored, and their letter case differs between entries, so any code
 * that compares them as strings must ignore case.
 */
namespace evlaLio.Common
{
public static partial class Constants
{
    public static string HaInfoUUID => _haInfo;
    public static string BatteryLevelUUID => _battaryLevel;
    public static string Side => _side;
    public static string OtherHearingAidIdUUID => _otherHearingAidId;
    public static string HearingAidIdUUID => _hearingAidId;
    public static string SHIPServiceUUID => _shipService;
    public static string AudioConfiguration => _audioConfiguration;
    public static string AvailableProgramsBitmask => _availableProgramsBitmask;
    public static string SelectedProgramID => _selectedProgramID;
    public static string SelectedProgramName => _selectedProgramName;
    public static string FirmwareVersionNumber => _versionNumbers;
    public static string MemorySelection => _memorySelection;
    public static string DeviceInformationService => _deviceInformationService;
    public static string FirmwareRevisionCharacteristic => _firmwareRevisionCharacteristic;
    public static string ManufacturerNameCharacteristic => _manufacturerNameString;
    public static string ActiveStreamIndicatorCharacteristic => _activeStreamIndicatorCharacteristic;
    public static string SSILastCharacteristic => _ssiLastCharacteristic;
    public static string SSINextCharacteristic => _ssiNextCharacteristic;
    public static string Encapsulated_CPF_RX => _encapsulatedCPFRX;
    public static string Encapsulated_CPF_TX => _encapsulatedCPFTX;
    public static string TinnitusConfig => _tinnitusConfiguration;
    public static string HAConfiguration => _haConfiguration;

    public static float MaxBatteryLevel => 10.0f;


    /// <summary>
    /// Backing fields for the properties above. They are static but not readonly, so code inside
    /// this class could reassign them.
    /// </summary>
    static string _battaryLevel = "896C9720-D4EA-11E1-AF47-58B035FEA743";
    static string _side = "896C990A-D4EA-11E1-AF54-58B035FEA743";
    static string _otherHearingAidId = "896C9950-D4EA-11E1-AF56-58B035FEA743";
    static string _hearingAidId = "896C9932-D4EA-11E1-AF55-58B035FEA743";
    static string _availableProgramsBitmask = "896C9978-D4EA-11E1-AF57-58B035FEA743";
    static string _selectedProgramID = "896C9874-D4EA-11E1-AF50-58B035FEA743";
    static string _selectedProgramName = "896C9770-D4EA-11E1-AF49-58B035FEA743";
    static string _shipService = "896C9518-D4EA-11E1-AF45-58B035FEA743";
    static string _audioConfiguration = "896C9748-D4EA-11E1-AF48-58B035FEA743";
    static string _versionNumbers = "896C96EE-D4EA-11E1-AF46-58B035FEA743";
    static string _memorySelection = "896C978E-D4EA-11E1-AF4A-58B035FEA743";
    /// <summary>
    /// This entry mixes upper and lower case within a single UUID.
    /// </summary>
    static string _haInfo = "896C98BA-d4EA-11E1-AF52-58B035FEA743";
    /// <summary>
    /// These three use the standard Bluetooth base UUID. 180A is the Device Information service,
    /// and 2A26 and 2A29 are its Firmware Revision String and Manufacturer Name String
    /// characteristics.
    /// </summary>
    static string _deviceInformationService = "0000180A-0000-1000-8000-00805F9B34FB";
    static string _firmwareRevisionCharacteristic = "00002A26-0000-1000-8000-00805F9B34FB";
    static string _manufacturerNameString = "00002A29-0000-1000-8000-00805F9B34FB";
    static string _activeStreamIndicatorCharacteristic = "896C98E2-D4EA-11E1-AF53-58B035FEA743";
    /// <summary>
    /// These two are stored in lower case, unlike the upper-case entries of the same 896C family.
    /// </summary>
    static string _ssiLastCharacteristic = "896c97de-d4ea-11e1-af4c-58b035fea743";
    static string _ssiNextCharacteristic = "896c97b6-d4ea-11e1-af4b-58b035fea743";
    /// <summary>
    /// This second family of vendor UUIDs shares every segment but the first.
    /// </summary>
    static string _encapsulatedCPFRX = "5446d570-d711-11e4-b9d6-1681e6b88ec1";
    static string _encapsulatedCPFTX = "5446d890-d711-11e4-b9d6-1681e6b88ec1";
    static string _tinnitusConfiguration = "5446daa2-d711-11e4-b9d6-1681e6b88ec1";
    static string _haConfiguration = "5446e04c-d711-11e4-b9d6-1681e6b88ec1";

    /// <summary>
    /// Tinnitus configuration payload layout: byte 0 is mute, byte 1 is level, and the array is 2
    /// bytes long.
    /// </summary>
    public static int IndexTinnitusMute = 0;
    public static int IndexTinnitusLevel = 1;
    public static int NumberOfBytesTinnitusConfig = 2;

    /// <summary>
    /// HA configuration payload layout: byte 0 is default microphone volume, byte 1 is default
    /// tinnitus stimulus level, byte 2 is a tinnitus enable bitmask, and the array is 3 bytes long.
    /// </summary>
    public static int IndexDefaultMicVolume = 0;
    public static int IndexDefaultTinnitusStimulusLevel = 1;
    public static int IndexTinnitusEnableBitMask = 2;
    public static int NumberOfBytesHAConfig = 3;

    public static int EmptySignalStrength = -93;

    //Max Volume Control in HA programmer
    public static int TeslaPlatform = 4;
    /// <summary>
    /// 255 is the largest value an unsigned byte holds. Because the field is a double, dividing by
    /// it keeps fractions, so 128 / 255.0 is about 0.502 rather than 0.
    /// </summary>
    public static double MaxVolumeControlValue = 255.0;
}
}
