using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Outcome of a maximum stable gain calculation.
    /// </summary>
    public enum MaxStableGainValidity
    {
        Invalid,
        Validated
    }
}
