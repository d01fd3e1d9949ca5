using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Which parameter definitions a lookup by set (rather than by memory type) searches; ALL
    /// searches every memory block.
    /// </summary>
    public enum ParamSetType
    {
        ALL
    }
}
