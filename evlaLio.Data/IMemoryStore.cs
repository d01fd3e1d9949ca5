/*
 * Storage contract for memories: reads user and professional lists, adds, saves and deletes
 * entries, and looks them up by ID. It also holds the car and default memory assignments and
 * raises events when a memory is edited or when either assignment changes.
 */
using System;
using System.Collections.Generic;

namespace evlaLio.Data
{
    public interface IMemoryStore
    {
        int MaxSortOrder { get; }

        List<IGeoMemory> GetUserMemories();

        List<IGeoMemory> GetProfessionalMemories();

        void SaveMemory(IGeoMemory memory);

        IGeoMemory AddMemory(IGeoMemory memory);

        void DeleteMemory(IGeoMemory memory);

        IGeoMemory GetMemory(int memoryID);

        void SetAllCustomsToNotOnHearingAid();

        event EventHandler MemoryEdited;

        void SetCarMemory(IGeoMemory carMemory);

        void ClearCarMemory();

        event EventHandler CarMemoryUpdated;

        void SetDefaultMemory(IGeoMemory carMemory);

        event EventHandler DefaultMemoryUpdated;
    }
}
