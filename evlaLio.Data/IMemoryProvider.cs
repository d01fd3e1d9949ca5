/*
 * Gives read access to hearing-aid memories: the active, professional and custom ones, and the
 * custom memory currently on the aid. It also exposes lookup by index, counts, the backing
 * IMemoryStore, and operations to refresh model state and to place a custom memory on the hearing
 * aid.
 */
using System.Collections.Generic;
using evlaLio.Common;

namespace evlaLio.Data
{
  public interface IMemoryProvider
  {
    IGeoMemory ActiveProfessionalMemory
    {
      get;
    }

    IGeoMemory ActiveCustomMemory
    {
      get;
    }

    IGeoMemory CustomOnAid
    {
      get;
    }

    IGeoMemory GetMemory(int memoryIndex);

    IGeoMemory ActiveMemory
    {
      get;
    }

    List<IGeoMemory> ProfessionalMemories
    {
      get;
    }

    List<IGeoMemory> CustomMemories
    {
      get;
    }

    IMemoryStore GetMemoryStore();

    bool AreAllMemoryNamesLoaded
    {
        get;
    }

    int AllMemoriesCount
    {
        get;
    }

    List<IGeoMemory> GetAllMemories();

    void RefreshActiveCustomMemoryIfNeeded();

    void RefreshProfessionalMemoryNoiseEnvInModel(IGeoMemory memory);
    void SetCustomMemoryOnHearingAid(int memoryIndex);
  }
}
