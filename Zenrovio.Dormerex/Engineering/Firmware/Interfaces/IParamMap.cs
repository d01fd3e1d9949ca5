using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Where a parameter sits in firmware memory: its block, and its word address within it.
    /// </summary>
    public interface IParamMap
    {
        MemoryTypeID MemoryType { get; }

        ParamIdentifier ParameterIdentifier { get; }

        uint Channel { get; }

        uint BlockAddressPlusOffset { get; }
    }
}
