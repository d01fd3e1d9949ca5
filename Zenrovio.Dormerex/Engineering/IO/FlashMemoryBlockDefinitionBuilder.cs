/*
 * Copies one source memory block into every block of a flash memory image: the image's
 * MemoryBlocks array is read once and CopyFrom is called on each element with that same source.
 */
using System.Xml.XPath;
using System.Xml.Serialization;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.IO
{
    public class FlashMemoryBlockDefinitionBuilder
    {
        public static void LoadMemoryImage(IFlashMemoryImage memoryImage, MemoryBlockDefinition eePromMemoryBlocks)
        {
            foreach (MemoryBlockDefinition memoryBlock in memoryImage.MemoryBlocks)
            {
                memoryBlock.CopyFrom(eePromMemoryBlocks);
            }
        }
    }
}
