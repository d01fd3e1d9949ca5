/*
 * Holds the settings of one memory block header, namely memory type, group, base address and bits
 * per word, as EEPROMImageReader.ReadBlockInfo parses them. EEPROMImageReader.Read compares type
 * and group against a target block before loading data. A MemoryType of -1 means the
 * end-of-parameters marker came before any base address.
 */
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.IO
{
  public class EEPROMBlockInfo
  {
    private MemoryTypeID m_MemoryType;
    private MemoryGroupID m_MemoryGroup;
    private uint m_BaseAddress;
    private int m_BitsPerWord;

    public EEPROMBlockInfo(MemoryTypeID memType, MemoryGroupID memGroup, uint baseAddress, int bitsPerWord)
    {
      MemoryType = memType;
      MemoryGroup = memGroup;
      BaseAddress = baseAddress;
      BitsPerWord = bitsPerWord;
    }

    public MemoryTypeID MemoryType
    {
      get { return m_MemoryType; }
      set { m_MemoryType = value; }
    }
    public MemoryGroupID MemoryGroup
    {
      get { return m_MemoryGroup; }
      set { m_MemoryGroup = value; }
    }
    public uint BaseAddress
    {
      get { return m_BaseAddress; }
      set { m_BaseAddress = value; }
    }
    public int BitsPerWord
    {
      get { return m_BitsPerWord; }
      set { m_BitsPerWord = value; }
    }
  }
}
