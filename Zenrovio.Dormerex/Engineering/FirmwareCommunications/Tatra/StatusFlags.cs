/*
 * Bits of a status word, combined with OR and tested with bitwise AND.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    [System.Flags]
    public enum StatusFlags
    {
        DSPRunning = 0x0001,
        SSI_Busy = 0x0002,
        SSI_AutoExecute = 0x0004,
        OutputMuted = 0x0008,
        UI_Enabled = 0x0010,
        SineGeneratorActive = 0x0020,
        /// <summary>
        /// TestModeActive and ResistiveIDResultsReady share 0x0080, so when that bit is set it
        /// reads as both.
        /// </summary>
        TestModeActive = 0x0080,
        ResistiveIDResultsReady = 0x0080,
        RealTimeStreamActive = 0x0100,
        BLEWirelessLinkSpeed = 0x0200,
        RF_Enabled = 0x0800,
        IPhone_HSM = 0x1000,
        EEPROM_WriteError = 0x4000,
        EEPROM_Valid = 0x8000,
    };
}
