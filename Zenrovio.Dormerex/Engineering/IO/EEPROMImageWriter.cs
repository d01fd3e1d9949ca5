/*
 * Writes firmware parameter memory as an ASCII text image. The image opens with a header naming
 * the instrument, platform and firmware. Each parameter memory block follows as labelled
 * tab-separated header lines, then one hexadecimal word per line between start and end markers.
 * The firmware-level Write walks the block types the firmware lists and hands each found block to
 * the block-level Write, so blocks appear in that listed order. The image ends with an
 * end-of-parameters marker.
 */
using System;
using System.Text;
//For Serializing memory blocks from and to text files
using System.IO;
using System.Xml.XPath;
using Zenrovio.Framework;
using System.Xml.Serialization;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.IO
{
    public class EEPROMImageWriter : StreamWriter
    {
        /// <summary>
        /// Passing false for append means an existing file at the path is overwritten, not
        /// extended.
        /// </summary>
        public EEPROMImageWriter(String filePath)
            : base(filePath, false, Encoding.ASCII)
        {
        }
        public EEPROMImageWriter(Stream fileStream)
            : base(fileStream, Encoding.ASCII)
        {
        }

        public void Write(MemoryBlockDefinition memoryBlock)
        {
            WriteLine("Memory Block:\t{0}\t{1}", memoryBlock.MemoryType,
                    ((int)memoryBlock.MemoryType).ToString(CultureInfo.InvariantCulture));
            WriteLine("Memory Group:\t{0}\t{1}", memoryBlock.MemoryGroup,
                    ((int)memoryBlock.MemoryGroup).ToString(CultureInfo.InvariantCulture));
            WriteLine("Bits Per Word:\t{0}", memoryBlock.BitsPerWord.ToString(CultureInfo.InvariantCulture));
            WriteLine("Base Address:\t{0}", memoryBlock.BaseInstrumentAddress.ToString("X4", CultureInfo.InvariantCulture));

            WriteLine("Start of Block:");

            for (uint i = 0; i < memoryBlock.BufferLengthInWords; i++)
            {
                // X4 pads to at least four uppercase hex digits, so a word of 42 is written as
                // 002A, while a value wider than four digits prints all of its digits.
                WriteLine("{0:X4}", memoryBlock.Data(i));
            }

            WriteLine("End of Block.");
        }

        public void Write(FirmwareDefinition firmwareDefinition)
        {
            MemoryTypeID[] memoryType = firmwareDefinition.GetParameterMemoryBlocks();

            WriteLine("Instrument:\t{0}", firmwareDefinition.Description);
            WriteLine("Platform:\t{0},{1}",
                firmwareDefinition.FirmwareConfig.PlatformID,
                firmwareDefinition.FirmwareConfig.PlatformVersion);
            WriteLine("Firmware:\t{0},{1}",
                firmwareDefinition.FirmwareConfig.FirmwareID,
                firmwareDefinition.FirmwareConfig.FittingBreakingVersion);
            WriteLine("End of Header.");

            foreach (MemoryTypeID memType in memoryType)
            {
                // Types listed by the firmware but absent from its block collection are skipped
                // without error and leave no section in the image.
                MemoryBlockDefinition memBlock = firmwareDefinition.MemoryBlocks.Find(memType);

                if (memBlock != null)
                {
                    Write(memBlock);
                }
            }

            WriteLine("End of Parameters.");
        }
    }
}
