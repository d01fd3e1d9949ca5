using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The parameter definitions of one memory block.
    /// </summary>
    public interface IParameterCollection
    {
        MemoryTypeID MemoryType { get; }

        List<IParamDefinition> ParameterDefinitionList { get; }
    }
}
