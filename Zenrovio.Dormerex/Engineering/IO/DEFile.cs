/*
 * Pairs a file name, a memory block and a start address, and moves the block's words to or from a
 * DE text file through DEFileReader and DEFileWriter. Set FileName and MemoryBlock before calling
 * Load or Save; a null block or a null or empty name raises NullReferenceException.
 */
using System;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.IO
{
  public class DEFile
  {
    private string m_FileName;
    private Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryBlockDefinition m_MemoryBlock;
    private uint m_StartAddress;


    public DEFile( )
    {
        
    }


    public string FileName
    {
      get { return m_FileName; }
      set { m_FileName = value; }
    }


    public Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryBlockDefinition MemoryBlock
    {
      get { return m_MemoryBlock; }
      set { m_MemoryBlock = value; }
    }


    public uint StartAddress
    {
      get { return m_StartAddress; }
      set { m_StartAddress = value; }
    }


    public void Load( )
    {
      if (FileName != null && FileName.Length > 0 && MemoryBlock != null)
      {
        DEFileReader deFile = new DEFileReader(FileName);

        // StartAddress is the word index in the block where the first value read lands; Save
        // ignores it and writes the whole block.
        deFile.Read(MemoryBlock, (int)StartAddress);

        deFile.Close();

      }
      else
        throw new NullReferenceException("A vital parameter is null.");
    }


    public void Save( )
    {
      if (FileName != null && FileName.Length > 0 && MemoryBlock != null)
      {
        DEFileWriter deFile = new DEFileWriter(FileName);

        deFile.Write(MemoryBlock);

        deFile.Close();
      }
      else
        throw new NullReferenceException("A vital parameter is null.");
    }


  }
}
