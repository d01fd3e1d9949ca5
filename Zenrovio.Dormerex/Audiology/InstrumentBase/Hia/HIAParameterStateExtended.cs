using System;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// A parameter state together with the memory block it lives in, as the post-processing rules
    /// of a firmware update or product upgrade list it.
    /// </summary>
    public class HIAParameterStateExtended
    {
        /// <param name="memoryBlock">The name of the memory block (a MemoryTypeID name).</param>
        public HIAParameterStateExtended(string memoryBlock, ParamIdentifier paramIdentifier, int channelIndex, double value)
        {
            MemoryBlock = (MemoryTypeID)Enum.Parse(typeof(MemoryTypeID), memoryBlock);
            ParameterState = new ParameterState(paramIdentifier, channelIndex, value);
        }

        public MemoryTypeID MemoryBlock { get; private set; }

        public ParameterState ParameterState { get; private set; }
    }
}
