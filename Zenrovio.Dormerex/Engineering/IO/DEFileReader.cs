using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.IO
{
  /// <summary>
  /// This class implements a StreamReader that can read backend DE files.
  /// </summary>
  public class DEFileReader : StreamReader
  {
    /// <summary>
    /// Create a new DEFileReader utilizing ASCII encoding.
    /// </summary>
    /// <param name="filePath">Path to the .de file that is to be read.</param>
    public DEFileReader( string filePath )
      : base( filePath, Encoding.ASCII )
    { }
    /// <summary>
    /// Create a new DEFileReader utilizing ASCII encoding.
    /// </summary>
    /// <param name="fileStream">A stream containing the DE file to be read.</param>
    public DEFileReader( Stream fileStream )
      : base( fileStream, Encoding.ASCII )
    { }

    /// <summary>
    /// Load the .de file into the specified MemoryBlock.
    /// </summary>
    /// <param name="memoryBlock">MemoryBlock to be loaded into.</param>
    /// <param name="startAddress">Address in the MemoryBlock where the load is to begin.</param>
    public void Read( Firmware.Memory.MemoryBlockDefinition memoryBlock, int startAddress )
    {
      // Reads one hex value per line into consecutive words starting at startAddress. It stops at
      // end of file or at the first blank line, so data after a blank line is ignored. A non-hex
      // line raises FileLoadException, and words already written stay in the block.
      if (memoryBlock == null)
        throw new ArgumentNullException( "memoryBlock", "Target memoryBlock is null." );

      string line;
      bool parsing = true;
      bool error = false;
      int index = 1;

      uint Index = (uint)startAddress;

      try
      {
        while (parsing)
        {
          line = ReadLine();

          if (line != null)
          {
            line = line.Trim();

            if (line.Length == 0)
            {
              parsing = false;
              break;
            }

            try
            {
              uint val = uint.Parse(line, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
              memoryBlock.Data(Index++, val);
              index++;
            }
            catch (FormatException)
            {
              parsing = false;
              error = true;
            }
          }
          else
          {
            parsing = false;
          }
        }
      }
      catch (IOException)
      {
        error = true;
      }

      if (error)
        throw new FileLoadException( "Unable to load image.", this.ToString() );
    }
    /// <summary>
    /// Load the .de file into the List of uInt.
    /// </summary>
    /// <param name="memoryBlockList">uInt List to be loaded into.</param>
    public void Read(List<uint> memoryBlockList)
    {
        // Same line rules as the block overload, but values are appended to the list. Values read
        // before an error remain in the list.
        if (memoryBlockList == null)
            throw new ArgumentNullException("memoryBlockList", "Target memoryBlockList is null.");

        string line;
        bool parsing = true;
        bool error = false;
        int index = 1;

        try
        {
            while (parsing)
            {
                line = ReadLine();

                if (line != null)
                {
                    line = line.Trim();

                    if (line.Length == 0)
                    {
                        parsing = false;
                        break;
                    }

                    try
                    {
                        uint val = uint.Parse(line, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        memoryBlockList.Add(val);
                        index++;
                    }
                    catch (FormatException)
                    {
                        parsing = false;
                        error = true;
                    }
                }
                else
                {
                    parsing = false;
                }
            }
        }
        catch (IOException)
        {
            error = true;
        }

        if (error)
            throw new FileLoadException("Unable to load image.", this.ToString());
    }
  }
}
