/*
 * Numbers the EEPROM read-write areas 0 to 7, with InvalidType at -1. The enum's default value is
 * SystemPublicParameters, not InvalidType.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum EEPROMReadWriteTypes
    {
        SystemPublicParameters = 0,
        CalibrationDataArea = 1,
        UserCalibration6 = 2,
        DataLogHistogram = 3,
        ManufacturerDataArea = 4,
        FBC_Filters = 5,
        FBC_MSG_Data = 6,
        FBC_IFBD_MSG_Data = 7,
        InvalidType = -1,
    }
}
