/*
 * Contract for an auto-streaming memory entry: its indexes, name, type, custom flag and mic volume
 * behaviour, plus conversion to a Couchbase property dictionary.
 */
using System.Collections.Generic;

namespace evlaLio.Data
{
    public interface IAutostreamMemoryData
    {
        int MemoryIndex { get; set; }
        string MemoryName { get; set; }
        int PreviousMemoryIndex { get; set; }
        AutomaticMemoryType StreamingMemoryType { get; set; }
        bool IsCustomMemory { get; set; }
        AutoStreamMicVolumeChangeType VolumeChangeType { get; set; }
        Dictionary<string, object> ToCouchbaseProperties();
    }
}
