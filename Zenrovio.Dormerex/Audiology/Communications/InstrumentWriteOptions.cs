/*
 * Flags saying where and how an instrument write happens; EEPROM is only another name for
 * NonVolatile, both 0x2.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    [Flags]
    public enum InstrumentWriteOptions
    {
        Volatile = 0x1,
        NonVolatile = 0x2,
        VolatileAndNonVolatile = Volatile | NonVolatile,
        ForceAll = 0x4,
        NoMemoryToEEPROMRefresh = 0x8,
        EEPROM = NonVolatile,
        DeviceReset = 0x10,
        SessionVolume = 0x20
    }
}
