using System;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// Converts a parameter between its value and its bits in a memory block.
    /// </summary>
    public interface IParamTranslator
    {
        /// <summary>
        /// Decodes the parameter from the block's data. Throws TranslationErrorException, holding
        /// the value brought within the limits, when the bits decode outside them.
        /// </summary>
        double DspToParam(IParamDefinition paramDefinition, IMemoryBlockData memoryData);

        /// <summary>
        /// Decodes the parameter from the given content of its (first) word.
        /// </summary>
        double DspToParam(IParamDefinition paramDefinition, IMemoryBlockSpecification memorySpecification, uint dspValue);

        /// <summary>
        /// Encodes the value into the parameter's bits in the block, leaving the other bits of its
        /// words as they are.
        /// </summary>
        void ParamToDsp(IParamDefinition paramDefinition, IMemoryBlockData memoryData, double value);

        /// <summary>
        /// The value the parameter actually holds after being set to value: on its step grid,
        /// within its limits and within what its bits can hold.
        /// </summary>
        double Quantize(IParamDefinition paramDefinition, IMemoryBlockSpecification memorySpecification, double value);
    }
}
