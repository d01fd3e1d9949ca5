using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// Creates the advanced real-ear response store kept with each firmware data.
    /// </summary>
    internal static class AdvancedREMDataManagerFactory
    {
        internal static IAdvancedREMDataManager CreateREMDataManager(FirmwareConfig firmwareConfig)
        {
            return new AdvancedREMDataManager();
        }
    }
}
