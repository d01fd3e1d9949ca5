using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Firmware definition versions under the names that spell their numbers in full.
    /// </summary>
    public static class FWDefVersionConst
    {
        public static readonly FWDefVersion FWDefVersion12010500 = FWDefVersion.Version12_01_05_00;
    }
}
