using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// One firmware configuration: its parameter definitions and the working parameter values.
    /// </summary>
    public interface IFirmwareData
    {
        FirmwareConfig FirmwareConfig { get; }

        IParameterValues ParameterValues { get; }

        bool ParamExists(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        IParamDefinition GetParamDefinition(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        IParameterCollection GetParameterCollection(MemoryTypeID memType);

        List<MemoryTypeID> GetMemoryTypes();
    }
}
