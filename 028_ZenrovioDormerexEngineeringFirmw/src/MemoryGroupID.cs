using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Memory space a block lives in. A new block definition starts in None under the name
    /// "EEPROM_Group"; group names read from definitions that are not members are numbered by
    /// MemoryGroupIDStrings above the largest member.
    /// </summary>
    public enum MemoryGroupID
    {
        None = 0,
        EEPROM_Group,
        PRAM,
        XRAM,
        YRAM
    }
}
