/*
 * Loads a firmware object file of text records into ranges of consecutive words, each tied to P, X
 * or Y memory, and turns those ranges into MemoryBlockDefinition objects for IFlashMemoryImage
 * users. The constructor settles which path to read, the plain file or its .enc twin. Load passes
 * that file through DataEncryptor.Decrypt and parses the text into m_RangeCollection.
 * SubProgramEntryPoint and MemoryBlocks then read that collection, so Load must run before either,
 * since the collection stays null until then.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework;
using Zenrovio.Framework.Encryption;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;

namespace Zenrovio.Dormerex.Engineering.IO
{
  public class CFXObjectFile : IFlashMemoryImage
  {
    private string m_FilePath;
    private RangeCollection m_RangeCollection;

    public CFXObjectFile(string filepath)
    {
            // When PreferUnencryptedFWDEF is "true" in any case, the plain path is kept unless it
            // is missing and path.enc exists; e.g. with only fw.enc on disk, fw.enc is used.
            if (string.Compare(ConfigurationManagerProxy.GetConfigurationValue("PreferUnencryptedFWDEF"), "true", true, CultureInfo.InvariantCulture) == 0)
            {
                    if (!File.Exists(filepath) & File.Exists(filepath + ".enc"))
                    {
                            filepath = filepath + ".enc";
                    }
            }
            else if (File.Exists(filepath + ".enc") || !File.Exists(filepath))
            {
                    filepath = filepath + ".enc";
            }
      m_FilePath = filepath;
      
    }

    public string FilePath
    {
      get { return m_FilePath; }
    }

    public RangeCollection RangeCollection
    {
      get { return m_RangeCollection; }
    }

    /// <summary>
    /// Start address of the first PRAM range in collection order, or 0 when there is none.
    /// </summary>
    public uint SubProgramEntryPoint
    {
      get 
      {
        foreach(ObjectFileRange range in RangeCollection)
        {
          if(range.MemoryTypeID == MemoryTypeID.PRAM )
            return range.StartAddress;
        }
        return 0;
      }
    }

    public void Load()
    {
      FileStream inputFileStream = null;
      StreamReader inputFileReader = null;
      Stream decryptedStream = null;

      try
      {
        if (!File.Exists(m_FilePath))
          throw new FileNotFoundException("RCoreObjectFile not found!", m_FilePath);

        // Clearing the existing collection lets Load run again on the same instance without
        // keeping ranges from an earlier read.
        if (m_RangeCollection == null)
          m_RangeCollection =  new RangeCollection();
        else
          m_RangeCollection.Clear();

        inputFileStream = new FileStream(m_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        DataEncryptor fileDecryptor = new DataEncryptor();
        // The chosen path is read through DataEncryptor.Decrypt before being parsed as text,
        // whether or not it ends in .enc.
        decryptedStream = fileDecryptor.Decrypt(inputFileStream, "DECRYPTION_PASSWORD_PLACEHOLDER");

        inputFileReader = new StreamReader(decryptedStream);

        string ofline;

        // With prevAddress at -1 and rangeStart at "A", a first record starting with P, X or Y
        // always opens a new range.
        int prevAddress = -1;
        int rangeCount = -1;

        uint dataval;
        uint addr;

        string[] tokens;

        string rangeStart = "A";
        ObjectFileRange range = null;
        List<ulong> data = new List<ulong>();

        while ((ofline = inputFileReader.ReadLine()) != null)
        {
          // A record is whitespace-separated: a token whose first letter is the memory type, a hex
          // word address and a hex data value; e.g. "P 0010 1A2B" puts 0x1A2B at PRAM address
          // 0x10.
          tokens = ofline.Split(new Char[] { ' ' },StringSplitOptions.RemoveEmptyEntries);
          // A record whose first token is exactly N stops reading; the open range takes the words
          // gathered so far, and with no range yet nothing is stored.
          if (tokens[0] == "N")
          {
            if (range == null)
              break;

            range.LengthInWords = (uint)rangeCount;
            range.Data = new ulong[rangeCount];
            data.CopyTo(range.Data);
            data.Clear();
            break;
          }

          addr = uint.Parse(tokens[1], System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
          dataval = uint.Parse(tokens[2], System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);

          // A new range starts when the type letter changes or the address is not one past the
          // last; e.g. P 0, P 1, P 5 give a two-word range at 0 and a one-word range at 5.
          if (tokens[0].Substring(0, 1) != rangeStart || (int)addr != prevAddress + 1)
          {
            // The finished range is sized to its word count and given a copy of the buffered
            // words, and the buffer is emptied for the next range.
            if (range != null)
            {
              range.LengthInWords = (uint)rangeCount;
              range.Data = new ulong[rangeCount];
              data.CopyTo(range.Data);
              data.Clear();
            }

            range = new ObjectFileRange();
            m_RangeCollection.Add(range);

            range.StartAddress = addr;
            rangeStart = tokens[0].Substring(0, 1);
            
            switch (rangeStart)
            {
              case "P":
                range.MemoryTypeID = MemoryTypeID.PRAM;
                break;
              case "X":
                range.MemoryTypeID = MemoryTypeID.XRAM;
                break;
              case "Y":
                range.MemoryTypeID = MemoryTypeID.YRAM;
                break;
              // Any type letter other than P, X or Y aborts the load.
              default:
                throw new ApplicationException("Invalid memory type code in " + m_FilePath);
            }

            prevAddress = (int)addr;
            rangeCount = 0;
          }

          data.Add(dataval);
          rangeCount++;
          prevAddress = (int)addr;
        }

        if (range != null)
        {
          range.LengthInWords = (uint)rangeCount;
          range.Data = new ulong[rangeCount];
          data.CopyTo(range.Data);
          data.Clear();
        }
      }
      catch (Exception ex)
      {
        // Every failure, a missing file included, surfaces as ApplicationException with the
        // original as inner exception.
        throw new ApplicationException("Error reading object file: " + m_FilePath, ex);
      }
      finally
      {
        // The streams are closed whichever way the try block exits.
        if (decryptedStream != null) decryptedStream.Close();
        if (inputFileReader != null) inputFileReader.Close();
        if (inputFileStream != null) inputFileStream.Close();
      }
    }

    /// <summary>
    /// Builds new MemoryBlockDefinition objects on every get, one per range in collection order.
    /// </summary>
    public MemoryBlockDefinition[] MemoryBlocks
    {
      get {
        MemoryBlockDefinition[] m_MemoryBlocks = new MemoryBlockDefinition[m_RangeCollection.Count];

        int i = 0;
        foreach (ObjectFileRange range in m_RangeCollection)
        {
          // The size argument is twice the word count, e.g. a 100-word range gives 200, with 16
          // passed as the word width.
          MemoryBlockDefinition memBlock = new MemoryBlockDefinition(range.LengthInWords * 2, 16, false);
          memBlock.BaseInstrumentAddress = range.StartAddress;
          memBlock.MemoryType = range.MemoryTypeID;
          memBlock.ParentMemoryType = MemoryTypeID.None;
          memBlock.VirtualAddress = 0;
          
          switch (range.MemoryTypeID)
          {
            case MemoryTypeID.PRAM:
              memBlock.MemoryGroup = MemoryGroupID.PRAM;
              break;
            case MemoryTypeID.XRAM:
              memBlock.MemoryGroup = MemoryGroupID.XRAM;
              break;
            case MemoryTypeID.YRAM:
              memBlock.MemoryGroup = MemoryGroupID.YRAM;
              break;
            default: 
              // Ranges built by Load carry only PRAM, XRAM or YRAM, so this branch needs a type
              // set some other way.
              throw new ApplicationException("MemoryTypeID must be = { PRAM, XRAM, YRAM }");
          }

          for (uint j = 0; j < range.LengthInWords; j++)
          {
            memBlock.Data(j, range.Data[j]);
          }

          m_MemoryBlocks[i++] = memBlock;
        }
        return m_MemoryBlocks;
      }
      // The block list comes only from the object file; assigning it throws ArgumentException.
      set {
        throw new ArgumentException("The object does not support setting of MemoryBlocks.");
      }
    }
  }
}
