/*
 * Declares the contract for a flash image that exposes its contents as an array of memory block
 * definitions.
 */
using System.Xml.XPath;
using System.Xml.Serialization;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.IO
{
   public interface IFlashMemoryImage
   {
      MemoryBlockDefinition[] MemoryBlocks
      {
         get;
         set;
      }
   }
}
