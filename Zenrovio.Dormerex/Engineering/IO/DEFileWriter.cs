/*
 * Writes a memory block's words to a DE text file in ASCII, one hex value per line, either the
 * whole buffer or a chosen span of words. The digit count follows the block's BitsPerWord, which
 * keeps the output in the one-value-per-line form that DEFileReader parses back.
 */
using System;
using System.Text;
using System.IO;

namespace Zenrovio.Dormerex.Engineering.IO
{
  public class DEFileWriter : StreamWriter
  {
    /// <summary>
    /// Opens the file with append false, so an existing file is overwritten.
    /// </summary>
    public DEFileWriter( string filePath )
      : base( filePath, false, Encoding.ASCII )
    { }
    public DEFileWriter( Stream fileStream )
      : base( fileStream, Encoding.ASCII )
    { }

    public void Write( Firmware.Memory.MemoryBlockDefinition memoryBlock )
    {
      if (memoryBlock == null)
        throw new ArgumentNullException( "memoryBlock", "Target memoryBlock is null." );

      uint offset = 0;
      uint size = (uint)memoryBlock.BufferLengthInWords;

      string Format = "X4";

      // 8, 16, 24 and 32 bits give 2, 4, 6 and 8 uppercase hex digits with leading zeros, and any
      // other width keeps 4; e.g. 0x1A in a 24-bit block is written 00001A.
      switch (memoryBlock.BitsPerWord)
      {
        case 8:
          Format = "X2";
          break;
        case 16:
          Format = "X4";
          break;
        case 24:
          Format = "X6";
          break;
        case 32:
          Format = "X8";
          break;
        default:
          break;
      }

      for (; offset < size; offset++)
      {
        uint val = (uint)memoryBlock.Data(offset);
        string strval = val.ToString(Format, System.Globalization.CultureInfo.InvariantCulture);
        WriteLine(strval);
      }
    }
    public void Write(Firmware.Memory.MemoryBlockDefinition memoryBlock, int startOffset, int rangeLength)
    {
      if (memoryBlock == null)
        throw new ArgumentNullException("memoryBlock", "Target memoryBlock is null.");

      uint offset = 0;
      uint blockLength = (uint)memoryBlock.BufferLengthInWords;
      uint sizeOffLimit = offset + blockLength;
      uint rangeLimit = (uint)(startOffset + rangeLength);

      string Format = "X4";

      switch (memoryBlock.BitsPerWord)
      {
        case 8:
          Format = "X2";
          break;
        case 16:
          Format = "X4";
          break;
        case 24:
          Format = "X6";
          break;
        case 32:
          Format = "X8";
          break;
        default:
          break;
      }

      // startOffset must lie between 0 and the word count, and startOffset plus rangeLength must
      // not pass it; for a 100-word block, start 90 with length 10 writes words 90 to 99, while
      // length 11 throws.
      if (startOffset < offset || startOffset > sizeOffLimit)
        throw new ArgumentOutOfRangeException("startOffset", startOffset, "Invalid starting offset for block");
      if (rangeLimit > sizeOffLimit)
        throw new ArgumentOutOfRangeException("rangeLength", rangeLength, "Invalid range length specification for block");

      offset = (uint)startOffset;

      for (; offset < rangeLimit; offset++)
      {
        uint val = (uint)memoryBlock.Data(offset);
        string strval = val.ToString(Format, System.Globalization.CultureInfo.InvariantCulture);
        WriteLine(strval);
      }
    }
  }
}
