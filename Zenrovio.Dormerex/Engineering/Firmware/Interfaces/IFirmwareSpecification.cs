using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The memory blocks and parameter definitions of one firmware configuration. Lookups that
    /// take a mask only see what was loaded from the definition files whose keys
    /// (FirmwareSpecification.FileNameToUseForKey) are in it; the NOMASK lookups see everything.
    /// </summary>
    public interface IFirmwareSpecification
    {
        FirmwareConfigFileEntry FirmwareConfigFileEntry { get; }

        /// <summary>
        /// Each RAM block paired with the EEPROM block it is stored in.
        /// </summary>
        IMemoryBlockMap RamEepromSpecification { get; }

        ParamTranslatorFactory ParamTranslatorFactory { get; }

        /// <summary>
        /// The maximum stable gain calculation an FBC initialization of this firmware runs.
        /// </summary>
        MaxStableGainCalculations MaxStableGainCalculations { get; }

        IParamDefinition GetParamDefinition(MemoryTypeID memType, ParamIdentifier paramId, int channel, List<string> mask);

        IParamDefinition GetParamDefinition(ParamSetType paramSetType, ParamIdentifier paramId, int channel, List<string> mask);

        IParamDefinition GetParamDefinitionNOMASK(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        IParameterCollection GetParameterCollection(MemoryTypeID memType, List<string> mask);

        IMemoryBlockSpecification FindMemoryBlock(MemoryTypeID memType, List<string> mask);

        IMemoryBlockSpecification FindMemoryBlockNOMASK(MemoryTypeID memType);

        List<MemoryTypeID> GetMemoryTypes(List<string> mask);

        List<IParamMap> GetMemoryParamMap(List<string> mask);

        /// <summary>
        /// The value of one step of the parameter, i.e. the difference between two neighbouring
        /// values it can hold.
        /// </summary>
        double GetParameterStepSize(MemoryTypeID memType, ParamIdentifier paramId, int channel = 0);
    }
}
