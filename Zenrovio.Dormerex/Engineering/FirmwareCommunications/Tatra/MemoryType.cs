/*
 * Numbers memory types, but the count restarts at CM3_EEPROM_MemoryType = 4.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum MemoryType
    {
        X_MemoryType = 0,
        Y_MemoryType,
        P_MemoryType,
        EEPROM_MemoryType,
        SURF_MemoryType,
        E2M2_MemoryType,
        /// <summary>
        /// As a result CM3_EEPROM equals SURF (4) and CM3_RAM equals E2M2 (5), so a switch cannot
        /// give both names of a pair separate cases.
        /// </summary>
        CM3_EEPROM_MemoryType = 4,
        CM3_RAM_MemoryType,
        BCM_EEPROM_MemoryType,
        BCM_RAM_MemoryType,
        NFMI_EEPROM_MemoryType,
    };
}
