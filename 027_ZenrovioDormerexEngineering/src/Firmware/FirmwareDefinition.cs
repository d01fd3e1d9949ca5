using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The older form of an instrument's firmware data: its description, firmware configuration
    /// and the memory block definitions that hold its parameters.
    /// </summary>
    public class FirmwareDefinition
    {
        private readonly MemoryBlockCollection _memoryBlocks = new MemoryBlockCollection();

        public string Description { get; set; }

        public FirmwareConfig FirmwareConfig { get; set; }

        public MemoryBlockCollection MemoryBlocks
        {
            get { return _memoryBlocks; }
        }

        /// <summary>
        /// The memory types of the blocks that own their data (the blocks the parameters are
        /// stored in), in id order.
        /// </summary>
        public MemoryTypeID[] GetParameterMemoryBlocks()
        {
            List<MemoryTypeID> types = new List<MemoryTypeID>();
            foreach (MemoryBlockDefinition block in _memoryBlocks)
            {
                if (block.Allocated)
                {
                    types.Add(block.MemoryType);
                }
            }
            types.Sort();
            return types.ToArray();
        }
    }
}
