using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// Creates the real-ear measurement state kept with each firmware data.
    /// </summary>
    internal static class REMDataManagerFactory
    {
        internal static IREMDataManager CreateREMDataManager(FirmwareConfig firmwareConfig)
        {
            return new REMDataManager();
        }
    }
}
