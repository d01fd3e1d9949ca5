/*
 * Pairs one memory type with the parameter definitions of its block.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// The parameter definitions of one memory block, in definition order.
    /// </summary>
    public class ParameterCollection : IParameterCollection
    {
        public ParameterCollection(MemoryTypeID memoryType, List<IParamDefinition> definitions)
        {
            MemoryType = memoryType;
            // The caller's list is kept by reference, not copied, so later changes to it show
            // through ParameterDefinitionList; neither argument is checked for null.
            ParameterDefinitionList = definitions;
        }

        public MemoryTypeID MemoryType { get; private set; }

        public List<IParamDefinition> ParameterDefinitionList { get; private set; }
    }
}
