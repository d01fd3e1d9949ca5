/*
 * Brings one firmware configuration's specification, working parameter values, memory block data
 * and per-instrument MSG and REM data together behind one object. Parameter access is keyed by
 * memory type, parameter identifier and channel. IParameterValues exposes an IFirmwareData in
 * turn, so callers can navigate either way.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// One firmware configuration's specification, parameter values and memory blocks. The
    /// standard implementation is FirmwareDefinition, the extended one FirmwareData.
    /// </summary>
    public interface IFirmwareData
    {
        IFirmwareSpecification FirmwareSpecification { get; }

        FirmwareConfig FirmwareConfig { get; }

        IParameterValues ParameterValues { get; }

        IMemoryBlockDataCollection MemoryBlockCollection { get; }

        /// <summary>
        /// Unlike the other members, this is the concrete MSGDataManager, whose curve setters store
        /// copies of the arrays they are given.
        /// </summary>
        MSGDataManager MSGData { get; }

        IREMDataManager REMDataManager { get; }

        IAdvancedREMDataManager AdvancedREMDataManager { get; }

        double GetMinValue(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        double GetMaxValue(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        /// <summary>
        /// Defaults are looked up by ParamSetType rather than by MemoryTypeID, unlike the limit and
        /// value accessors around it.
        /// </summary>
        double GetDefaultValue(ParamSetType paramSetType, ParamIdentifier paramId, int channel);

        double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value);

        double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        /// <summary>
        /// channel defaults to 0, so a parameter with a single channel can be checked without
        /// naming one.
        /// </summary>
        bool ParamExists(MemoryTypeID memType, ParamIdentifier paramId, int channel = 0);

        bool MemoryBlockExists(MemoryTypeID memType);

        /// <summary>
        /// Unlike the IFirmwareSpecification lookups, this takes no mask argument.
        /// </summary>
        IParamDefinition GetParamDefinition(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        IParameterCollection GetParameterCollection(MemoryTypeID memType);

        IMemoryBlockSpecification FindMemoryBlock(MemoryTypeID memType);

        List<MemoryTypeID> GetMemoryTypes();

        List<IParamMap> MemoryParamMap { get; }

        bool SyncWithMemory { get; set; }
    }
}
