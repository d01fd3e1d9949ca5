using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Stores values of read-only (sine generator) parameters decoded from a raw DSP word.
    /// </summary>
    public interface ISetSineGenParameters
    {
        void SetSineGenReadOnlyParams(MemoryTypeID memType, ParamIdentifier paramId, int channel, uint dspValue);
    }
}
